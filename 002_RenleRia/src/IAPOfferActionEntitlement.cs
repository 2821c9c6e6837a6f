/// <summary>
/// An action bought once for good (e.g. removing ads). An offer whose entitlements are all unlocked already is
/// not sold again, and a restore of the store's past transactions unlocks it through unlock_from_update.
/// </summary>
public abstract class IAPOfferActionEntitlement : IAPOfferAction
{
	/// <summary>
	/// True when the player owns the entitlement.
	/// </summary>
	public bool IsUnlocked
	{
		get { return is_entitlement_unlocked(); }
	}

	/// <summary>
	/// Unlocks the entitlement found in a restore of past transactions; true when it is unlocked afterwards.
	/// </summary>
	public abstract bool unlock_from_update();

	/// <summary>
	/// What the entitlement gives, for the offer's entitlement_info.
	/// </summary>
	public abstract string get_entitlement_description();

	/// <summary>
	/// Whether the player owns the entitlement.
	/// </summary>
	protected abstract bool is_entitlement_unlocked();
}
