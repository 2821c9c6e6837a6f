/// <summary>
/// The offer wall networks.
/// </summary>
public enum OfferWallProviders
{
	/// <summary>
	/// No offer wall.
	/// </summary>
	None = 0,

	/// <summary>
	/// Tapjoy.
	/// </summary>
	TapJoy = 1,

	/// <summary>
	/// Aarki.
	/// </summary>
	Aarki = 2,

	/// <summary>
	/// NativeX.
	/// </summary>
	NativeX = 3,

	/// <summary>
	/// Every offer wall at once.
	/// </summary>
	All = 4,
}
