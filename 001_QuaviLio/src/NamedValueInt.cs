/// <summary>
/// A named int value, as the UI reads it through a registry; compares with an int directly.
/// </summary>
public class NamedValueInt : NamedValue<int>
{
	/// <summary>
	/// A value of the given name holding the given int.
	/// </summary>
	public NamedValueInt(string name, int value_in) : base(name, value_in)
	{
	}

	/// <summary>
	/// Whether the held int is greater than the number.
	/// </summary>
	public static bool operator >(NamedValueInt named_value, int number)
	{
		return named_value.get_value() > number;
	}

	/// <summary>
	/// Whether the held int is less than the number.
	/// </summary>
	public static bool operator <(NamedValueInt named_value, int number)
	{
		return named_value.get_value() < number;
	}

	/// <summary>
	/// Whether the held int is greater than or equal to the number.
	/// </summary>
	public static bool operator >=(NamedValueInt named_value, int number)
	{
		return named_value.get_value() >= number;
	}

	/// <summary>
	/// Whether the held int is less than or equal to the number.
	/// </summary>
	public static bool operator <=(NamedValueInt named_value, int number)
	{
		return named_value.get_value() <= number;
	}
}
