/// <summary>
/// A named float value, as the UI reads it through a registry.
/// </summary>
public class NamedValueFloat : NamedValue<float>
{
	/// <summary>
	/// A value of the given name holding the given float.
	/// </summary>
	public NamedValueFloat(string name, float value_in) : base(name, value_in)
	{
	}
}
