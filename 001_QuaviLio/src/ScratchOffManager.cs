using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton component that also serves as a callback provider and a named value provider; Awake
/// publishes the instance, but nothing works until init has run.
/// </summary>
public class ScratchOffManager : MonoBehaviourSingleton<ScratchOffManager>, ICallbackProvider, INamedValueProvider
{
	/// <summary>
	/// Players below this level get no double-points option; init and on_level_change_listener
	/// compare Progression.CurrentLevel against it.
	/// </summary>
	private const int DOUBLE_POINTS_MIN_LEVEL = 5;
	private const int INITIAL_REWARD_TIER = 1;
	public const int MAX_REWARD_TIER = 4;
	/// <summary>
	/// Number of fields a player may scratch per play. It is also the number of leading queue
	/// values summed into the reward, and the selection count at which reveal_score_coroutine ends
	/// the play.
	/// </summary>
	public const int FIELD_REVEAL_LIMIT = 3;
	private const int NUM_SPAWN_POSITIONS = 3;
	/// <summary>
	/// Upper bound in seconds of the random delay given to each idle shudder in Update, so
	/// unrevealed fields shake out of step rather than all at once.
	/// </summary>
	private const float IDLE_FIELD_SHAKE_TIME_VARIANCE = 0.4f;
	private const string NAMED_TRANSFORM_SCRATCH_OFF_FTUE_SPAWN_POSITION = "ScratchOffFTUESpawnTransform";
	private const string SCRATCH_OFF_DISABLED_KEY = "ScratchOffForceDisabled";
	private const string REWARD_TIER_KEY = "Tier";
	/// <summary>
	/// These keys persist unclaimed points, both play counters and the double-points flag through
	/// SaveSystemHelper, which is how resume_play_from_quit can still see points that were earned
	/// but never claimed.
	/// </summary>
	private const string CURRENT_CONSUMABLES_SAVE_KEY = "ScratchOff::CurrentConsumables";
	private const string CURRENT_POINTS_EARNED_SAVE_KEY = "ScratchOff::CurrentPointsEarned";
	private const string TOTAL_TIMES_COMPLETED_SAVE_KEY = "ScratchOff::TotalTimesCompleted";
	private const string TIMES_PLAYED_CURRENT_GAME_SAVE_KEY = "ScratchOff::TimesPlayedCurrentGame";
	private const string DOUBLE_POINTS_ACTIVE_SAVE_KEY = "ScratchOff::PointsMultiplierActive";
	/// <summary>
	/// Each metric key is joined with the current tier before it is passed to
	/// on_scratch_off_button_pressed_event, e.g. ClaimTier2 for a claim made at tier 2.
	/// </summary>
	private const string CLAIM_BUTTON_TYPE_METRIC_KEY = "ClaimTier";
	private const string CLAIM_BACK_BUTTON_TYPE_METRIC_KEY = "ClaimBackTier";
	private const string REPLAY_BUTTON_TYPE_METRIC_KEY = "PlayTier";
	private const string KEEP_PLAYING_TUTORIAL_METRIC_KEY = "KeepPlayingShown";

	/// <summary>
	/// Weights for choosing the outcome type of a play. init overwrites each weight from
	/// ABVariables under the entry's prefixed ID and keeps the inspector weight as the default.
	/// </summary>
	[SerializeField] private List<WeightedValueType> m_array_value_types = null;
	/// <summary>
	/// Single score values. get_standard_values draws each one once, without replacement, so a
	/// standard play's values come out as a weighted shuffle of this list.
	/// </summary>
	[SerializeField] private List<WeightedValue> m_standard_field_values = null;
	/// <summary>
	/// Brackets keyed by MaxRequiredAmount. init sorts them in ascending order so
	/// get_near_miss_values can take the first bracket whose limit covers the points still needed.
	/// </summary>
	[SerializeField] private List<PrerequisiteValueArray> m_near_miss_field_values = null;
	/// <summary>
	/// Complete value lists for lucky plays. One list is picked by weight and used in its stored
	/// order, so its first FIELD_REVEAL_LIMIT entries are the winning values.
	/// </summary>
	[SerializeField] private List<WeightedValueArray> m_lucky_field_values = null;
	[SerializeField] private Animation m_backdrop_animation = null;
	[SerializeField] private ScratchOffBackdropAnimationData[] m_backdrop_animation_data = null;
	[SerializeField] private ResourceID m_game_start_dialog_resource_id = ResourceID.NONE; // ID 0, unset
	[SerializeField] private ResourceID m_resource_bar_resource_id = ResourceID.NONE;
	[SerializeField] private TutorialPrompt m_keep_playing_tutorial_prompt = null;
	[SerializeField] private GameObject m_tap_fx_prefab = null;
	[SerializeField] private Transform m_tap_fx_pool_parent = null;
	/// <summary>
	/// Each field takes one value from the queue, three on tap and the rest in end_game_sequence.
	/// The generated value list must therefore hold at least as many entries as there are fields.
	/// </summary>
	[SerializeField] private ScratchOffField[] m_game_fields = null;
	[SerializeField] private bool m_randomize_game_field_locations = false;
	/// <summary>
	/// When set, initiate_game skips its per-play reshuffle, and the fields keep their last
	/// arrangement until randomize_fields_receiver is called.
	/// </summary>
	[SerializeField] private bool m_activate_randomize_via_animation = false;
	[SerializeField] private ScratchOffChest m_game_chest = null;
	[SerializeField] private GameObject m_mini_game_machine = null;
	[SerializeField] private GameObject m_mini_game_chests = null;
	[SerializeField] private GameObject m_input_blocker = null;
	[SerializeField] private Sound.SerializableMusicData m_background_music = null;
	[SerializeField] private ParticleSystem m_reward_fx = null;
	[SerializeField] private Transform m_fields_parent_transform = null;
	[SerializeField] private Transform m_double_points_enabled_fields_position_transform = null;
	/// <summary>
	/// Inclusive window for the points still needed to reach the next tier. A rolled near-miss play
	/// is kept only inside this window and falls back to standard outside it; both bounds double
	/// while double points is active.
	/// </summary>
	[SerializeField] private int m_near_miss_min_required_points = 20;
	[SerializeField] private int m_near_miss_max_required_points = 125;
	[SerializeField] private float m_intro_animation_delay = 0f;
	/// <summary>
	/// Minimum time the fields shuffle before play starts. play_score_shuffle waits for this or for
	/// the backdrop shuffle clip, whichever is longer.
	/// </summary>
	[SerializeField] private float m_score_shuffle_time = 2.5f;
	[SerializeField] private float m_final_score_revealed_delay = 1f;
	[SerializeField] private float m_post_score_collect_delay = 0.5f;
	[SerializeField] private float m_bar_fill_sound_delay = 0.6f;
	[SerializeField] private float m_pre_chest_upgrade_delay = 2f;
	[SerializeField] private float m_post_progress_bar_update_delay = 1f;
	[SerializeField] private float m_respawn_fields_delay = 0.5f;
	[SerializeField] private float m_game_finished_delay = 2.5f;
	[SerializeField] private float m_tutorial_idle_time = 3f;
	[SerializeField] private string m_consumable_token_display_name = "Scratch Off Token";
	[SerializeField] private bool m_loop_reward_sequence_sound = true;
	[SerializeField] private Sound.SoundFX m_reward_sequence_sound_effect = Sound.SoundFX.None;
	[SerializeField] private Color m_normal_point_color = Utility.COLOR_WHITE;
	[SerializeField] private Color m_multiplied_point_color = Utility.COLOR_YELLOW;

	/// <summary>
	/// Backing objects created in register_named_values. The matching properties read and write
	/// through them, so any property access before that call dereferences null.
	/// </summary>
	private NamedValueString m_consumable_display_name = null;
	private NamedValueInt m_current_points_display = null;
	private NamedValueInt m_current_points_towards_next_tier = null;
	private NamedValueInt m_current_reward_tier = null;
	private NamedValueObject m_current_reward_tier_chest = null;
	private NamedValueString m_current_reward_coin_amount = null;
	private NamedValueInt m_current_reward_num_awards = null;
	private NamedValueString m_current_reward_rare_chance = null;
	private NamedValueObject m_next_reward_tier_chest = null;
	private NamedValueString m_next_reward_coin_amount = null;
	private NamedValueInt m_next_reward_num_awards = null;
	private NamedValueString m_next_reward_rare_chance = null;
	private NamedValueInt m_current_reward_tier_requirement = null;
	private NamedValueFloat m_current_reward_tier_percentage = null;
	private NamedValueBool m_double_points_available = null;
	private NamedValueBool m_double_points_active = null;
	private NamedValueBool m_scratch_field_tutorial_active = null;
	private NamedValueInt m_double_points_cost = null;
	private NamedValueInt m_keep_playing_cost = null;
	private NamedValueString m_keep_playing_text = null;
	private NamedValueBool m_show_info_widget_buttons = null;
	private NamedValue<ComparableColor> m_score_color_value_normal = null;
	private NamedValue<ComparableColor> m_score_color_value_multiplied = null;

