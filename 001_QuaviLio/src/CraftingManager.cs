using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the crafting system: the crafting screen (shown, hidden behind a chest reveal, closed),
/// its unlock by player level, the boost of the day, the goblet-for-key trade and the prices and
/// amounts of bought keys (premium, video and IAP). Chests themselves are CraftingChestManager's.
/// The manager sits in the Main scene; Main calls init.
/// </summary>
public class CraftingManager : MonoBehaviourSingleton<CraftingManager>
{
	/// <summary>
	/// Sprite of a common key in the crafting atlas.
	/// </summary>
	public const string SpriteNameCommon = "CraftingKeyCommon";

	/// <summary>
	/// Sprite of an uncommon key in the crafting atlas.
	/// </summary>
	public const string SpriteNameUncommon = "CraftingKeyUncommon";

	/// <summary>
	/// Sprite of a rare key in the crafting atlas.
	/// </summary>
	public const string SpriteNameRare = "CraftingKeyRare";

	/// <summary>
	/// Sprite of a super rare key in the crafting atlas.
	/// </summary>
	public const string SpriteNameSuperRare = "CraftingKeySuperRare";

	private const string SCREEN_SEEN_SAVE_KEY = "Crafting.Screen.Seen";
	private const string SPECIAL_OFFER_COOLDOWN_SAVE_KEY = "Crafting.SpecialOffer.CooldownExpireDate";

	private static readonly ABVariableBool OPTIMIZATION_BOOST_READY = new ABVariableBool("CraftingManager.OptimizationBoostReady", false);

	[SerializeField] private ResourceID m_crafting_screen_resource_id = null;
	[SerializeField] private CraftingBoostOfTheDay m_boost_of_the_day = null;
	[SerializeField] private int m_super_rare_unlock_level = 15;
	[SerializeField] private bool m_video_offers_enabled = true;
	[SerializeField] private bool m_special_offers_enabled = false;

	[SerializeField] private int m_premium_cost_common = 0;
	[SerializeField] private int m_premium_cost_uncommon = 0;
	[SerializeField] private int m_premium_cost_rare = 0;
	[SerializeField] private int m_premium_cost_super_rare = 0;
	[SerializeField] private int m_premium_cost_event = 0;

	[SerializeField] private int m_premium_reward_common = 0;
	[SerializeField] private int m_premium_reward_uncommon = 0;
	[SerializeField] private int m_premium_reward_rare = 0;
	[SerializeField] private int m_premium_reward_super_rare = 0;
	[SerializeField] private int m_premium_reward_event = 0;

	[SerializeField] private int m_video_reward_common = 0;
	[SerializeField] private int m_video_reward_uncommon = 0;
	[SerializeField] private int m_video_reward_rare = 0;
	[SerializeField] private int m_video_reward_super_rare = 0;
	[SerializeField] private int m_video_reward_event = 0;

	[SerializeField] private string m_iap_offer_name_common = string.Empty;
	[SerializeField] private string m_iap_offer_name_uncommon = string.Empty;
	[SerializeField] private string m_iap_offer_name_rare = string.Empty;
	[SerializeField] private string m_iap_offer_name_super_rare = string.Empty;
	[SerializeField] private string m_iap_offer_name_event = string.Empty;

	private GameObject m_crafting_screen = null;
	private bool m_initialized = false;
	private bool? m_optimization_boost_ready = null;
	private readonly Dictionary<string, int> m_iap_rewards = new Dictionary<string, int>();

	/// <summary>
	/// Raised when IAP prices and amounts have been read from the store.
	/// </summary>
	public static event Action on_iap_info_updated_event;

	/// <summary>
	/// Raised when super rare keys unlock (or lock again after a level change).
	/// </summary>
	public static event Action on_super_rare_lock_state_changed_event;

	/// <summary>
	/// Raised after goblets were traded for keys: goblet type, goblets spent, keys received.
	/// </summary>
	public static event Action<KompuGacha.Treasure, int, int> on_trade_gacha_for_item_event;

	/// <summary>
	/// Raised when a goblet trade is tapped without enough goblets.
	/// </summary>
	public static event Action on_trade_gacha_tap_with_insufficient_resources_event;

