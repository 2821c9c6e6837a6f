using System;

/// <summary>
/// One thing an offer grants. The offer makes its actions from its "Name:value" entries: the class named Name by
/// its IAPOfferActionName attribute, initialized with value. A successful purchase calls unlock_from_purchase once
/// on each action.
/// </summary>
[Serializable]
public abstract class IAPOfferAction
{
	/// <summary>
	/// The name given by the class's IAPOfferActionName attribute (the class name when it has none).
	/// </summary>
	public string ActionName
	{
		get
		{
			IAPOfferActionNameAttribute attribute = (IAPOfferActionNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(IAPOfferActionNameAttribute));
			return attribute != null ? attribute.Name : GetType().Name;
		}
	}

	/// <summary>
	/// How many units the action grants (coins, chests…): what get_num_consumables reported when the offer
	/// initialized the action.
	/// </summary>
	public int num_consumables = 0;

	/// <summary>
	/// Reads the action's value from the offer entry; false when the value is not valid, which disables the offer.
	/// </summary>
	public abstract bool initialize(string val);

	/// <summary>
	/// Grants the action after a paid purchase.
	/// </summary>
	public abstract void unlock_from_purchase();

	/// <summary>
	/// How many units the action grants; 0 for actions that grant no counted units.
	/// </summary>
	public virtual int get_num_consumables()
	{
		return 0;
	}
}
