/// <summary>
/// A whole number A/B variable.
/// </summary>
public class ABVariableInt : ABVariable<int>
{
	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	public ABVariableInt(string leanplum_name, int default_value) : base(leanplum_name, default_value)
	{
	}

	/// <summary>
	/// Converts a served or forced value.
	/// </summary>
	protected override bool try_convert(object raw, out int value)
	{
		return try_convert_int(raw, out value);
	}
}
