/// <summary>
/// A named bool value, as the UI reads it through a registry; usable as a bool in a condition.
/// </summary>
public class NamedValueBool : NamedValue<bool>
{
	/// <summary>
	/// A value of the given name holding the given bool.
	/// </summary>
	public NamedValueBool(string name, bool value_in) : base(name, value_in)
	{
	}

	/// <summary>
	/// The held bool; false for no value.
	/// </summary>
	public static implicit operator bool(NamedValueBool named_value)
	{
		return named_value != null && named_value.get_value();
	}
}
