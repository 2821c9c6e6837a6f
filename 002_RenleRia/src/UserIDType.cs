/// <summary>
/// The kinds of id a player can be known by, as UserIDs looks them up.
/// </summary>
public enum UserIDType
{
	/// <summary>No kind; skipped wherever a list of kinds is walked.</summary>
	INVALID = 0,
	/// <summary>The id of the player's account on the maker's account server.</summary>
	GCID,
	/// <summary>The id of the signed-in Google Play Games player.</summary>
	GooglePlayGames,
	/// <summary>The id of the signed-in Game Center player.</summary>
	GameCenter,
	/// <summary>The device's advertising id, when ad tracking allows it.</summary>
	AdvertiserID,
	/// <summary>The GUID this install made for the player.</summary>
	UserGUID,
	/// <summary>The id the device gives this vendor's apps.</summary>
	VendorID,
	/// <summary>The device's own unique id.</summary>
	DeviceID
}
