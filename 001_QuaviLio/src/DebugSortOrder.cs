/// <summary>
/// Named places of top-level debug menu entries, for [DebugMenuMainFunction]; the other entries give their place as
/// a number (Resources 2, Effects 3 ... System 10, Automation 12), and these fill the places between.
/// </summary>
public enum DebugSortOrder
{
	Info = 1,
	LP_Attributes = 11,
}
