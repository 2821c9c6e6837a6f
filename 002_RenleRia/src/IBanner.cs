/// <summary>
/// An ad network (or the game's own banner) that can show banners.
/// </summary>
public interface IBanner
{
	/// <summary>
	/// Creates the banner at the given position, refreshing every refresh_frequency_in_sec seconds; false when no
	/// banner could be created now (e.g. offline).
	/// </summary>
	bool enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in);

	/// <summary>
	/// Removes the banner.
	/// </summary>
	void disable();

	/// <summary>
	/// Shows the created banner.
	/// </summary>
	void show();

	/// <summary>
	/// Hides the banner without removing it.
	/// </summary>
	void hide();

	/// <summary>
	/// Moves on to the next banner.
	/// </summary>
	void next();
}