	/// <summary>
	/// The boost of the day sold on the crafting screen.
	/// </summary>
	public static CraftingBoostOfTheDay BoostOfTheDay
	{
		get { return Instance != null ? Instance.m_boost_of_the_day : null; }
	}

	/// <summary>
	/// True once the player level reaches the crafting unlock level (A/B "Crafting.UnlockLevel").
	/// </summary>
	public bool IsUnlocked
	{
		get { return MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value; }
	}

	/// <summary>
	/// True once the player level reaches the super rare unlock level.
	/// </summary>
	public bool SuperRareUnlocked
	{
		get { return MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= m_super_rare_unlock_level; }
	}

	/// <summary>
	/// True while the crafting screen is open and not hidden.
	/// </summary>
	public bool CraftingScreenShowing
	{
		get { return m_crafting_screen != null && m_crafting_screen.activeSelf; }
	}

	/// <summary>
	/// The menu's "new" badge for crafting: unlocked but never opened.
	/// </summary>
	public bool IsNewBadgeActive
	{
		get { return IsUnlocked && !SaveSystemHelper.load_bool(SCREEN_SEEN_SAVE_KEY, false); }
	}

	/// <summary>
	/// Whether the "boost ready" toast may show; starts from A/B "CraftingManager.OptimizationBoostReady".
	/// </summary>
	public bool OptimizationBoostReady
	{
		get { return m_optimization_boost_ready ?? OPTIMIZATION_BOOST_READY.Value; }
		set { m_optimization_boost_ready = value; }
	}

	/// <summary>
	/// Whether keys may be earned by watching a video.
	/// </summary>
	public bool VideoOffersEnabled
	{
		get { return m_video_offers_enabled; }
		set { m_video_offers_enabled = value; }
	}

	/// <summary>
	/// Whether crafting special offers may show.
	/// </summary>
	public bool SpecialOffersEnabled
	{
		get { return m_special_offers_enabled; }
		set { m_special_offers_enabled = value; }
	}

	/// <summary>
	/// When the next crafting special offer may show; MinValue when there is no cooldown.
	/// </summary>
	public DateTime SpecialOfferCooldownExpireDate
	{
		get { return SaveSystemHelper.get_date(SPECIAL_OFFER_COOLDOWN_SAVE_KEY, DateTime.MinValue); }
	}

	/// <summary>Dozer dollars for one pack of common keys.</summary>
	public int PremiumCostCommon { get { return m_premium_cost_common; } }
	/// <summary>Dozer dollars for one pack of uncommon keys.</summary>
	public int PremiumCostUncommon { get { return m_premium_cost_uncommon; } }
	/// <summary>Dozer dollars for one pack of rare keys.</summary>
	public int PremiumCostRare { get { return m_premium_cost_rare; } }
	/// <summary>Dozer dollars for one pack of super rare keys.</summary>
	public int PremiumCostSuperRare { get { return m_premium_cost_super_rare; } }
	/// <summary>Dozer dollars for one pack of event keys.</summary>
	public int PremiumCostEvent { get { return m_premium_cost_event; } }

	/// <summary>Common keys in a bought pack.</summary>
	public int PremiumRewardCommon { get { return m_premium_reward_common; } }
	/// <summary>Uncommon keys in a bought pack.</summary>
	public int PremiumRewardUncommon { get { return m_premium_reward_uncommon; } }
	/// <summary>Rare keys in a bought pack.</summary>
	public int PremiumRewardRare { get { return m_premium_reward_rare; } }
	/// <summary>Super rare keys in a bought pack.</summary>
	public int PremiumRewardSuperRare { get { return m_premium_reward_super_rare; } }
	/// <summary>Event keys in a bought pack.</summary>
	public int PremiumRewardEvent { get { return m_premium_reward_event; } }

	/// <summary>Common keys for a watched video.</summary>
	public int VideoRewardCommon { get { return m_video_reward_common; } }
	/// <summary>Uncommon keys for a watched video.</summary>
	public int VideoRewardUncommon { get { return m_video_reward_uncommon; } }
	/// <summary>Rare keys for a watched video.</summary>
	public int VideoRewardRare { get { return m_video_reward_rare; } }
	/// <summary>Super rare keys for a watched video.</summary>
	public int VideoRewardSuperRare { get { return m_video_reward_super_rare; } }
	/// <summary>Event keys for a watched video.</summary>
	public int VideoRewardEvent { get { return m_video_reward_event; } }

