using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds three goblets: Common, Uncommon and Rare. Offer-wall rewards queue pending goblets,
/// collecting moves one into the goblet count, and counts are traded for premium currency or
/// crafting items.
/// </summary>
public class KompuGacha : MonoBehaviourSingleton<KompuGacha>
{
	public enum Treasure
	{
		None = 0,
		Common = 1,
		Uncommon = 2,
		Rare = 3
	}

	/// <summary>
	/// These save keys use the "KampuGacha" spelling while the named values use "KompuGacha";
	/// renaming either one would leave existing saves unread.
	/// </summary>
	private static readonly string SAVE_KEY_EARNED_POINTS = GameSaveKeys.get_save_key(GameSaveKeys.Ids.KampuGachaPoints);
	private static readonly string SAVE_KEY_HAS_GIVEN_FIRST_REWARD = GameSaveKeys.get_save_key(GameSaveKeys.Ids.KampuGachaHasGivenFirstReward);

	private const string DOT = ".";
	private const string KOMPU_GACHA = "KompuGacha";
	private const string KAMPU_GACHA = "KampuGacha";
	private const string COUNT = "Count";
	private const string REWARD_COUNT = "RewardCount";
	private const string CAN_TRADE_IN = KOMPU_GACHA + DOT + "CanTradeIn";
	private static readonly string SAVE_KEY_COUNT_FORMAT = KAMPU_GACHA + DOT + "{0}" + COUNT;
	private static readonly string SAVE_KEY_PENDING_REWARD_COUNT_FORMAT = KAMPU_GACHA + DOT + "{0}" + REWARD_COUNT;
	/// <summary>
	/// The Uncommon count is stored under "UnCommonCount" rather than the key the format builds, so
	/// the init step has to override it.
	/// </summary>
	private const string SAVE_KEY_COUNT_UNCOMMON = KAMPU_GACHA + DOT + "UnCommonCount";					// Special case because we changed to "Uncommon" at some point in time.

	[SerializeField] private ResourceID m_screen_treasure_collection_resource_id;

	#region Private variables 
	// Keeps track of earned points since last awarded treasure chest.
	// Used to determine item rarity.
	private int m_earned_points = 0;

	// Has module given the awarder his or her first treasure.
	private bool m_has_given_first_reward = false;

	private NamedValueBool m_can_trade_in;
	
	[SerializeField] private List<TradeInValues> m_trade_in_values = new List<TradeInValues>();
	[System.Serializable] private struct TradeInValues
	{
		public Treasure GobletType;
		public int Cost;
		public int RewardAmount;
	}

	/// <summary>
	/// The very first offer-wall reward always gives this goblet, whatever the points.
	/// </summary>
	private Treasure m_first_treasure = Treasure.Rare;
	private Dictionary<Treasure, KompuGachaGobletInfo> m_goblets = new Dictionary<Treasure, KompuGachaGobletInfo>();
	#endregion

	public int CommonCount { get { return m_goblets[Treasure.Common].Count; } }
	public int UncommonCount { get { return m_goblets[Treasure.Uncommon].Count; } }
	public int RareCount { get { return m_goblets[Treasure.Rare].Count; } }
	public bool CanTradeIn { get { return m_can_trade_in.get_value(); } }
	/// <summary>
	/// Gives the highest rarity that has a pending reward, so Rare goblets are always shown and
	/// collected first.
	/// </summary>
	public Treasure CurrentReward
	{
		get
		{
			if (m_goblets[Treasure.Rare].PendingRewardCount > 0)
				return Treasure.Rare;
			if (m_goblets[Treasure.Uncommon].PendingRewardCount > 0)
				return Treasure.Uncommon;
			if (m_goblets[Treasure.Common].PendingRewardCount > 0)
				return Treasure.Common;
			return Treasure.None;
		}
	}

	public int QueuedRewardCount
	{
		get
		{
			int num_rewards = 0;
			foreach (KompuGachaGobletInfo kgi in m_goblets.Values.ToArray())
				num_rewards += kgi.PendingRewardCount;
			return num_rewards;
		}
	}

	#region Signals
	public static event System.Action<bool> on_treasure_highlight_status_updated_event;
	public static event System.Action on_gacha_resource_changed_event;
	public static event System.Action<Treasure> on_treasure_collected_event;
	#endregion

	#region Public methods
	/// <summary>
	/// Initializing the Kompu Gacha earned points and different goblet stuff.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start();

