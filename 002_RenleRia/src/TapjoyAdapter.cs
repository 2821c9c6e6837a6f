/// <summary>
/// The maker's calls into the Tapjoy plug-in that the game makes outside the offer wall.
/// </summary>
public static class TapjoyAdapter
{
	/// <summary>
	/// Tells Tapjoy that the player completed a paid action (e.g. reached a level).
	/// </summary>
	public static void action_complete(string action_id)
	{
		TapjoyPlugin.ActionComplete(action_id);
	}
}