	/// <summary>Store offer that sells common keys.</summary>
	public string IAPOfferNameCommon { get { return m_iap_offer_name_common; } }
	/// <summary>Store offer that sells uncommon keys.</summary>
	public string IAPOfferNameUncommon { get { return m_iap_offer_name_uncommon; } }
	/// <summary>Store offer that sells rare keys.</summary>
	public string IAPOfferNameRare { get { return m_iap_offer_name_rare; } }
	/// <summary>Store offer that sells super rare keys.</summary>
	public string IAPOfferNameSuperRare { get { return m_iap_offer_name_super_rare; } }
	/// <summary>Store offer that sells event keys.</summary>
	public string IAPOfferNameEvent { get { return m_iap_offer_name_event; } }

	/// <summary>Common keys the store offer gives; 0 until IAP info is read.</summary>
	public int IAPRewardCommon { get { return get_iap_reward(m_iap_offer_name_common); } }
	/// <summary>Uncommon keys the store offer gives; 0 until IAP info is read.</summary>
	public int IAPRewardUncommon { get { return get_iap_reward(m_iap_offer_name_uncommon); } }
	/// <summary>Rare keys the store offer gives; 0 until IAP info is read.</summary>
	public int IAPRewardRare { get { return get_iap_reward(m_iap_offer_name_rare); } }
	/// <summary>Super rare keys the store offer gives; 0 until IAP info is read.</summary>
	public int IAPRewardSuperRare { get { return get_iap_reward(m_iap_offer_name_super_rare); } }
	/// <summary>Event keys the store offer gives; 0 until IAP info is read.</summary>
	public int IAPRewardEvent { get { return get_iap_reward(m_iap_offer_name_event); } }

	/// <summary>
	/// Store price text of the event key offer; empty until IAP info is read.
	/// </summary>
	public string IAPCostEvent { get; private set; }

	/// <summary>
	/// Sets up the key item system, the boost of the day, the screen and trade callbacks and the
	/// level and IAP listeners. Later calls do nothing.
	/// </summary>
	public void init()
	{
		if (m_initialized)
		{
			return;
		}
		m_initialized = true;
		IAPCostEvent = string.Empty;

		if (MonoBehaviourSingleton<KeySpawnManager>.Instance != null)
		{
			MonoBehaviourSingleton<KeySpawnManager>.Instance.init();
		}
		if (m_boost_of_the_day != null)
		{
			m_boost_of_the_day.init();
		}

		DefaultCallbackRegistry.Instance.register_callback("CraftingManager.show_crafting_screen_receiver", on_show_crafting_screen_receiver);
		DefaultCallbackRegistry.Instance.register_callback("CraftingManager.Gacha.trade_for_item_receiver", on_trade_gacha_for_item_receiver);

		ScreenCrafting.on_crafting_screen_closed_event += on_crafting_screen_closed_listener;
		Progression.on_level_change_event += on_level_change_listener;
		Main.on_before_save_event += on_before_save_listener;

		if (IAPManager.Instance.Initialized)
		{
			update_iap_info();
		}
		else
		{
			IAPManager.on_initialized_event += update_iap_info;
		}
	}

	/// <summary>
	/// Callback wrapper of show_crafting_screen.
	/// </summary>
	public void on_show_crafting_screen_receiver(int index, GameObject button)
	{
		show_crafting_screen();
	}

	/// <summary>
	/// Opens the crafting screen, or shows it again after hide_crafting_screen. Nothing happens
	/// while crafting is locked. Opening it clears the "new" badge.
	/// </summary>
	public void show_crafting_screen()
	{
		if (!IsUnlocked)
		{
			return;
		}

		if (m_crafting_screen != null)
		{
			m_crafting_screen.SetActive(true);
		}
		else
		{
			m_crafting_screen = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_crafting_screen_resource_id);
		}

