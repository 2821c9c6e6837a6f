/*
 * Runs the crafting-screen chests. It builds the five crafting-item chests from A/B-configured
 * costs and turns a purchase button callback into a purchase attempt. After a short delay it hides
 * the crafting screen and hands the chest to RewardedChestManager, while gacha and special-event
 * chests are bought through KompuGacha and CraftingEventManager instead of the chest list. Static
 * events report ready, purchased, shown, claimed and insufficient-resource taps. After each claim
 * it reopens or closes the crafting screen, or, when too many rewards are pending, opens a dialog
 * offering a coin-wall purchase before awarding the rest; init must run first, since it builds the
 * chest list and subscribes the listeners.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Scheduler;

public class CraftingChestManager : MonoBehaviourSingleton<CraftingChestManager>
{
	/// <summary>
	/// Values double as indices from the purchase callback and, through ToString, as chest keys in
	/// RewardedChestManager, so reordering or renaming them changes both.
	/// </summary>
	public enum CraftingChestType
	{
		NormalKeyChest,
		NormalBoostChest,
		RareBoostChest,
		NormalPrizeChest,
		RarePrizeChest,
		GachaKeyChest,
		SpecialEventChest
	}
	
	/// <summary>
	/// Static, so subscribers need no instance; each is raised only after a null check, so having
	/// no subscribers is fine.
	/// </summary>
	public static event Action<CraftingChestType> on_chest_ready_to_claim_event; // chest type
	public static event Action<CraftingChestType> on_chest_claimed_event; // chest type
	public static event Action<CraftingChestType> on_chest_purchased_event; // chest type
	public static event Action<CraftingChestType> on_chest_shown_event; // chest type
	public static event Action<CraftingChestType> on_chest_tap_with_insufficient_resources_event; // chest type

	/// <summary>
	/// The checks use strictly greater: with 20, 21 pending rewards trigger the dozer-full dialog
	/// and 20 do not.
	/// </summary>
	[SerializeField] private int m_max_pending_chest_rewards = 20;  // auto-claim will kick in if there are more than this many pending chest rewards when crafting screen is shown

	[SerializeField] private float m_crafting_item_trade_delay_in_seconds = 2.0f;  // after tapping to purchase a prize chest, we'll delay this long before triggering the chest claim
	[SerializeField] private float m_gacha_trade_delay_in_seconds = 1.2f;  // after tapping to purchase a gacha chest, we'll delay this long before triggering the chest claim
	/// <summary>
	/// Dialog opened by show_dozer_full_dialog when pending rewards exceed the limit.
	/// </summary>
	[SerializeField] private ResourceID m_screen_dozer_is_full_resource_id;

	private CraftingCost m_cost_key_chest;  // how many crafting items are required to buy key chest
	private CraftingCost m_cost_prize_chest;  // how many crafting items are required to buy prize chest
	private CraftingCost m_cost_boost_chest;  // how many crafting items are required to buy boost chest

	/// <summary>
	/// Rare variants, read from their own A/B arrays.
	/// </summary>
	private CraftingCost m_cost_prize_chest_rare;
	private CraftingCost m_cost_boost_chest_rare;

	/// <summary>
	/// Holds only the five crafting-item chests; null until init, which get, IsPurchaseAvailable
	/// and TotalCollected check for.
	/// </summary>
	private List<CraftingChest> m_chests;
	/// <summary>
	/// Last known KompuGacha.CanTradeIn, kept so the gacha listener can detect a change from false
	/// to true.
	/// </summary>
	private bool m_can_purchase_gacha_chest = false;

	/// <summary>
	/// Kept so the coin-wall handler can close the same dialog it opened.
	/// </summary>
	protected GameObject m_dozer_full_dialog;

	/// <summary>
	/// Built once in init from the serialized seconds and reused for every purchase, so inspector
	/// changes after init have no effect.
	/// </summary>
	private WaitForSeconds m_crafting_item_trade_delay;

	private WaitForSeconds m_gacha_trade_delay;

	public CraftingChestManager()
	{
		
	}

	/// <summary>
	/// Registers this component as the singleton instance; init is separate and must still be
	/// called before any chests exist.
	/// </summary>
	public void Awake()
	{
		MonoBehaviourSingleton<CraftingChestManager>.Instance = this;
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		// Costs are built before the chest list below, which is constructed with these cost
		// objects.
		m_cost_key_chest = new CraftingCost(ABVariables.CRAFTING_CHEST_COST_KEY);
		m_cost_prize_chest = new CraftingCost(ABVariables.CRAFTING_CHEST_COST_PRIZE);
		m_cost_boost_chest = new CraftingCost(ABVariables.CRAFTING_CHEST_COST_BOOST);

		m_cost_prize_chest_rare = new CraftingCost(ABVariables.CRAFTING_CHEST_COST_RARE_PRIZE);
		m_cost_boost_chest_rare = new CraftingCost(ABVariables.CRAFTING_CHEST_COST_RARE_BOOST);

		m_chests = new List<CraftingChest>()
		{
			new CraftingChest(CraftingChestType.NormalKeyChest, m_cost_key_chest),
			new CraftingChest(CraftingChestType.NormalBoostChest, m_cost_boost_chest),
			new CraftingChest(CraftingChestType.RareBoostChest, m_cost_boost_chest_rare),
			new CraftingChest(CraftingChestType.NormalPrizeChest, m_cost_prize_chest),
			new CraftingChest(CraftingChestType.RarePrizeChest, m_cost_prize_chest_rare)
		};

		m_crafting_item_trade_delay = new WaitForSeconds(m_crafting_item_trade_delay_in_seconds);
		m_gacha_trade_delay = new WaitForSeconds(m_gacha_trade_delay_in_seconds);
		// Seeds the gacha state so the first resource change fires ready only if trading in goes
		// from unavailable to available.
		m_can_purchase_gacha_chest = MonoBehaviourSingleton<KompuGacha>.Instance.CanTradeIn;

		// callback used by machine json jackpot
		DefaultCallbackRegistry callback_registry = DefaultCallbackRegistry.Instance;
		callback_registry.register_callback("CraftingManager.Chests.purchase_chest_receiver", on_purchase_chest_receiver);

		// Nothing here unsubscribes, so each extra init call adds another copy of every handler.
		ScreenCrafting.on_crafting_screen_closed_event += on_crafting_screen_closed_listener;
		CraftingChest.on_chest_ready_to_claim_event += on_chest_ready_to_claim_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		KompuGacha.on_gacha_resource_changed_event += on_gacha_resource_changed_listener;
		RewardedChestManager.on_claim_rewards_clicked_event += on_claim_rewards_clicked_listener;
		CraftingEventManager.on_chest_purchase_no_longer_busy += on_crafting_event_chest_purchase_no_longer_busy_listener;

		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Returns the chest of that type from the list, or null before init; only the five types in
	/// the list can be found.
	/// </summary>
	public CraftingChest get (CraftingChestType chest_type)
	{
		CraftingChest chest = m_chests != null ? m_chests.First(x => x.ChestType == chest_type) : null;
		return chest;
	}

	/// <summary>
	/// Relays CraftingChest's own static ready event to this manager's subscribers with the same
	/// type.
	/// </summary>
	private void on_chest_ready_to_claim_listener(CraftingChestType chest_type)
	{
		if (on_chest_ready_to_claim_event != null)
		{
			on_chest_ready_to_claim_event.Invoke(chest_type);
		}
	}

	/// <summary>
	/// Only crafting-item resources matter: each chest gets the new total for that item type to
	/// refresh its cost state, and other resource types fall through untouched.
	/// </summary>
	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int new_amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		switch (resource_type)
		{
			case PlayerResourceType.CraftingItemCommon:
			case PlayerResourceType.CraftingItemUncommon:
			case PlayerResourceType.CraftingItemRare:
			case PlayerResourceType.CraftingItemSuperRare:
			case PlayerResourceType.CraftingItemSpecialEvent:

				for (int i = 0; i < m_chests.Count; ++i)
				{
					m_chests[i].update_key_cost(resource_type, new_amount);
				}
				break;

			default:
				// Do nothing
				break;
		}
	}

	private void on_gacha_resource_changed_listener()
	{
		// True when the previous state was cannot-trade, so the ready event below fires only on a
		// false-to-true change, not on every resource change while trading stays available.
		bool had_necessary_resources = !m_can_purchase_gacha_chest;

		m_can_purchase_gacha_chest = MonoBehaviourSingleton<KompuGacha>.Instance.CanTradeIn;

		if ((m_can_purchase_gacha_chest) && (had_necessary_resources) && (on_chest_ready_to_claim_event != null))
		{
			on_chest_ready_to_claim_event.Invoke(CraftingChestType.GachaKeyChest);
		}
	}

	/// <summary>
	/// Purchase button callback: index is the enum value, e.g. 0 is NormalKeyChest and 6
	/// SpecialEventChest. Each branch sets whether the purchase went through and which delay to use
	/// before showing the chest.
	/// </summary>
	private void on_purchase_chest_receiver(int index, GameObject button)
	{
		// Marks the collect tutorial as shown on any tap, even one that fails for lack of
		// resources.
		SaveSystemHelper.save_bool("Crafting.Screen.FTUE.Collect.Shown", true);

		CraftingChestType chest_type = (CraftingChestType)index;

		bool purchased;

		WaitForSeconds delay;

		string crafting_event_tier = string.Empty;

		if (chest_type == CraftingChestType.GachaKeyChest)
		{
			// Spends one of each gacha piece; its result is the purchase result.
			purchased = MonoBehaviourSingleton<KompuGacha>.Instance.remove_one_of_each();
			delay = m_gacha_trade_delay;
		}
		else if (chest_type == CraftingChestType.SpecialEventChest)
		{
			// A tap while an event purchase is still in progress is ignored, with no
			// insufficient-resources event.
			if (CraftingEventManager.Instance.ChestPurchaseBusy)
			{
				return;
			}

			purchased = false;
			delay = m_crafting_item_trade_delay;

			// We cannot set the crafting manager chest busy here because we want to the chest to remain presented to the player
			if (CraftingEventManager.Instance.CurrentCraftingEventContent != null)
			{
				// Asks the current tier to buy its chest; a null chest counts as not purchased.
				Chest next_chest = CraftingEventManager.Instance.CurrentCraftingEventContent.CurrentTier.try_purchase_reward_chest();
				if (next_chest != null)
				{
					MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.FrostChestOpen);

					// The tier chest's type string later selects which reward chest
					// RewardedChestManager shows.
					crafting_event_tier = next_chest.ChestType;
					purchased = true;

					// Buying the final tier unlocks the grand prize, keyed by its group id.
					if (CraftingEventManager.Instance.CurrentCraftingEventContent.HasPurchasedAllTiers)
					{
						CraftingEventManager.Instance.set_crafting_event_grand_prize_unlock(
							CraftingEventManager.Instance.CurrentCraftingEventContent.GrandPrizeIdentifier, true);
					}
				}
			}
		}
		else
		{
			// Same lookup as get; null here only happens before init.
			CraftingChest chest = m_chests != null ? m_chests.First(x => x.ChestType == chest_type) : null;
			if (chest == null)
			{
				return;
			}

			purchased = chest.purchase();
			delay = m_crafting_item_trade_delay;
		}

		// Failure raises the insufficient-resources event and stops, with no delay or screen
		// change.
		if (!purchased)
		{
			if (on_chest_tap_with_insufficient_resources_event != null)
			{
				on_chest_tap_with_insufficient_resources_event(chest_type);
			}
			return;
		}

		if (on_chest_purchased_event != null)
		{
			on_chest_purchased_event(chest_type);
		}

		// The chest is shown from a coroutine so it appears only after the chosen delay, by
		// default 2 s for crafting chests and 1.2 s for gacha.
		StartCoroutine(show_rewarded_chest(chest_type, delay, crafting_event_tier));
	}

	/// <summary>
	/// Waits, hides the crafting screen, then opens the reward chest; crafting chests are keyed by
	/// enum name and event chests by the tier string.
	/// </summary>
	private IEnumerator show_rewarded_chest(CraftingChestType chest_type, WaitForSeconds delay, string crafting_event_tier)
	{
		yield return delay;

		MonoBehaviourSingleton<CraftingManager>.Instance.hide_crafting_screen();

		if (chest_type == CraftingChestType.SpecialEventChest)
		{
			MonoBehaviourSingleton<RewardedChestManager>.Instance.show_rewarded_chest(RewardedChestSource.CraftingEvent, crafting_event_tier);
		}
		else
		{
			MonoBehaviourSingleton<RewardedChestManager>.Instance.show_rewarded_chest(RewardedChestSource.Crafting, chest_type.ToString());
		}

		// Raised after RewardedChestManager has been asked to display the chest.
		if (on_chest_shown_event != null)
		{
			on_chest_shown_event(chest_type);
		}
	}

	/// <summary>
	/// Closes the crafting screen, registers the coin-wall button callback and opens the dialog;
	/// the matching unregister happens when the dialog is hidden.
	/// </summary>
	private void show_dozer_full_dialog()
	{
		MonoBehaviourSingleton<CraftingManager>.Instance.close_crafting_screen();

		DefaultCallbackRegistry.Instance.register_callback("DozerFull.OnPurchaseCoinWall", on_purchase_coin_wall_clicked_reciever);
		m_dozer_full_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_dozer_is_full_resource_id);
		m_dozer_full_dialog.GetComponent<DialogBase>().on_hidden_event += on_dozer_full_closed_reciever;
	}

	/// <summary>
	/// When an event chest purchase finishes, the same pending-limit check as after a claim decides
	/// whether to show the dialog.
	/// </summary>
	private void on_crafting_event_chest_purchase_no_longer_busy_listener()
	{
		if (MonoBehaviourSingleton<RewardedChestManager>.Instance.TotalPendingRewards > m_max_pending_chest_rewards)
		{
			show_dozer_full_dialog();
		}
	}

	/// <summary>
	/// Runs after the player claims a reward; only crafting-source claims are handled here.
	/// </summary>
	private void on_claim_rewards_clicked_listener(RewardedChestSource source, string chest_type)
	{
		if (source != RewardedChestSource.Crafting)
		{
			return;
		}

		try
		{
			// Parses the chest key back into the enum; a key that isn't an enum name throws, and
			// the catch skips only the claimed event so the screen logic below still runs.
			CraftingChestType chest_type_pursed = (CraftingChestType) Enum.Parse(typeof(CraftingChestType), chest_type);
			if (on_chest_claimed_event != null)
			{
				on_chest_claimed_event(chest_type_pursed);
			}
		}
		catch (Exception)
		{
			// Do Nothing
		}

		// Too many pending rewards wins first; otherwise a TotalCollected of exactly 1 closes the
		// screen, and any other count reopens it.
		if (MonoBehaviourSingleton<RewardedChestManager>.Instance.TotalPendingRewards > m_max_pending_chest_rewards)
		{
			show_dozer_full_dialog();
		}
		else if (TotalCollected == 1)
		{
			MonoBehaviourSingleton<CraftingManager>.Instance.close_crafting_screen();
		}
		else
		{
			MonoBehaviourSingleton<CraftingManager>.Instance.show_crafting_screen();
		}
	}

	/// <summary>
	/// Coin-wall button in the dozer-full dialog: charges premium currency at the A/B cost and
	/// raises the walls one second later; without enough currency it opens the not-enough-currency
	/// dialog and leaves the dozer dialog open.
	/// </summary>
	private void on_purchase_coin_wall_clicked_reciever(int index, GameObject button)
	{
		int cost = ABVariables.PREMIUM_CURRENCY_COST_COIN_WALL.Value;

		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost))
		{
			// remove spins
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency,
				cost, PlayerResourceChangeType.ActivateBonusItem, null, "CoinWallCrafting");

			// raise the walls newton jones...
			GameHelper.wait_to_call(this, MachineProxy.CurrentMachine.raise_walls, 1f);

			MonoBehaviourSingleton<DialogManager>.Instance.close(m_dozer_full_dialog);
		}
		else
		{
			MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(
				NotEnoughCurrencyDialogManager.CurrencyType.Premium, "CoinWallCrafting", cost, true);
		}
	}

	/// <summary>
	/// Unsubscribes itself and the button callback so the next dialog registers afresh, then awards
	/// the pending crafting claims.
	/// </summary>
	private void on_dozer_full_closed_reciever(DialogBase dialog)
	{
		dialog.on_hidden_event -= on_dozer_full_closed_reciever;

		// deregister our callbacks
		DefaultCallbackRegistry.Instance.unregister_callback("DozerFull.OnPurchaseCoinWall");

		MonoBehaviourSingleton<RewardedChestManager>.Instance.award_pending_claims(RewardedChestSource.Crafting);
	}

	private void on_crafting_screen_closed_listener()
	{
		// Awards pending rewards from both sources only when the count is within the limit; above
		// it nothing is awarded here.
		if (MonoBehaviourSingleton<RewardedChestManager>.Instance.HasPendingRewards && MonoBehaviourSingleton<RewardedChestManager>.Instance.TotalPendingRewards <= m_max_pending_chest_rewards)
		{
			MonoBehaviourSingleton<RewardedChestManager>.Instance.award_pending_claims(RewardedChestSource.Crafting);
			MonoBehaviourSingleton<RewardedChestManager>.Instance.award_pending_claims(RewardedChestSource.CraftingEvent);
		}
	}

	public bool IsPurchaseAvailable
	{
		// True when any of the five chests is affordable, false before init; gacha and event
		// chests aren't counted.
		get { return (m_chests != null) && (m_chests.Exists(x => x.Cost.can_purchase())); }
	}

	/// <summary>
	/// Sums TimesCollected of the matching reward chest for each of the five types, looked up by
	/// enum name; 0 before init.
	/// </summary>
	public int TotalCollected
	{
		get
		{
			int results = 0;

			if (m_chests != null)
			{
				for (int i = 0; i < m_chests.Count; i++)
				{
					string chest_type = m_chests[i].ChestType.ToString();
					Chest chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.Crafting, chest_type);
					results += chest.TimesCollected;
				}
			}

			return results;
		}
	}
}
