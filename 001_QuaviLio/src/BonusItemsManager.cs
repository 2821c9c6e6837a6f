using System.Collections.Generic;
using UnityEngine;

/**
 Manager that will be handling all of the buttons that may or may not be
 present for bonus items and any support for those items that may need including
 availability
 */
public class BonusItemsManager : MonoBehaviourSingleton<BonusItemsManager>
{
	private PremiumItem[] m_available_items;	// Bonus items for this machine

	//A delegate to subscribe to be notified when a premium item is purchased
	public static System.Action<PremiumItem> on_bonus_purchased_event = null;

	/**
	 Initialize the items based on the machine we are currently playing on
	 */
	public void init()
	{
		// An empty array is also valid; get_items and get_item then find nothing.
		this.m_available_items = this.GetComponentsInChildren<PremiumItem>();

		if (this.m_available_items != null)
		{
			for (int i = 0; i < m_available_items.Length; i++)
			{
				m_available_items [i].init ();
			}
		}
	}

	public PremiumItem[] get_items(MachineNames machine)
	{
		List<PremiumItem> bonus_items = new List<PremiumItem>();
		// Unlike get_item, this throws if init has not run yet.
		for (int i = 0; i < m_available_items.Length; i++) 
		{
			PremiumItem tempItem = m_available_items [i];
			if (tempItem.is_valid_for_machine(machine)) 
			{
				bonus_items.Add (tempItem);
			}
		}
		return bonus_items.ToArray ();
	}

	public PremiumItem get_item(string name)
	{
		// if there are no available items then there is nothing to find
		if (this.m_available_items == null)
		{
			return null;
		}

		// find a specific name
		for (int i = 0; i < this.m_available_items.Length; i++)
		{
			PremiumItem premium_item = this.m_available_items[i];

			// Items not valid for the current machine are skipped, so the same name can resolve to
			// different items or to null per machine.
			if (!premium_item.is_valid_for_machine(MachineProxy.CurrentMachineNameEnum))
			{
				continue;
			}

			if (premium_item.Identifier == name)
			{
				return premium_item;
			}
		}

		return null;
	}

	/**
	 Search for the item by name then check to see if it can be activated
	 */
	public bool can_activate_power(string item_name)
	{
		PremiumItem item = this.get_item(item_name);

		if (item == null)
		{
			return false;
		}

		return item.can_activate();
	}

	public bool can_afford_power(string item_name)
	{
		PremiumItem item = this.get_item(item_name);

		if (item == null)
		{
			return false;
		}

		return item.can_afford();
	}

	/// <summary>
	/// Purchase the item by the name. Returns false if the item name/cost is invalid.
	/// </summary>
	/// <param name="item_name"> Name of the item to be purchased.</param>
	/// <param name="metrics_source">The source to be recorded when currency is removed</param>
	/// <returns> indicating if the purchase was valid or not</returns>
	public bool purchase_item(string item_name, string metrics_source)
	{
		PremiumItem item = this.get_item(item_name);

		// don't do anything if we cannot activate the power
		if (item == null || !item.can_activate())
		{
			return false;
		}

		// Effects are applied before currency is removed, using the cost read at that moment.
		item.apply_effects();

		// remove premium currency
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, item.PremiumCurrencyCost, item.ChangeType, metrics_source, item.Identifier);

		item.purchase_completed();

		if(BonusItemsManager.on_bonus_purchased_event != null)
		{
			BonusItemsManager.on_bonus_purchased_event(item);
		}

		return true;
	}

	private void Awake()
	{
		MonoBehaviourSingleton<BonusItemsManager>.Instance = this;
	}
}