		if (!SaveSystemHelper.load_bool(SCREEN_SEEN_SAVE_KEY, false))
		{
			SaveSystemHelper.save_bool(SCREEN_SEEN_SAVE_KEY, true);
			update_menu_new_badge();
		}
	}

	/// <summary>
	/// Hides the open screen without closing it (for a chest reveal), so pending chest rewards
	/// stay pending until the screen closes.
	/// </summary>
	public void hide_crafting_screen()
	{
		if (m_crafting_screen != null)
		{
			m_crafting_screen.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the crafting screen, hidden or not.
	/// </summary>
	public void close_crafting_screen()
	{
		if (m_crafting_screen == null)
		{
			return;
		}
		GameObject crafting_screen = m_crafting_screen;
		m_crafting_screen = null;
		MonoBehaviourSingleton<DialogManager>.Instance.close(crafting_screen);
	}

	/// <summary>
	/// The index is the KompuGacha.Treasure of the goblet. The goblet's trade-in cost is spent
	/// for its keys; without enough goblets nothing is spent and the insufficient event is raised.
	/// </summary>
	private void on_trade_gacha_for_item_receiver(int index, GameObject button)
	{
		KompuGacha.Treasure goblet_type = (KompuGacha.Treasure)index;
		int trade_in_cost;
		int reward_amount = MonoBehaviourSingleton<KompuGacha>.Instance.trade_for_crafting_item(goblet_type, out trade_in_cost);

		if (reward_amount <= 0)
		{
			if (on_trade_gacha_tap_with_insufficient_resources_event != null)
			{
				on_trade_gacha_tap_with_insufficient_resources_event();
			}
			return;
		}

		if (on_trade_gacha_for_item_event != null)
		{
			on_trade_gacha_for_item_event(goblet_type, trade_in_cost, reward_amount);
		}
	}

	private void on_crafting_screen_closed_listener()
	{
		m_crafting_screen = null;
	}

	/// <summary>
	/// Crossing the crafting unlock level lights the "new" badge; crossing the super rare level
	/// tells listeners that super rare keys changed lock state.
	/// </summary>
	private void on_level_change_listener(int new_level, int old_level)
	{
		int unlock_level = ABVariables.CRAFTING_SYSTEM_UNLOCK_LEVEL.Value;
		if ((old_level < unlock_level) != (new_level < unlock_level))
		{
			update_menu_new_badge();
		}
		if ((old_level < m_super_rare_unlock_level) != (new_level < m_super_rare_unlock_level))
		{
			if (on_super_rare_lock_state_changed_event != null)
			{
				on_super_rare_lock_state_changed_event();
			}
		}
	}

	private void update_menu_new_badge()
	{
		if (MonoBehaviourSingleton<MenuNotifications>.Instance != null)
		{
			MonoBehaviourSingleton<MenuNotifications>.Instance.update_menu_new_badge();
		}
	}

	/// <summary>
	/// Reads the event key price and the key amount of each key offer from the store.
	/// </summary>
	private void update_iap_info()
	{
		IAPManager.on_initialized_event -= update_iap_info;

		m_iap_rewards.Clear();
		foreach (string offer_name in new string[] { m_iap_offer_name_common, m_iap_offer_name_uncommon, m_iap_offer_name_rare, m_iap_offer_name_super_rare, m_iap_offer_name_event })
		{
			IAPOffer offer = string.IsNullOrEmpty(offer_name) ? null : IAPManager.Instance.get_offer_by_name(offer_name);
			if (offer == null || offer.consumable_info == null)
			{
				continue;
			}
			// A key offer grants one consumable: the keys.
			int amount = 0;
			foreach (int value in offer.consumable_info.Values)
			{
				amount += value;
			}
			m_iap_rewards[offer_name] = amount;
		}

		IAPOffer event_offer = string.IsNullOrEmpty(m_iap_offer_name_event) ? null : IAPManager.Instance.get_offer_by_name(m_iap_offer_name_event);
		IAPCostEvent = event_offer != null ? event_offer.Price : string.Empty;

		if (on_iap_info_updated_event != null)
		{
			on_iap_info_updated_event();
		}
	}

	private int get_iap_reward(string offer_name)
	{
		int amount;
		return !string.IsNullOrEmpty(offer_name) && m_iap_rewards.TryGetValue(offer_name, out amount) ? amount : 0;
	}

	private void on_before_save_listener()
	{
		if (m_boost_of_the_day != null)
		{
			m_boost_of_the_day.save();
		}
	}

	private void Awake()
	{
		Instance = this;
	}
}
