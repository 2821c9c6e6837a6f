using UnityEngine;
using System;

public class SlotSpinPremiumItem : PremiumItem
{
	/// <summary>
	/// This value is set per instance in the inspector, with 1 spin as the default.
	/// </summary>
	[SerializeField] private int m_reward_amount = 1;

	/// <summary>
	/// Action raised when the purchase of slot spins is completed.
	/// </summary>
	public static Action<SlotSpinPremiumItem> on_spins_purchased_event = null;

	/// <summary>
	/// Gets currency cost for this item.
	/// </summary>
	/// <value>The premium currency base cost.</value>
	public override int PremiumCurrencyBaseCost
	{
		get
		{
			// The price is looked up by this item's Identifier, so each spin bundle can cost a
			// different amount.
			return ABVariables.get_slot_spin_cost(Identifier);
		}
	}

	/// <summary>
	/// Amount of spins that will be rewarded.
	/// </summary>
	/// <value>The amount of spins.</value>
	public int RewardAmount
	{
		get { return m_reward_amount; }
	}

	public override void apply_effects()
	{
		MonoBehaviourSingleton<MiniGameManager>.Instance.award_mini_game_consumable("SlotMachine", m_reward_amount);
		ActivationsLifetime++;
		// Listeners are notified only after the spins are awarded and the activation is counted.
		if (on_spins_purchased_event != null) on_spins_purchased_event(this);
	}
}
