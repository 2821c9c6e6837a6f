/// <summary>
/// Where on the screen a network's banner is placed.
/// </summary>
public enum AdSystemBannerPosition
{
	/// <summary>
	/// Along the bottom edge.
	/// </summary>
	Bottom = 0,

	/// <summary>
	/// Along the top edge.
	/// </summary>
	Top = 1,
}
