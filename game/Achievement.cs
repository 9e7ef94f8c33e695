/// <summary>
/// Holds one achievement's id, texts and progress; the constructor always starts Value at zero and
/// Used at false, so any saved progress has to be applied afterwards.
/// </summary>
public class Achievement {

	public Achievement(int id, string name, string description, int maxValue, bool isGlobal = false, bool done = false) {
		this.ID = id;
		this.Name = name;
		this.Description = description;
		this.Done = done;
		this.Global = isGlobal;
		this.Value = 0;
		this.MaxValue = maxValue;
		this.Used = false;
	}

	public int ID {
		get;
		set;
	}

	public string Name {
		get;
		set;
	}

	public string Description {
		get;
		set;
	}

	public bool Done {
		get;
		set;
	}

	public bool Used {
		get;
		set;
	}

	public bool Global {
		get;
		set;
	}

	public int Value {
		get;
		set;
	}

	public int MaxValue {
		get;
		set;
	}
};
