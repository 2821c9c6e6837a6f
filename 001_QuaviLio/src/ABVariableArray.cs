/// <summary>
/// An A/B variable holding an array (of int, float, bool or string). Served or forced values may be
/// JSON lists or comma-separated text.
/// </summary>
public class ABVariableArray<T> : ABVariable<T[]>
{
	/// <summary>
	/// A variable of that Leanplum name and default (null is taken as an empty array).
	/// </summary>
	public ABVariableArray(string leanplum_name, T[] default_value) : base(leanplum_name, default_value ?? new T[0])
	{
	}

	/// <summary>
	/// Converts a served or forced value.
	/// </summary>
	protected override bool try_convert(object raw, out T[] value)
	{
		return try_convert_array(raw, out value);
	}
}
