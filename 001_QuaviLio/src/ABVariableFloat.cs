/// <summary>
/// A decimal number A/B variable.
/// </summary>
public class ABVariableFloat : ABVariable<float>
{
	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	public ABVariableFloat(string leanplum_name, float default_value) : base(leanplum_name, default_value)
	{
	}

	/// <summary>
	/// Converts a served or forced value.
	/// </summary>
	protected override bool try_convert(object raw, out float value)
	{
		bool ok = try_convert_double(raw, out double d);
		value = (float)d;
		return ok;
	}
}