	/// <summary>
	/// Local position of the fields parent, captured in init. initiate_game restores it for plays
	/// without double points and otherwise moves the parent to the double-points transform's local
	/// position.
	/// </summary>
	private Vector3 m_double_points_disabled_fields_position = MathHelper.VECTOR3_ZERO;
	/// <summary>
	/// Fields tapped in the current play, in tap order. Its count caps reveals at
	/// FIELD_REVEAL_LIMIT, and end_game_sequence sums the values of these fields.
	/// </summary>
	private List<ScratchOffField> m_selected_fields = new List<ScratchOffField>();
	/// <summary>
	/// Points needed per tier, copied from ABVariables in init. Entry n is the span from tier n to
	/// tier n+1, so tier boundaries are running sums of these entries.
	/// </summary>
	private int[] m_tier_requirements = null;
	private GameObject m_game_start_dialog = null;
	private ResourceBar m_resource_bar = null;
	private RewardedChestLootTableUI m_left_loot_table = null;
	private RewardedChestLootTableUI m_right_loot_table = null;
	/// <summary>
	/// Guards against a UI button being handled twice. Each handler clears it before acting, and it
	/// is set again only once the next set of buttons is on screen.
	/// </summary>
	private bool m_accepting_ui_input = true;
	/// <summary>
	/// True from initiate_game until end_game. Play buttons and a hide_game call without force are
	/// ignored while it is set.
	/// </summary>
	private bool m_game_running = false;
	/// <summary>
	/// Gates touch handling and the idle-shake timer; it is true only between start_game and
	/// end_game.
	/// </summary>
	private bool m_accepting_game_input = false;
	private bool m_is_music_playing = false;
	private float m_time_since_tap = 0f;
	/// <summary>
	/// Values for the current play in assignment order: the first FIELD_REVEAL_LIMIT go to tapped
	/// fields, and the rest go to unrevealed fields when the play ends.
	/// </summary>
	private Queue<int> m_current_point_values_queue = new Queue<int>();
	/// <summary>
	/// Outcome type actually used for the last play, after any near-miss fallback; it is reported
	/// with button-press metrics.
	/// </summary>
	private ValueArrayType m_last_score_value_type = ValueArrayType.Standard;
	private FieldPositionData[] m_game_field_potential_locations = null;
	/// <summary>
	/// Set by the debug kill so that pending steps of display_game return early instead of
	/// continuing the intro.
	/// </summary>
	private bool m_game_force_killed = false;
	/// <summary>
	/// Index into m_tier_requirements chosen by the debug cycle; -1 means no tier is targeted.
	/// </summary>
	private int m_debug_target_tier = -1;

	public static event System.Action on_scratch_off_display_started_event;
	/// <summary>
	/// Raised with true for plays paid with a token and with false for plays bought through keep
	/// playing.
	/// </summary>
	public static event System.Action<bool> on_scratch_off_played_event;
	public static event System.Action<int> on_scratch_off_chest_collected_event;
	/// <summary>
	/// Arguments are the metric key joined with the tier, whether double points is active, and the
	/// name of the last outcome type.
	/// </summary>
	public static event System.Action<string, bool, string> on_scratch_off_button_pressed_event;

	public static bool Initialized { get; private set; }
	public static bool IsGameShowing { get; private set; }

	public int TotalTimesCompleted { get; private set; }
	public int TimesPlayedCurrentGame { get; private set; }
	public int CurrentPointsEarned { get; private set; }