		/* GOBLET INITIALIZATION */
		NamedValueRegistry nvr = NamedValueRegistry.Root;
		// Builds one goblet per rarity and skips None, so every lookup by Common, Uncommon or Rare
		// relies on this running first.
		foreach (Treasure goblet_type in (Treasure[])System.Enum.GetValues(typeof(Treasure)))
		{
			if (goblet_type == Treasure.None)
				continue;

			KompuGachaGobletInfo kgi = new KompuGachaGobletInfo(goblet_type);

			// Trade in values.
			TradeInValues trade_in_values = m_trade_in_values.Find(x => x.GobletType == goblet_type);
			kgi.TradeInCost = trade_in_values.Cost;
			kgi.TradeInRewardAmount = trade_in_values.RewardAmount;

			// Save keys
			kgi.SaveKeyCount = string.Format(SAVE_KEY_COUNT_FORMAT, goblet_type.ToString());
			kgi.SaveKeyPendingRewardCount = string.Format(SAVE_KEY_PENDING_REWARD_COUNT_FORMAT, goblet_type.ToString());

			m_goblets[goblet_type] = kgi;
		}

		m_goblets[Treasure.Common].TradeInResourceType = PlayerResourceType.CraftingItemCommon;
		m_goblets[Treasure.Uncommon].TradeInResourceType = PlayerResourceType.CraftingItemUncommon;
		m_goblets[Treasure.Rare].TradeInResourceType = PlayerResourceType.CraftingItemRare;
		// Must come after the loop, which set the formatted key.
		m_goblets[Treasure.Uncommon].SaveKeyCount = SAVE_KEY_COUNT_UNCOMMON;	// Special case.

		m_can_trade_in = nvr.set_bool(CAN_TRADE_IN, false);

		/* EVENT REGISTRATION AND LOAD DATA */
		AdSystem.OnRewardGrantedEvent += on_points_awarded_listener;
		Menus.on_after_screen_change_event += on_after_screen_change_listener;
		Main.on_before_save_event += on_before_save_listener;
		// Loads only after the goblets exist, because load walks the goblet dictionary and sets
		// the counts.
		load();

