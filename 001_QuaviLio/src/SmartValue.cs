/// <summary>
/// A named value that a NamedValueRegistry holds, so that UI bound to the name reads what the game last
/// set.
/// </summary>
public class SmartValue<T> : CDNamedValue
{
	/// <summary>
	/// A value of the given name holding the default value of T.
	/// </summary>
	public SmartValue(string name) : this(name, default(T)) { }

	/// <summary>
	/// A value of the given name holding the given value.
	/// </summary>
	public SmartValue(string name, T value)
	{
		Name = name;
		Value = value;
	}

	/// <summary>
	/// The value.
	/// </summary>
	public T Value { get; set; }
}
