/// <summary>
/// An A/B variable holding an array of whole numbers (e.g. a cost per key kind).
/// </summary>
public class ABVariableArrayInt : ABVariableArray<int>
{
	/// <summary>
	/// A variable of that Leanplum name and default.
	/// </summary>
	public ABVariableArrayInt(string leanplum_name, int[] default_value) : base(leanplum_name, default_value)
	{
	}
}