		StopwatchHelper.Stop();
	}
	#endregion

	#region Class specific private methods
	/// <summary>
	/// Save the things
	/// </summary>
	private void on_before_save_listener()
	{
		SaveSystemHelper.set_int(SAVE_KEY_EARNED_POINTS, m_earned_points);
		foreach (KompuGachaGobletInfo kgi in m_goblets.Values.ToArray())
		{
			SaveSystemHelper.set_int(kgi.SaveKeyCount, kgi.Count);
			SaveSystemHelper.set_int(kgi.SaveKeyPendingRewardCount, kgi.PendingRewardCount);
		}
		SaveSystemHelper.save_bool(SAVE_KEY_HAS_GIVEN_FIRST_REWARD, m_has_given_first_reward);
	}

	/// <summary>
	/// Load the things
	/// </summary>
	private void load()
	{
		m_earned_points = SaveSystemHelper.get_int(SAVE_KEY_EARNED_POINTS, 0);
		foreach (KompuGachaGobletInfo kgi in m_goblets.Values.ToArray())
		{
			kgi.Count = SaveSystemHelper.get_int(kgi.SaveKeyCount, 0);
			kgi.PendingRewardCount = SaveSystemHelper.get_int(kgi.SaveKeyPendingRewardCount, 0);
		}
		// Count setters refresh the affordable flags during load, but the all-goblets trade-in
		// flag has to be worked out again here.
		m_can_trade_in.set_value(can_trade_in());
		m_has_given_first_reward = SaveSystemHelper.load_bool(SAVE_KEY_HAS_GIVEN_FIRST_REWARD, false);
	}
	/// <summary>
	/// Determines the next reward threshold, given the current point value.
	/// </summary>
	private int points_for_next_reward(int frequency)
	{
		// Gives the next multiple of frequency strictly above the current points. With 250 points
		// and a frequency of 100 the result is 300; with 300 points it is 400.
		return (1 + m_earned_points / frequency) * frequency;
	}

	/// <summary>
	/// Triggered by Tapjoy (or someone else) indicating points awarded for watching a video.
	/// </summary>
	private void on_points_awarded_listener(ref RewardInfo info)
	{
		// Only Tapjoy offer-wall rewards count, and only once crafting is unlocked.
		if (!info.m_is_offerwall || info.m_provider_name != "Tapjoy" || !MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked)
		{
			return;
		}

		// Determine goblet
		int uncommon_threshold = points_for_next_reward(ABVariables.TAPJOY_UNCOMMON_REWARD_THRESHOLD.Value);
		int rare_threshold = points_for_next_reward(ABVariables.TAPJOY_RARE_REWARD_THRESHOLD.Value);
		m_earned_points += info.m_reward_amount;

		Treasure goblet_type = Treasure.Common;
		if (!m_has_given_first_reward)
		{
			goblet_type = m_first_treasure;
			m_has_given_first_reward = true;
		}
		// RARE
		else if (m_earned_points >= rare_threshold)
		{
			goblet_type = Treasure.Rare;
		}
		// UNCOMMON
		else if (m_earned_points >= uncommon_threshold)
		{
			goblet_type = Treasure.Uncommon;
		}
		// COMMON
		else
		{
			goblet_type = Treasure.Common;
		}

		// Add goblet
		m_goblets[goblet_type].PendingRewardCount++;

		// Off the main screen the reward stays pending and is shown by the screen-change listener
		// later.
		if (Menus.CurrentScreen == ScreenType.Main)
		{
			// When dialogs are closed, display treasure screen
			if (MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0)
			{
				// Only need to do this for the last dialog.
				if (QueuedRewardCount == 1)
				{
					DialogBase last_dialog_to_close = MonoBehaviourSingleton<DialogManager>.Instance.get_dialog(0);
					last_dialog_to_close.on_hidden_event += on_last_dialog_hidden_listener;
				}
			}
			// Nothing is blocking, display treasure screen
			else
			{
				show_treasure_box_screen();
			}
		}
	}
	/// <summary>
	/// Display the goblet when we navigate to the main menu screen!
	/// </summary>
	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_change_was_forced)
	{
		// Skips the initial screen change that comes from no previous screen.
		if (old_screen == ScreenType.Invalid)
			return;
		show_treasure_box_screen();
	}

	/// <summary>
	/// Clean up the on_last_dialog_hidden_listener
	/// </summary>
	private void on_last_dialog_hidden_listener(DialogBase dialog)
	{
		// Unsubscribes first so the handler runs once per dialog; if more dialogs remain open, the
		// show call attaches to the next one.
		dialog.on_hidden_event -= on_last_dialog_hidden_listener;
		show_treasure_box_screen();
	}

	/// <summary>
	/// Displays the treasure box screen
	/// </summary>
	public void show_treasure_box_screen()
	{
		// When dialogs are closed, display treasure screen
		if (Menus.CurrentScreen == ScreenType.Main && CurrentReward != Treasure.None && MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked)
		{
			if (MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0)
			{
				// Opening is put off until the dialog at index 0 hides, and that check repeats
				// until no dialogs are open.
				DialogBase last_dialog_to_close = MonoBehaviourSingleton<DialogManager>.Instance.get_dialog(0);
				last_dialog_to_close.on_hidden_event += on_last_dialog_hidden_listener;
			}
			else
			{
				MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_screen_treasure_collection_resource_id);
			}
		}
	}

	/// <summary>
	/// Adds a treasure of a certain type to its goblet.
	/// </summary>
	public void collect_treasure()
	{
		// Collects one pending reward of the highest rarity; does nothing when nothing is pending.
		Treasure treasure = CurrentReward;
		if (treasure == Treasure.None)
		{
			return;
		}
		KompuGachaGobletInfo goblet = m_goblets[treasure];
		++goblet.Count;
		--goblet.PendingRewardCount;
		m_can_trade_in.set_value(can_trade_in());

		if (on_treasure_highlight_status_updated_event != null)
			on_treasure_highlight_status_updated_event(true);
		
		// NOTE: "on_treasure_collected_event" signal must come before the
		// resource changed signal as quest collection checks do not pass otherwise.
		if (on_treasure_collected_event != null)
			on_treasure_collected_event(treasure);
		if (on_gacha_resource_changed_event != null && treasure != Treasure.None)
			on_gacha_resource_changed_event();
	}
	/// <summary>
	/// Check to see if the player can trade in for the good loot! Loot because Kompu Gacha!! LOOT LOOT!!! GOOD LOOT!!! :D
	/// Anyway. This checks each goblet's count value to see if the player can trade the items from their goblets in
	/// for rewards.
	/// </summary>
	/// <returns>True when every goblet holds at least one item.</returns>
	private bool can_trade_in()
	{
		// Gives false when any goblet is empty, so a trade-in needs at least one of every rarity.
		KompuGachaGobletInfo[] goblets = m_goblets.Values.ToArray();
		for (int i = 0; i < goblets.Length; ++i)
		{
			if (goblets[i].Count <= 0)
				return false;
		}
		return true;
	}
	/// <summary>
	/// Decrements all goblets by one, and awards the player with their rewards.
	/// </summary>
	public void trade_in()
	{
		// Uses the cached flag, so counts changed without refreshing it would not be seen here.
		if (!m_can_trade_in.get_value())
			return;
		KompuGachaGobletInfo[] goblets = m_goblets.Values.ToArray();
		for (int i = 0; i < goblets.Length; ++ i)
		{
			// Takes one from every goblet and grants premium currency; no count can go below zero
			// because the flag required each count to be at least one.
			goblets[i].Count -= 1;
		}
		m_can_trade_in.set_value(can_trade_in());

		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, ABVariables.TAPJOY_DOZER_DOLLAR_REWARD_AMOUNT.Value, PlayerResourceChangeType.KompuGacha);

		if (on_gacha_resource_changed_event != null)
			on_gacha_resource_changed_event();
	}
	/// <summary>
	/// Removes 1 of each item from each goblet if there is at least 1 of each item. Returns false if otherwise.
	/// </summary>
	public bool remove_one_of_each()
	{
		// The same removal as trade_in but with no reward granted; the caller handles the payout.
		if (!m_can_trade_in.get_value())
			return false;

		KompuGachaGobletInfo[] goblets = m_goblets.Values.ToArray();
		for (int i = 0; i < goblets.Length; ++i)
		{
			goblets[i].Count -= 1;
		}
		m_can_trade_in.set_value(can_trade_in());
		if (on_gacha_resource_changed_event != null)
			on_gacha_resource_changed_event();
		return true;
	}
	/// <summary>
	/// Allows the player to trade in items from goblets to earn crafting items.
	/// When a goblet reaches a certain trade-in count, the player can trade the items in its goblet in to earn new crafting materials!
	/// Trading is allowed when the item count is at the
	/// trade-in cost or above. Returns the amount the player received, and 0 if no materials were received.
	/// The trade-in cost is provided via the trade_in_cost parameter for convenience, regardless of what the return value is.
	/// </summary>
	public int trade_for_crafting_item(Treasure goblet_type, out int trade_in_cost)
	{
		if (goblet_type == Treasure.None)
		{
			// None reports a cost of 1 and trades nothing, so callers never get a zero cost back.
			trade_in_cost = 1;
			return 0;
		}

		KompuGachaGobletInfo goblet = m_goblets[goblet_type];
		trade_in_cost = goblet.TradeInCost;
		// The Count setter keeps the affordable flag, so any count at or above the cost may be
		// traded. A count of 7 with a cost of 5 leaves 2.
		if (!goblet.TradeInAffordable)
			return 0;

		// Spends only the cost from this goblet; the other goblets are left alone, but the
		// all-goblets flag is checked again because this goblet may now be empty.
		goblet.Count -= trade_in_cost;
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(goblet.TradeInResourceType, goblet.TradeInRewardAmount, PlayerResourceChangeType.TradeIn);
		m_can_trade_in.set_value(can_trade_in());
		if (on_gacha_resource_changed_event != null)
			on_gacha_resource_changed_event();
		return goblet.TradeInRewardAmount;
	}
	#endregion

	#region DEBUG
	/// <summary>
	/// With Conditional, calls to this method are dropped from builds without DEBUG defined.
	/// </summary>
	[Conditional("DEBUG")]
	public void add_treasure_debug(Treasure goblet_type, int amount, bool award_instantly)
	{
		KompuGachaGobletInfo goblet = m_goblets[goblet_type];
		if (award_instantly)
		{
			goblet.Count += amount;
			m_can_trade_in.set_value(can_trade_in());
		}
		else
		{
			// Queues the amount but collects only once, from the highest pending rarity, which may
			// be a different goblet.
			goblet.PendingRewardCount += amount;
			collect_treasure();
		}
	}
	#endregion

	private void Awake()
	{
		MonoBehaviourSingleton<KompuGacha>.Instance = this;
	}
}
