/// <summary>
/// An action that can be bought again and again (coins, premium currency, chests…); its units show in the offer's
/// consumable_info under the action name.
/// </summary>
public abstract class IAPOfferActionConsumable : IAPOfferAction
{
	/// <summary>
	/// How many units one purchase grants.
	/// </summary>
	public abstract override int get_num_consumables();
}
