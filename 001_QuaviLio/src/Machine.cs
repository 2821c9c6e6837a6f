/*
 * Base component for coin-pusher machines: it owns the plow, coin walls, friction parts, coin drop
 * buttons and the shared materials for the machine and its lights. init runs first: it finds the
 * child parts, subscribes to global game events, restores saved state and starts a brightness
 * transition that matches the timed boost. shutdown undoes this in a fixed order: it saves, moves
 * the board's items into storage, unsubscribes and then shuts down the walls. A reference-counted
 * pause stops the plow and the wall timers while dialogs or other screens are open. Subclasses
 * supply coin selection, conversion and prefab lookup through the abstract members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Base class for all machine types. This base class would be used to hold any data that is consistent
/// with all machine types. Things such as the obstacles, the randomized prizes, etc.
/// </summary>
public abstract class Machine : MonoBehaviour
{
    /// <summary>
    /// Used as the per-machine part of every save key, as "Machine.{identifier}.{suffix}", and
    /// parsed by MachineNameEnum.
    /// </summary>
    [SerializeField] protected string m_identifier;
    [SerializeField] protected MachineType m_machine_type;
    [SerializeField] protected MiniGame[] m_mini_games;
    [SerializeField] protected List<LevelBonus> m_ordered_level_up_bonuses;
    [SerializeField] protected Coin m_default_coin_prefab;
    /// <summary>
    /// Coins placed first by setup_game_board whenever the game board is set up.
    /// </summary>
    [SerializeField] protected ItemCollectableSaveData[] m_basic_coin_layout_data;
    /// <summary>
    /// Alternative layouts added after the basic layout. setup_game_board picks exactly one of them
    /// by index.
    /// </summary>
    [SerializeField] protected List<ItemCollectableSaveDataCollection> m_variable_layout_data_sets;
    
    [SerializeField] bool m_initial_layout_uses_box_colliders = true;
    [SerializeField] bool m_initial_layout_plaform_unified    = true;

    [SerializeField] private bool m_has_shake_meter;
    [SerializeField] protected List<Coin> m_special_coin_types;
    private const string PUZZLES_COMPLETED_SAVE_KEY = "PuzzlesCompleted";
    private const string MACHINE_FIRST_INIT_KEY     = "FirstTimeInit";
    private const string COIN_SELECTOR_KEY          = "CoinSelector";

    [SerializeField] private Renderer[] m_renderers_machine;
    [SerializeField] private Renderer[] m_renderers_lights;
    /// <summary>
    /// Runtime copy of the first machine renderer's material, assigned to every machine renderer in
    /// init. One SetFloat then changes all of them without touching the material asset.
    /// </summary>
    private Material m_material_machine;
    private Material m_material_lights;
    private const string BRIGHTNESS = "_Brightness";
    private const string COLOR = "_Color";
    [SerializeField] private float m_texture_transition_duration = 1.0f;
    /// <summary>
    /// Progress per second for transition_texture_coroutine, equal to 1 / duration. With the
    /// default 1.0, a full transition takes one second.
    /// </summary>
    private float m_texture_transition_delta;

    /// <summary>
    /// Static, so every machine shares it. It counts special coin spawns since the last
    /// "DozerDollar" or "Gem" coin and is persisted under a global save key.
    /// </summary>
    private static int s_premium_coin_cooldown;

    protected static TimedBoostBonusMode s_timed_boost_bonus_mode;

    protected static bool s_welcome_screen_shown_during_session = false;

    [SerializeField] protected TutorialPrompt m_you_have_coins_ftue;

    public Plow Plow { get; private set; }

    //Auto Coin Dropper
    protected AutoCoinDropper m_auto_coin_dropper;

    protected FloorFriction m_floor_friction;
    protected CoinFriction m_coin_friction;

    /// <summary>
    /// Number of outstanding pause requests. The plow and walls are paused while it is above zero.
    /// </summary>
    private int m_pause_counter;
    
    public bool IsFirstInit { get; set; }
    public BonusTestTimer[] BonusTestTimers { get; private set; }

    private const int STARTING_LAYOUT_UNASSIGNED = -1;

    protected List<Transform> m_random_transform_list;
    protected Dictionary<string, Transform> m_named_transforms = new Dictionary<string, Transform>();

    protected List<Coin> m_coin_list;

    public WeightedRandomSelector RandomCoinSelector { get; private set; }

    protected CoinWall[] m_walls;

    public bool IsPaused { get; private set; }

    protected virtual int NumPuzzleBoardsCompleted { get; private set; }

    public bool SpecialCoinRubberBandingEnabled
    {
        get { return m_special_coin_rubber_banding_enabled; }
        set
        {
            m_special_coin_rubber_banding_enabled = value;

            if (value)
            {
                init_random_coin_rubber_banding_selector();
            }
        }
    }

    public ItemCollectableSaveData[] StartingBasicCoinLayoutData
    {
        get
        {
            return m_basic_coin_layout_data;
        }
    }

    public List<ItemCollectableSaveDataCollection> VariableLayoutDataSets
    {
        get
        {
            return m_variable_layout_data_sets;
        }
    }

    public List<string> ActiveToasts
    {
        get
        {
            List<string> active_tests = new List<string>();
            if (BonusTestTimers != null)
            {
                foreach (BonusTestTimer timer in BonusTestTimers)
                {
                    if (!timer.ActiveTestId.is_null_or_white_space())
                        active_tests.Add(timer.ActiveTestId);
                }
            }

            return active_tests.Count > 0 ? active_tests : null;
        }
    }

    /// <summary>
    /// Only switching this to true builds the selector. Switching it off keeps any selector that
    /// already exists.
    /// </summary>
    private bool m_special_coin_rubber_banding_enabled;

    public List<Coin> CoinList
    {
        get
        {
            return m_coin_list;
        }
    }
    
    public AutoCoinDropper.DropMode AutodropMode
    {
        get { return m_auto_coin_dropper.Mode; }
        set { m_auto_coin_dropper.Mode = value; }
    }

    public bool IsAutodropOn { get { return AutodropMode != AutoCoinDropper.DropMode.Off; } }

    public string Identifier
    {
        get 
        { 
            return m_identifier;
        }
    }

    public MachineType MachineType
    {
        get { return m_machine_type; }
    }

    public MachineNames MachineNameEnum
    {
        get
        {
            return Enum.IsDefined(typeof(MachineNames), this.Identifier) ? (MachineNames)Enum.Parse(typeof(MachineNames), this.Identifier) : MachineNames.Invalid;
        }
    }
    
    public ReadOnlyCollection<LevelBonus> OrderedLevelUpBonuses
    {
        get { return m_ordered_level_up_bonuses.AsReadOnly(); }
    }    
    
    public bool InitialLayoutUsesBoxColliders
    {
        get { return m_initial_layout_uses_box_colliders; }
    }
    
    public bool InitialLayoutPlatformUnified
    {
        get { return m_initial_layout_plaform_unified; }
    }

    public bool HasShakeMeter { get { return m_has_shake_meter; } }

    /// <summary>
    /// Cooldown is the AB value minus the bonus modifier, with a floor of 1. For example, with 5
    /// and 2 the cooldown is 3, so this becomes true once four or more other special coins have
    /// spawned since the last premium one.
    /// </summary>
    protected bool CanSpawnPremiumCurrencyCoin { get { int cool_down = ABVariables.PREMIUM_COIN_COOLDOWN.Value - BonusSystem.Instance.PremiumCoinSpawnModifier.Value; cool_down = (cool_down < 1) ? 1 : cool_down; return (s_premium_coin_cooldown > cool_down); } }

    /// <summary>
    /// Starts at 30 and rises with crowding: 50+ coins gives 60, 55+ gives 80, 60+ gives 100. The
    /// AB modifier is then added and the result clamped to 0..100. For example, 57 coins with a
    /// modifier of -10 gives 70.
    /// </summary>
    public virtual float BoxColliderDropChance
    {
        get
        {
            int num_coins = ItemStorage.Instance.NumCoinsOnBoard;
            var chance = 30f;
            if (num_coins >= 60)
            {
                chance = 100f;
            }
            else if (num_coins >= 55)
            {
                chance = 80f;
            }
            else if (num_coins >= 50)
            {
                chance = 60f;
            }

            chance += ABVariables.GAME_BALANCE_BOX_COLLIDER_CHANCE_MODIFIER.Value;
            chance = Mathf.Clamp(chance, 0, 100);

            return chance;
        }
    }

    public static event Action<Vector3> on_drop_coin_button_event;
    public static event Action<Machine> on_machine_startup_event;
    public static event Action<Machine> on_machine_shutdown_event;
    public static event Action<bool> on_machine_highlight_updated_event;

    /// <summary>
    /// Loads the shared premium coin counter from its global save key; call this before
    /// CanSpawnPremiumCurrencyCoin is read.
    /// </summary>
    public static void static_init()
    {
        s_premium_coin_cooldown = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.DozerDollarCoinCooldown));
    }

    /// <summary>
    /// True as soon as the key exists. save_machine_info always writes this key as 0 or 1, so a
    /// machine counts as entered after its first save, whatever the value.
    /// </summary>
    public static bool has_machine_been_entered(string machine_identifier)
    {
        return SaveSystemHelper.has_key(get_save_key(machine_identifier, MACHINE_FIRST_INIT_KEY));
    }

    private static string get_save_key(string machine_identifier, string suffix)
    {
        return string.Format("Machine.{0}.{1}", machine_identifier, suffix);
    }

    /// <summary>
    /// The order of steps matters. Rubber banding goes first, because its selector uses
    /// build_save_key and only needs Identifier. Named transforms are cached before anything can
    /// look them up. The startup event fires before the walls, friction, drop buttons and materials
    /// are set up, so listeners cannot rely on those yet. m_texture_transition_delta is set before
    /// the last step starts a transition that reads it.
    /// </summary>
    public virtual void init(NamedValue<float> barrier_duration)
    {
        SpecialCoinRubberBandingEnabled = ABVariables.SPECIAL_COIN_RUBBERBANDING_ENABLED.Value;

        m_auto_coin_dropper = GetComponentInChildren<AutoCoinDropper>();
        if (m_auto_coin_dropper == null)
        {
            Debug.LogError("m_auto_coin_dropper is null!", this);
        }

        Plow = GetComponentInChildren<Plow>();

        m_animation = gameObject.GetComponent<Animation>();
        cache_named_transforms();

        // IsFirstInit becomes true only when the stored value is exactly 1. A missing key reads as
        // not yet initialised.
        this.IsFirstInit = SaveSystemHelper.get_int(build_save_key(MACHINE_FIRST_INIT_KEY)) == 1 ? true : false;

        MonoBehaviourSingleton<MachineInfo>.Instance.LastMachinePlayed = this.Identifier;

        Main.on_before_save_event += on_before_save_listener;
        Menus.on_after_screen_change_event += on_after_screen_change_listener;
        DialogManager.on_dialog_opened_event += on_dialog_opened_listener;
        DialogManager.on_dialog_closed_event += on_dialog_closed_listener;
        CoinConverter.on_special_coin_spawned_event += on_special_coin_spawned_listener;
        ItemStorage.on_num_coins_set_event += on_num_coins_set_listener;
        CoinBonusSystem.on_spawn_special_event += on_spawn_special_listener;
        CoinBonusSystem.on_silver_bonus_event += on_silver_bonus_listener;

        Progression.on_level_change_event += on_level_changed_listener;

        // Static, so the most recently initialised machine's lookup is the one every machine sees.
        s_timed_boost_bonus_mode = (TimedBoostBonusMode)BoostManager.get_boost(BoostType.TimedBoostBonusMode);

        if (s_timed_boost_bonus_mode != null)
        {
            s_timed_boost_bonus_mode.on_boost_active_changed_event += on_boost_active_changed_listener;
        }

        if (on_machine_startup_event != null)
        {
            on_machine_startup_event(this);
        }

        BonusItemsSale.Instance.init();

        update_machine_highlight();

        BonusTestTimers = GetComponentsInChildren<BonusTestTimer>();
        foreach (var timer in BonusTestTimers)
        {
            timer.init();
        }

        m_walls = GetComponentsInChildren<CoinWall>();
        for (var i = 0; i < m_walls.Length; i++)
        {
            if (m_walls[i] != null)
            {
                m_walls[i].init(barrier_duration);
                // The wall state key is the identifier, the wall prefix key and the wall's index.
                // save_machine_info builds the same key, so walls must keep their child order
                // between sessions.
                m_walls[i].load_state(Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }

        m_floor_friction = GetComponentInChildren<FloorFriction>();
        if (m_floor_friction == null)
        {
            Debug.LogError("m_floor_friction is null!", this);
        }

        m_coin_friction = GetComponentInChildren<CoinFriction>();
        if (m_coin_friction == null)
        {
            Debug.LogError("m_coin_friction is null!", this);
        }

        CoinDropButton[] coin_drop_buttons = GetComponentsInChildren<CoinDropButton>();
        foreach (CoinDropButton coin_drop_button in coin_drop_buttons)
        {
            coin_drop_button.init();
            coin_drop_button.on_button_down_event += on_drop_coin_button_listener;
        }

        if (!m_renderers_machine.is_null_or_empty())
        {
            // Copies the first renderer's sharedMaterial once. Every machine renderer then shares
            // this copy, which transition_texture_coroutine animates.
            m_material_machine = new Material(m_renderers_machine[0].sharedMaterial);
            for (var i = 0; i < m_renderers_machine.Length; ++i)
            {
                m_renderers_machine[i].sharedMaterial = m_material_machine;
            }
        }

        if (!m_renderers_lights.is_null_or_empty())
        {
            m_material_lights = new Material(m_renderers_lights[0].sharedMaterial);
            for (var i = 0; i < m_renderers_lights.Length; ++i)
            {
                m_renderers_lights[i].sharedMaterial = m_material_lights;
            }
        }

        m_texture_transition_delta = 1.0f/m_texture_transition_duration;
        
        // Picks the starting look from the boost state at init. Later changes arrive through
        // on_boost_active_changed_listener.
        if (s_timed_boost_bonus_mode != null && s_timed_boost_bonus_mode.IsActive)
        {
            transition_to_bonus_mode_texture();
        }
        else
        {
            transition_to_normal_texure();
        }
    }

    protected void on_tutorial_dismissed_listener()
    {
        HUDManager.Instance.TapHereHidden = false;
    }

    /// <summary>
    /// Builds the selector only once. It sets the subclass default weights first, then loads the
    /// saved state on top of them, then enables the group of every listed special coin type.
    /// </summary>
    private void init_random_coin_rubber_banding_selector()
    {
        if (RandomCoinSelector == null)
        {
            var fraction = ABVariables.COIN_WEIGHT_REDUCTION_FACTOR.Value;
            var percent = ABVariables.COIN_WEIGHT_INCREASE_PERCENT.Value;
            var constant = ABVariables.COIN_WEIGHT_INCREASE_CONSTANT.Value;

            RandomCoinSelector = new WeightedRandomSelector(fraction, percent, constant);

            init_default_rubber_banding_coin_weights();
            RandomCoinSelector.load_state(build_save_key(COIN_SELECTOR_KEY));

            foreach (var specialCoinType in m_special_coin_types)
            {
                RandomCoinSelector.enable_item(specialCoinType.GroupId);
            }
        }
    }

    protected virtual void init_default_rubber_banding_coin_weights()
    {
    }

    /// <summary>
    /// Each pause when leaving Main is paired with an unpause when returning to Main. A change from
    /// Main to Main pauses and then unpauses, so the counter is unchanged.
    /// </summary>
    protected virtual void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
    {
        if (old_screen == ScreenType.Main)
        {
            pause(true, false, "AfterScreenChange");
        }

        if (new_screen == ScreenType.Main)
        {
            pause(false, false, "AfterScreenChange");
        }
    }

    /// <summary>
    /// Paired with on_dialog_closed_listener through the pause counter, so nested dialogs keep the
    /// machine paused until the last one closes.
    /// </summary>
    private void on_dialog_opened_listener(string dialog_name)
    {
        pause(true, false, "DialogOpen");
    }

    private void on_dialog_closed_listener()
    {
        pause(false, false, "DialogOpen");
    }

    /// <summary>
    /// Called the first time a player enters a machine
    /// </summary>
    public void first_time_init()
    {
        if (IsFirstInit)
            return;
        
        IsFirstInit = true;
        setup_game_board();
        save_machine_info();
    }
    
    /// <summary>
    /// Conditional, so calls to this are compiled out of non-editor builds. It logs each null entry
    /// in the ordered level-up bonuses list by index.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        Utility.serialized_field_null_check(this);
        
        for (int i = 0; i < m_ordered_level_up_bonuses.Count; ++i)
        {
            if (m_ordered_level_up_bonuses[i] == null)
            {
                Debug.LogError(string.Format("m_ordered_level_up_bonuses[{0}] is null!", i), this);
            }
        }

    }

    /// <summary>
    /// Should be overriden to update level/spawn related things.
    /// </summary>
    protected virtual void on_level_changed_listener(int current_Level, int previous_level)
    {
        update_machine_highlight();
    }

    /// <summary>
    /// Starts at t = 1 - current brightness so the lerp from 1 to 0 continues from where the
    /// brightness is now. For example, brightness 0.3 gives t 0.7, and Lerp(1, 0, 0.7) = 0.3.
    /// </summary>
    private void transition_to_bonus_mode_texture()
    {
        if (m_material_machine == null)
            return;

        // StopAllCoroutines ends any transition that is still running, and with it every other
        // coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(transition_texture_coroutine(1.0f, 0f, 1.0f - m_material_machine.GetFloat(BRIGHTNESS)));
    }

    private void transition_to_normal_texure()
    {
        if (m_material_machine == null)
            return;

        StopAllCoroutines();
        // For the fade back to 1, t starts at the current brightness itself. For example,
        // brightness 0.3 resumes at t 0.3 and needs 0.7 of the duration to finish.
        StartCoroutine(transition_texture_coroutine(0f, 1.0f, m_material_machine.GetFloat(BRIGHTNESS)));
    }

    private void on_boost_active_changed_listener(bool active)
    {
        if (active)
        {
            transition_to_bonus_mode_texture();
        }
        else
        {
            transition_to_normal_texure();
        }
    }

    /// <summary>
    /// Waits one frame before each step, so the first change shows a frame after the call. t is
    /// clamped to 0..1 and the loop ends when it reaches 1. Light alpha is set to 1 - brightness,
    /// so the lights appear as the machine dims. If t_initial is already 1 or more, nothing
    /// changes.
    /// </summary>
    public IEnumerator transition_texture_coroutine(float brightness_start, float brightness_end, float t_initial)
    {
        float t = t_initial;
        Color color = Color.white;
        if (m_material_lights != null)
        {
            color = m_material_lights.GetColor(COLOR);
        }
        while (t < 1.0f)
        {
            yield return null;
            t = Mathf.Clamp(t + Time.deltaTime * m_texture_transition_delta, 0f, 1f);

            float brightness = Mathf.Lerp(brightness_start, brightness_end, t);

            if (m_material_machine != null)
            {
                m_material_machine.SetFloat(BRIGHTNESS, brightness);
            }

            if (m_material_lights != null)
            {
                color.a = 1 - brightness;
                m_material_lights.SetColor(COLOR, color);
            }
        }
    }

    /// <summary>
    /// Raises true when the player's level is at or above the CHIP_DOZER unlock level and the
    /// "Casino" machine has no first-init key saved yet.
    /// </summary>
    public void update_machine_highlight()
    {
        if (on_machine_highlight_updated_event != null)
        {
            on_machine_highlight_updated_event(Progression.Instance.CurrentLevel >= ABVariables.CHIP_DOZER_UNLOCK_LEVEL.Value && !has_machine_been_entered("Casino"));
        }
    }

    /// <summary>
    /// Writes the puzzle count, the first-init flag as 1 or 0, the selector state (only while
    /// rubber banding is on) and each wall's state under the keys init loaded them from.
    /// </summary>
    public virtual void save_machine_info()
    {
        SaveSystemHelper.set_int(build_save_key(PUZZLES_COMPLETED_SAVE_KEY), NumPuzzleBoardsCompleted);
        SaveSystemHelper.set_int(build_save_key(MACHINE_FIRST_INIT_KEY), IsFirstInit ? 1 : 0);

        if (SpecialCoinRubberBandingEnabled)
        {
            RandomCoinSelector.save_state(build_save_key(COIN_SELECTOR_KEY));
        }

        for (var i = 0; i < m_walls.Length; i++)
        {
            if (m_walls[i] != null)
            {
                m_walls[i].save_state(Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }
    }

    protected string build_save_key(string suffix)
    {
        return get_save_key(Identifier, suffix); 
    }

    /// <summary>
    /// Includes inactive children. Dictionary.Add throws on a duplicate or null name, and the empty
    /// catch swallows it. So the first transform with a given name wins, and a rejected one is also
    /// left out of the random list.
    /// </summary>
    private void cache_named_transforms()
    {
        NamedTransform[] named_transforms = GetComponentsInChildren<NamedTransform>(true);
        m_random_transform_list = new List<Transform>();
        foreach (NamedTransform named_transform in named_transforms)
        {
            try
            {
                m_named_transforms.Add(named_transform.Name, named_transform.Transform);
                if (named_transform.AddToRandomTransformList)
                {
                    m_random_transform_list.Add(named_transform.Transform);
                }
            }
            catch (Exception)
            {
                //ignore
            }
        }
    }

    /// <summary>
    /// Saves before asking ItemStorage to store and discard the field items. Game-event
    /// unsubscription mirrors init. The walls shut down only after the shutdown event has fired.
    /// </summary>
    public virtual void shutdown()
    {
        MonoBehaviourSingleton<MiniGameManager>.Instance.shutdown_all_games();

        save_machine_info();

        //add all items on the field to item storage. put them back where they were saved so we know where to respawn them.
        MonoBehaviourSingleton<ItemStorage>.Instance.save_collectables_on_field();

        //destroy the ones that aren't in item storage
        MonoBehaviourSingleton<ItemStorage>.Instance.discard_all_items();

        CoinDropButton[] coin_drop_buttons = GetComponentsInChildren<CoinDropButton>();
        foreach (CoinDropButton coin_drop_button in coin_drop_buttons)
        {
            coin_drop_button.shutdown();
        }

        Main.on_before_save_event -= on_before_save_listener;
        Menus.on_after_screen_change_event -= on_after_screen_change_listener;
        DialogManager.on_dialog_opened_event -= on_dialog_opened_listener;
        DialogManager.on_dialog_closed_event -= on_dialog_closed_listener;
        CoinConverter.on_special_coin_spawned_event -= on_special_coin_spawned_listener;
        ItemStorage.on_num_coins_set_event -= on_num_coins_set_listener;
        CoinBonusSystem.on_spawn_special_event -= on_spawn_special_listener;
        CoinBonusSystem.on_silver_bonus_event -= on_silver_bonus_listener;

        Progression.on_level_change_event -= on_level_changed_listener;

        if (s_timed_boost_bonus_mode != null)
        {
            s_timed_boost_bonus_mode.on_boost_active_changed_event -= on_boost_active_changed_listener;
        }

        if (on_machine_shutdown_event != null)
        {
            on_machine_shutdown_event(this);
        }

        for (var i = 0; i < m_walls.Length; i++)
        {
            if (m_walls[i] != null)
            {
                m_walls[i].shutdown();
            }
        }
    }

    public void activate_flush_surface(bool on_off)
    {
        foreach (CoinWall coin_wall in m_walls)
        {
            if (coin_wall != null)
            {
                coin_wall.activate_flush_surface(on_off);
            }
        }
    }

    /// <summary>
    /// Plow is read without a null check here, unlike speed_up_plow.
    /// </summary>
    private void pause_plow_and_walls(bool pause)
    {
        Plow.Paused = pause;
        
        foreach (var coinWall in m_walls)
        {
            if (coinWall != null)
            {
                coinWall.pause_timer(pause);
            }
        }
    }
 
    /// <summary>
    /// Only the first wall is queried. A null first entry reports Lowering.
    /// </summary>
    public CoinWall.WallState get_coin_wall_status()
    {
        if (null != m_walls[0])
            return m_walls[0].CoinWallState;
        else
            return CoinWall.WallState.Lowering;
    }
 
    /// <summary>
    /// Reads the first wall only and returns 0 when that entry is null.
    /// </summary>
    public float get_coin_wall_remaining_time()
    {
        float remaining_time = 0.0f;
        CoinWall coin_wall = m_walls[0];
        if (null != coin_wall)
            remaining_time = coin_wall.RemainingTime;
        return remaining_time;
    }

    public bool get_coin_wall_paused_timer()
    {
        bool paused = false;
        CoinWall coin_wall = m_walls[0];
        if (null != coin_wall)
            paused = coin_wall.PausedTimer;
        return paused;
    }
    
    /// <summary>
    /// Each pause(true) adds one to the counter and only the first actually stops the plow and
    /// walls. Each pause(false) removes one, with a floor of zero, and resumes at zero. For
    /// example, dialog open, screen change, dialog close leaves the count at 1 and the machine
    /// still paused. Passing clear_prior_pauses zeroes the count and returns. It resumes only when
    /// pause is false, and with pause true it leaves the current state unchanged. The caller string
    /// is not used in this method.
    /// </summary>
    public virtual void pause(bool pause, bool clear_prior_pauses = false, string caller = "")
    {
        if (clear_prior_pauses)
        {
            m_pause_counter = 0;

            if (IsPaused && !pause)
            {
                pause_plow_and_walls(false);
                IsPaused = false;
            }

            return;
        }

        if (pause)
        {
            if (m_pause_counter == 0)
            {
                pause_plow_and_walls(true);
                IsPaused = true;
            }

            m_pause_counter++;
        }
        else
        {
            if (m_pause_counter > 0)
            {
                m_pause_counter--;
            }

            if (m_pause_counter == 0)
            {
                pause_plow_and_walls(false);
                IsPaused = false;
            }
        }
    }

    /// <summary>
    /// Speeds the plow up for a while (the speed coin); nothing without a plow.
    /// </summary>
    public void speed_up_plow()
    {
        if (Plow != null)
        {
            Plow.speed_up();
        }
    }

    public void raise_walls()
    {
        foreach (CoinWall coin_wall in m_walls)
        {
            if (coin_wall != null)
            {
                coin_wall.raise();
            }
        }
    }

    /// <summary>
    /// On a miss it returns the machine's own transform, not null. get_random_transform uses that
    /// value to detect misses.
    /// </summary>
    public Transform get_named_transform(string transform_name)
    {
        Transform return_transform;
        if (m_named_transforms.TryGetValue(transform_name, out return_transform))
        {
            return return_transform;
        }

        return transform;
    }

    /// <summary>
    /// With no names given, it picks uniformly from the cached random list. Otherwise it picks from
    /// the names that resolve, dropping misses (and any name mapped to the machine's own
    /// transform). It returns null when nothing qualifies. Random.Range with ints excludes the
    /// upper bound, so every index is in range.
    /// </summary>
    public Transform get_random_transform(string[] transform_names = null)
    {
        List<Transform> transforms = new List<Transform>();
        if (transform_names == null || transform_names.Length == 0)
        {
            if (m_random_transform_list.Count == 0)
                return null;

            transforms = m_random_transform_list;
        }
        else
        {
            for (int i = 0; i < transform_names.Length; i++)
            {
                Transform new_transform = get_named_transform(transform_names[i]);
                if (new_transform != transform)
                {
                    transforms.Add(new_transform);
                }
            }
            if (transforms.Count == 0)
                return null;
        }

        int rand_index = UnityEngine.Random.Range(0, transforms.Count);
        return transforms[rand_index];
    }

    /// <summary>
    /// If the puzzle system is not loaded, the previous count is kept and saved again.
    /// </summary>
    private void refresh_completion_status()
    {
        if (!PuzzleManager.Instance.IsPuzzleSystemLoaded)
            return;

        NumPuzzleBoardsCompleted    = PuzzleManager.Instance.CurrentNumBoardsCompleted;
    }

    /// <summary>
    /// Refreshes before saving so the current puzzle count is written.
    /// </summary>
    private void on_before_save_listener()
    {
        refresh_completion_status();
        save_machine_info();
    }

    /// <summary>
    /// Override to do something when the number of items in ItemStorage
    /// changes
    ///
    /// Machines should override this if they implement some logic which is
    /// triggered when theh number of coins on the board changes, for example's
    /// Professor's guage.
    /// </summary>
    /// <param name="total_coins"></param>
    protected virtual void on_num_coins_set_listener(int total_coins)
    {
        if (m_floor_friction != null)
        {
            m_floor_friction.set_total_coins(total_coins);
        }

        if (m_coin_friction != null)
        {
            m_coin_friction.set_total_coins(total_coins);
        }
    }

    /// <summary>
    /// Drop a coin into the machine
    /// </summary>
    protected void on_drop_coin_button_listener(Vector3 intersection_point_vector3)
    {
        if (on_drop_coin_button_event != null)
        {
            on_drop_coin_button_event(intersection_point_vector3);
        }
    }

    /// <summary>
    /// Override this to do something when an item is loaded onto the table(not being added, but being loaded)
    /// </summary>
    /// <param name="item"></param>
    public virtual void on_item_loaded_listener(ItemCollectable item)
    {
    }

    /// <summary>
    /// Override for silver coin particles
    /// </summary>
    protected virtual void on_silver_bonus_listener()
    {

    }

    /// <summary>
    /// Override for special coin particles
    /// </summary>
    protected virtual void on_spawn_special_listener()
    {

    }

    public GameObject get_default_coin_prefab()
    {
        return m_default_coin_prefab.gameObject;
    }

    public abstract GameObject get_random_special_coin_prefab(bool update_weights = true); // a drawn coin updates the weights unless said

    public abstract void spawn_special();

    public abstract Coin handle_basic_coin_landing_conversion(Coin landed_coin);

    /// <summary>
    /// Returns null for a null or empty list, otherwise a uniformly random entry.
    /// </summary>
    protected static Coin get_random_coin_from_list(List<Coin> coin_list)
    {
        if (coin_list == null || coin_list.Count == 0)
        {
            return null;
        }

        return coin_list[Random.Range(0, coin_list.Count)];
    }

    public abstract GameObject get_coin_prefab_from_type(string group_id, string item_id = null);

    /// <summary>
    /// For the prefab lookup, item id "Box" becomes an empty string. With display_only it returns
    /// the prefab's own component without creating an instance. Otherwise it creates a coin at the
    /// origin marked as landed. Only group "Basic" with id "Box" gets ItemId "Box" and a box
    /// collider; every other coin has the box collider turned off.
    /// </summary>
    public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
    {
        if (display_only)
        {
            GameObject coin = get_coin_prefab_from_type(group_id, item_id == "Box" ? string.Empty : item_id);
            if (coin == null)
            {
                return null;
            }
            return coin.GetComponent<ItemCollectable>();
        }
        Coin new_coin = Coin.instantiate_coin(get_coin_prefab_from_type(group_id, item_id == "Box" ? string.Empty : item_id), (MathHelper.VECTOR3_ZERO), (MathHelper.QUATERNION_IDENTITY));
        if (new_coin == null)
        {
            return null;
        }
        new_coin.HasLanded = true;

        if (group_id == "Basic" && item_id == "Box")
        {
            new_coin.ItemId = "Box";
            new_coin.enable_box_collider(true);
        }
        else
        {
            new_coin.enable_box_collider(false);
        }

        return new_coin;
    }
    /// <summary>
    /// A "DozerDollar" or "Gem" spawn resets the shared counter to 0, and any other special coin
    /// adds 1. The value is saved each time, so it carries across machines and sessions.
    /// </summary>
    private void on_special_coin_spawned_listener(string coin_type, string coin_group, Coin.CoinSpawnType spawn_type)
    {
        if(coin_type == "DozerDollar" || coin_type == "Gem")
        {
            s_premium_coin_cooldown = 0;
        }
        else
        {
            s_premium_coin_cooldown++;
        }
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.DozerDollarCoinCooldown), s_premium_coin_cooldown);
    }

    /// <summary>
    /// Called by the machine based on some condition that
    /// dictates what the layout of the machine should initially be.
    /// It has nothing to do with the player owning any coins when they first
    /// enter a machine.
    /// </summary>
    /// <param name="spawn_only_basic_coins"></param>
    public void setup_game_board(bool spawn_only_basic_coins = false, int index = STARTING_LAYOUT_UNASSIGNED)
    {
        ItemCollectable new_collectable = null;
        if (StartingBasicCoinLayoutData != null && StartingBasicCoinLayoutData.Length > 0)
        {
            foreach (ItemCollectableSaveData starting_coin_data in StartingBasicCoinLayoutData)
            {
                if ((!spawn_only_basic_coins) || starting_coin_data.ToString().StartsWith("Coin.Basic."))
                {
                    new_collectable = starting_coin_data.get_item();
                    ItemStorage.Instance.add_item_collectable(new_collectable);
                }
            }

            if (!spawn_only_basic_coins)
            {
                if (index == STARTING_LAYOUT_UNASSIGNED)
                {
                    index = ABVariables.STARTING_LAYOUT_INDEX.Value;
                }
                
                if (VariableLayoutDataSets != null && VariableLayoutDataSets.Count > 0)
                {
                    if (!VariableLayoutDataSets.is_index_valid(index))
                    {
                        index = 0;
                    }
                    if (VariableLayoutDataSets[index].CollectableSaveData != null && VariableLayoutDataSets[index].CollectableSaveData.Length > 0)
                    {
                        ItemCollectableSaveData[] selected_set = VariableLayoutDataSets[index].CollectableSaveData;
                        foreach (ItemCollectableSaveData starting_coin_data in selected_set)
                        {
                            new_collectable = starting_coin_data.get_item();
                            ItemStorage.Instance.add_item_collectable(new_collectable);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first coin in the list whose ID matches, or null if none does.
    /// </summary>
    public GameObject get_coin_prefab(ItemCollectableID id)
    {
        Coin coin = m_coin_list.FirstOrDefault(x => x.ItemCollectableID == id);
        if (coin == null)
        {
            return null;
        }
        return coin.gameObject;
    }

    

    /// <summary>
    /// Rolls the bonus system's basic-to-silver chance, scaled by the timed boost's silver spawn
    /// factor.
    /// </summary>
    protected bool can_change_basic_to_silver_on_landing()
    {
        return BonusSystem.Instance.ChanceToChangeBasicToSilverOnLanding
                          .get_random_chance(s_timed_boost_bonus_mode.ActiveFactorSilverCoinSpawnRate);
    }
    Animation m_animation;

    /// <summary>
    /// A null or empty name stops every clip. Any other name plays that clip and stops the rest.
    /// Without an Animation component, nothing happens.
    /// </summary>
    public void play_machine_animation(string animation_name)
    {
        if (m_animation == null)
            return;

        if (string.IsNullOrEmpty(animation_name))
        {
            m_animation.Stop();
        }
        else
        {
            m_animation.Play(animation_name, PlayMode.StopAll);
        }
    }

}
