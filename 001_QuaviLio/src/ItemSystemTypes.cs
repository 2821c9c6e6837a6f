/// <summary>
/// The system ids of the item systems (ItemCollectable.SystemId), as ItemInterface maps them.
/// </summary>
public static class ItemSystemTypes
{
	/// <summary>
	/// Coins (the same id as CoinManager.ITEM_SYSTEM_IDENTIFIER).
	/// </summary>
	public const string COIN = "Coin";
}
