/*
 * Runs the prize-line screen state and its dialogs. It stores each value that bound UI reads as a
 * named value in the root registry, and registers them in Awake so the properties work before
 * anything else calls in. init must then be called to subscribe the event listeners, and OnDestroy
 * removes them. A tier gain, reported by one of two listeners depending on
 * PrizeLineRefactorEnabled, starts a timed coroutine that opens the prizes screen, may show a
 * popup and plays a sound. Received trinkets and treasures share one counter that keeps the
 * prize-button particle flag on until the last timer has run out.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CollectionsManagerUI : MonoBehaviourSingleton<CollectionsManagerUI>, INamedValueProvider
{
	[SerializeField] private GameObject m_unlock_tier_popup_dialog;
	[SerializeField] private GameObject m_upgrade_prize_tier_dialog;
	[SerializeField] private GameObject m_new_prize_line_added_dialog_prefab;

	private const float MAX_DELTA_Y_FOR_BUTTON_PRESS                    = 11f;
	/// <summary>
	/// The _IPHONE delays are used when Platforms.platform is ios_tablet_hd and the _DEFAULT ones
	/// otherwise. With the default set, the unlocking sequence waits 0.45+0.35+0.25+0.25+0.4 = 1.7
	/// s in total; with the other set it waits 1.75+1.25+1.13+2.15+0.4 = 6.68 s.
	/// </summary>
	private const float REWARD_UNLOCK_DELAY_DEFAULT                     = 0.45f;
	private const float REWARD_UNLOCK_DELAY_IPHONE                      = 1.75f;
	private const float REWARD_UNLOCKED_POPUP_DELAY_DEFAULT             = 0.35f;
	private const float REWARD_UNLOCKED_POPUP_DELAY_IPHONE              = 1.25f;
	private const float REWARD_UNLOCKED_SOUND_FX_DELAY_DEFAULT          = 0.25f;
	private const float REWARD_UNLOCKED_SOUND_FX_DELAY_IPHONE           = 1.13f;
	private const float REWARD_UNLOCKED_TIER_SWITCH_DELAY_DEFAULT       = 0.25f;
	private const float REWARD_UNLOCKED_TIER_SWITCH_DELAY_IPHONE        = 2.15f;
	private const float REWARD_UNLOCKED_FINAL_DELAY                     = 0.4f;
	/// <summary>
	/// These are how long the particle flag is held per received item: 2 s for a trinket, 3 s for a
	/// treasure.
	/// </summary>
	private const float TRINKET_RECEIVED_PRIZE_BUTTON_PARTICLES_DURATION= 2f;
	private const float TREASURE_RECEIVED_PRIZE_BUTTON_PARTICLES_DURATION= 3f;
	private const float SELECTED_LOCK_BOX_Z_OFFSET						= 0.001f;
	/// <summary>
	/// Compared against TimeSpan.TotalDays, so a gap of 5.9 days since the last saved popup time
	/// still suppresses the popup, and 6.0 days allows it.
	/// </summary>
	private const double TIER_POPUP_COOLDOWN_DAYS						= 6;
	private const string TIER_GAINED_POPUP = "PrizeLineTierGained";

	/// <summary>
	/// Counts particle timers still running. Each coroutine increments it on start and decrements
	/// it when its wait ends, and only the one that brings it to zero clears the flag. Example: a
	/// trinket at t=0 and a treasure at t=1 leave the count at 1 when the trinket ends at t=2, so
	/// the particles stay on until t=4.
	/// </summary>
	private int m_prizes_received_queue = 0;

	/// <summary>
	/// Set by show_unlock_tiers_popup as soon as the collection is non-null, even if no dialog ends
	/// up opening.
	/// </summary>
	public string SelectedPrizelineIdentifier { get; set; }

	/// <summary>
	/// These are the four display slots filled by set_item_display_prefabs from prize display
	/// prefab indexes 0 to 3.
	/// </summary>
	private NamedValueObject m_prize_one = null;
	private NamedValueObject m_prize_two = null;
	private NamedValueObject m_prize_three = null;
	private NamedValueObject m_prize_four = null;
	
	/// <summary>
	/// The static named values are reassigned on every register_named_values call, so the static
	/// properties use whichever instance registered last. Reading them before any registration
	/// dereferences null.
	/// </summary>
	private static NamedValueBool m_prize_button_particles_active = null;
	public static bool PrizeButtonParticlesActive
	{
		get { return m_prize_button_particles_active.get_value(); }
		set { m_prize_button_particles_active.set_value(value); }
	}

	private static NamedValueBool m_reward_unlocked_popup_active = null;
	public static bool RewardUnlockedPopupActive
	{
		get { return m_reward_unlocked_popup_active.get_value();  }
		set { m_reward_unlocked_popup_active.set_value(value); }
	}

	private static NamedValueString m_reward_unlocked_popup_text = null;
	public static string RewardUnlockedPopupText
	{
		get { return m_reward_unlocked_popup_text.get_value(); }
		set { m_reward_unlocked_popup_text.set_value(value); }
	}

	/// <summary>
	/// This is a plain static flag, not a registry value. When it is true, the unlocking coroutine
	/// skips opening the prizes screen but still runs its popup and sound steps.
	/// </summary>
	private static bool s_ignore_player_redirects = false;
	public static bool IgnorePlayerRedirects
	{
		get{return s_ignore_player_redirects; }
		set{s_ignore_player_redirects = value; }
	}

	private NamedValueBool m_show_info_box = null;
	public bool ShowInfoBox
	{
		get { return m_show_info_box.get_value(); }
		// The value is stored first, and only when PrizeLineRefactorEnabled is on does the ad
		// banner toggle: showing the info box hides the banner and hiding the box brings the
		// banner back. Without the flag the banner is left alone.
		set
		{ 
			m_show_info_box.set_value(value);
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
			{
				if (value)
				{
					AdSystemCoinDozer.Instance.disable_banner();
				}
				else
				{
					AdSystemCoinDozer.Instance.enable_banner();
				}
			}
		}
	}
	
	private NamedValueBool m_is_prize_selected = null;
	public bool IsPrizeSelected
	{
		get { return m_is_prize_selected.get_value(); }
		set { m_is_prize_selected.set_value(value); }
	}

	private NamedValueBool m_is_tier_selected = null;
	public bool IsTierSelected
	{
		get { return m_is_tier_selected.get_value(); }
		set { m_is_tier_selected.set_value(value); }
	}

	/// <summary>
	/// The setter is private, and within this class only show_unlock_tiers_popup writes the cost,
	/// affordability and bonus text values.
	/// </summary>
	private NamedValueInt m_upgrade_tier_cost = null;
	public int UpgradeTierCost
	{
		get { return m_upgrade_tier_cost.get_value(); }
		private set { m_upgrade_tier_cost.set_value(value); }
	}

	private NamedValueBool m_can_afford_tier_upgrade = null;
	public bool CanAffordTierUpgrade
	{
		get { return m_can_afford_tier_upgrade.get_value(); }
		private set { m_can_afford_tier_upgrade.set_value(value); }
	}

	private NamedValueString m_bonus_text = null;
	public string BonusText
	{
		get { return m_bonus_text.get_value(); }
		private set { m_bonus_text.set_value(value); }
	}

	private NamedValueString m_prize_name_text = null;
	public string PrizeName
	{
		get { return m_prize_name_text.get_value(); }
		set { m_prize_name_text.set_value(value); }
	}

	private NamedValueInt m_prize_tier = null;
	public int PrizeTier
	{
		get { return m_prize_tier.get_value(); }
		set { m_prize_tier.set_value(value); }
	}

	private NamedValueBool m_prize_box_offer_active = null;
	public bool IsPrizeBoxOfferActive
	{
		get { return m_prize_box_offer_active.get_value(); }
		set { m_prize_box_offer_active.set_value(value); }
	}

	private NamedValueBool m_prize_box_offer_purchased = null;
	public bool IsPrizeBoxOfferPurchased
	{
		get { return m_prize_box_offer_purchased.get_value();}
		set { m_prize_box_offer_purchased.set_value(value);}
	}

	private NamedValueBool m_prize_box_show_video_offer = null;
	public bool IsPrizeBoxVideoOfferActive
	{
		get {return m_prize_box_show_video_offer.get_value();}
		set { m_prize_box_show_video_offer.set_value(value);}
	}

	private NamedValueBool m_menu_screen_new_badge_active = null;
	public bool IsMenuScreenNewBadgeActive
	{
		get {return m_menu_screen_new_badge_active.get_value();}
		set {m_menu_screen_new_badge_active.set_value(value);}
	}

	private NamedValueString m_unlocked_prize_name = null;
	public string UnlockedPrizeName
	{
		get { return m_unlocked_prize_name.get_value(); }
		set { m_unlocked_prize_name.set_value(value); }
	}

	private NamedValueObject m_unlocked_prize_object = null;
	public GameObject UnlockedPrizeObject
	{
		get { return m_unlocked_prize_object.get_value(); }
		set { m_unlocked_prize_object.set_value(value); }
	}

	/// <summary>
	/// Raised when a tier-upgrade dialog opened in the refactor flow is destroyed.
	/// </summary>
	public static Action on_upgrade_tier_dialog_closed_event = null;

	/// <summary>
	/// True when at least one collection has FeaturedNewPrizeLineDialogEnabled. This is the same
	/// search try_show_new_prizeline_dialog uses to pick the collection it shows.
	/// </summary>
	public bool IsNewPrizeLineAvailable
	{
		get
		{
			Collection collection = Array.Find(
				MonoBehaviourSingleton<CollectionsManager>.Instance.Collections,
				(Collection x) => x.FeaturedNewPrizeLineDialogEnabled);

			return (collection != null);
		}
	}

	private void Awake()
	{
		// The singleton is assigned before registration so other code can reach the instance, and
		// the registered values, from Awake onward.
		MonoBehaviourSingleton<CollectionsManagerUI>.Instance = this;
		this.register_named_values();
	}

	private void OnDestroy()
	{
		// All five handlers are removed even though init subscribes only one of the two tier
		// listeners; removing a delegate that was never added leaves a C# event unchanged.
		Collection.on_tier_upgrade_eligible_event -= on_tier_upgrade_eligible_listener;
		Collection.on_prize_bonus_level_changed_event -= on_prize_bonus_level_changed_listener;
		CollectionsManager.on_trinket_received_event -= on_trinket_received_listener;
		KompuGacha.on_treasure_collected_event -= on_treasure_received_listener;
		
		MachineProxy.on_post_machine_set_event -= on_post_machine_set_listener;
	}


	/// <summary>
	/// Each value is created under a fixed registry key with its default. Bound UI must use these
	/// exact strings, which mix the "CollectionsManagerUI." and "CollectionManagerUI." prefixes and
	/// store CanAffordTierUpgrade under "CanAffordUpgradeTier".
	/// </summary>
	public void register_named_values()
	{
		m_prize_button_particles_active = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.PrizeButtonParticlesActive", false);
		m_reward_unlocked_popup_active = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.RewardUnlockedPopupActive", false);
		m_reward_unlocked_popup_text = NamedValueRegistry.Root.set_string("CollectionsManagerUI.RewardUnlockedPopupText", string.Empty);
		m_show_info_box = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.ShowInfoBox", false);
		m_is_prize_selected = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.IsPrizeSelected", false);
		m_is_tier_selected = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.IsTierSelected", false);
		m_upgrade_tier_cost = NamedValueRegistry.Root.set_int("CollectionsManagerUI.UpgradeTierCost", 0);
		m_can_afford_tier_upgrade = NamedValueRegistry.Root.set_bool("CollectionsManagerUI.CanAffordUpgradeTier", false);
		m_bonus_text = NamedValueRegistry.Root.set_string("CollectionsManagerUI.BonusText", string.Empty);
		m_prize_name_text = NamedValueRegistry.Root.set_string("CollectionManagerUI.PrizeName", string.Empty);		
		m_prize_tier = NamedValueRegistry.Root.set_int("CollectionManagerUI.PrizeTier", 0);
		m_prize_one = NamedValueRegistry.Root.set_object("CollectionManagerUI.PrizeOne", null);
		m_prize_two = NamedValueRegistry.Root.set_object("CollectionManagerUI.PrizeTwo", null);
		m_prize_three = NamedValueRegistry.Root.set_object("CollectionManagerUI.PrizeThree", null);
		m_prize_four = NamedValueRegistry.Root.set_object("CollectionManagerUI.PrizeFour", null);
		m_prize_box_offer_active = NamedValueRegistry.Root.set_bool("CollectionManagerUI.PrizeBoxOfferActive", false);
		m_prize_box_offer_purchased = NamedValueRegistry.Root.set_bool("CollectionManagerUI.PrizeBoxOfferPurchased", false);
		m_prize_box_show_video_offer = NamedValueRegistry.Root.set_bool("CollectionManagerUI.ShowPrizeBoxVideoOffer", false);
		m_menu_screen_new_badge_active = NamedValueRegistry.Root.set_bool("CollectionManagerUI.MenuScreenNewBadgeActive", false);
		m_unlocked_prize_name = NamedValueRegistry.Root.set_string("CollectionManagerUI.UnlockedPrizeName", string.Empty);
		m_unlocked_prize_object = NamedValueRegistry.Root.set_object("CollectionManagerUI.UnlockedPrizeObject", null);
	}


	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		// Exactly one tier-change path is subscribed, so a tier gain reaches
		// auto_open_prizescreen_on_tier_trigger once. Each call to init adds every handler again.
		if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
		{
			Collection.on_tier_upgrade_eligible_event += on_tier_upgrade_eligible_listener;
		}
		else
		{
			Collection.on_prize_bonus_level_changed_event += on_prize_bonus_level_changed_listener;
		}
		CollectionsManager.on_trinket_received_event 		+= on_trinket_received_listener;
		KompuGacha.on_treasure_collected_event 		+= on_treasure_received_listener;		
		
		MachineProxy.on_post_machine_set_event 		+= on_post_machine_set_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// The Conditional attribute strips calls to this method unless UNITY_EDITOR is defined. When
	/// it runs, it logs an error for each dialog prefab field left unassigned.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if(m_unlock_tier_popup_dialog == null)	 
		{
			Debug.LogError("m_unlock_tier_popup_dialog not hooked up!", this);
		}
		if(m_upgrade_prize_tier_dialog == null)
		{
			Debug.LogError("m_upgrade_prize_tier_dialog not hooked up!", this);
		}
	}


	private void on_trinket_received_listener()
	{
		StartCoroutine(trinket_received_coroutine());
	}


	private IEnumerator trinket_received_coroutine()
	{
		// The count is raised before the wait so that an overlapping treasure or trinket timer
		// sees it and does not turn the particles off early.
		m_prizes_received_queue++;
		PrizeButtonParticlesActive = true;
		yield return new WaitForSeconds(TRINKET_RECEIVED_PRIZE_BUTTON_PARTICLES_DURATION);
		--m_prizes_received_queue;
		if (m_prizes_received_queue <= 0)
		{
			PrizeButtonParticlesActive = false;
		}
	}

	private void on_post_machine_set_listener(Machine current_machine, string load_type)
	{
		// The first collection with ShowNewBadge that belongs to the new machine, or is marked
		// "Shared", decides the badge. It sets the badge to the refactor flag, so the badge stays
		// false in the older flow. If nothing matches, the badge is cleared. Both paths refresh
		// the menu badge afterwards.
		foreach (Collection collection in MonoBehaviourSingleton<CollectionsManager>.Instance.Collections)
		{
			if (collection.ShowNewBadge && (collection.MachineName == current_machine.Identifier || collection.MachineName == "Shared"))
			{
				IsMenuScreenNewBadgeActive = MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled;
				MonoBehaviourSingleton<MenuNotifications>.Instance.update_menu_new_badge();
				return;
			}
		}
		IsMenuScreenNewBadgeActive = false;
		MonoBehaviourSingleton<MenuNotifications>.Instance.update_menu_new_badge();
	}

	private void on_treasure_received_listener(KompuGacha.Treasure treasuer)
	{
		// The treasure argument is not used; every treasure gets the same 3 s particle burst.
		StartCoroutine(treasure_received_coroutine());
	}
	
	
	private IEnumerator treasure_received_coroutine()
	{
		m_prizes_received_queue++;
		PrizeButtonParticlesActive = true;
		yield return new WaitForSeconds(TREASURE_RECEIVED_PRIZE_BUTTON_PARTICLES_DURATION);
		--m_prizes_received_queue;
		if (m_prizes_received_queue <= 0)
		{
			PrizeButtonParticlesActive = false;
		}
	}


	public void show_popup_for_bonus_button_hit(Collection collection)
	{
		// The method stops when there is no collection, when a tier limit increase is available,
		// or within six days of the last saved popup time. Now is passed as the fallback date, so
		// if that fallback is what comes back, the elapsed time is about zero and the popup is
		// held back.
		if(collection == null) {return;}
		if (collection.is_tier_limit_increase_available()) { return; }
		//check to see if we need to show the popup
		DateTime date_value = TimeUtility.get_date_from_key("tier_popup_time", GCDateTime.Now);
		TimeSpan time_since_last_popup = GCDateTime.Now.Subtract(date_value);
		if(time_since_last_popup.TotalDays < TIER_POPUP_COOLDOWN_DAYS) { return; }

		show_unlock_tiers_popup(collection);
	}

	public void set_item_display_prefabs(Collection collection)
	{
		// The prize slots are filled by fixed index, so a collection's first four display prefabs
		// map one-to-one to PrizeOne through PrizeFour.
		m_prize_one.set_value(collection.get_prize_display_prefab(0));
		m_prize_two.set_value(collection.get_prize_display_prefab(1));
		m_prize_three.set_value(collection.get_prize_display_prefab(2));
		m_prize_four.set_value(collection.get_prize_display_prefab(3));
	}

	public void show_unlock_tiers_popup(Collection collection)
	{
		if(collection == null) { return; }

		SelectedPrizelineIdentifier = collection.PrizeLineIdentifier;
		
		// The named values are filled before the dialog opens so its bindings read this
		// collection's data. The popup time is saved at the end even when no DialogManager exists.
		// The refactor-flow return for a tier beyond the cost table skips that save.
		if(MonoBehaviourSingleton<DialogManager>.Instance != null)
		{
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
			{
				// In the refactor flow, the cost is taken from the requirements entry at the
				// collection's current tier. With 3 entries, tier 2 uses entry 2 and tier 3
				// returns without opening anything.
				if (collection.Tier >= MonoBehaviourSingleton<CollectionsManager>.Instance.TierRequirementsData.Length)
				{
					return;
				}
				UpgradeTierCost = MonoBehaviourSingleton<CollectionsManager>.Instance.TierRequirementsData[collection.Tier].PremiumUpgradeTierCost;
			}
			else
			{
				UpgradeTierCost = ABVariables.PREMIUM_CURRENCY_COST_PRIZE_LINE_TIER_UNLOCK.Value;
			}
			// Affordability compares premium currency with the cost, inclusive: 50 held against a
			// cost of 50 counts as affordable.
			CanAffordTierUpgrade = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency) >= UpgradeTierCost;
			BonusText = collection.CollectionDisplayInfo.base_bonus_text;
			PrizeName = collection.DisplayName;
			PrizeTier = collection.Tier;
			set_item_display_prefabs(collection);

			GameObject prefab = m_unlock_tier_popup_dialog;
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
			{
				prefab = m_upgrade_prize_tier_dialog;
			}
			GameObject dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_prefab(prefab, new Dictionary<DialogParamType, object>
			{
				{ DialogParamType.PrizeCollectionName, collection.PrizeLineIdentifier }
			});
	
			if (MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
			{
				// Only the refactor dialog is hooked, so on_upgrade_tier_dialog_closed_event fires
				// only for that prefab.
				dialog.GetComponent<DialogBase>().on_destroy_event += on_upgrade_dialog_destroyed_listener;
			}
			
			// The upgrade UI component is optional on the opened dialog. When present, it is reset
			// to the collection's current tier.
			PrizeTierUpgradeUI ui = dialog.GetComponent<PrizeTierUpgradeUI>();
			if(ui != null)
			{
				ui.reset(collection.Tier);
			}
		}

		//record the time so we know when we open it next time
		TimeUtility.save_date_with_key("tier_popup_time", GCDateTime.Now);
	}

	private void on_upgrade_dialog_destroyed_listener(DialogBase dialog)
	{
		// The null check lets the dialog close cleanly when nothing has subscribed to the static
		// action.
		if (on_upgrade_tier_dialog_closed_event != null)
		{
			on_upgrade_tier_dialog_closed_event();
		}
	}

	public bool try_show_new_prizeline_dialog()
	{
		// Only the first flagged collection is used; any later flagged collections are not shown
		// by this call.
		Collection collection = Array.Find(
			MonoBehaviourSingleton<CollectionsManager>.Instance.Collections,
			(Collection x) => x.FeaturedNewPrizeLineDialogEnabled);

		if (collection == null)
		{
			return false;
		}

		// False is returned without opening anything when no prefab is assigned, so the caller can
		// move on to other dialogs.
		if (m_new_prize_line_added_dialog_prefab == null)
		{
			return false;
		}

		// The collection's first item prefab is passed as the display object, and the prize line
		// itself is handed to the dialog after it opens.
		var data = new Dictionary<DialogParamType, object>
		{
			{ DialogParamType.DisplayObjectPrefab, collection.ItemPrefabs[0].gameObject}
		};

		FeaturedNewPrizeLineDialog dialog = MonoBehaviourSingleton<DialogManager>.Instance
			.open_from_prefab(
				m_new_prize_line_added_dialog_prefab,
				data)
			.GetComponent<FeaturedNewPrizeLineDialog>();
			
		dialog.set_prize_line(collection);

		return true;
	}

	private void on_tier_upgrade_eligible_listener(string prize_line_name, int current_tier)
	{
		auto_open_prizescreen_on_tier_trigger(prize_line_name, current_tier);
	}

	/// <summary>
	/// An unknown identifier does nothing. Otherwise CollectionToSeek is set before the coroutine
	/// starts, so it is already in place by the time the prizes screen opens, and the coroutine
	/// gets the reached tier and the collection's TierLimit.
	/// </summary>
	private void auto_open_prizescreen_on_tier_trigger(string prize_line_name, int current_tier)
	{
		Collection collectionData = MonoBehaviourSingleton<CollectionsManager>.Instance.find_collection_by_identifier(prize_line_name);
		if (collectionData != null)
		{
			CollectionsManagerDialog.CollectionToSeek = prize_line_name;
			StartCoroutine(unlocking_display_coroutine(current_tier, collectionData.TierLimit));
		}
	}

	private void on_prize_bonus_level_changed_listener(string prize_line_name, int tier_before, int tier_now)
	{
		// Only rises count in the older flow: a change from 1 to 2 starts the sequence with tier
		// 2, while 2 to 2 or 3 to 1 is ignored.
		if(tier_before < tier_now)
		{
			auto_open_prizescreen_on_tier_trigger(prize_line_name, tier_now);
		}
	}

	private IEnumerator unlocking_display_coroutine(int tier, int tier_limit)
	{
		if(Platforms.platform == Platform.ios_tablet_hd)
		{
			yield return new WaitForSeconds(REWARD_UNLOCK_DELAY_IPHONE);
		}
		else
		{
			yield return new WaitForSeconds(REWARD_UNLOCK_DELAY_DEFAULT);
		}
		
		// The prizes screen opens only when redirects are not ignored and no mini game,
		// scratch-off or seasonal reward game is showing. Later steps run whether or not it
		// opened.
		if (!IgnorePlayerRedirects && !MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing
			&& !ScratchOffManager.IsGameShowing && !SeasonalContentManager.Instance.IsRewardMiniGameActive)
        {
			MonoBehaviourSingleton<Menus>.Instance.open_prizes_screen();
        }

		if(Platforms.platform == Platform.ios_tablet_hd)
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_POPUP_DELAY_IPHONE);
		}
		else
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_POPUP_DELAY_DEFAULT);
		}
		
		if (!MonoBehaviourSingleton<CollectionsManager>.Instance.PrizeLineRefactorEnabled)
		{
			// The text is set before the popup is requested so the popup reads the new value; tier
			// 2 of limit 5 gives "Tier 2 of 5 unlocked!". The refactor flow skips the popup and
			// relies on its own dialog.
			RewardUnlockedPopupText = "Tier " + tier + " of " + tier_limit + " unlocked!";
			MonoBehaviourSingleton<PopupManager>.Instance.request_popup(false, PopupManager.PopupLocations.Center, TIER_GAINED_POPUP, "Generic");
		}

		if(Platforms.platform == Platform.ios_tablet_hd)
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_SOUND_FX_DELAY_IPHONE);
		}
		else
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_SOUND_FX_DELAY_DEFAULT);
		}

		// The sound plays after the screen and popup delays, so it lands once the prizes screen is
		// already on display.
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CollectionUnlocked);

		if(Platforms.platform == Platform.ios_tablet_hd)
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_TIER_SWITCH_DELAY_IPHONE);
		}
		else
		{
			yield return new WaitForSeconds(REWARD_UNLOCKED_TIER_SWITCH_DELAY_DEFAULT);
		}

		yield return new WaitForSeconds(REWARD_UNLOCKED_FINAL_DELAY);
	}
}
