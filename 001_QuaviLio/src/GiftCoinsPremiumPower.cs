/*
 * Premium power that gives the player GiftCoinsAmount gift coins when applied. Its amount, cost
 * and 5-coin offer flag are set from outside, by the bonus items popup.
 */
using UnityEngine;
using EZData;

public class GiftCoinsPremiumPower : PremiumPower
{
	[SerializeField] private ItemHandler m_item_handler = null;

	/// <summary>
	/// Stays 0 until assigned, and apply_effects then passes 0 on to the item handler.
	/// </summary>
	public int GiftCoinsAmount { get; set; }

	private readonly Property<bool> m_offer_5_gift_coins_property = new Property<bool>();
	/// <summary>
	/// Bindable flag telling the UI whether the smaller 5-coin offer is in effect. Only the UI
	/// reads it here, while the grant uses GiftCoinsAmount.
	/// </summary>
	public Property<bool> Offer5GiftCoinsProperty { get { return m_offer_5_gift_coins_property; } }
	public bool Offer5GiftCoins
	{
		get { return Offer5GiftCoinsProperty.GetValue();  }
		set { Offer5GiftCoinsProperty.SetValue(value); }
	}


	#region Unity Methods
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_item_handler == null)
		{
			Debug.LogError("m_item_handler not hooked up!", this);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}
	#endregion //Unity Methods

	#region Public/Private Functions
	public override void apply_effects()
	{
		m_item_handler.add_gift_coin_to_player(GiftCoinsAmount);
	}
	#endregion //Public/Private Functions
}