	public bool CanPlay
	{
		get
		{
			// A play needs at least one scratch-off token.
			return (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.ScratchOffTokens, 1));
		}
	}

	public bool ReadyForPlay
	{
		get
		{
			// Launch conditions: the game is not already showing, the main screen is up with no
			// dialogs, the screen is not locked, the game is not paused through a zero time scale,
			// and no chest rewards are spawning. try_to_launch_game_coroutine rechecks these once
			// per second.
			return (!IsGameShowing
			   && Menus.CurrentScreen == ScreenType.Main
			   && MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs == 0
			   && !Menus.IsScreenLocked
			   && !Mathf.Approximately(Time.timeScale, 0f)
			   && !MonoBehaviourSingleton<RewardedChestManager>.Instance.RewardsAreSpawning);
		}
	}

	public string ConsumableDisplayName { private set { m_consumable_display_name.set_value(value); } get { return m_consumable_display_name.get_value(); } }
	public int CurrentPointsEarnedDisplay { private set { m_current_points_display.set_value(value); } get { return m_current_points_display.get_value(); } }
	public int CurrentPointsTowardsNextTier { private set { m_current_points_towards_next_tier.set_value(value); } get { return m_current_points_towards_next_tier.get_value(); } }
	public int CurrentRewardTier
	{
		private set
		{
			// Besides storing the tier, the setter refreshes the left loot table with this tier's
			// chest and the right table with the next tier's chest. At MAX_REWARD_TIER the right
			// table keeps whatever it last showed.
			m_current_reward_tier.set_value(value);

			Chest chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.ScratchOff, REWARD_TIER_KEY + value);
			m_left_loot_table.update_loot_table_values(chest);

			if (value != MAX_REWARD_TIER)
			{
				chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.ScratchOff, REWARD_TIER_KEY + (value + 1));
				m_right_loot_table.update_loot_table_values(chest);
			}

			// A zero-delay GameHelper.wait_to_call flags every child UIGrid for repositioning, so
			// the grids lay out again after the loot table contents change.
			GameHelper.wait_to_call(this, delegate ()
			{
				UIGrid[] grids = GetComponentsInChildren<UIGrid>();

				for (int i = 0; i < grids.Length; i++)
				{
					grids[i].repositionNow = true;
				}
			}, 0f, true);
		}

		get { return m_current_reward_tier.get_value(); }
	}

	public GameObject CurrentRewardTierChest { private set { m_current_reward_tier_chest.set_value(value); } get { return m_current_reward_tier_chest.get_value(); } }
	public string CurrentRewardCoinAmount { private set { m_current_reward_coin_amount.set_value(value); } get { return m_current_reward_coin_amount.get_value(); } }
	public int CurrentRewardNumAwards { private set { m_current_reward_num_awards.set_value(value); } get { return m_current_reward_num_awards.get_value(); } }
	public string CurrentRewardRareChance { private set { m_current_reward_rare_chance.set_value(value); } get { return m_current_reward_rare_chance.get_value(); } }

	public GameObject NextRewardTierChest { private set { m_next_reward_tier_chest.set_value(value); } get { return m_next_reward_tier_chest.get_value(); } }
	public string NextRewardCoinAmount { private set { m_next_reward_coin_amount.set_value(value); } get { return m_next_reward_coin_amount.get_value(); } }
	public int NextRewardNumAwards { private set { m_next_reward_num_awards.set_value(value); } get { return m_next_reward_num_awards.get_value(); } }
	public string NextRewardRareChance { private set { m_next_reward_rare_chance.set_value(value); } get { return m_next_reward_rare_chance.get_value(); } }
	public int CurrentRewardTierRequirement { private set { m_current_reward_tier_requirement.set_value(value); } get { return m_current_reward_tier_requirement.get_value(); } }
	public float CurrentRewardTierPercentage { private set { m_current_reward_tier_percentage.set_value(value); } get { return m_current_reward_tier_percentage.get_value(); } }
	public bool DoublePointsActive { private set { m_double_points_active.set_value(value); } get { return m_double_points_active.get_value(); } }
	public bool ScratchFieldTutorialActive { private set { m_scratch_field_tutorial_active.set_value(value); } get { return m_scratch_field_tutorial_active.get_value(); } }
	public int DoublePointsCost { private set { m_double_points_cost.set_value(value); } get { return m_double_points_cost.get_value(); } }
	public int KeepPlayingCost { private set { m_keep_playing_cost.set_value(value); } get { return m_keep_playing_cost.get_value(); } }
	/// <summary>
	/// Equals the length of the ABVariables tier list, so it is valid only after init.
	/// </summary>
	public int TierCount { get { return m_tier_requirements.Length; } }
	public int DebugTargetTier { get { return m_debug_target_tier; } private set { m_debug_target_tier = value; } }
	public ComparableColor ScoreColorNormal { get { return m_score_color_value_normal.Value; } }
	public ComparableColor ScoreColorMultiplied { get { return m_score_color_value_multiplied.Value; } }

	public static bool SystemEnabled { get; set; }
	public static bool SystemForceDisabled { get; set; }

	/// <summary>
	/// Maps the callback names used by UI buttons to this class's handlers; for_validation is
	/// accepted but not read here.
	/// </summary>
	public void register_callbacks(bool for_validation = false)
	{
		DefaultCallbackRegistry.Instance.register_callback("ScratchOff.OnReplayBuyButtonClicked", new CallbackRegistryDelegate(on_buy_replay_button_clicked));
		DefaultCallbackRegistry.Instance.register_callback("ScratchOff.OnReplayClaimClicked", new CallbackRegistryDelegate(on_replay_dialog_claim_clicked));
		DefaultCallbackRegistry.Instance.register_callback("ScratchOff.OnPlayButtonClicked", new CallbackRegistryDelegate(on_play_button_clicked));
		DefaultCallbackRegistry.Instance.register_callback("ScratchOff.OnBuyDoublePointsButtonClicked", new CallbackRegistryDelegate(on_buy_double_points_and_play_button_clicked));
		DefaultCallbackRegistry.Instance.register_callback("ScratchOff.OnGetMoreGemsButtonClicked", new CallbackRegistryDelegate(on_get_more_gems_button_clicked));
	}

	/// <summary>
	/// Must run before load_data and update_point_values. It creates the NamedValue backing objects
	/// and both loot table helpers that the tier properties write to.
	/// </summary>
	public void register_named_values()
	{
		m_consumable_display_name = NamedValueRegistry.Root.set_string("ScratchOff.ConsumableDisplayName", m_consumable_token_display_name);
		m_keep_playing_cost = NamedValueRegistry.Root.set_int("ScratchOff.ReplayPremiumCurrencyCost");
		m_current_points_display = NamedValueRegistry.Root.set_int("ScratchOff.CurrentPointsEarned");
		m_current_points_towards_next_tier = NamedValueRegistry.Root.set_int("ScratchOff.CurrentPointsTowardsNextTier");
		// Starting at -1 guarantees that the first update_point_values sees a tier change and
		// fills in the chest details for tier 0.
		m_current_reward_tier = NamedValueRegistry.Root.set_int("ScratchOff.CurrentRewardTier", -1);
		m_current_reward_tier_requirement = NamedValueRegistry.Root.set_int("ScratchOff.CurrentRewardTierRequirement");
		m_current_reward_tier_percentage = NamedValueRegistry.Root.set_float("ScratchOff.CurrentRewardTierPercentage");
		m_double_points_available = NamedValueRegistry.Root.set_bool("ScratchOff.DoublePointsAvailable");
		m_double_points_cost = NamedValueRegistry.Root.set_int("ScratchOff.DoublePointsPremiumCurrencyCost");
		m_double_points_active = NamedValueRegistry.Root.set_bool("ScratchOff.DoublePointsActive");
		m_scratch_field_tutorial_active = NamedValueRegistry.Root.set_bool("ScratchOff.ScratchFieldActive");
		m_current_reward_tier_chest = NamedValueRegistry.Root.set_object("ScratchOff.CurrentRewardTierChest");
		m_next_reward_tier_chest = NamedValueRegistry.Root.set_object("ScratchOff.NextRewardTierChest");
		m_current_reward_coin_amount = NamedValueRegistry.Root.set_string("ScratchOff.CurrentRewardCoinAmount");
		m_current_reward_num_awards = NamedValueRegistry.Root.set_int("ScratchOff.CurrentRewardNumAwards");
		m_current_reward_rare_chance = NamedValueRegistry.Root.set_string("ScratchOff.CurrentRewardRareChance");
		m_next_reward_coin_amount = NamedValueRegistry.Root.set_string("ScratchOff.NextRewardCoinAmount");
		m_next_reward_num_awards = NamedValueRegistry.Root.set_int("ScratchOff.NextRewardNumAwards");
		m_next_reward_rare_chance = NamedValueRegistry.Root.set_string("ScratchOff.NextRewardRareChance");
		m_show_info_widget_buttons = NamedValueRegistry.Root.set_bool("ScratchOff.ShowInfoWidgetButtons");
		m_keep_playing_text = NamedValueRegistry.Root.set_string("ScratchOff.KeepPlayingText");
		m_score_color_value_normal = NamedValueRegistry.Root.set_named_value<ComparableColor>("ScratchOff.ScoreColorNormal");
		m_score_color_value_multiplied = NamedValueRegistry.Root.set_named_value<ComparableColor>("ScratchOff.ScoreColorMultiplied");

		m_score_color_value_normal.set_value(new ComparableColor(m_normal_point_color));
		m_score_color_value_multiplied.set_value(new ComparableColor(m_multiplied_point_color));

		m_left_loot_table = new RewardedChestLootTableUI("ScratchOff.LeftChest");
		m_right_loot_table = new RewardedChestLootTableUI("ScratchOff.RightChest");
	}

	private void Awake()
	{
		MonoBehaviourSingleton<ScratchOffManager>.Instance = this;
	}

	/// <summary>
	/// Order matters. Listeners and callbacks are hooked first, named values are registered,
	/// ABVariable overrides are applied to weights, tier requirements and costs, the fields are
	/// optionally shuffled, and finally saved progress is loaded and turned into tier display
	/// values.
	/// </summary>
	public void init()
	{
		bool disabled = false;
		Singleton<Automation>.Instance.game_specific_bool(SCRATCH_OFF_DISABLED_KEY, out disabled);
		SystemForceDisabled = disabled;

		InputManager.OnTouchResultEvent += on_touched_event_listener;
		m_game_chest.on_anim_needs_updated_values_event += update_point_values;
		RewardedChestManager.on_claim_rewards_clicked_event += on_claim_rewards_button_clicked_listener;
		RewardedChestManager.on_claim_reward_back_button_clicked_event += on_claim_reward_back_button_clicked_listener;
		RewardedChestManager.on_open_chest_clicked_event += on_open_box_button_clicked_listener;
		RewardedChestManager.on_spawn_rewards_finished_event += on_spawn_rewards_finished_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		Menus.on_after_screen_change_event += on_after_screen_change_listener;
		register_callbacks();
		register_named_values();

		m_keep_playing_text.set_value(ABVariables.SCRATCH_OFF_KEEP_PLAYING_TUTORIAL_TEXT.Value);

		// The game unlocks at the remotely tunable level from ABVariables, while double points
		// uses the fixed DOUBLE_POINTS_MIN_LEVEL.
		SystemEnabled = (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.SCRATCH_OFF_UNLOCK_LEVEL.Value);
		m_double_points_available.set_value(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= DOUBLE_POINTS_MIN_LEVEL);

		// The level listener is needed only while the game or double points is still locked;
		// on_level_change_listener unsubscribes itself once both are open.
		if (!SystemEnabled || !m_double_points_available.get_value())
		{
			Progression.on_level_change_event += on_level_change_listener;
		}

		foreach (WeightedValueType value_type in m_array_value_types)
		{
			value_type.Weight = ABVariables.get_float(value_type.LeanplumID, value_type.Weight);
		}

		float[] standard_weights = ABVariables.SCRATCH_OFF_FIELD_VALUE_STANDARD_WEIGHTS.Value;

		// Remote weights replace inspector weights only when the counts match, pairing the two by
		// index. Otherwise the inspector weights stay as they are.
		if (standard_weights.Length == m_standard_field_values.Count)
		{
			for (int i = 0; i < standard_weights.Length; i++)
			{
				m_standard_field_values[i].Weight = standard_weights[i];
			}
		}

		var tierRequirements = ABVariables.SCRATCH_OFF_CHEST_POINT_REQUIREMENTS;
		m_tier_requirements = new int[tierRequirements.Length];

		for (int i = 0; i < m_tier_requirements.Length; i++)
		{
			m_tier_requirements[i] = tierRequirements[i].Value;
		}

		DoublePointsCost = ABVariables.SCRATCH_OFF_DOUBLE_POINTS_COSTS.Value;

		//If we need to randomize the locations of the fields, store the starting data and then call the randomization before calling update_point_values which will make the field locations persistent for that play session
		if (m_fields_parent_transform != null && m_double_points_enabled_fields_position_transform)
		{
			// The undoubled position is captured only when both transforms are set, which matches
			// the check initiate_game makes before moving the parent.
			m_double_points_disabled_fields_position = m_fields_parent_transform.localPosition;
		}

		if (m_randomize_game_field_locations)
		{
			// Snapshot taken once: a field with a mesh contributes its mesh, and any other field
			// contributes its local position and collection clip. Later shuffles permute these
			// snapshots, so arrangements are always drawn from the starting layout.
			m_game_field_potential_locations = new FieldPositionData[m_game_fields.Length];

			for (int i = 0; i < m_game_fields.Length; i++)
			{
				if (m_game_fields[i].DisplayObjectMesh != null)
				{
					m_game_field_potential_locations[i] = new FieldPositionData(m_game_fields[i].DisplayObjectMesh);
				}
				else
				{
					m_game_field_potential_locations[i] = new FieldPositionData(m_game_fields[i].transform.localPosition, m_game_fields[i].ScoreCollectionAnimation);
				}
			}

			randomize_fields_receiver();
		}

		// get_near_miss_values relies on this ascending order to reach the tightest bracket first.
		// Example: with brackets of 50, 100 and 150 and 70 points needed, the 100 bracket is
		// chosen.
		m_near_miss_field_values.Sort(delegate (PrerequisiteValueArray a, PrerequisiteValueArray b)
		{
			return a.MaxRequiredAmount.CompareTo(b.MaxRequiredAmount);
		});

		load_data();
		update_point_values();
		Initialized = true;
	}

	/// <summary>
	/// Shuffles the snapshot array, then gives field i the i-th entry. Mesh fields take only the
	/// mesh, while other fields take the position together with the collection animation, so the
	/// animation travels with the spot it belongs to.
	/// </summary>
	public void randomize_fields_receiver()
	{
		m_game_field_potential_locations.shuffle();

		for (int i = 0; i < m_game_field_potential_locations.Length; i++)
		{
			if (m_game_fields[i].DisplayObjectMesh != null)
			{
				m_game_fields[i].DisplayObjectMesh = m_game_field_potential_locations[i].DisplayObjectMesh;
			}
			else
			{
				m_game_fields[i].transform.localPosition = m_game_field_potential_locations[i].FieldPosition;
				m_game_fields[i].ScoreCollectionAnimation = m_game_field_potential_locations[i].ObjectCollectionAnimation;
			}
		}
	}

	/// <summary>
	/// Undoes every subscription made in init, including the level listener, which may already have
	/// removed itself. Removing a handler that is not attached leaves a C# event unchanged.
	/// </summary>
	public void shutdown()
	{
		Initialized = false;
		Progression.on_level_change_event -= on_level_change_listener;
		InputManager.OnTouchResultEvent -= on_touched_event_listener;
		m_game_chest.on_anim_needs_updated_values_event -= update_point_values;
		RewardedChestManager.on_claim_rewards_clicked_event -= on_claim_rewards_button_clicked_listener;
		RewardedChestManager.on_claim_reward_back_button_clicked_event -= on_claim_reward_back_button_clicked_listener;
		RewardedChestManager.on_open_chest_clicked_event -= on_open_box_button_clicked_listener;
		RewardedChestManager.on_spawn_rewards_finished_event -= on_spawn_rewards_finished_listener;
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
		Menus.on_after_screen_change_event -= on_after_screen_change_listener;
	}

	private void load_data()
	{
		CurrentPointsEarned = SaveSystemHelper.get_int(CURRENT_POINTS_EARNED_SAVE_KEY);
		DoublePointsActive = SaveSystemHelper.load_bool(DOUBLE_POINTS_ACTIVE_SAVE_KEY);
		TotalTimesCompleted = SaveSystemHelper.get_int(TOTAL_TIMES_COMPLETED_SAVE_KEY);
		TimesPlayedCurrentGame = SaveSystemHelper.get_int(TIMES_PLAYED_CURRENT_GAME_SAVE_KEY);

		// The display value is seeded only when unclaimed points exist; otherwise it is left as it
		// is, and update_point_values derives tier 0 from it.
		if (CurrentPointsEarned > 0)
		{
			CurrentPointsEarnedDisplay = CurrentPointsEarned;
		}

		update_point_values();
	}

	/// <summary>
	/// Writes the four persisted values. It runs from update_point_values and straight after each
	/// outcome is generated, so a play's reward is stored before its fields are scratched.
	/// </summary>
	private void save_data()
	{
		SaveSystemHelper.set_int(CURRENT_POINTS_EARNED_SAVE_KEY, CurrentPointsEarned);
		SaveSystemHelper.set_int(TOTAL_TIMES_COMPLETED_SAVE_KEY, TotalTimesCompleted);
		SaveSystemHelper.set_int(TIMES_PLAYED_CURRENT_GAME_SAVE_KEY, TimesPlayedCurrentGame);
		SaveSystemHelper.save_bool(DOUBLE_POINTS_ACTIVE_SAVE_KEY, DoublePointsActive);
	}

	public void enable_game()
	{
		// While the machine's autodrop is on, or when no token is held, nothing is launched.
		if (MachineProxy.CurrentMachine.IsAutodropOn)
		{
			return;
		}

		if (!CanPlay)
		{
			return;
		}

		StartCoroutine(try_to_launch_game_coroutine());
	}

	private IEnumerator try_to_launch_game_coroutine()
	{
		// enable_game has several callers, so more than one of these loops can run at once. The
		// first to find ReadyForPlay sets IsGameShowing, which makes ReadyForPlay false for the
		// others; they keep polling while tokens remain and stop as soon as none are left.
		while (true)
		{
			if (!CanPlay)
			{
				yield break;
			}

			if (ReadyForPlay)
			{
				m_game_force_killed = false;
				IsGameShowing = true;
				display_game();
				yield break;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Locks the main game (screen, rate prompt, HUD, popups, shaking, banner, machine and hardware
	/// buttons), then chains three delayed steps. After m_intro_animation_delay the intro backdrop
	/// plays; after the backdrop length the chest spawn plays; after the chest length the start
	/// dialog opens. Each step returns early once m_game_force_killed is set.
	/// </summary>
	private void display_game()
	{
		if (on_scratch_off_display_started_event != null)
		{
			on_scratch_off_display_started_event();
		}

		Menus.IsScreenLocked = true;
		MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = false;
		MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
		MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
		MachineProxy.CurrentMachine.activate_flush_surface(true);
		MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
		MachineProxy.CurrentMachine.pause(true, false, "ScratchOffPlayGame");
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = false;

		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(true);
		}

		MonoBehaviourSingleton<Sound>.Instance.stop_all_sound_fx(false);

		GameHelper.wait_to_call(this, delegate () //this is here as some sound effects require a delay to prevent overlapping, so we want one hard set delay for the sounds to work properly without slowing everything down
		{
			if (m_game_force_killed)
			{
				return;
			}

			float backdrop_length = play_animation(ScratchOffBackdropAnimationType.Intro);

			Sound.SerializableMusicData bg_params = m_background_music;
			// The music delay adds the backdrop length, so the music starts when the intro clip
			// ends.
			MonoBehaviourSingleton<Sound>.Instance.play_music(bg_params.Music, bg_params.FadeIn, bg_params.Volume, backdrop_length + bg_params.Delay, bg_params.Loop, bg_params.CanOverlap, bg_params.CrossfadeIn);
			m_is_music_playing = true;

			GameHelper.wait_to_call(this, delegate ()
			{
				if (m_game_force_killed)
				{
					return;
				}

				float chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.Spawn, false);

				GameHelper.wait_to_call(this, delegate ()
				{
					if (m_game_force_killed)
					{
						return;
					}

					m_accepting_ui_input = true;
					m_game_start_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_game_start_dialog_resource_id);
				}, chest_length);
			}, backdrop_length);
		}, m_intro_animation_delay);
	}

	/// <summary>
	/// from_keep_playing skips the token check and deduction, because the replay handler has
	/// already charged premium currency for the play.
	/// </summary>
	private void initiate_game(bool from_keep_playing)
	{
		if (!from_keep_playing)
		{
			if (!CanPlay)
			{
				return;
			}

			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.ScratchOffTokens, 1, PlayerResourceChangeType.ScratchOff);
		}

		if (m_fields_parent_transform != null && m_double_points_enabled_fields_position_transform != null)
		{
			m_fields_parent_transform.localPosition = ((DoublePointsActive) ? m_double_points_enabled_fields_position_transform.localPosition : m_double_points_disabled_fields_position);
		}

		m_selected_fields.Clear();
		m_game_running = true;

		if (m_randomize_game_field_locations && !m_activate_randomize_via_animation)
		{
			randomize_fields_receiver();
		}

		// Fields are reset before values are generated, which clears the previous play's revealed
		// state.
		foreach (ScratchOffField field in m_game_fields)
		{
			field.reset();
		}

		// Refreshes tier, requirement and progress first, because generate_score_values reads
		// CurrentRewardTierRequirement and CurrentPointsTowardsNextTier to judge a near miss.
		update_point_values();

		int total_reward_value = 0;
		generate_score_values(out total_reward_value);
		// The reward is banked at once, while the displayed score catches up later in
		// point_increment_sequence. During a play CurrentPointsEarned therefore runs ahead of
		// CurrentPointsEarnedDisplay.
		CurrentPointsEarned += total_reward_value;
		save_data();

		StartCoroutine(play_score_shuffle());
	}

	private IEnumerator play_score_shuffle()
	{
		foreach (ScratchOffField field in m_game_fields)
		{
			field.start_shuffle(m_score_shuffle_time);
		}

		// Fields and backdrop shuffle together, and the wait covers the longer of the two before
		// the idle clip and start_game.
		float shuffle_time = play_animation(ScratchOffBackdropAnimationType.Shuffle);
		yield return new WaitForSeconds((shuffle_time > m_score_shuffle_time) ? shuffle_time : m_score_shuffle_time);

		if (!DoublePointsActive)
		{
			play_animation(ScratchOffBackdropAnimationType.Idle);
		}
		else
		{
			play_animation(ScratchOffBackdropAnimationType.DoublePointsIdle);
		}

		start_game();
	}

	/// <summary>
	/// Picks the outcome type, builds the ordered value list and queues it. total_reward_value is
	/// the sum of the first FIELD_REVEAL_LIMIT values, doubled while double points is active.
	/// </summary>
	private void generate_score_values(out int total_reward_value)
	{
		ValueArrayType array_type = get_value_array_type();

		if (array_type == ValueArrayType.NearMiss)
		{
			// Example: a requirement of 200 with 150 earned leaves 50 needed, which lies within
			// the default 20–125 window, so the near miss stands. With only 20 earned, 180 is
			// needed and the play becomes standard. Under double points the window is 40–250.
			int needed_points = CurrentRewardTierRequirement - CurrentPointsTowardsNextTier;
			int min_near_miss_points = m_near_miss_min_required_points;
			int max_near_miss_points = m_near_miss_max_required_points;

			if (DoublePointsActive)
			{
				min_near_miss_points *= 2;
				max_near_miss_points *= 2;
			}

			if (!needed_points.within_inclusive(min_near_miss_points, max_near_miss_points))
			{
				array_type = ValueArrayType.Standard;
			}
		}

		// get_near_miss_values and get_lucky_values return the serialized lists themselves, so
		// copying here keeps the removal and shuffle below from altering inspector data.
		List<int> field_values;

		if (array_type == ValueArrayType.NearMiss)
		{
			field_values = new List<int>(get_near_miss_values());
		}
		else if (array_type == ValueArrayType.Lucky)
		{
			field_values = new List<int>(get_lucky_values());
		}
		else
		{
			field_values = new List<int>(get_standard_values());
		}

		m_last_score_value_type = array_type;
		m_current_point_values_queue.Clear();
		string values = string.Empty;
		total_reward_value = 0;

		// The first three values are the ones the player wins, whichever fields are tapped.
		// Example: 10, 25 and 5 give 40, or 80 with double points. The source list must hold at
		// least FIELD_REVEAL_LIMIT entries.
		for (int index = 0; index < FIELD_REVEAL_LIMIT; index++)
		{
			values = values + field_values[index] + " ";
			m_current_point_values_queue.Enqueue(field_values[index]);
			total_reward_value += field_values[index] * ((DoublePointsActive) ? 2 : 1);
		}

		field_values.RemoveRange(0, FIELD_REVEAL_LIMIT);
		// Queues the remaining values in random order. Each step takes a random entry from the
		// unconsumed front part and fills its slot with the last unconsumed entry. For [a, b, c],
		// picking index 0 queues a and the list becomes [c, b]; picking 0 again queues c; then
		// Random.Range(0, 0) returns 0 and queues b. Every value is queued once.
		int i = field_values.Count;

		while (i > 0)
		{
			--i;
			var idx = UnityEngine.Random.Range(0, i);
			m_current_point_values_queue.Enqueue(field_values[idx]);
			values = values + field_values[idx] + " ";
			field_values[idx] = field_values[i];
		}
	}

	/// <summary>
	/// For early sessions a scripted type is used: TotalTimesCompleted selects the session list and
	/// TimesPlayedCurrentGame selects the entry, e.g. the second session's third play reads
	/// [1].Value[2]. Each entry must name a ValueArrayType member. Enum.Parse throws on any other
	/// string, and that case, like running past either array, falls through to the weighted roll.
	/// </summary>
	private ValueArrayType get_value_array_type()
	{
		if (TotalTimesCompleted < ABVariables.SCRATCH_OFF_INITIAL_SCORE_VALUES.Length)
		{
			ABVariableArray<string> special_values = ABVariables.SCRATCH_OFF_INITIAL_SCORE_VALUES[TotalTimesCompleted];

			if (TimesPlayedCurrentGame < special_values.Value.Length)
			{
				try
				{
					ValueArrayType type = (ValueArrayType)Enum.Parse(typeof(ValueArrayType), special_values.Value[TimesPlayedCurrentGame]);
					return type;
				}
				catch (Exception)
				{
				}
			}
		}

		return WeightedObjectHelper.get_random_weighted_entry(m_array_value_types).m_array_type;
	}

	private List<int> get_standard_values()
	{
		List<WeightedValue> value_weights = new List<WeightedValue>(m_standard_field_values);
		List<int> values = new List<int>();

		// Draws without replacement until the list is empty. Higher-weighted values therefore tend
		// to land near the front, among the three winning positions.
		while (value_weights.Count > 0)
		{
			WeightedValue entry = WeightedObjectHelper.get_random_weighted_entry(value_weights);
			value_weights.Remove(entry);
			values.Add(entry.m_score_value);
		}

		return values;
	}

	private List<int> get_near_miss_values()
	{
		List<PrerequisiteValueArray> near_miss_array_types = m_near_miss_field_values;
		int needed_points = (CurrentRewardTierRequirement - CurrentPointsTowardsNextTier);
		// The default is the last bracket, which holds the largest limit after init's sort. It is
		// used when the needed points exceed every bracket's limit.
		List<WeightedValueArray> value_weights = near_miss_array_types[near_miss_array_types.Count - 1].ValueArray;

		for (int i = 0; i < near_miss_array_types.Count; i++)
		{
			int max_points = near_miss_array_types[i].MaxRequiredAmount;

			if (DoublePointsActive)
			{
				max_points *= 2;
			}

			if (needed_points <= max_points)
			{
				value_weights = near_miss_array_types[i].ValueArray;
				break;
			}
		}

		// A matched bracket with no value lists is replaced by a random bracket, which itself may
		// also be empty.
		if (value_weights.Count == 0)
		{
			value_weights = near_miss_array_types[UnityEngine.Random.Range(0, near_miss_array_types.Count)].ValueArray;
		}

		List<int> value = WeightedObjectHelper.get_random_weighted_entry(value_weights).m_value_array;
		return value;
	}

	private List<int> get_lucky_values()
	{
		List<int> value = WeightedObjectHelper.get_random_weighted_entry(m_lucky_field_values).m_value_array;
		return value;
	}

	/// <summary>
	/// Opens touch input and hides the info widget buttons. The scratch hint is active from the
	/// start, and taps clear it through reset_time_since_tap.
	/// </summary>
	private void start_game()
	{
		m_accepting_game_input = true;
		m_show_info_widget_buttons.set_value(false);
		ScratchFieldTutorialActive = true;
	}

	private void end_game()
	{
		m_game_running = false;
		m_accepting_game_input = false;
		reset_time_since_tap();
		// Advancing the play count moves get_value_array_type to the next scripted entry for the
		// following play.
		TimesPlayedCurrentGame++;
		StartCoroutine(end_game_sequence());
	}

	/// <summary>
	/// The sequence runs in order: collect animations play on the picked fields, the score is
	/// tallied tier by tier, untouched fields show what they held, field objects respawn, and then
	/// the player either claims the chest or sees the replay options.
	/// </summary>
	private IEnumerator end_game_sequence()
	{
		float reveal_anim_length = 0.0f;

		foreach (ScratchOffField field in m_selected_fields)
		{
			//make sure we wait for the longest animation
			float field_anim_length = field.play_animation(ScratchOffFieldAnimationType.FieldObjectCollect);

			if (field_anim_length > reveal_anim_length)
			{
				reveal_anim_length = field_anim_length;
			}
		}

		if (!DoublePointsActive)
		{
			play_animation(ScratchOffBackdropAnimationType.Collect);
		}
		else
		{
			play_animation(ScratchOffBackdropAnimationType.DoublePointsCollect);
		}

		// Waits for the longest field collect clip plus the configured delay, so the tally starts
		// only after every picked field has finished.
		yield return new WaitForSeconds(reveal_anim_length + m_post_score_collect_delay);

		int points = 0;

		foreach (ScratchOffField field in m_selected_fields)
		{
			points += field.FieldValue;
		}

		// Blocks until the progress bar and any chest level-ups have finished animating.
		yield return StartCoroutine(point_increment_sequence(points));

		//Get the unrevealed fields and show their values
		foreach (ScratchOffField field in m_game_fields)
		{
			// Untouched fields take the remaining queue values in m_game_fields order, so the
			// queue must hold one value per untouched field.
			if (!field.IsRevealed)
			{
				field.set_field_value(m_current_point_values_queue.Dequeue(), DoublePointsActive); //set value before scratching
				field.scratch_and_show_points_from_miss();
			}
		}

		yield return new WaitForSeconds(m_respawn_fields_delay);

		foreach (ScratchOffField field in m_game_fields)
		{
			field.spawn_field_object();
		}

		yield return new WaitForSeconds(m_game_finished_delay);

		// At the top tier there is nothing left to play for, so the chest is claimed directly.
		// Below it, the replay options and a currency resource bar are shown, and UI input reopens
		// once the chest animation ends.
		if (CurrentRewardTier == MAX_REWARD_TIER)
		{
			float chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.MaxTierClaim, false);

			GameHelper.wait_to_call(this, delegate ()
			{
				process_win();
				m_game_chest.play_animation(ScratchOffChestAnimationType.ChestIdle, false);
			}, chest_length);
		}
		else
		{
			reveal_anim_length = m_game_chest.play_animation(ScratchOffChestAnimationType.DisplayReplayOptions, false);
			m_resource_bar = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_resource_bar_resource_id, UICamera.mainCamera.transform).GetComponent<ResourceBar>();

			GameHelper.wait_to_call(this, delegate ()
			{
				m_accepting_ui_input = true;
				m_show_info_widget_buttons.set_value(true);
				try_show_keep_playing_tutorial();
			}, reveal_anim_length);
		}
	}

	/// <summary>
	/// Animates the tally. Each pass fills the current tier exactly, sets the bar to 100 percent,
	/// waits, and plays the chest level-up. Tier, progress and requirement are rebuilt from
	/// CurrentPointsEarnedDisplay by update_point_values, which init subscribes to the chest's
	/// on_anim_needs_updated_values_event.
	/// </summary>
	private IEnumerator point_increment_sequence(int points)
	{
		int remaining_points = points;

		while (CurrentPointsTowardsNextTier + remaining_points >= CurrentRewardTierRequirement && CurrentRewardTier != MAX_REWARD_TIER)
		{
			// Example: a requirement of 200 with 150 reached and 120 to add puts 50 into this tier
			// and leaves 70. If the next tier needs 300, then 0 + 70 < 300 ends the loop, and the
			// 70 is added below.
			int partial_points = CurrentRewardTierRequirement - CurrentPointsTowardsNextTier;
			remaining_points -= partial_points;
			CurrentPointsEarnedDisplay += partial_points;
			CurrentPointsTowardsNextTier = CurrentRewardTierRequirement;

			if (CurrentRewardTierRequirement > 0)
			{
				float old_percentage = CurrentRewardTierPercentage;
				CurrentRewardTierPercentage = Math.Min(100f, (float)CurrentPointsTowardsNextTier / CurrentRewardTierRequirement * 100f);

				if (IsGameShowing && !Mathf.Approximately(old_percentage, CurrentRewardTierPercentage))
				{
					MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.ScratchOffBarFill, m_bar_fill_sound_delay);
				}
			}

			yield return new WaitForSeconds(m_pre_chest_upgrade_delay);

			float chest_level_length = m_game_chest.play_animation(ScratchOffChestAnimationType.IncreaseLevel, false);
			yield return new WaitForSeconds(chest_level_length);
		}

		// At the top tier any leftover points are not added to the display value;
		// CurrentPointsEarned already holds them.
		if (CurrentRewardTier != MAX_REWARD_TIER)
		{
			CurrentPointsEarnedDisplay += remaining_points;
			update_point_values();
		}

		yield return new WaitForSeconds(m_post_progress_bar_update_delay);
	}

	/// <summary>
	/// Derives the tier by subtracting requirements from the displayed points until the remainder
	/// falls short. Example: with requirements [100, 150, 200] and 270 points, 270 becomes 170
	/// (tier 1), 170 becomes 20 (tier 2), and 20 &lt; 200 stops the loop, giving tier 2 with 20/200
	/// and 10 percent.
	/// </summary>
	public void update_point_values()
	{
		int points = CurrentPointsEarnedDisplay;
		int tier = 0;

		for (; tier < m_tier_requirements.Length; tier++)
		{
			if (points < m_tier_requirements[tier])
			{
				break;
			}

			points -= m_tier_requirements[tier];
		}

		// Chest details are fetched only when the tier changes; the chest key is Tier followed by
		// the tier number, starting at Tier0.
		if (CurrentRewardTier != tier)
		{
			Chest current_tier_chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.ScratchOff, REWARD_TIER_KEY + tier);
			CurrentRewardTierChest = current_tier_chest.ChestObject;
			CurrentRewardCoinAmount = current_tier_chest.PrimaryCurrencyRewardMinAmount + " - " + current_tier_chest.PrimaryCurrencyRewardMaxAmount;
			CurrentRewardNumAwards = current_tier_chest.NumRewards;
			CurrentRewardRareChance = current_tier_chest.RareChanceText;

			if (tier != MAX_REWARD_TIER)
			{
				Chest next_tier_chest = MonoBehaviourSingleton<RewardedChestManager>.Instance.get_chest(RewardedChestSource.ScratchOff, REWARD_TIER_KEY + (tier + 1));
				NextRewardTierChest = next_tier_chest.ChestObject;
				NextRewardCoinAmount = next_tier_chest.PrimaryCurrencyRewardMinAmount + " - " + next_tier_chest.PrimaryCurrencyRewardMaxAmount;
				NextRewardNumAwards = next_tier_chest.NumRewards;
				NextRewardRareChance = next_tier_chest.RareChanceText;
			}
		}

		CurrentRewardTier = tier;

		if (tier < m_tier_requirements.Length)
		{
			CurrentPointsTowardsNextTier = points;
			CurrentRewardTierRequirement = m_tier_requirements[tier];

			if (CurrentRewardTierRequirement > 0)
			{
				float old_percentage = CurrentRewardTierPercentage;
				CurrentRewardTierPercentage = Math.Min(100f, (float)CurrentPointsTowardsNextTier / CurrentRewardTierRequirement * 100f);

				// The bar-fill sound plays only while the game is visible and the percentage
				// actually rises.
				if (IsGameShowing && !Mathf.Approximately(old_percentage, CurrentRewardTierPercentage) && old_percentage < CurrentRewardTierPercentage)
				{
					MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.ScratchOffBarFill, m_bar_fill_sound_delay);
				}
			}
		}
		else
		{
			// Past the last requirement the tier equals the array length. Progress is pinned to
			// the previous requirement so the bar reads full.
			CurrentPointsTowardsNextTier = CurrentRewardTierRequirement;
			CurrentRewardTierPercentage = 100f;
		}

		// The keep-playing cost is indexed by tier, so the ABVariables cost list must cover tiers
		// 0 through MAX_REWARD_TIER - 1.
		if (CurrentRewardTier < MAX_REWARD_TIER)
		{
			KeepPlayingCost = ABVariables.SCRATCH_OFF_KEEP_PLAYING_COSTS[CurrentRewardTier].Value;
		}

		save_data();
	}

	public void hide_game(bool force_hide = false)
	{
		// While a play is running, only a forced call hides the game.
		if (m_game_running && !force_hide)
		{
			return;
		}

		play_animation(ScratchOffBackdropAnimationType.Outro);
		m_mini_game_machine.SetActive(false);
		m_mini_game_chests.SetActive(false);

		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(false);
		}
	}

	/// <summary>
	/// Brings the game objects back with no intro; the claim back button uses this to return from
	/// the chest screen.
	/// </summary>
	private void show_game_immediate()
	{
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = false;
		m_mini_game_machine.SetActive(true);
		m_mini_game_chests.SetActive(true);
		IsGameShowing = true;
	}

	/// <summary>
	/// Does nothing when there are no unclaimed points. Otherwise it applies the same locks as
	/// display_game without the intro or start dialog, plays the ReturnClaim chest clip, and then
	/// hands over to the chest claim.
	/// </summary>
	public void resume_play_from_quit()
	{
		if (CurrentPointsEarned <= 0)
		{
			return;
		}

		update_point_values();
		Menus.IsScreenLocked = true;
		MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = false;
		MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
		MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
		MachineProxy.CurrentMachine.activate_flush_surface(true);
		MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
		MachineProxy.CurrentMachine.pause(true, false, "ScratchOffResumeFromQuit");

		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(true);
		}

		IsGameShowing = true;
		float total_chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.ReturnClaim, false);

		GameHelper.wait_to_call(this, delegate ()
		{
			process_win();
			m_game_chest.play_animation(ScratchOffChestAnimationType.ChestIdle, false);
		}, total_chest_length);
	}

	private void process_win()
	{
		// Only a positive score leads to a claim. The game is force-hidden and hardware buttons
		// are re-enabled before the rewarded chest for the current tier is shown.
		if (CurrentPointsEarned > 0)
		{
			hide_game(true);
			MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = true;
			MonoBehaviourSingleton<RewardedChestManager>.Instance.show_rewarded_chest(RewardedChestSource.ScratchOff, (REWARD_TIER_KEY + CurrentRewardTier));
		}
	}

	private void generate_rewards()
	{
		MonoBehaviourSingleton<RewardedChestManager>.Instance.generate_rewards(RewardedChestSource.ScratchOff, (REWARD_TIER_KEY + CurrentRewardTier), false);
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// Any token gain, or a change that leaves tokens above zero, tries to launch the game.
		if (resource_type == PlayerResourceType.ScratchOffTokens && amount > 0)
		{
			enable_game();
		}
	}

	private void on_level_change_listener(int current_level, int prev_level)
	{
		// On the first level at or above the unlock level, the game is enabled and a nearby coin
		// is converted into a scratch-off coin at the named spawn transform.
		if (!SystemEnabled && current_level >= ABVariables.SCRATCH_OFF_UNLOCK_LEVEL.Value)
		{
			SystemEnabled = true;

			//spawn a free token for the player
			CoinConverter.convert_closest_coin_to_specific_special(MachineProxy.CurrentMachine.get_named_transform(NAMED_TRANSFORM_SCRATCH_OFF_FTUE_SPAWN_POSITION).position, MachineProxy.CurrentMachine.get_coin_prefab_from_type("ScratchOff", null), true, Coin.CoinSpawnType.FTUE);
		}

		m_double_points_available.set_value(current_level >= DOUBLE_POINTS_MIN_LEVEL);

		// Once both features are unlocked this listener has nothing left to do and removes itself.
		if (SystemEnabled && m_double_points_available.get_value())
		{
			Progression.on_level_change_event -= on_level_change_listener;
		}
	}

	private void on_touched_event_listener(List<TouchResult> touch_results)
	{
		if (!m_accepting_game_input)
		{
			return;
		}

		// An empty queue means no values were generated for this play, so touches are ignored.
		if (m_current_point_values_queue.Count == 0)
		{
			return;
		}

		// Only the first touch result is examined.
		GameObject touched_object = touch_results[0].TouchedObject;

		// A touch that begins spawns the tap effect and shudders an unrevealed field; revealing
		// happens only when the touch ends.
		if (touch_results[0].Phase == TouchPhase.Began)
		{
			touched_object = touch_results[0].TouchedObject;
			spawn_tap_point_fx(touch_results[0].RaycastIntersectionPosition);

			foreach (ScratchOffField field in m_game_fields)
			{
				if (field.gameObject == touched_object)
				{
					if (!field.IsRevealed)
					{
						field.play_animation(ScratchOffFieldAnimationType.FieldShudder, true);
					}

					reset_time_since_tap();
					return;
				}
			}
		}
		else if (touch_results[0].Phase == TouchPhase.Ended)
		{
			touched_object = touch_results[0].TouchedObject;

			foreach (ScratchOffField field in m_game_fields)
			{
				if (field.gameObject == touched_object)
				{
					// A reveal needs an unrevealed field and fewer than FIELD_REVEAL_LIMIT picks.
					// A field that already shows its value taunts, and anything else shudders.
					if (!field.IsRevealed && m_selected_fields.Count < FIELD_REVEAL_LIMIT)
					{
						StartCoroutine(reveal_score_coroutine(field));
					}
					else if (field.IsValueShown)
					{
						field.play_animation(ScratchOffFieldAnimationType.FieldObjectTaunt);
					}
					else
					{
						field.play_animation(ScratchOffFieldAnimationType.FieldShudder);
					}

					reset_time_since_tap();
					return;
				}
			}
		}
	}

	private void spawn_tap_point_fx(Vector3 position)
	{
		if (m_tap_fx_prefab == null)
		{
			return;
		}

		// The effect comes from the shared FX pool and is reparented under m_tap_fx_pool_parent
		// before it is placed and played.
		ParticleSystem tap_fx = FXPoolManager.get_fx(m_tap_fx_prefab);
		tap_fx.transform.parent = m_tap_fx_pool_parent;
		tap_fx.transform.position = position;
		tap_fx.Play();
	}

	private void Update()
	{
		// The idle timer runs only while the player still has picks left.
		if (m_accepting_game_input && m_selected_fields.Count < FIELD_REVEAL_LIMIT)
		{
			m_time_since_tap += Time.deltaTime;

			// With the default m_tutorial_idle_time of 3, every 3 seconds without a tap re-enables
			// the hint and shakes each unrevealed field after its own random delay.
			if (m_time_since_tap >= m_tutorial_idle_time)
			{
				ScratchFieldTutorialActive = true;
				m_time_since_tap = 0f;

				foreach (ScratchOffField field in m_game_fields)
				{
					if (!field.IsRevealed)
					{
						// Copies the loop variable so each delayed closure keeps its own field.
						ScratchOffField temp_field = field;

						GameHelper.wait_to_call(this, delegate ()
						{
							temp_field.play_animation(ScratchOffFieldAnimationType.FieldShudder, true);
						}, UnityEngine.Random.Range(0f, IDLE_FIELD_SHAKE_TIME_VARIANCE));
					}
				}
			}
		}
	}

	private void reset_time_since_tap()
	{
		m_time_since_tap = 0f;
		ScratchFieldTutorialActive = false;
	}

	private IEnumerator reveal_score_coroutine(ScratchOffField field)
	{
		// The field is recorded before the first yield, so the touch handler's count check sees it
		// at once and a fourth pick is impossible.
		m_selected_fields.Add(field);
		// Captured now, because later reveals change the count; only the coroutine for the third
		// pick ends the play.
		bool is_last_score = (m_selected_fields.Count == FIELD_REVEAL_LIMIT);
		field.set_field_value(m_current_point_values_queue.Dequeue(), DoublePointsActive); //set value before scratching
		float anim_length = field.scratch_and_show_points_from_click();
		yield return new WaitForSeconds(anim_length);

		// Double-points plays show an extra multiply animation and wait for it before any end-game
		// step.
		if (DoublePointsActive)
		{
			anim_length = field.play_animation(ScratchOffFieldAnimationType.FieldObjectMultiply, true);
			yield return new WaitForSeconds(anim_length);
		}

		if (is_last_score)
		{
			yield return new WaitForSeconds(m_final_score_revealed_delay);
			end_game();
		}
	}

	/// <summary>
	/// Returns the clip length at the speed used, so callers can time the next step. It returns 0,
	/// which means continue at once, when the type has no data entry, the speed multiplier is 0, or
	/// the clip is missing from the Animation component.
	/// </summary>
	public float play_animation(ScratchOffBackdropAnimationType type, bool play_sounds = true)
	{
		ScratchOffBackdropAnimationData anim_data = m_backdrop_animation_data.FirstOrDefault(x => x.AnimationType == type);

		if (anim_data == null)
		{
			return 0f;
		}

		if (anim_data.SpeedMultiplier == 0f)
		{
			return 0f;
		}

		AnimationClip anim_clip = m_backdrop_animation.GetClip(anim_data.Clip.name);

		if (anim_clip == null)
		{
			return 0f;
		}

		// The sign of the multiplier is ignored. Example: a 2 second clip at -0.5 plays at speed
		// 0.5 and reports 4 seconds.
		float multiplier = Mathf.Abs(anim_data.SpeedMultiplier);
		m_backdrop_animation[anim_data.Clip.name].speed = multiplier;
		m_backdrop_animation.Play(anim_data.Clip.name);

		if (play_sounds)
		{
			foreach (Sound.SerializableSoundData sound in anim_data.SoundData)
			{
				if (sound.IsValid)
				{
					MonoBehaviourSingleton<Sound>.Instance.play_sfx(sound, false);
				}
			}
		}

		return (anim_clip.length / multiplier);
	}

	public int get_tier_requirement(int index)
	{
		var tier_requirement = m_tier_requirements[index];
		return (tier_requirement);
	}

	private void on_ready_for_chest_pulse_receiver()
	{
		m_game_chest.play_animation(ScratchOffChestAnimationType.ChestPulse, false);
	}

	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		// Returning to the main screen from a real screen while holding a token tries to launch
		// again.
		if (new_screen == ScreenType.Main && old_screen != ScreenType.None && CanPlay)
		{
			enable_game();
		}
	}

	//UI callbacks
	private void on_play_button_clicked(int index, GameObject button)
	{
		if (m_game_running)
		{
			return;
		}

		if (!m_accepting_ui_input)
		{
			return;
		}

		// Input is closed before the play starts, so a second click during setup is ignored.
		m_accepting_ui_input = false;

		initiate_game(false);

		if (on_scratch_off_played_event != null)
		{
			on_scratch_off_played_event(true);
		}
	}

	private void on_buy_double_points_and_play_button_clicked(int index, GameObject button)
	{
		if (m_game_running)
		{
			return;
		}

		if (!m_accepting_ui_input)
		{
			return;
		}

		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, DoublePointsCost))
		{
			m_accepting_ui_input = false;
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, DoublePointsCost, PlayerResourceChangeType.ScratchOffDoublePoints, null, "DoublePointsScratchOff");
			// Set before initiate_game so that the field position and doubled reward apply. It
			// stays set through later keep-playing rounds until the chest is opened.
			DoublePointsActive = true;

			initiate_game(false);

			if (on_scratch_off_played_event != null)
			{
				on_scratch_off_played_event(true);
			}

			MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_game_start_dialog);
		}
		else
		{
			// The resource bar is passed along to the currency dialog.
			MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "ScratchOffBuyDouble", DoublePointsCost, resource_bar: m_resource_bar);
		}
	}

	private void on_replay_dialog_claim_clicked(int index, GameObject button)
	{
		if (!m_accepting_ui_input)
		{
			return;
		}

		m_accepting_ui_input = false;

		// Records the keep-playing prompt as shown and dismisses it, since the player has made a
		// choice.
		MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_keep_playing_tutorial_prompt, true);
		MonoBehaviourSingleton<TutorialManager>.Instance.dismiss_current_tutorial();

		if (on_scratch_off_button_pressed_event != null)
		{
			on_scratch_off_button_pressed_event(CLAIM_BUTTON_TYPE_METRIC_KEY + CurrentRewardTier, DoublePointsActive, m_last_score_value_type.ToString());
		}

		if (m_resource_bar != null)
		{
			m_resource_bar.dismiss();
		}

		// The chest animates from its replay pose to the claim pose before the rewarded chest
		// screen opens.
		float chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.ReplayToClaim, false);

		GameHelper.wait_to_call(this, delegate ()
		{
			process_win();
			m_game_chest.play_animation(ScratchOffChestAnimationType.ChestIdle, false);
		}, chest_length);
	}

	private void on_buy_replay_button_clicked(int index, GameObject button)
	{
		if (!m_accepting_ui_input)
		{
			return;
		}

		if (m_game_running)
		{
			return;
		}

		if (on_scratch_off_button_pressed_event != null)
		{
			on_scratch_off_button_pressed_event(REPLAY_BUTTON_TYPE_METRIC_KEY + CurrentRewardTier, DoublePointsActive, m_last_score_value_type.ToString());
		}

		// The prompt is marked as shown even when the purchase below fails for lack of currency.
		MonoBehaviourSingleton<TutorialManager>.Instance.set_has_been_shown(m_keep_playing_tutorial_prompt, true);
		MonoBehaviourSingleton<TutorialManager>.Instance.dismiss_current_tutorial();

		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, KeepPlayingCost))
		{
			m_accepting_ui_input = false;
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, KeepPlayingCost, PlayerResourceChangeType.ScratchOffContinuePlay, null, "ReplayScratchOffTier" + CurrentRewardTier);

			//reset the UI and start replay
			float chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.DisplayReplayOptions, true);

			// The resource bar is dismissed only after the chest animation, so it stays on screen
			// while the options animate away.
			GameHelper.wait_to_call(this, delegate ()
			{
				if (m_resource_bar != null)
				{
					m_resource_bar.dismiss();
				}
			}, chest_length);

			MonoBehaviourSingleton<Sound>.Instance.play_music(m_background_music);
			m_is_music_playing = true;
			// Token-free replay; premium currency was charged above.
			initiate_game(true);

			if (on_scratch_off_played_event != null)
			{
				on_scratch_off_played_event(false);
			}
		}
		else
		{
			MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "ScratchOffBuyReplay", KeepPlayingCost);
		}
	}

	private void on_open_box_button_clicked_listener(RewardedChestSource source, string chest_type)
	{
		if (source != RewardedChestSource.ScratchOff)
		{
			return;
		}

		// Opening the chest ends the session. Advancing TotalTimesCompleted moves
		// get_value_array_type to the next scripted session, and every other counter, along with
		// double points, is cleared and saved.
		TotalTimesCompleted++;
		TimesPlayedCurrentGame = 0;
		CurrentPointsEarned = 0;
		CurrentPointsEarnedDisplay = 0;
		CurrentPointsTowardsNextTier = 0;
		DoublePointsActive = false;
		update_point_values();
		save_data();

		// Hardware buttons stay off here; on_claim_rewards_button_clicked_listener turns them back
		// on.
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = false;
		hide_game(true);
	}

	private void on_claim_reward_back_button_clicked_listener(RewardedChestSource source, string chest_type)
	{
		if (source != RewardedChestSource.ScratchOff)
		{
			return;
		}

		// Backing out of the chest screen restores the game with its replay options and re-blocks
		// input behind it.
		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(true);
		}

		if (on_scratch_off_button_pressed_event != null)
		{
			on_scratch_off_button_pressed_event(CLAIM_BACK_BUTTON_TYPE_METRIC_KEY + CurrentRewardTier, DoublePointsActive, m_last_score_value_type.ToString());
		}

		show_game_immediate();
		m_resource_bar = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_resource_bar_resource_id, UICamera.mainCamera.transform).GetComponent<ResourceBar>();
		float chest_length = m_game_chest.play_animation(ScratchOffChestAnimationType.ReplayToClaim, true);

		GameHelper.wait_to_call(this, delegate () //after claiming, the buttons are immediately disabled, so we need to wait until we spawn back the second set for clarity
		{
			m_accepting_ui_input = true;
			m_show_info_widget_buttons.set_value(true);
		}, chest_length);
	}

	private void on_claim_rewards_button_clicked_listener(RewardedChestSource source, string chest_type)
	{
		if (source != RewardedChestSource.ScratchOff)
		{
			return;
		}

		m_show_info_widget_buttons.set_value(false);
		// Releases the machine, banner and hardware buttons and starts the reward effects. The
		// screen lock, HUD and popups stay off until on_spawn_rewards_finished_listener.
		MachineProxy.CurrentMachine.activate_flush_surface(false);
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner();
		MachineProxy.CurrentMachine.pause(false, false, "ScratchOffClaimRewards");
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = true;

		if (on_scratch_off_chest_collected_event != null)
		{
			on_scratch_off_chest_collected_event(CurrentRewardTier);
		}

		//fx for platter escape
		if (m_reward_fx != null)
		{
			m_reward_fx.Play();
		}

		if (m_is_music_playing)
		{
			MonoBehaviourSingleton<Sound>.Instance.stop_music();
			m_is_music_playing = false;
		}

		if (m_loop_reward_sequence_sound)
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx_looping(m_reward_sequence_sound_effect, 0f);
		}
		else
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(m_reward_sequence_sound_effect);
		}

		// Clearing IsGameShowing allows a later launch, but ReadyForPlay still fails until the
		// rewards finish spawning and the screen is unlocked.
		IsGameShowing = false;
		m_game_chest.reset_chest_position();

		foreach (ScratchOffField field in m_game_fields)
		{
			field.play_animation(ScratchOffFieldAnimationType.FieldHide);
		}
	}

	private void on_spawn_rewards_finished_listener(RewardedChestSource source, string chest_type, string rewards)
	{
		if (source != RewardedChestSource.ScratchOff)
		{
			return;
		}

		// This is the last step of a claim: it undoes the remaining locks set by display_game and
		// stops the looping reward sound.
		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(false);
		}

		Menus.IsScreenLocked = false;
		MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;
		MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
		MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
		MonoBehaviourSingleton<PopupManager>.Instance.enable_popups();

		if (m_loop_reward_sequence_sound)
		{
			MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(m_reward_sequence_sound_effect);
		}

		//fx for platter escape
		if (m_reward_fx != null)
		{
			m_reward_fx.Stop();
		}
	}

	private void on_get_more_gems_button_clicked(int index, GameObject button)
	{
		if (m_resource_bar != null)
		{
			// The resource bar is hidden, not dismissed, so it remains in m_resource_bar for later
			// use.
			m_resource_bar.hide();
		}
	}

	public void try_show_keep_playing_tutorial()
	{
		// The tutorial is controlled by an ABVariables flag.
		if (!ABVariables.SCRATCH_OFF_KEEP_PLAYING_TUTORIAL_ENABLED.Value)
		{
			return;
		}

		MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_keep_playing_tutorial_prompt);
		MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_keep_playing_tutorial_prompt);
	}

	/// <summary>
	/// Calls to methods marked with these Conditional attributes are compiled only when DEBUG or
	/// UNITY_EDITOR is defined. This one steps the target tier through 0 to TierCount - 1 and then
	/// wraps back to -1.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_cycle_target_tier()
	{
		DebugTargetTier++;

		if (!m_tier_requirements.is_index_valid(DebugTargetTier))
		{
			DebugTargetTier = -1;
		}
	}

	/// <summary>
	/// Puts the score at the start of the targeted tier and jumps straight to the claim. With no
	/// target it uses 1 point, the smallest score process_win accepts.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_activate_current_tier_requirement()
	{
		int points = 0;

		if (!m_tier_requirements.is_index_valid(DebugTargetTier))
		{
			points = 1;

			CurrentPointsEarnedDisplay = points;
			CurrentPointsEarned = points;

			//Skip all the animations and jump to the point we can redeem a replay, or reward our player now that the points are where we need them
			resume_play_from_quit();
		}
		else
		{
			// Sums the requirements up to and including the target index. Example: requirements
			// [100, 150, 200] with target 1 give 250, which update_point_values turns into tier 2
			// with 0 points toward the next tier.
			for (int i = 0; i < m_tier_requirements.Length; i++)
			{
				if (i > DebugTargetTier)
				{
					break;
				}

				points += m_tier_requirements[i];
			}

			CurrentPointsEarnedDisplay = points;
			CurrentPointsEarned = points;

			//Skip all the animations and jump to the point we can redeem a replay, or reward our player now that the points are where we need them
			resume_play_from_quit();
		}
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_skip_ftue_score_values()
	{
		// Setting the count to the list length makes get_value_array_type skip the scripted
		// outcome types.
		TotalTimesCompleted = ABVariables.SCRATCH_OFF_INITIAL_SCORE_VALUES.Length;
		SaveSystemHelper.set_int(TOTAL_TIMES_COMPLETED_SAVE_KEY, TotalTimesCompleted);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_skip_ftue_chest_reward()
	{
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_skip_game()
	{
		StartCoroutine(debug_force_kill_game());
	}

	/// <summary>
	/// Ends a game at any stage. It blocks pending intro steps, closes the start dialog, rewinds
	/// the backdrop clips, removes every token so nothing relaunches, and then performs both the
	/// claim and the spawn-finished restoration in one go.
	/// </summary>
	private IEnumerator debug_force_kill_game()
	{
		m_game_force_killed = true;
		CurrentPointsEarned = 0;

		if (m_game_start_dialog != null)
		{
			MonoBehaviourSingleton<DialogManager>.Instance.close(m_game_start_dialog);
		}

		foreach (AnimationState state in m_backdrop_animation)
		{
			state.time = 0f;
		}

		yield return GameHelper.WAIT_FOR_END_OF_FRAME; //end of frame to allow the animations update at least once
		// Removing all tokens makes CanPlay false, so enable_game and any polling coroutine stop.
		int earned_coins = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.ScratchOffTokens);

		if (earned_coins > 0)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.ScratchOffTokens, earned_coins, PlayerResourceChangeType.Debug);
		}

		hide_game(true);
		MachineProxy.CurrentMachine.activate_flush_surface(false);
		MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner();
		MachineProxy.CurrentMachine.pause(false, false, "ScratchOffClaimRewards");
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = true;

		//fx for platter escape
		if (m_reward_fx != null)
		{
			m_reward_fx.Play();
		}

		if (m_is_music_playing)
		{
			MonoBehaviourSingleton<Sound>.Instance.stop_music();
			m_is_music_playing = false;
		}

		if (m_loop_reward_sequence_sound)
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx_looping(m_reward_sequence_sound_effect, 0f);
		}
		else
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(m_reward_sequence_sound_effect);
		}

		IsGameShowing = false;
		m_game_chest.reset_chest_position();

		foreach (ScratchOffField field in m_game_fields)
		{
			field.play_animation(ScratchOffFieldAnimationType.FieldHide);
		}

		if (null != m_input_blocker)
		{
			m_input_blocker.SetActive(false);
		}

		Menus.IsScreenLocked = false;
		MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;
		MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
		MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
		MonoBehaviourSingleton<PopupManager>.Instance.enable_popups();

		if (m_loop_reward_sequence_sound)
		{
			MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(m_reward_sequence_sound_effect);
		}

		//fx for platter escape
		if (m_reward_fx != null)
		{
			m_reward_fx.Stop();
		}
	}

	/// <summary>
	/// Inspector entry linking a backdrop animation type to a clip, its sounds and a playback
	/// speed; a speed of 0 makes play_animation skip the type.
	/// </summary>
	[Serializable]
	private class ScratchOffBackdropAnimationData
	{
		public ScratchOffBackdropAnimationType AnimationType;
		public AnimationClip Clip;
		public Sound.SerializableSoundData[] SoundData;
		public float SpeedMultiplier = 1f;
	}

	/// <summary>
	/// Snapshot of one field's starting look: either a mesh, or a position together with a
	/// collection clip, matching the two branches in randomize_fields_receiver.
	/// </summary>
	private struct FieldPositionData
	{
		public readonly Mesh DisplayObjectMesh;
		public readonly Vector3 FieldPosition;
		public readonly AnimationClip ObjectCollectionAnimation;

		public FieldPositionData(Vector3 position, AnimationClip collection_animation)
		{
			FieldPosition = position;
			ObjectCollectionAnimation = collection_animation;
			DisplayObjectMesh = null;
		}

		public FieldPositionData(Mesh display_object_mesh)
		{
			FieldPosition = MathHelper.VECTOR2_ZERO;
			ObjectCollectionAnimation = null;
			DisplayObjectMesh = display_object_mesh;
		}
	}

	/// <summary>
	/// Member names must match the strings stored in SCRATCH_OFF_INITIAL_SCORE_VALUES, because
	/// get_value_array_type parses them by name.
	/// </summary>
	private enum ValueArrayType
	{
		Invalid = 0,
		Standard,
		NearMiss,
		Lucky
	}

	[Serializable]
	private class WeightedValueType : IWeightedObject
	{
		public ValueArrayType m_array_type = ValueArrayType.Standard;
		[SerializeField] private float m_weight = 0f;
		[SerializeField] private string m_leanplum_id;

		public float Weight { get { return m_weight; } set { m_weight = value; } }
		/// <summary>
		/// Prefixes the serialized id with ScratchOff.OutcomeTable. to form the ABVariables key
		/// that init reads the weight from.
		/// </summary>
		public string LeanplumID { get { return ("ScratchOff.OutcomeTable." + m_leanplum_id); } set { m_leanplum_id = value; } }
	}

	[Serializable]
	private class WeightedValue : IWeightedObject
	{
		/// <summary>
		/// One score value; get_standard_values draws it at most once per play.
		/// </summary>
		public int m_score_value;
		[SerializeField] private float m_weight = 0f;
		[SerializeField] private string m_leanplum_id;

		public float Weight { get { return m_weight; } set { m_weight = value; } }
		public string LeanplumID { get { return m_leanplum_id; } set { m_leanplum_id = value; } }
	}

	[Serializable]
	private class WeightedValueArray : IWeightedObject
	{
		/// <summary>
		/// A full ordered value list for one play; its first FIELD_REVEAL_LIMIT entries are the
		/// winning values.
		/// </summary>
		public List<int> m_value_array;
		[SerializeField] private float m_weight = 0f;

		public float Weight { get { return m_weight; } set { m_weight = value; } }
	}

	[Serializable]
	private struct PrerequisiteValueArray
	{
		/// <summary>
		/// Upper limit of points still needed for this bracket to apply; get_near_miss_values
		/// doubles it while double points is active.
		/// </summary>
		public int MaxRequiredAmount;
		public List<WeightedValueArray> ValueArray;
	}
}
