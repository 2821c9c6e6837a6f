/*
 * Keeps the crafting event's UI-bound named values in step with the current event content, and
 * reacts to phase changes, resource changes, key pickups and chest purchases. Assigning
 * CurrentCraftingEventContent, which get_event_content does from a bundle definition, pushes the
 * content's names, sprites and tier progress into the named values;
 * update_key_requirements_visuals then refreshes the per-key slots. Entering Claim converts
 * special event keys and adds reward chests, and process_event_over removes leftover special keys,
 * clears purchases and resets both tutorial flags. A special event chest purchase sets
 * ChestPurchaseBusy, and the claim flyoff, its dismissal delays and the grand prize dialog clear
 * it. Tutorial progress, the last theme, the open-chest prerequisite and per-group grand prize
 * unlocks persist through save keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Com.JalteRio.EMEffect;

/// <summary>
/// Controls behavior related to the crafting event.
///
/// The UI of this event is found in CraftingScreen.prefab ->
/// Core/HUD/LeftBottom.prefab.
/// </summary>
public class CraftingEventManager : EventContentManager
{
	/// <summary>
	/// Holds the last theme as an int: save() writes (int)AssetBundle and load() reads it back with
	/// -1 as the default.
	/// </summary>
	private const string CRAFTING_EVENT_CONTENT_LAST_THEME_SAVE_KEY = "CraftingEventContent.LastTheme";
	/// <summary>
	/// HasShownEventTutorial reads this flag. It is set true when event-start prompt 02 is
	/// dismissed, and reset to false at event over, on entering Claim, and when stale content is
	/// found on field load.
	/// </summary>
	private const string CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY = "CraftingEventContentBase.ButtonTutorialEventOverStarted";
	/// <summary>
	/// Set true when the event-over prompt is dismissed and reset to false in the same places as
	/// the event-start flag, so each new event shows its over tutorial again.
	/// </summary>
	private const string CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY = "CraftingEventContentBase.ButtonTutorialEventOverShown";
	/// <summary>
	/// Formatted with the content's GrandPrizeIdentifier. The key is written the first time the
	/// grand prize earned dialog opens, so that dialog appears at most once per identifier.
	/// </summary>
	private const string CRAFTING_EVENT_GRAND_PRIZE_EARNED_SHOWN_SAVE_KEY = "CraftingEvent.{0}.GrandPrizeEarnedShown";
	/// <summary>
	/// Set true once a crafting chest has been claimed, or at init when chests were already
	/// collected. IsUnlocked requires it in addition to the base unlock.
	/// </summary>
	public const string CRAFTING_EVENT_OPEN_CHEST_PREREQUISITE_MET_KEY = "CraftingEvent.OpenChestPrerequisiteMet";
	/// <summary>
	/// Prefixed with the content's EventIdentifier, so the started notification is sent once per
	/// event rather than once overall.
	/// </summary>
	private const string CRAFTING_EVENT_STARTED_SENT_SAVE_KEY = "CraftingEvent.StartedSent";

	// NOTE: This is bad, but easiest way to reference the correct prefab files...
	/// <summary>
	/// String path that relatively finds the crafting event bundle definitions in the project without referencing them from some other
	/// </summary>
	private const string CRAFTING_EVENT_BUNDLE_DEFINITION_PATH = "Assets/DLC/BundleDefinitions/{0}.prefab";

	/// <summary>
	/// Formatted with a group id. It persists the grand prize unlock flag that
	/// is_crafting_event_grand_prize_unlocked reads and set_crafting_event_grand_prize_unlock
	/// writes.
	/// </summary>
	private const string CRAFTING_EVENT_GRAND_PRIZE_UNLOCK_FORMAT_KEY = "CraftingEvent.{0}.Unlocked";

	public static event Action on_availability_updated_event;
	/// <summary>
	/// Raised at the end of every update_phase call, after the Claim handling has run.
	/// </summary>
	public static event Action on_phase_changed_event;
	/// <summary>
	/// Arguments are the theme type name, a view-rewards button name (passed as an empty string
	/// here) and the number of prizes collected.
	/// </summary>
	public static event Action<string, string, int> on_event_over_event;
	/// <summary>
	/// Carries the theme type name. It is raised only when the per-event started save key is not
	/// yet set.
	/// </summary>
	public static event Action<string> on_event_started_event;
	/// <summary>
	/// Raised only when ChestPurchaseBusy goes from true to false, not on every assignment of
	/// false.
	/// </summary>
	public static event Action on_chest_purchase_no_longer_busy;

	/// <summary>
	/// Backing holder for Instance. The getter recreates it if it is ever null.
	/// </summary>
	private static SingletonObject<CraftingEventManager> s_singleton_object = new SingletonObject<CraftingEventManager>();

	[SerializeField]
	private ResourceID m_crafting_event_content_preview_dialog;
	[SerializeField]
	private ResourceID m_crafting_event_grand_prize_earned_dialog;

	[SerializeField]
	private ResourceLoader m_frost_coin_bundle_definition_resource_loader;

	/// <summary>
	/// Prompts 00 to 03 are queued together on event start. Each dismissal callback shows the next
	/// prompt, and 03 waits for the crafting screen to close.
	/// </summary>
	[SerializeField]
	protected TutorialPrompt m_event_content_tutorial_prompt_00;
	[SerializeField]
	protected TutorialPrompt m_event_content_tutorial_prompt_01;
	[SerializeField]
	protected TutorialPrompt m_event_content_tutorial_prompt_02;
	[SerializeField]
	protected TutorialPrompt m_event_content_tutorial_prompt_03;

	[SerializeField]
	protected TutorialPrompt m_event_over_tutorial_prompt_00;

	/// <summary>
	/// Flyoff shown from the collection bin to a key HUD slot when a needed key is picked up.
	/// </summary>
	[SerializeField]
	protected ResourceID m_crafting_key_flyoff;
	/// <summary>
	/// Flyoff from the crafting screen chest to the progress bar when crafting event rewards are
	/// claimed.
	/// </summary>
	[SerializeField]
	private ResourceID m_crafting_chest_flyoff;

	[SerializeField]
	private UIAtlas m_generic_key_atlas;

	/// <summary>
	/// Particle prefab taken from the FX pool and played on the key HUD slot when a key flyoff
	/// ends.
	/// </summary>
	[SerializeField]
	private GameObject m_key_collected_fx;

	/// <summary>
	/// The named values below are created in register_named_values under "CraftingEvent.*" names,
	/// and the UI binds to them.
	/// </summary>
	private NamedValueBool m_crafting_event_active_or_claimable;
	private NamedValueBool m_crafting_event_visible;
	private NamedValueString m_crafting_event_name;
	private NamedValueString m_crafting_event_key_name;
	private NamedValueString m_crafting_event_key_sprite_name;
	private NamedValueString m_crafting_event_key_sprite_ui_name;
	private NamedValueString m_crafting_event_chest_name;
	private NamedValueString m_crafting_event_chest_sprite_name;
	private NamedValueObject m_crafting_event_chest_object;
	private NamedValueString m_crafting_event_reward_name;
	private NamedValueString m_crafting_event_reward_sprite_name;
	private NamedValueObject m_crafting_event_atlas;
	private NamedValueBool m_crafting_event_ftue_active;
	private NamedValueBool m_crafting_event_can_purchase_chest;
	private NamedValueFloat m_crafting_event_grand_prize_progress;
	private NamedValueFloat m_crafting_event_grand_prize_requirement;
	private NamedValueString m_crafting_event_hud_animation;
	private NamedValueBool m_crafting_event_grand_prize_earned;
	private NamedValueObject m_crafting_event_chest_flyoff_effect;
	private NamedValueBool m_crafting_event_chest_purchase_busy;
	private NamedValueBool m_crafting_event_turn_on_chest_ready;
	private NamedValueBool m_crafting_event_key_flash_enabled;

	/// <summary>
	/// Each array holds CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT entries, and the index is the key
	/// cost slot of the current tier.
	/// </summary>
	private NamedValueString[] m_crafting_event_key_cost_progress;
	private NamedValueString[] m_crafting_event_key_cost_sprite_name;
	private NamedValueBool[] m_crafting_event_key_cost_complete;
	private NamedValueBool[] m_crafting_event_key_cost_unlocked;
	private NamedValueString[] m_crafting_event_key_hud_animation;

	/// <summary>
	/// Number of key cost slots per tier. It sizes the per-key arrays, bounds every slot loop and
	/// yields the names Key0 to Key2.
	/// </summary>
	private const int CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT = 3;

	/// <summary>
	/// Set by the first field-loaded callback. check_for_phase_change waits for it before
	/// converting keys.
	/// </summary>
	private bool m_field_is_ready = false;
	/// <summary>
	/// Ensures the Claim-phase conversion in check_for_phase_change runs only once for this
	/// instance.
	/// </summary>
	private bool m_special_event_keys_removed_from_field = false;

	private CraftingEventContentBase m_current_crafting_event_content;
	/// <summary>
	/// Found among child components in init. The welcome-back video completion gives this reward.
	/// </summary>
	private RewardSpawnCraftingKeys m_welcome_back_crafting_event_video_reward;
	/// <summary>
	/// Count of key flyoffs still in flight. It goes up per shown flyoff, down when each flyoff's
	/// FX plays, and is reset to 0 when the crafting screen opens.
	/// </summary>
	private int m_key_collected_flyoff_pending;

	public static CraftingEventManager Instance
	{
		get
		{
			// Recreating the holder keeps Instance usable even if the static was cleared.
			if (s_singleton_object == null)
			{
				s_singleton_object = new SingletonObject<CraftingEventManager>();
			}

			return s_singleton_object.Instance;
		}
		protected set
		{
			s_singleton_object.Instance = value;
		}
	}

	/// <summary>
	/// Always true, so the should_show_* checks depend only on phase, machine and the saved flags.
	/// </summary>
	public override bool IsCurrentEventContentAvailable
	{
		get
		{
			return true;
		}
	}

	public bool HasShownEventTutorial
	{
		get
		{
			// With tutorials skipped, the event tutorial counts as already shown, so
			// try_show_event_started_ftue does nothing.
			if (TutorialManager.TutorialsSkipped)
			{
				return true;
			}

			return SaveSystemHelper.load_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY, false);
		}
	}

	public string CurrentTierChestType
	{
		get
		{
			// Returns two different sentinels: "None" when there is no content and "Null" when
			// there is content but no current tier.
			if (CurrentCraftingEventContent == null)
			{
				return "None";
			}

			if (CurrentCraftingEventContent.CurrentTier != null)
			{
				return CurrentCraftingEventContent.CurrentTier.ChestType;
			}

			return "Null";
		}
	}

	public bool HasShownEventOverTutorial
	{
		get
		{
			return SaveSystemHelper.load_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
		}
	}

	public CraftingEventContentBase CurrentCraftingEventContent
	{
		get { return m_current_crafting_event_content; }
		private set
		{
			// The setter only reacts to a different reference, so reassigning the same content
			// does not push values again. Assigning null runs the clearing branch.
			if (m_current_crafting_event_content != value)
			{
				m_current_crafting_event_content = value;
				activate_crafting_event_values();
			}
		}
	}

	public AssetBundleType CurrentThemeType
	{
		get
		{
			if (CurrentCraftingEventContent != null)
			{
				return CurrentCraftingEventContent.ThemeType;
			}

			return AssetBundleType.Invalid;
		}
	}

	public bool IsContentReadyForActiveDateRange
	{
		get
		{
			// The window is half-open, with StartDate inclusive and EndDate exclusive. At exactly
			// EndDate this returns false even if the bundle is downloaded and the event is
			// unlocked.
			DateTime current_date = GCDateTime.Now;
			if (IsCurrentAssetBundleDownloaded && IsUnlocked && StartDate <= current_date && current_date < EndDate)
			{
				return true;
			}

			return false;
		}
	}

	public bool ChestPurchaseBusy
	{
		get
		{
			return m_crafting_event_chest_purchase_busy.get_value();
		}
		private set
		{
			// The old value is read before writing so the event fires only on a busy-to-idle
			// transition. Setting false while already false raises nothing.
			bool was_busy = m_crafting_event_chest_purchase_busy.get_value();
			m_crafting_event_chest_purchase_busy.set_value(value);
			if (was_busy && !value && (on_chest_purchase_no_longer_busy != null))
			{
				on_chest_purchase_no_longer_busy();
			}
		}
	}

	public override bool IsUnlocked
	{
		get
		{
			// Must have claimed at least one crafting chest
			if (m_open_chest_pre_req_met == null)
			{
				// Loaded lazily on first read and cached in the nullable field. The chest-claimed
				// listener later sets the cache to true directly.
				m_open_chest_pre_req_met = SaveSystem.get_bool(CRAFTING_EVENT_OPEN_CHEST_PREREQUISITE_MET_KEY, false);
			}
			// Both conditions must hold: the base event unlock, and at least one crafting chest
			// claimed.
			return base.IsUnlocked && m_open_chest_pre_req_met.Value;
		}
	}

	public bool HasEarnedGrandPrize
	{
		get
		{
			return m_crafting_event_grand_prize_earned.get_value();
		}
	}

	public override bool should_show_event_tutorial(MachineNames machine)
	{
		// Shows only in the Active phase on a machine the content supports, and only while the
		// start tutorial flag is unset.
		if (IsCurrentEventContentAvailable && CurrentPhase == EventContentPhase.Active && CurrentCraftingEventContent.is_valid_for_machine(machine) && !HasShownEventTutorial)
		{
			return true;
		}

		return false;
	}

	public override bool should_show_event_over_tutorial(MachineNames machine)
	{
		// Requires the Claim phase, a supported machine, a claimable reward and an unset
		// over-tutorial flag.
		if (IsCurrentEventContentAvailable && CurrentPhase == EventContentPhase.Claim && CurrentCraftingEventContent.is_valid_for_machine(machine) && CurrentCraftingEventContent.HasClaimableReward && !HasShownEventOverTutorial)
		{
			return true;
		}

		return false;
	}

	public Dictionary<string, AssetBundleType> GroupIDToAssetBundleType
	{
		get
		{
			// Returns the field itself, so callers share the same dictionary that grand prize and
			// content lookups use.
			return m_group_id_to_asset_bundle_type;
		}
	}

	public void activate_crafting_event_values()
	{
		// With content present, its values are pushed. With none, the named values are cleared to
		// empty or null.
		if (CurrentCraftingEventContent != null)
		{
			// The atlas is stored as its GameObject, or null when the content has no atlas.
			m_crafting_event_atlas.set_value((CurrentCraftingEventContent.Atlas == null) ? null : CurrentCraftingEventContent.Atlas.gameObject);
			m_crafting_event_name.set_value(CurrentCraftingEventContent.EventName);
			m_crafting_event_key_name.set_value(CurrentCraftingEventContent.CraftingEventKeyName);
			m_crafting_event_chest_name.set_value(CurrentCraftingEventContent.CraftingEventChestName);
			m_crafting_event_chest_sprite_name.set_value(CurrentCraftingEventContent.CraftingEventChestSpriteName);
			m_crafting_event_chest_object.set_value(CurrentCraftingEventContent.CraftingEventChestObject);
			m_crafting_event_reward_name.set_value(CurrentCraftingEventContent.CraftingEventRewardName);
			m_crafting_event_reward_sprite_name.set_value(CurrentCraftingEventContent.CraftingEventRewardSpriteName);
			m_crafting_event_key_sprite_name.set_value(CurrentCraftingEventContent.KeySpriteName);
			m_crafting_event_key_sprite_ui_name.set_value(CurrentCraftingEventContent.KeySpriteUIName);
			List<CraftingEventRewardTier> crafting_event_reward_tiers = CurrentCraftingEventContent.get_reward_tiers(MachineProxy.CurrentMachine);
			// The requirement is the tier count for the current machine, and a null or empty list
			// gives 0. For example, four tiers with CurrentTierIndex 2 makes the bar read 2 of 4.
			m_crafting_event_grand_prize_requirement.set_value((crafting_event_reward_tiers.is_null_or_empty()) ? 0 : crafting_event_reward_tiers.Count);
			m_crafting_event_grand_prize_progress.set_value(CurrentCraftingEventContent.CurrentTierIndex);
			// Read through the cached unlock map keyed by the content's GrandPrizeIdentifier.
			m_crafting_event_grand_prize_earned.set_value(is_current_event_grand_prize_unlocked());
			m_crafting_event_chest_flyoff_effect.set_value(CurrentCraftingEventContent.CraftingEventChestFlyoffEffect);
			// Refreshes the key slot values. This returns early when the content has no current
			// tier.
			update_key_requirements_visuals();
		}
		else
		{
			m_crafting_event_atlas.set_value(null);
			m_crafting_event_name.set_value(string.Empty);
			m_crafting_event_key_name.set_value(string.Empty);
			m_crafting_event_chest_name.set_value(string.Empty);
			m_crafting_event_chest_sprite_name.set_value(string.Empty);
			m_crafting_event_chest_object.set_value(null);
			m_crafting_event_key_sprite_name.set_value(string.Empty);
			m_crafting_event_key_sprite_ui_name.set_value(string.Empty);
			m_crafting_event_reward_name.set_value(string.Empty);
			m_crafting_event_reward_sprite_name.set_value(string.Empty);
			m_crafting_event_grand_prize_requirement.set_value(0);
			m_crafting_event_hud_animation.set_value(string.Empty);
			m_crafting_event_grand_prize_earned.set_value(false);
			m_crafting_event_chest_flyoff_effect.set_value(null);
		}
	}

	private void Awake()
	{
		// Builds the burst effect that convert_special_event_keys_to_common_keys applies. It is
		// static and replaced on every Awake.
		s_key_burst_effect_crafting_event_end = new KeyBurstEffectRandom("SpecialEvent", "Common", 1f);

		// Registers this component as the singleton so Instance resolves to it.
		Instance = this;
	}

	public override void init()
	{
		StopwatchHelper.Start(string.Empty);
		// Subscribed before base.init. The listener removes itself after its first call and hands
		// later loads to the second-run handler.
		ItemStorage.on_collectables_on_field_loaded_event += on_collectables_on_field_loaded_listener;

		base.init();

		AssetBundleManager.link_bundle_type_to_non_dlc_resource(AssetBundleType.CraftingEventFrostCoin, m_frost_coin_bundle_definition_resource_loader);

		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		RewardedChestManager.on_rewarded_chests_loaded_event += on_rewarded_chests_loaded_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		RewardedChestManager.on_claim_rewards_clicked_event += on_claim_rewards_clicked_listener;
		IncentiveRewardWelcomeDialogCraftingEventKey.on_video_complete_event += on_spawn_crafting_event_keys_video_complete_listener;
		KeySpawnManager.on_key_collected_event += on_key_collected_listener;
		ScreenCrafting.on_crafting_screen_shown_event += on_crafting_screen_shown_listener;
		// Must find a RewardSpawnCraftingKeys under this object, because the video-complete
		// listener calls it without a null check.
		m_welcome_back_crafting_event_video_reward = GetComponentInChildren<RewardSpawnCraftingKeys>();
		BonusItemButton.s_on_button_pressed_event += on_bonus_button_pressed_listener;
		CraftingChestManager.on_chest_purchased_event += on_chest_purchased_listener;
		CraftingBoostOfTheDay.s_on_purchase_event += on_boost_purchased_listener;
		// If the key is absent and chests were already collected, the prerequisite is saved at
		// once. In every other case the claim listener is attached; it sets the flag on the first
		// claim and detaches.
		if (!SaveSystemHelper.has_key(CRAFTING_EVENT_OPEN_CHEST_PREREQUISITE_MET_KEY) && MonoBehaviourSingleton<CraftingChestManager>.Instance.TotalCollected > 0)
		{
			SaveSystemHelper.save_bool(CRAFTING_EVENT_OPEN_CHEST_PREREQUISITE_MET_KEY, true);
		}
		else
		{
			CraftingChestManager.on_chest_claimed_event += on_crafting_chest_claimed_listener;
		}

		hook_up_events();

		StopwatchHelper.Stop(string.Empty);
	}

	/// <summary>
	/// Registers all the named values used for UI binding.
	/// </summary>
	public override void register_named_values()
	{
		// Base registrations run first, then the crafting event values are created.
		base.register_named_values();

		m_crafting_event_active_or_claimable = NamedValueRegistry.Root.set_bool("CraftingEvent.IsActiveOrClaimable", false);

		m_crafting_event_visible = NamedValueRegistry.Root.set_bool("CraftingEvent.IsVisible", false);
		m_crafting_event_ftue_active = NamedValueRegistry.Root.set_bool("CraftingEvent.FTUEActive", false);
		m_crafting_event_atlas = NamedValueRegistry.Root.set_object("CraftingEvent.Atlas", null);
		m_crafting_event_key_sprite_name = NamedValueRegistry.Root.set_string("CraftingEvent.KeySprite", string.Empty);
		m_crafting_event_key_sprite_ui_name = NamedValueRegistry.Root.set_string("CraftingEvent.KeySpriteUI", string.Empty);
		m_crafting_event_name = NamedValueRegistry.Root.set_string("CraftingEvent.Name", string.Empty);
		m_crafting_event_key_name = NamedValueRegistry.Root.set_string("CraftingEvent.KeyName", string.Empty);
		m_crafting_event_chest_name = NamedValueRegistry.Root.set_string("CraftingEvent.ChestName", string.Empty);
		m_crafting_event_chest_sprite_name = NamedValueRegistry.Root.set_string("CraftingEvent.ChestSprite", string.Empty);
		m_crafting_event_chest_object = NamedValueRegistry.Root.set_object("CraftingEvent.ChestObject", null);
		m_crafting_event_reward_name = NamedValueRegistry.Root.set_string("CraftingEvent.RewardName", string.Empty);
		m_crafting_event_reward_sprite_name = NamedValueRegistry.Root.set_string("CraftingEvent.RewardSpriteName", string.Empty);

		m_crafting_event_key_cost_progress = new NamedValueString[CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT];
		m_crafting_event_key_cost_sprite_name = new NamedValueString[CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT];
		m_crafting_event_key_cost_complete = new NamedValueBool[CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT];
		m_crafting_event_key_cost_unlocked = new NamedValueBool[CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT];
		m_crafting_event_key_hud_animation = new NamedValueString[CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT];
		// Creates five values per slot, named like "CraftingEvent.Key0.Progress" through
		// "CraftingEvent.Key2.Animation".
		for (int index = 0; index < CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT; ++index)
		{
			m_crafting_event_key_cost_progress[index] = NamedValueRegistry.Root.set_string(string.Format("CraftingEvent.Key{0}.Progress", index), string.Empty);
			m_crafting_event_key_cost_sprite_name[index] = NamedValueRegistry.Root.set_string(string.Format("CraftingEvent.Key{0}.SpriteName", index), string.Empty);
			m_crafting_event_key_cost_complete[index] = NamedValueRegistry.Root.set_bool(string.Format("CraftingEvent.Key{0}.Complete", index), false);
			m_crafting_event_key_cost_unlocked[index] = NamedValueRegistry.Root.set_bool(string.Format("CraftingEvent.Key{0}.IsUnlocked", index), false);
			m_crafting_event_key_hud_animation[index] = NamedValueRegistry.Root.set_string(string.Format("CraftingEvent.Key{0}.Animation", index), string.Empty);
		}

		m_crafting_event_grand_prize_progress = NamedValueRegistry.Root.set_float("CraftingEvent.GrandPrizeProgress", 0.0f);
		m_crafting_event_grand_prize_requirement = NamedValueRegistry.Root.set_float("CraftingEvent.GrandPrizeRequirement", 0.0f);
		m_crafting_event_grand_prize_earned = NamedValueRegistry.Root.set_bool("CraftingEvent.GrandPrizeEarned", false);
		m_crafting_event_can_purchase_chest = NamedValueRegistry.Root.set_bool("CraftingEvent.CanPurchaseChest", false);
		m_crafting_event_turn_on_chest_ready = NamedValueRegistry.Root.set_bool("CraftingEvent.TurnOnChestReady", false);
		m_crafting_event_hud_animation = NamedValueRegistry.Root.set_string("CraftingEvent.HudAnimation", string.Empty);
		m_crafting_event_chest_flyoff_effect = NamedValueRegistry.Root.set_object("CraftingEvent.ChestFlyoffEffect", null);
		m_crafting_event_chest_purchase_busy = NamedValueRegistry.Root.set_bool("CraftingEvent.ChestPurchaseBusy", false);
		m_crafting_event_key_flash_enabled = NamedValueRegistry.Root.set_bool("CraftingEvent.KeyFlashEnabled", false);
	}

	private void on_spawn_crafting_event_keys_video_complete_listener()
	{
		m_welcome_back_crafting_event_video_reward.give_reward();
	}

	public override void load()
	{
		// A missing key yields -1, which is cast to the enum as is.
		AssetBundle = (AssetBundleType)SaveSystemHelper.get_int(CRAFTING_EVENT_CONTENT_LAST_THEME_SAVE_KEY, -1);
	}

	public bool is_current_event_grand_prize_unlocked()
	{
		CraftingEventContentBase current_event_content = CurrentCraftingEventContent;
		if (current_event_content == null)
		{
			return false;
		}

		// Delegates with the content's grand prize identifier. No content means false.
		return is_crafting_event_grand_prize_unlocked(current_event_content.GrandPrizeIdentifier);
	}

	public bool is_crafting_event_grand_prize_unlocked(string group_id)
	{
		// Only group ids present in the mapping dictionary can be unlocked. Null, empty or unknown
		// ids return false without touching the save.
		if (string.IsNullOrEmpty(group_id) || !m_group_id_to_asset_bundle_type.ContainsKey(group_id))
		{
			return false;
		}

		bool unlocked = false;
		// The first lookup reads the save and caches the result. Later lookups use the cache only.
		if (!m_group_id_to_grand_prize_unlock_state.TryGetValue(group_id, out unlocked))
		{
			unlocked = SaveSystemHelper.load_bool(string.Format(CRAFTING_EVENT_GRAND_PRIZE_UNLOCK_FORMAT_KEY, group_id), false);
			m_group_id_to_grand_prize_unlock_state.Add(group_id, unlocked);
		}
		return unlocked;
	}

	public void set_crafting_event_grand_prize_unlock(string group_id, bool value)
	{
		// Unknown group ids are ignored, so neither the cache nor the save changes.
		if (!m_group_id_to_asset_bundle_type.ContainsKey(group_id))
		{
			return;
		}
		
		// Keeps the cache and the persisted value in step. The save write comes after the cache
		// update.
		if (!m_group_id_to_grand_prize_unlock_state.ContainsKey(group_id))
		{
			m_group_id_to_grand_prize_unlock_state.Add(group_id, value);
		}
		else
		{
			m_group_id_to_grand_prize_unlock_state[group_id] = value;
		}

		SaveSystemHelper.save_bool(string.Format(CRAFTING_EVENT_GRAND_PRIZE_UNLOCK_FORMAT_KEY, group_id), value);
	}

	protected override void save()
	{
		SaveSystemHelper.set_int(CRAFTING_EVENT_CONTENT_LAST_THEME_SAVE_KEY, (int)AssetBundle);
	}

	public override void try_show_event_started_ftue(MachineNames machine_name)
	{
		if (should_show_event_tutorial(machine_name))
		{
			// Stays true until prompt 02 is dismissed.
			m_crafting_event_ftue_active.set_value(true);

			// All four prompts are queued, but only 00 is shown now. Each dismissal callback
			// advances the chain: 00 opens the crafting screen and shows 01, 01 shows 02, and 02
			// waits for the screen to close before 03.
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_tutorial_prompt_00, on_event_content_tutorial_00_dismissed);
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_tutorial_prompt_01, on_event_content_tutorial_01_dismissed);
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_tutorial_prompt_02, on_event_content_tutorial_02_dismissed);
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_content_tutorial_prompt_03);

			MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_tutorial_prompt_00);
		}
	}

	private void on_event_content_tutorial_00_dismissed()
	{
		MonoBehaviourSingleton<CraftingManager>.Instance.show_crafting_screen();
		// Prompt 01 is shown through wait_to_call with a zero delay, after the crafting screen has
		// been asked to open.
		GameHelper.wait_to_call(this, () =>
		{
			MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_tutorial_prompt_01);
		}, 0f, true);
	}

	private void on_event_content_tutorial_01_dismissed()
	{
		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_tutorial_prompt_02);
	}

	private void on_event_content_tutorial_02_dismissed()
	{
		// The flag is saved at prompt 02, not 03, so leaving before 03 still counts the tutorial
		// as shown.
		SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY, true);
		m_crafting_event_ftue_active.set_value(false);
		// One-shot subscription: the closed listener unsubscribes itself before showing prompt 03.
		ScreenCrafting.on_crafting_screen_closed_event += on_crafting_screen_closed_listener;
	}

	private void on_crafting_screen_closed_listener()
	{
		// Unsubscribing first means later screen closes do not show prompt 03 again.
		ScreenCrafting.on_crafting_screen_closed_event -= on_crafting_screen_closed_listener;
		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_content_tutorial_prompt_03);
	}

	public override void try_show_event_over_ftue(MachineNames machine_name)
	{
		// Without the tutorial, visibility and the active bundle are refreshed now. With it, the
		// refresh waits for the prompt's dismissal.
		if (should_show_event_over_tutorial(machine_name))
		{
			MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_event_over_tutorial_prompt_00, on_event_over_tutorial_00_dismissed);
			MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_event_over_tutorial_prompt_00);
		}
		else
		{
			update_event_visibility();
			update_active_asset_bundle();
		}
	}

	protected void on_event_over_tutorial_00_dismissed()
	{
		// Persists the flag, opens the crafting screen, then does the refresh that
		// try_show_event_over_ftue skipped.
		SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, true);
		MonoBehaviourSingleton<CraftingManager>.Instance.show_crafting_screen();
		update_event_visibility();
		update_active_asset_bundle();
	}

	public CraftingEventContentBase get_crafting_event_content(string event_id)
	{
		AssetBundleType event_type = AssetBundleType.Invalid;
		// Maps a group id to its bundle type. Unknown ids return null.
		if (m_group_id_to_asset_bundle_type.TryGetValue(event_id, out event_type))
		{
			return get_crafting_event_content(event_type);
		}

		return null;
	}

	public CraftingEventContentBase get_crafting_event_content(AssetBundleType event_type)
	{
		// Invalid returns null without asking the bundle manager.
		if (event_type == AssetBundleType.Invalid)
		{
			return null;
		}

		// Hackety hack.
		GameObject bundle_definition_object = AssetBundleManager.get_bundle_definition(event_type, CRAFTING_EVENT_BUNDLE_DEFINITION_PATH);

		if (bundle_definition_object == null)
		{
			return null;
		}

		// The bundle definition must carry a CraftingEventContentBase; without one the lookup
		// returns null.
		CraftingEventContentBase crafting_event = bundle_definition_object.GetComponent<CraftingEventContentBase>();

		if (crafting_event == null)
		{
			return null;
		}

		// Each successful call runs init on the content again, renames the definition object to
		// the bundle type name and parents it under this manager.
		crafting_event.init();
		bundle_definition_object.name = event_type.ToString();
		bundle_definition_object.transform.parent = transform;
		return crafting_event;
	}

	protected override void get_event_content(AssetBundleType event_type)
	{
		// Assigning through the property triggers activate_crafting_event_values when the content
		// changes.
		CurrentCraftingEventContent = get_crafting_event_content(event_type);
	}

	public CraftingEventContentBase get_active_seasonal_content()
	{
		// Looks up content for the singleton's ActiveAssetBundle and returns a freshly initialised
		// component.
		return get_crafting_event_content(Instance.ActiveAssetBundle);
	}

	protected override void on_machine_loaded_listener(Machine machine, string load_type)
	{
		// Base handling runs first, then the event-over tutorial or the visibility refresh.
		base.on_machine_loaded_listener(machine, load_type);
		try_show_event_over_ftue(machine.MachineNameEnum);
	}

	protected override void update_event_visibility()
	{
		if (CurrentCraftingEventContent == null)
		{
			m_crafting_event_visible.set_value(false);
			m_crafting_event_active_or_claimable.set_value(false);
		}
		else
		{
			// Visible in Preview, in Active, or in Claim with a claimable reward, and always only
			// when IsUnlocked. Active-or-claimable is the same test without Preview, so an
			// unlocked event in Preview is visible but not active.
			m_crafting_event_visible.set_value(IsUnlocked && (CurrentPhase == EventContentPhase.Preview || CurrentPhase == EventContentPhase.Active ||
									   ((CurrentPhase == EventContentPhase.Claim) && CurrentCraftingEventContent.HasClaimableReward)));
			m_crafting_event_active_or_claimable.set_value(IsUnlocked && (CurrentPhase == EventContentPhase.Active ||
									   ((CurrentPhase == EventContentPhase.Claim) && CurrentCraftingEventContent.HasClaimableReward)));
			if (CurrentCraftingEventContent.UIOverrideSettings != null)
			{
				// Any UI override settings follow the visibility value just computed.
				CurrentCraftingEventContent.UIOverrideSettings.set_active(m_crafting_event_visible.get_value());
			}
		}
	}

	private void on_rewarded_chests_loaded_listener(Machine machine)
	{
		// Reward chests are only added during Active or Claim.
		if (CurrentPhase == EventContentPhase.Active || CurrentPhase == EventContentPhase.Claim)
		{
			add_crafting_rewards_to_rewarded_chests_list(machine);
		}
	}

	private void add_crafting_rewards_to_rewarded_chests_list(Machine machine)
	{
		// A null chest list from the content adds nothing.
		List<Chest> crafting_event_reward_chests = CurrentCraftingEventContent.get_reward_chests(machine);
		if (crafting_event_reward_chests != null)
		{
			List<Chest> stored_chests = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chests(RewardedChestSource.CraftingEvent);
			// Chests are added only when none are stored for the CraftingEvent source, so repeated
			// calls from start, phase updates and chest loads do not duplicate them.
			if (stored_chests == null || stored_chests.Count == 0)
			{
				MonoBehaviourSingleton<RewardedChestManager>.Instance.add_chests(crafting_event_reward_chests);
			}
		}
	}

	public void update_key_requirements_visuals()
	{
		// The method returns quietly if there is no content or no current tier, leaving the
		// previous slot values in place.
		if (CurrentCraftingEventContent == null)
		{
			return;
		}

		CraftingEventRewardTier current_tier = CurrentCraftingEventContent.CurrentTier;
		if (current_tier == null)
		{
			return;
		}

		for (int index = 0; index < CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT; ++index)
		{
			m_crafting_event_key_cost_progress[index].set_value(current_tier.get_key_cost_progress(index));
			m_crafting_event_key_cost_sprite_name[index].set_value(current_tier.get_key_sprite_name(index));
			m_crafting_event_key_cost_unlocked[index].set_value(current_tier.is_unlocked(index));
			bool can_afford = current_tier.can_afford_key_cost(index);
			// The previous completion is read before overwriting so the HUD animation is set only
			// on a change. For example, a slot going from unaffordable to affordable gets the
			// complete animation, and the next call with the same state leaves it alone.
			bool was_complete = m_crafting_event_key_cost_complete[index].get_value();
			m_crafting_event_key_cost_complete[index].set_value(can_afford);
			if (was_complete != can_afford)
			{
				if (can_afford)
				{
					m_crafting_event_key_hud_animation[index].set_value(CurrentCraftingEventContent.HUDKeyCompleteAnimation.name);
				}
				else
				{
					m_crafting_event_key_hud_animation[index].set_value(CurrentCraftingEventContent.HUDKeyIdleAnimation.name);
				}
			}
		}

		// The chest-ready animation plays while the tier's reward is affordable and is cleared
		// otherwise.
		bool can_afford_grand_prize = current_tier.CanAffordRewardPurchase;
		m_crafting_event_can_purchase_chest.set_value(can_afford_grand_prize);
		if (can_afford_grand_prize)
		{
			m_crafting_event_hud_animation.set_value(CurrentCraftingEventContent.HUDChestReadyAnimation.name);
		}
		else
		{
			m_crafting_event_hud_animation.set_value(string.Empty);
		}
		// Same rule as in update_event_visibility, recomputed here so key updates also refresh
		// this flag.
		m_crafting_event_active_or_claimable.set_value(IsUnlocked && (CurrentPhase == EventContentPhase.Active ||
									   ((CurrentPhase == EventContentPhase.Claim) && CurrentCraftingEventContent.HasClaimableReward)));

		// Starts a coroutine while the flag is still false. Several calls within 1.8 seconds each
		// start one, and all of them set it true.
		if (!m_crafting_event_turn_on_chest_ready.get_value())
		{
			StartCoroutine(turn_on_chest_ready_coroutine());
		}
	}

	private IEnumerator turn_on_chest_ready_coroutine()
	{
		yield return new WaitForSeconds(1.8f);
		m_crafting_event_turn_on_chest_ready.set_value(true);
	}

	private void on_claim_rewards_clicked_listener(RewardedChestSource source, string chest_tier)
	{
		// Only claims from the crafting event source with content loaded are handled.
		if (source == RewardedChestSource.CraftingEvent && CurrentCraftingEventContent != null)
		{
			// Hardware buttons stay disabled until the end of the flyoff dismissal chain
			// re-enables them.
			MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = false;
			// Without the grand prize, the chest flyoff plays and its dismissal continues the
			// sequence. With it, busy is cleared and the keys are refreshed at once.
			if (!m_crafting_event_grand_prize_earned.get_value())
			{
				Choreography.Options options;
				options = new Choreography.Options();

				options.BezierOptions.Start = FlyoffManager.Instance.CollectionBinOrigin;
				
				Transform flyoff_transform = FlyoffManager.Instance.get_flyoff_transform("CraftingScreen.CraftingEventChest");
				if (flyoff_transform == null)
				{
					// A missing chest or progress bar transform returns without showing the
					// flyoff.
					return;
				}

				options.BezierOptions.Start = flyoff_transform;

				flyoff_transform = FlyoffManager.Instance.get_flyoff_transform("CraftingScreen.CraftingEventProgressBar");
				if (flyoff_transform == null)
				{
					return;
				}

				options.BezierOptions.End = flyoff_transform;

				FlyoffBase flyoff = FlyoffManager.Instance.show_flyoff(m_crafting_chest_flyoff, options);
				// The dismissal listener drives the rest: it updates progress, flashes the keys
				// and clears busy or shows the grand prize dialog.
				flyoff.on_dismiss_event += on_chest_flyoff_dismiss_listener;
			}
			else
			{
				ChestPurchaseBusy = false;
				update_key_requirements_visuals();
			}
		}
	}

	private void on_chest_flyoff_dismiss_listener()
	{
		// Progress is updated only when the chest arrives, so the bar advances after the flyoff.
		m_crafting_event_grand_prize_progress.set_value(CurrentCraftingEventContent.CurrentTierIndex);

		m_crafting_event_key_flash_enabled.set_value(true);
		// Two 1-second delays: the first refreshes the key slots while they flash, and the second
		// stops the flash, handles the grand prize and re-enables the buttons.
		GameHelper.wait_to_call(this, () =>
		{
			update_key_requirements_visuals();
			GameHelper.wait_to_call(this, () =>
			{
				m_crafting_event_key_flash_enabled.set_value(false);
				// Once all tiers are purchased, the dialog opens the first time its save key is
				// missing. Busy then stays true until the dialog is destroyed.
				if (CurrentCraftingEventContent.HasPurchasedAllTiers)
				{
					string grand_prize_earned_shown_save_key = string.Format(CRAFTING_EVENT_GRAND_PRIZE_EARNED_SHOWN_SAVE_KEY, CurrentCraftingEventContent.GrandPrizeIdentifier);
					if (!SaveSystem.has_key(grand_prize_earned_shown_save_key))
					{
						SaveSystem.set_bool(grand_prize_earned_shown_save_key, true);
						m_crafting_event_grand_prize_earned.set_value(is_current_event_grand_prize_unlocked());
						DialogBase grand_prize_unlocked_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_crafting_event_grand_prize_earned_dialog).GetComponent<DialogBase>();
						grand_prize_unlocked_dialog.on_destroy_event += on_grand_prize_unlocked_dialog_destroy_listener;
					}
				}
				else
				{
					ChestPurchaseBusy = false;
				}
				// Buttons are re-enabled in both branches after the second delay.
				MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = true;
			}, 1.0f, false);
		}, 1.0f, false);
	}

	private void on_grand_prize_unlocked_dialog_destroy_listener(DialogBase obj)
	{
		// Refreshes the earned flag after the dialog closes. Clearing busy raises
		// on_chest_purchase_no_longer_busy.
		m_crafting_event_grand_prize_earned.set_value(is_current_event_grand_prize_unlocked());
		ChestPurchaseBusy = false;
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int new_amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// Resource changes only matter during Active.
		if (CurrentPhase != EventContentPhase.Active)
		{
			return;
		}

		// Ignore decreases that don't come from a spin result.
		if (delta <= 0 && change_type != PlayerResourceChangeType.SpinResult)
		{
			// Zero or negative changes continue only when they come from a spin result. For
			// example, delta -3 of type SpinResult continues, while -3 of any other type stops
			// here.
			return;
		}

		// If we got a key via sweeps, ignore it.
		if (delta > 0 && change_type == PlayerResourceChangeType.ItemKey)
		{
			// Positive gains from ItemKey are ignored. Positive gains of any other change type
			// continue to the type check.
			return;
		}

		// Check that it was a key.
		switch (resource_type)
		{
			// The five crafting item types refresh the key slots, and every other resource is
			// ignored.
			case PlayerResourceType.CraftingItemCommon:
			case PlayerResourceType.CraftingItemUncommon:
			case PlayerResourceType.CraftingItemRare:
			case PlayerResourceType.CraftingItemSuperRare:
			case PlayerResourceType.CraftingItemSpecialEvent:
				{
					update_key_requirements_visuals();
				}
				break;
			default:
				break;
		}
	}

	protected override void update_phase()
	{
		// Base runs first, so CurrentPhase below is the updated phase.
		base.update_phase();

		if (CurrentPhase == EventContentPhase.Claim)
		{
			// Every update_phase call in Claim converts keys and offers reward chests. The chest
			// step adds nothing once chests are stored.
			convert_special_event_keys_to_common_keys();
			add_crafting_rewards_to_rewarded_chests_list(MachineProxy.CurrentMachine);
		}

		if (on_phase_changed_event != null)
		{
			on_phase_changed_event();
		}
	}

	private void force_hide_toasts()
	{
		// Only bonus timers placed UpperLeft are hidden, and only when the machine has timers.
		BonusTestTimer[] timers = MachineProxy.CurrentMachine.BonusTestTimers;
		if (!timers.is_null_or_empty())
		{
			for (int index = 0; index < timers.Length; ++index)
			{
				// Bonus toasts in the upper portion of the screen could … interfere?
				// Doesn't handle delayed toasts well, but leaving that alone for now.
				if (timers[index].ToastPlacement == BonusToastPlacement.UpperLeft)
				{
					timers[index].hide_current_bonus();
				}
			}
		}
	}

	protected override void process_event_started()
	{
		// Toasts are hidden before the base start processing.
		force_hide_toasts();
		base.process_event_started();

		add_crafting_rewards_to_rewarded_chests_list(MachineProxy.CurrentMachine);

		// The key is the event identifier followed by the constant, so each event identifier has
		// its own started flag.
		bool start_sent = SaveSystemHelper.load_bool(CurrentCraftingEventContent.EventIdentifier + CRAFTING_EVENT_STARTED_SENT_SAVE_KEY, false);
		if (!start_sent)
		{
			if (on_event_started_event != null)
			{
				on_event_started_event(CurrentCraftingEventContent.ThemeType.ToString());
			}

			SaveSystemHelper.save_bool(CurrentCraftingEventContent.EventIdentifier + CRAFTING_EVENT_STARTED_SENT_SAVE_KEY, true);
		}
	}

	protected override void process_event_over()
	{
		// Remove any left over special event keys.
		int total_special_event_keys = PlayerResourceManager.Instance.get_amount(PlayerResourceType.CraftingItemSpecialEvent);
		// Removes the whole special event key balance, tagged as CraftingEventEnded.
		PlayerResourceManager.Instance.remove_amount(PlayerResourceType.CraftingItemSpecialEvent, total_special_event_keys, PlayerResourceChangeType.CraftingEventEnded);

		if (CurrentCraftingEventContent != null)
		{
			// Purchases are cleared and values pushed before prizes_collected is read, so the
			// count uses CurrentTierIndex after the clear.
			CurrentCraftingEventContent.clear_all_purchases();
			activate_crafting_event_values();

			RewardedChestManager.Instance.remove_chests(RewardedChestSource.CraftingEvent);

			string view_rewards_button_name = string.Empty;

			// Tier index plus one when the grand prize is unlocked. For example, index 2 with the
			// prize unlocked reports 3.
			int prizes_collected = CurrentCraftingEventContent.CurrentTierIndex + (is_current_event_grand_prize_unlocked() ? 1 : 0);

			// Both tutorial flags are reset so the next event shows its start and over tutorials
			// again.
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
			// In case the player didn't complete the first crafting tutorial.
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY, false);

			if (on_event_over_event != null)
			{
				// The button name passed is always empty here.
				on_event_over_event(CurrentCraftingEventContent.ThemeType.ToString(), view_rewards_button_name, prizes_collected);
			}
		}
	}

	private void on_collectables_on_field_loaded_listener()
	{
		// Marks the field ready so check_for_phase_change may convert keys.
		m_field_is_ready = true;

		DateTime current_date = GCDateTime.Now;
		// && binds tighter than ||, so any one of these triggers a reset: a valid old bundle that
		// differs from the current one, an Invalid current bundle, a time at or past ClaimEndDate,
		// or a time before PreviewStartDate. The same valid bundle inside the window skips the
		// reset.
		if(m_old_asset_bundle != AssetBundleType.Invalid && m_old_asset_bundle != AssetBundle || AssetBundle == AssetBundleType.Invalid || ClaimEndDate <= current_date || current_date < PreviewStartDate)
		{
			// The reset removes all special keys, converts field keys, clears purchases and resets
			// both tutorial flags.
			int total_special_event_keys = PlayerResourceManager.Instance.get_amount(PlayerResourceType.CraftingItemSpecialEvent);
			PlayerResourceManager.Instance.remove_amount(PlayerResourceType.CraftingItemSpecialEvent, total_special_event_keys, PlayerResourceChangeType.CraftingEventEnded);
			convert_special_event_keys_to_common_keys();
			if (CurrentCraftingEventContent != null)
			{
				CurrentCraftingEventContent.clear_all_purchases();
				activate_crafting_event_values();
			}
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY, false);

			// Remembers the bundle so a later load can detect a theme change.
			m_old_asset_bundle = AssetBundle;
		}

		// If it's in the claim phase.
		if (CurrentPhase == EventContentPhase.Claim)
		{
			// In Claim, field keys are converted even if no reset happened.
			convert_special_event_keys_to_common_keys();
		}

		// One-shot swap: the next field load runs only the second-run handler.
		ItemStorage.on_collectables_on_field_loaded_event -= on_collectables_on_field_loaded_listener;
		ItemStorage.on_collectables_on_field_loaded_event += on_collectables_on_field_loaded_second_run;
	}
	
	private void on_collectables_on_field_loaded_second_run()
	{
		// Converts on the second load unless the event is Active, then unsubscribes, so later
		// loads run neither handler.
		if (CurrentPhase != EventContentPhase.Active)
		{
			convert_special_event_keys_to_common_keys();
		}

		ItemStorage.on_collectables_on_field_loaded_event -= on_collectables_on_field_loaded_second_run;
	}

	private string get_group_id_from_asset_bundle_type(AssetBundleType bundle_type)
	{
		// Reverse lookup: returns the first group id mapped to the type, or null. With the single
		// entry, CraftingEventFrostCoin yields "InstantBoostFrost".
		foreach (var entry in m_group_id_to_asset_bundle_type)
		{
			if (entry.Value == bundle_type)
			{
				return entry.Key;
			}
		}

		return null;
	}

	protected override void check_for_phase_change()
	{
		base.check_for_phase_change();
		// Runs once, in Claim, after the field has loaded. Both tutorial flags reset with it.
		if (CurrentPhase == EventContentPhase.Claim && m_field_is_ready && !m_special_event_keys_removed_from_field)
		{
			m_special_event_keys_removed_from_field = true;
			convert_special_event_keys_to_common_keys();
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_OVER_SAVE_KEY, false);
			SaveSystemHelper.save_bool(CRAFTING_EVENT_CONTENT_BUTTON_TUTORIAL_EVENT_STARTED_SAVE_KEY, false);
		}
	}

	/// <summary>
	/// Applies the burst effect built in Awake. It is called from field loads, phase updates and
	/// phase checks, so it may run several times.
	/// </summary>
	private void convert_special_event_keys_to_common_keys()
	{
		// Convert.
		Singleton<ItemBurst>.Instance.apply(s_key_burst_effect_crafting_event_end);
	}

	private void on_key_collected_listener(ItemCollectable item)
	{
		// Only collectables whose SystemId is "CraftingKey" are handled.
		if (item.SystemId != "CraftingKey")
		{
			return;
		}

		if (CurrentPhase != EventContentPhase.Active || CurrentCraftingEventContent == null)
		{
			return;
		}

		KeySpawnManager.KeyType item_type;
		try
		{
			// The GroupId must name a KeyType member. Unknown or null names throw, and the catch
			// ignores the pickup.
			item_type = (KeySpawnManager.KeyType)Enum.Parse(typeof(KeySpawnManager.KeyType), item.GroupId);
		}
		catch (Exception)
		{
			return;
		}

		// Off the main screen or with any dialog open, no flyoff plays and the slots refresh
		// immediately.
		if (Menus.CurrentScreen != ScreenType.Main || MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0)
		{
			update_key_requirements_visuals();
			return;
		}

		CraftingEventRewardTier tier = CurrentCraftingEventContent.CurrentTier;

		CraftingEventRewardTier.KeyRequirementData requirement_data = null;
		int index = 0;
		// Finds the first slot whose requirement matches the key type. index stays at that slot.
		// If none matches, requirement_data ends null.
		for (; index < CRAFTING_EVENT_UNIQUE_KEY_COST_TYPE_COUNT; ++index)
		{
			requirement_data = tier.get_requirement_data(index);
			if (requirement_data != null && requirement_data.KeyType == item_type)
			{
				break;
			}

			requirement_data = null;
		}

		if (requirement_data == null)
		{
			return;
		}

		// The flyoff plays only while the balance is at most the requirement. For example, with 5
		// required, a balance of 5 flies, while 6 returns here.
		if (requirement_data.AmountRequired < PlayerResourceManager.Instance.get_amount(requirement_data.ResourceType))
		{
			return;
		}

		Choreography.Options options;
		options = new Choreography.Options();

		options.BezierOptions.Start = FlyoffManager.Instance.CollectionBinOrigin;

		// The target name includes the slot, for example "CraftingEvent.KeyHUD.Key1".
		Transform target = FlyoffManager.Instance.get_flyoff_transform("CraftingEvent.KeyHUD.Key" + index);
		if (target == null)
		{
			return;
		}

		options.BezierOptions.End = target;
		options.SpriteName = tier.get_key_sprite_name(index);
		// SpecialEvent keys use the content atlas, and other key types use the generic atlas.
		if (item_type == KeySpawnManager.KeyType.SpecialEvent)
		{
			options.Atlas = CurrentCraftingEventContent.Atlas;
		}
		else
		{
			options.Atlas = m_generic_key_atlas;
		}

		FlyoffBase flyoff = FlyoffManager.Instance.show_flyoff(m_crafting_key_flyoff, options);
		if (flyoff != null)
		{
			// Each shown flyoff adds one pending count. The callback after flyoff.Duration plays
			// the FX and removes it.
			++m_key_collected_flyoff_pending;
			GameHelper.wait_to_call(this, () =>
			{
				// The FX is parented to the slot's HUD transform at zero local offset and unit
				// scale.
				ParticleSystem fx = FXPoolManager.get_fx(m_key_collected_fx, false);
				fx.transform.parent = target;
				fx.transform.localPosition = MathHelper.VECTOR3_ZERO;
				fx.transform.localScale = MathHelper.VECTOR3_ONE;
				fx.Play();

				--m_key_collected_flyoff_pending;
				// If the crafting screen already reset the counter and refreshed, the decrement
				// goes to -1 and is set back to 0 without another refresh. For example, two
				// pending flyoffs reset by the screen each hit -1 and return to 0.
				if (m_key_collected_flyoff_pending >= 0)
				{
					update_key_requirements_visuals();
				}
				else
				{
					m_key_collected_flyoff_pending = 0;
				}
			}, flyoff.Duration, false);
		}
	}

	private void on_crafting_screen_shown_listener()
	{
		// Nothing pending means nothing to refresh. Otherwise pending flyoffs are dropped and the
		// slots refresh once.
		if (m_key_collected_flyoff_pending <= 0)
		{
			return;
		}

		m_key_collected_flyoff_pending = 0;
		update_key_requirements_visuals();
	}

	private void on_bonus_button_pressed_listener(string identifier, string source)
	{
		// Only the "CraftingEventPreview" identifier opens the preview dialog, which is stored in
		// m_preview_dialog.
		if (identifier == "CraftingEventPreview")
		{
			m_preview_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_crafting_event_content_preview_dialog);
		}
	}

	private void on_boost_purchased_listener()
	{
		// Boost purchases can change key balances, so the slots refresh.
		update_key_requirements_visuals();
	}

	/// <summary>
	/// Tri-state cache for IsUnlocked: null means not yet read from the save.
	/// </summary>
	private bool? m_open_chest_pre_req_met = null;
	/// <summary>
	/// Group ids known to grand prize lookups and to get_crafting_event_content(string). An id
	/// outside this map is treated as unknown everywhere.
	/// </summary>
	private Dictionary<string, AssetBundleType> m_group_id_to_asset_bundle_type = new Dictionary<string, AssetBundleType>()
	{
		{"InstantBoostFrost", AssetBundleType.CraftingEventFrostCoin}
	};
	/// <summary>
	/// Unlock flags cached per group id, filled on the first read or on a set.
	/// </summary>
	private Dictionary<string, bool> m_group_id_to_grand_prize_unlock_state = new Dictionary<string, bool>();

	private void on_crafting_chest_claimed_listener(CraftingChestManager.CraftingChestType chest_type)
	{
		// Persists the flag, updates the cache, then detaches, so only the first claim is handled.
		SaveSystemHelper.save_bool(CRAFTING_EVENT_OPEN_CHEST_PREREQUISITE_MET_KEY, true);
		m_open_chest_pre_req_met = true;
		CraftingChestManager.on_chest_claimed_event -= on_crafting_chest_claimed_listener;
	}

	private void on_chest_purchased_listener(CraftingChestManager.CraftingChestType chest_type)
	{
		// Non-special chest purchases only refresh the slots. A special event chest marks busy
		// until the claim flow clears it.
		if (chest_type != CraftingChestManager.CraftingChestType.SpecialEventChest)
		{
			update_key_requirements_visuals();
			return;
		}

		ChestPurchaseBusy = true;
	}

	/// <summary>
	/// Created in Awake and shared by all instances.
	/// </summary>
	private static IItemBurstEffect s_key_burst_effect_crafting_event_end = null;

	#region __DEBUG
	/// <summary>
	/// Does not save state! Meant for debugging.
	/// </summary>
	/// <param name="group_id"></param>
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public void debug_toggle_crafting_event_grand_prize_unlock(string group_id)
	{
		// Flips only the in-memory cache. For an unknown id, the lookup gives false and the
		// indexer adds it as true. Calls are compiled away unless DEBUG or UNITY_EDITOR is
		// defined.
		bool is_unlocked = is_crafting_event_grand_prize_unlocked(group_id);
		m_group_id_to_grand_prize_unlock_state[group_id] = !is_unlocked;
	}
	#endregion
}
