/// <summary>
/// Holds two values of one type; Swap returns a new pair with them exchanged and leaves this pair
/// unchanged.
/// </summary>
public class Pair<T>
{
	#region Constructors

	public Pair() { }
	public Pair(T f, T s) { First = f; Second = s; }

	#endregion Constructors

	#region Properties

	public T First;
	public T Second;

	#endregion Properties

	#region Methods

	public Pair<T> Swap()
	{
		return new Pair<T> { First = Second, Second = First };
	}

	#endregion Methods
}
