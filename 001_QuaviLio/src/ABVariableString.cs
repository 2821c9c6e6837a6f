/// <summary>
/// A text A/B variable.
/// </summary>
public class ABVariableString : ABVariable<string>
{
	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	public ABVariableString(string leanplum_name, string default_value) : base(leanplum_name, default_value)
	{
	}

	/// <summary>
	/// Converts a served or forced value.
	/// </summary>
	protected override bool try_convert(object raw, out string value)
	{
		return try_convert_string(raw, out value);
	}
}
