/// <summary>
/// A true/false A/B variable.
/// </summary>
public class ABVariableBool : ABVariable<bool>
{
	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	public ABVariableBool(string leanplum_name, bool default_value) : base(leanplum_name, default_value)
	{
	}

	/// <summary>
	/// Converts a served or forced value.
	/// </summary>
	protected override bool try_convert(object raw, out bool value)
	{
		return try_convert_bool(raw, out value);
	}
}
