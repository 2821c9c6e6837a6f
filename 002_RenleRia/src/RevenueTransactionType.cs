/// <summary>
/// How revenue reported in a RevenueEventData was received.
/// </summary>
public enum RevenueTransactionType
{
	/// <summary>
	/// Money paid by the player, e.g. an in-app purchase.
	/// </summary>
	Direct = 0,
}
