/// <summary>
/// Creates one shared T with new() the first time Instance is read.
/// </summary>
public class Singleton<T> where T : class, new()
{
	protected static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new T();
			}

			return instance;
		}
	}
}
