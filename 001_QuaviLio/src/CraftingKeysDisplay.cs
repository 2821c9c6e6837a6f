/*
 * Drives the crafting screen's key-purchase panel. It publishes costs, reward amounts,
 * affordability, promo tags and video-offer flags as named values for the screen to read. It also
 * handles three registered callbacks: buy keys with premium currency, buy through an IAP offer,
 * and watch a rewarded video. Awake creates the named values, fills them from CraftingManager,
 * registers the callbacks and subscribes to static events. OnEnable and the resource-change
 * listener then keep affordability current. A video request stores its flyoff origin, which the
 * completion listeners later use when they grant keys. Keys granted by IAP surface through the
 * resource-change event, which shows a status message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class CraftingKeysDisplay : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
	/// <summary>
	/// How long the "+N keys" status message stays up after an in-app purchase.
	/// </summary>
	private const float KEYS_ADDED_MESSAGE_DURATION = 5.0f; // Seconds
	
	//some named values to fill the manager data on the screen
	private readonly Dictionary<PlayerResourceType, NamedValueInt> m_key_costs = new Dictionary<PlayerResourceType, NamedValueInt>(5);
	/// <summary>
	/// Only the event key has an IAP price entry. The other key types are bought through the offers
	/// named in m_key_iap_offer_names.
	/// </summary>
	private readonly Dictionary<PlayerResourceType, NamedValueString> m_key_iap_costs = new Dictionary<PlayerResourceType, NamedValueString>(5);
	private readonly Dictionary<PlayerResourceType, NamedValueInt> m_key_premium_reward_amounts = new Dictionary<PlayerResourceType, NamedValueInt>(5);
	private readonly Dictionary<PlayerResourceType, NamedValueInt> m_key_video_reward_amounts = new Dictionary<PlayerResourceType, NamedValueInt>(5);
	private readonly Dictionary<PlayerResourceType, NamedValueInt> m_key_iap_reward_amounts = new Dictionary<PlayerResourceType, NamedValueInt>(5);
	private readonly Dictionary<PlayerResourceType, NamedValueBool> m_key_is_affordable = new Dictionary<PlayerResourceType, NamedValueBool>(5);
	/// <summary>
	/// Has no event-key entry, so only the four standard key types carry a promo tag.
	/// </summary>
	private readonly Dictionary<PlayerResourceType, NamedValueString> m_key_promo_tag = new Dictionary<PlayerResourceType, NamedValueString>(4);
	/// <summary>
	/// Plain offer names rather than named values. They are used only to look up the offer in
	/// iap_purchase_keys_receiver.
	/// </summary>
	private readonly Dictionary<PlayerResourceType, string> m_key_iap_offer_names = new Dictionary<PlayerResourceType, string>(5);
	
	private NamedValueBool m_common_key_video_offer_active = null;
	private NamedValueBool m_event_key_video_offer_active = null;
	/// <summary>
	/// Set when a video is requested and read when it completes. This is the only link between the
	/// request and the asynchronous reward.
	/// </summary>
	private GameObject m_video_flyoff_source = null;

	[SerializeField] private ResourceID m_video_failed_dialog = null;
	[SerializeField] private ResourceID m_flyoff_resource_id = null;
	[SerializeField] private Vector3 m_flyoff_offset = Vector3.zero;	// Where to show the flyoff text relative to the flyoff origin point.

	/// <summary>
	/// True only when video offers are enabled, a video is cached, and the common-key crafting
	/// placement is available. IsEventVideoAvailable applies the same test to the event placement.
	/// </summary>
	public bool IsVideoAvailable
	{
		get
		{
			if(
				CraftingManager.Instance.VideoOffersEnabled &&
				IncentiveManager.Instance.IsCachedVideoAvailable &&
				IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.CraftingScreen)
			)
			{
				return true;
			}
			return false;
		}
	}
	
	public bool IsEventVideoAvailable
	{
		get
		{
			if(
				CraftingManager.Instance.VideoOffersEnabled &&
				IncentiveManager.Instance.IsCachedVideoAvailable &&
				IncentivizedInfo.Instance.placement_available(IncentVideoPlacement.CraftingScreenEvent)
			)
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Each handler receives an int index, which it casts to PlayerResourceType, plus the
	/// GameObject the flyoff starts from.
	/// </summary>
	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("CraftingManager.Keys.purchase_keys_receiver", on_purchase_keys_receiver);
		DefaultCallbackRegistry.Instance.register_callback("CraftingManager.Keys.iap_purchase_keys_receiver", iap_purchase_keys_receiver);
		DefaultCallbackRegistry.Instance.register_callback("CraftingManager.Keys.watch_video_receiver", on_watch_video_receiver);
	}

	/// <summary>
	/// Creates every named value with a placeholder default (0, empty or false). The dictionaries
	/// keep the returned handles, so later set_value calls update what the screen reads.
	/// </summary>
	public void register_named_values()
	{
		m_key_costs[PlayerResourceType.CraftingItemCommon]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Common.Cost", 0);
		m_key_costs[PlayerResourceType.CraftingItemUncommon]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Uncommon.Cost", 0);
		m_key_costs[PlayerResourceType.CraftingItemRare]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Rare.Cost", 0);
		m_key_costs[PlayerResourceType.CraftingItemSuperRare]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.SuperRare.Cost", 0);
		m_key_costs[PlayerResourceType.CraftingItemSpecialEvent]	= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Event.Cost", 0);
		m_key_iap_costs[PlayerResourceType.CraftingItemSpecialEvent] = NamedValueRegistry.Root.set_string("CraftingManager.Keys.PurchaseIndividual.Event.IAPCost", string.Empty);
		
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemCommon]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Common.RewardAmount", 0);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemUncommon]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Uncommon.RewardAmount", 0);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemRare]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Rare.RewardAmount", 0);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemSuperRare]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.SuperRare.RewardAmount", 0);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent]	= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Event.RewardAmount", 0);
		
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemCommon]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Common.VideoRewardAmount", 0);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemUncommon]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Uncommon.VideoRewardAmount", 0);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemRare]				= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Rare.VideoRewardAmount", 0);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemSuperRare]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.SuperRare.VideoRewardAmount", 0);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Event.VideoRewardAmount", 0);
		
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemCommon]				= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Common.IAPRewardAmount", 0);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemUncommon]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Uncommon.IAPRewardAmount", 0);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemRare]				= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Rare.IAPRewardAmount", 0);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSuperRare]			= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.SuperRare.IAPRewardAmount", 0);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent]		= NamedValueRegistry.Root.set_int("CraftingManager.Keys.PurchaseIndividual.Event.IAPRewardAmount", 0);
		
		m_key_is_affordable[PlayerResourceType.CraftingItemCommon]			= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Common.IsAffordable", false);
		m_key_is_affordable[PlayerResourceType.CraftingItemUncommon]		= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Uncommon.IsAffordable", false);
		m_key_is_affordable[PlayerResourceType.CraftingItemRare]			= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Rare.IsAffordable", false);
		m_key_is_affordable[PlayerResourceType.CraftingItemSuperRare]		= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.SuperRare.IsAffordable", false);
		m_key_is_affordable[PlayerResourceType.CraftingItemSpecialEvent]	= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Event.IsAffordable", false);

		m_key_promo_tag[PlayerResourceType.CraftingItemCommon]			= NamedValueRegistry.Root.set_string("CraftingManager.Keys.PurchaseIndividual.Common.PromoTag", string.Empty);
		m_key_promo_tag[PlayerResourceType.CraftingItemUncommon]		= NamedValueRegistry.Root.set_string("CraftingManager.Keys.PurchaseIndividual.Uncommon.PromoTag", string.Empty);
		m_key_promo_tag[PlayerResourceType.CraftingItemRare]			= NamedValueRegistry.Root.set_string("CraftingManager.Keys.PurchaseIndividual.Rare.PromoTag", string.Empty);
		m_key_promo_tag[PlayerResourceType.CraftingItemSuperRare]		= NamedValueRegistry.Root.set_string("CraftingManager.Keys.PurchaseIndividual.SuperRare.PromoTag", string.Empty);
		
		m_common_key_video_offer_active								= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Common.VideoOfferActive", false);
		m_event_key_video_offer_active								= NamedValueRegistry.Root.set_bool("CraftingManager.Keys.PurchaseIndividual.Event.VideoOfferActive", false);
	}
	
	public void Awake()
	{
		CraftingManager manager = CraftingManager.Instance;
		
		// Must run before the set_value calls below. Those index the dictionaries, which would
		// throw KeyNotFoundException if they were still empty.
		register_named_values();
		
		m_key_costs[PlayerResourceType.CraftingItemCommon].set_value(manager.PremiumCostCommon);
		m_key_costs[PlayerResourceType.CraftingItemUncommon].set_value(manager.PremiumCostUncommon);
		m_key_costs[PlayerResourceType.CraftingItemRare].set_value(manager.PremiumCostRare);
		m_key_costs[PlayerResourceType.CraftingItemSuperRare].set_value(manager.PremiumCostSuperRare);
		m_key_costs[PlayerResourceType.CraftingItemSpecialEvent].set_value(manager.PremiumCostEvent);
		
		m_key_iap_costs[PlayerResourceType.CraftingItemSpecialEvent].set_value(manager.IAPCostEvent);
		
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemCommon].set_value(manager.PremiumRewardCommon);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemUncommon].set_value(manager.PremiumRewardUncommon);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemRare].set_value(manager.PremiumRewardRare);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemSuperRare].set_value(manager.PremiumRewardSuperRare);
		m_key_premium_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent].set_value(manager.PremiumRewardEvent);
		
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemCommon].set_value(manager.VideoRewardCommon);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemUncommon].set_value(manager.VideoRewardUncommon);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemRare].set_value(manager.VideoRewardRare);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemSuperRare].set_value(manager.VideoRewardSuperRare);
		m_key_video_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent].set_value(manager.VideoRewardEvent);
		
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemCommon].set_value(manager.IAPRewardCommon);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemUncommon].set_value(manager.IAPRewardUncommon);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemRare].set_value(manager.IAPRewardRare);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSuperRare].set_value(manager.IAPRewardSuperRare);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent].set_value(manager.IAPRewardEvent);
		
		m_key_iap_offer_names[PlayerResourceType.CraftingItemCommon] = manager.IAPOfferNameCommon;
		m_key_iap_offer_names[PlayerResourceType.CraftingItemUncommon] = manager.IAPOfferNameUncommon;
		m_key_iap_offer_names[PlayerResourceType.CraftingItemRare] = manager.IAPOfferNameRare;
		m_key_iap_offer_names[PlayerResourceType.CraftingItemSuperRare] = manager.IAPOfferNameSuperRare;
		m_key_iap_offer_names[PlayerResourceType.CraftingItemSpecialEvent] = manager.IAPOfferNameEvent;
		
		// Promo tags come from A/B variables rather than CraftingManager.
		NamedValueString val = m_key_promo_tag[PlayerResourceType.CraftingItemCommon];
		val.set_value(ABVariables.CRAFTING_KEYPURCHASE_COMMON_PROMOTAG.Value);
		val = m_key_promo_tag[PlayerResourceType.CraftingItemUncommon];
		val.set_value(ABVariables.CRAFTING_KEYPURCHASE_UNCOMMON_PROMOTAG.Value);
		val = m_key_promo_tag[PlayerResourceType.CraftingItemRare];
		val.set_value(ABVariables.CRAFTING_KEYPURCHASE_RARE_PROMOTAG.Value);
		val = m_key_promo_tag[PlayerResourceType.CraftingItemSuperRare];
		val.set_value(ABVariables.CRAFTING_KEYPURCHASE_SUPERRARE_PROMOTAG.Value);
		
		m_common_key_video_offer_active.set_value( IsVideoAvailable);
		m_event_key_video_offer_active.set_value( IsEventVideoAvailable );
		
		// Callbacks are registered only after every named value is filled, so a handler never
		// reads placeholder costs.
		register_callbacks();
		
		// These are static events, subscribed once per Awake.
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		
		IncentiveRewardCommonKeys.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardCommonKeys.on_video_failed_event += on_video_failed_listener;
		
		IncentiveRewardCraftingScreenEventKey.on_video_complete_event += on_event_video_complete_listener;
		IncentiveRewardCraftingScreenEventKey.on_video_failed_event += on_event_video_failed_listener;
		
		// The update listener is subscribed only while IAP is still uninitialized. Otherwise the
		// IAP values read above are the only ones this component uses.
		if (!IAPManager.Instance.Initialized)
		{
			CraftingManager.on_iap_info_updated_event += on_iap_info_updated_listener;
		}
	}
	
	/// <summary>
	/// Unity runs Awake before OnEnable, so the dictionaries are filled by now. Re-reading here
	/// updates the panel each time it is shown again.
	/// </summary>
	public void OnEnable()
	{
		refresh_affordable();
		m_common_key_video_offer_active.set_value( IsVideoAvailable);
		m_event_key_video_offer_active.set_value( IsEventVideoAvailable );
	}
	
	public void on_player_resource_changed_listener(PlayerResourceType resource_type, int dollars, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// Only premium currency affects affordability, so other resource changes skip the refresh.
		if (resource_type == PlayerResourceType.PremiumCurrency)
		{
			refresh_affordable();
		}
		
		// Any IAP grant of one of the five key types shows a message. Example: delta 10 of an
		// event key named K shows "+10 Ks!". The plural is formed by appending "s" to the event
		// key name.
		if (change_type == PlayerResourceChangeType.InAppPurchase)
		{
			if (resource_type == PlayerResourceType.CraftingItemCommon || resource_type == PlayerResourceType.CraftingItemUncommon ||
				resource_type == PlayerResourceType.CraftingItemRare || resource_type == PlayerResourceType.CraftingItemSuperRare ||
				resource_type == PlayerResourceType.CraftingItemSpecialEvent)
			{
				string name;
				if (resource_type == PlayerResourceType.CraftingItemSpecialEvent && CraftingEventManager.Instance.CurrentCraftingEventContent != null)
				{
					name = CraftingEventManager.Instance.CurrentCraftingEventContent.CraftingEventKeyName + "s";
				}
				else
				{
					name = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_name_plural(resource_type);
				}
				
				StatusMessage.show_message(string.Format("+{0} {1}!", delta, name), KEYS_ADDED_MESSAGE_DURATION, false, false);
			}
		}
	}
	
	/// <summary>
	/// Compares the premium balance against each cost. Example: with a balance of 50, a common cost
	/// of 40 and a rare cost of 60, common is true and rare is false. It also re-reads the event
	/// IAP price.
	/// </summary>
	private void refresh_affordable() 
	{
		CraftingManager craftingManager = CraftingManager.Instance;
		int premiumCurrency = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency);
		
		m_key_is_affordable[PlayerResourceType.CraftingItemCommon].set_value( premiumCurrency >= craftingManager.PremiumCostCommon );
		m_key_is_affordable[PlayerResourceType.CraftingItemUncommon].set_value( premiumCurrency >= craftingManager.PremiumCostUncommon );
		m_key_is_affordable[PlayerResourceType.CraftingItemRare].set_value( premiumCurrency >= craftingManager.PremiumCostRare );
		m_key_is_affordable[PlayerResourceType.CraftingItemSuperRare].set_value( premiumCurrency >= craftingManager.PremiumCostSuperRare );
		m_key_is_affordable[PlayerResourceType.CraftingItemSpecialEvent].set_value( premiumCurrency >= craftingManager.PremiumCostEvent );
		
		m_key_iap_costs[PlayerResourceType.CraftingItemSpecialEvent].set_value(craftingManager.IAPCostEvent);
	}
	
	private void on_purchase_keys_receiver(int index, GameObject flyoff_origin)
	{
		// The callback index must be the numeric value of a PlayerResourceType.
		PlayerResourceType resource_type = (PlayerResourceType)index;
		
		// Super-rare keys cannot be bought until they are unlocked.
		if (resource_type == PlayerResourceType.CraftingItemSuperRare && !CraftingManager.Instance.SuperRareUnlocked)
		{
			return;
		}
		
		NamedValueInt cost = null;
		// Types without a cost entry, meaning anything but the five key types, are ignored
		// silently.
		if (!m_key_costs.TryGetValue(resource_type, out cost))
		{
			return;
		}
		
		NamedValueInt reward_amount = null;
		if (!m_key_premium_reward_amounts.TryGetValue(resource_type, out reward_amount))
		{
			return;
		}
		
		// When the balance is short, this opens the not-enough-currency dialog with the needed
		// amount and deducts nothing.
		if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost.get_value()))
		{
			NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "PurchaseCraftingKeys", cost.get_value(), true);
			return;
		}
		
		// Currency is deducted before keys are granted. The key type's enum name is passed as the
		// metrics id.
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, cost.get_value(),
			PlayerResourceChangeType.CraftingKeyPurchase, null, resource_type.ToString());
		give_keys(resource_type, reward_amount.get_value(), flyoff_origin);
	}
	
	/// <summary>
	/// Grants no keys itself. It only starts the purchase on the named offer, and quits if the name
	/// or the offer is missing.
	/// </summary>
	private void iap_purchase_keys_receiver(int index, GameObject flyoff_origin)
	{
		PlayerResourceType resource_type = (PlayerResourceType)index;
		
		string iap_offer_name = null;
		if (!m_key_iap_offer_names.TryGetValue(resource_type, out iap_offer_name) || String.IsNullOrEmpty(iap_offer_name))
		{
			return;
		}
		
		IAPOffer offer = IAPManager.Instance.get_offer_by_name(iap_offer_name);
		if (offer == null)
		{
			return;
		}
		
		offer.purchase(null, null);
	}
	
	/// <summary>
	/// Adds the keys, plays the sell sound and shows the flyoff. flyoff_origin's transform is read,
	/// so the origin must be non-null.
	/// </summary>
	private void give_keys(PlayerResourceType key_type, int amount, GameObject flyoff_origin)
	{
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(key_type, amount, PlayerResourceChangeType.CraftingKeyPurchase, null, null);
		
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell, 0f, 0.5f);
		
		trigger_flyoff(flyoff_origin.transform, amount);
	}

	/// <summary>
	/// Shows "+amount" at the origin, shifted by m_flyoff_offset.
	/// </summary>
	private void trigger_flyoff(Transform origin, int amount)
	{
		Choreography.Options flyoffOptions = new Choreography.Options
		{
			ChoreographyOrigin = origin,
			ChoreographyOriginOffset = m_flyoff_offset,
			Text = String.Format("+{0}", amount)
		};
		MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(m_flyoff_resource_id, flyoffOptions);
	}

	
	private void on_watch_video_receiver(int index_in, GameObject flyoff_origin)
	{
		// When offline, this shows the failed-video dialog and a status message, and stores no
		// origin.
		if(!NetworkStateManager.isConnected)
		{
			on_video_failed_listener();
			StatusMessage.show_message("Internet Connection Required", 3, false, false);
			return;
		}
		
		// Stored before the video starts, because the reward is granted later in a completion
		// listener.
		m_video_flyoff_source = flyoff_origin;
		
		PlayerResourceType type = (PlayerResourceType)index_in;
		
		// Only common and event keys have video placements. Any other index stores the origin but
		// shows nothing.
		if (type == PlayerResourceType.CraftingItemCommon)
		{
			IncentiveManager.Instance.show_incentivized(IncentVideoPlacement.CraftingScreen, IncentiveRewardType.CommonKeys);
		}
		else if (type == PlayerResourceType.CraftingItemSpecialEvent)
		{
			IncentiveManager.Instance.show_incentivized(IncentVideoPlacement.CraftingScreenEvent, IncentiveRewardType.CraftingScreenEventKey);
		}
	}
	
	/// <summary>
	/// Grants the configured common-key video reward, then re-evaluates both offer flags.
	/// </summary>
	private void on_video_complete_listener()
	{
		int amount = m_key_video_reward_amounts[PlayerResourceType.CraftingItemCommon].get_value();
		give_keys(PlayerResourceType.CraftingItemCommon, amount, m_video_flyoff_source);
		m_common_key_video_offer_active.set_value( IsVideoAvailable );
		m_event_key_video_offer_active.set_value( IsEventVideoAvailable );
	}
	
	private void on_video_failed_listener()
	{
		DialogManager.Instance.open_from_id(m_video_failed_dialog);
	}
	
	/// <summary>
	/// Same as on_video_complete_listener, but grants the event-key video reward.
	/// </summary>
	private void on_event_video_complete_listener()
	{
		int amount = m_key_video_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent].get_value();
		give_keys(PlayerResourceType.CraftingItemSpecialEvent, amount, m_video_flyoff_source);
		m_common_key_video_offer_active.set_value( IsVideoAvailable );
		m_event_key_video_offer_active.set_value( IsEventVideoAvailable );
	}
	
	private void on_event_video_failed_listener()
	{
		DialogManager.Instance.open_from_id(m_video_failed_dialog);
	}
	
	/// <summary>
	/// Re-reads the event IAP price and every IAP reward amount once IAP info arrives. Offer names
	/// are not re-read.
	/// </summary>
	private void on_iap_info_updated_listener()
	{
		CraftingManager crateManager = CraftingManager.Instance;
		
		m_key_iap_costs[PlayerResourceType.CraftingItemSpecialEvent].set_value(crateManager.IAPCostEvent);
		
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemCommon].set_value(crateManager.IAPRewardCommon);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemUncommon].set_value(crateManager.IAPRewardUncommon);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemRare].set_value(crateManager.IAPRewardRare);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSuperRare].set_value(crateManager.IAPRewardSuperRare);
		m_key_iap_reward_amounts[PlayerResourceType.CraftingItemSpecialEvent].set_value(crateManager.IAPRewardEvent);
	}
}
