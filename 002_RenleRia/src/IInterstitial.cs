/// <summary>
/// An ad network that can show full-screen interstitials. A network tells the ad system's callback handler object
/// how a request went (e.g. the message "interstitial_failed_to_load_listener" with "Network_alias" when it has
/// nothing to show).
/// </summary>
public interface IInterstitial
{
	/// <summary>
	/// Shows an interstitial for the placement now.
	/// </summary>
	void show(string placement_alias, string placement_id);

	/// <summary>
	/// Loads an interstitial for the placement ahead of its show.
	/// </summary>
	void cache(string placement_alias, string placement_id);

	/// <summary>
	/// True when an interstitial for the placement is loaded.
	/// </summary>
	bool has_cached(string placement_id);

	/// <summary>
	/// The app goes to the background.
	/// </summary>
	void on_pause();

	/// <summary>
	/// The app comes back from the background.
	/// </summary>
	void on_unpause();

	/// <summary>
	/// The app quits.
	/// </summary>
	void on_quit();
}
