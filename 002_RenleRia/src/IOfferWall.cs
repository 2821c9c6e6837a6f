using System;

/// <summary>
/// An offer wall network: players earn points there (by installing apps…), which the game turns into rewards.
/// </summary>
public interface IOfferWall
{
	/// <summary>
	/// Raised with the points earned since the last query and the network.
	/// </summary>
	event Action<int, OfferWallProviders> on_points_received_event;

	/// <summary>
	/// Raised when the player closes the offer wall.
	/// </summary>
	event Action on_offerwall_closed_event;

	/// <summary>
	/// Which network this is.
	/// </summary>
	OfferWallProviders get_provider();

	/// <summary>
	/// Connects the network with its settings from the configuration.
	/// </summary>
	void initialize(AdvertisingConfiguration config);

	/// <summary>
	/// Disconnects the network.
	/// </summary>
	void shutdown();

	/// <summary>
	/// Listens to the network's answers.
	/// </summary>
	void register_callbacks();

	/// <summary>
	/// Stops listening to the network's answers.
	/// </summary>
	void unregister_callbacks();

	/// <summary>
	/// Opens the offer wall.
	/// </summary>
	void show_offerwall();

	/// <summary>
	/// Asks the network for the points earned.
	/// </summary>
	void start_point_query();

	/// <summary>
	/// Reads the point balance kept in the save.
	/// </summary>
	void restore_point_data();

	/// <summary>
	/// Keeps the point balance in the save.
	/// </summary>
	void save_point_data();

	/// <summary>
	/// Tells the network that the player completed an action it pays for.
	/// </summary>
	void action_complete(string action_id);
}
