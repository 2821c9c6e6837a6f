/// <summary>
/// A named string value, as the UI reads it through a registry.
/// </summary>
public class NamedValueString : NamedValue<string>
{
	/// <summary>
	/// A value of the given name holding the given string.
	/// </summary>
	public NamedValueString(string name, string value_in) : base(name, value_in)
	{
	}
}
