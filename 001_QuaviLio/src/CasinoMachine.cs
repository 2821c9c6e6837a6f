/*
 * Sets up and runs a chip-dozer board on top of Machine. init fills m_coin_list with every coin
 * prefab, then hooks child walls, pans, gutters, drop buttons, pits and friction parts to their
 * handlers, and exposes the available coin drop count through the named-value registry.
 * setup_game_board places the starting coins and prize and queues forced mini-game rewards.
 * Special drops go through spawn_special, which uses a counter kept in PlayerPrefs to choose
 * between converting a coin into a random special prefab and spawning a prize. Requests for Silver
 * coins draw from m_available_chip_stacks, a filtered copy of m_coin_list that is rebuilt whenever
 * the chip stack size level changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CasinoMachine : Machine, INamedValueRegistry {
    /// <summary>
    /// Game names used as keys when setup_game_board queues forced rewards with
    /// s_mini_game_manager.
    /// </summary>
    public const string SLOT_GAME_NAME      = "SlotMachine";
    public const string CHANCE_CHIP_GAME_NAME   = "ChanceChip";

    public override string Identifier {
        get {
            return "Casino";
        }
    }

    public override bool InitialLayoutUsesBoxColliders {
        get {
            return true;
        }
    }

    /// <summary>
    /// Starting placements used by setup_game_board. Each rotation is applied with Transform.Rotate
    /// in world space, so it adds to whatever rotation the created item already has instead of
    /// replacing it.
    /// </summary>
    static readonly Vector3  INITIAL_GAMBLER_COIN_POSITION = new Vector3(-0.173f, 0.158f, -1.738f);
    static readonly Vector3  INITIAL_GAMBLER_COIN_ROTATION = new Vector3(0, 180, 0);
    static readonly Vector3  INITIAL_GIFT_COIN_POSITION = new Vector3(-0.382f, 0.158f, -1.06f);
    static readonly Vector3  INITIAL_GIFT_COIN_ROTATION = new Vector3(0, 180, 0);
    static readonly Vector3  INITIAL_SPIN_COIN_POSITION = new Vector3(0.413f, 0.158f, -0.454f);
    static readonly Vector3  INITIAL_SPIN_COIN_ROTATION = new Vector3(0, 180, 0);

    static readonly Vector3  INITIAL_CHIP_STACK_A_POSITION = new Vector3(0.449f, 0.118f, -1.704f);
    static readonly Vector3  INITIAL_CHIP_STACK_A_ROTATION = new Vector3(0, 160, 0);
    static readonly Vector3  INITIAL_CHIP_STACK_B_POSITION = new Vector3(-0.363f, 0.118f, -0.0844f);
    static readonly Vector3  INITIAL_CHIP_STACK_B_ROTATION = new Vector3(0, 170, 0);

    static readonly Vector3  INITIAL_PRIZE_POSITION = new Vector3(0.190f, 0.309f, -1.357f);
    /// <summary>
    /// Unlike the coin rotations above, this is assigned straight to the prize's rotation, so it
    /// overrides the prize's own rotation.
    /// </summary>
    static readonly Quaternion  INITIAL_PRIZE_ROTATION = Quaternion.Euler(0, 0, 0);

    /// <summary>
    /// Each name is queued once, with a count of 1, in array order.
    /// </summary>
    static readonly string[]    INITIAL_SLOT_MACHINE_REWARDS = { "Coins", "Prizes" };
    static readonly string[]    INITIAL_CHANCE_CHIP_REWARDS = { "CoinShowerJackpot" };

    [SerializeField]
    Coin            m_dozer_dollar_chip_prefab;

    [SerializeField]
    Coin            m_dozer_dollar_chip_slots_prefab;

    [SerializeField]
    Coin            m_wall_chip_prefab;

    [SerializeField]
    Coin            m_gambler_chip_prefab;

    [SerializeField]
    Coin            m_slot_chip_prefab;

    [SerializeField]
    Coin            m_gift_coin_prefab;

    [SerializeField]
    Coin            m_giant_rewarder_coin_prefab;

    [SerializeField]
    Coin            m_giant_coin_prefab;

    [SerializeField]
    Coin            m_coin_shower_prefab;

    [SerializeField]
    Coin            m_xp_15_prefab;

    [SerializeField]
    Coin            m_xp_30_prefab;

    [SerializeField]
    Coin            m_xp_50_prefab;

    [SerializeField]
    Coin            m_xp_75_prefab;

    [SerializeField]
    Coin            m_xp_100_prefab;

    [SerializeField]
    Coin            m_xp_125_prefab;

    [SerializeField]
    Coin            m_xp_150_prefab;

    [SerializeField]
    Coin            m_xp_200_prefab;

    [SerializeField]
    Coin            m_silver_4_prefab;

    [SerializeField]
    Coin            m_silver_6_prefab;

    [SerializeField]
    Coin            m_silver_7_prefab;

    [SerializeField]
    Coin            m_silver_8_prefab;

    [SerializeField]
    Coin            m_silver_9_prefab;

    [SerializeField]
    Coin            m_silver_10_prefab;

    [SerializeField]
    Coin            m_silver_11_prefab;

    [SerializeField]
    Coin            m_silver_12_prefab;

    [SerializeField]
    Coin            m_silver_13_prefab;

    [SerializeField]
    Coin            m_silver_14_prefab;

    /// <summary>
    /// Counts coins in item storage whose group is neither Basic nor Silver; spawn_special stops
    /// converting coins into specials once this many are in play.
    /// </summary>
    const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
    /// <summary>
    /// Length of the spawn_special cycle: the counter runs 0, 1, 2, and the value 2 (interval minus
    /// one) spawns a prize instead of a special coin.
    /// </summary>
    const int TRINKET_DROP_INTERVAL         = 3;
    const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";

    CoinWall[]              m_walls;
    FloorFriction           m_floor_friction;
    CoinFriction            m_coin_friction;
    /// <summary>
    /// Replaced as a whole list by update_available_chip_stack and read by determine_silver_prefab
    /// to pick a random Silver stack.
    /// </summary>
    List<Coin>              m_available_chip_stacks = new List<Coin>();
    NamedValueRegistry      m_named_values = new NamedValueRegistry();
    BonusTestTimer          m_bonus_test_timer;

    /// <summary>
    /// Registered in init under the same name so other code can read it through the registry;
    /// on_coin_available_event writes to it.
    /// </summary>
    SmartValue<int>         m_available_coin_drops = new SmartValue<int>("AvailableCoinDrops");

    /// <summary>
    /// The explicit INamedValueRegistry members all forward to m_named_values, so the machine acts
    /// as a registry without exposing these methods on the class itself.
    /// </summary>
    void INamedValueRegistry.register_value(string name, NamedValue value_in) {
        m_named_values.register_value(name, value_in);
    }

    NamedValue INamedValueRegistry.get_named_value(string name) {
        return m_named_values.get_named_value(name);
    }

    T INamedValueRegistry.get_named_value<T>(string name) {
        return m_named_values.get_named_value<T>(name);
    }

    void INamedValueRegistry.output_debug_info() {
        m_named_values.output_debug_info();
    }

    /// <summary>
    /// base.init runs first. m_coin_list must be filled before update_available_chip_stack(0),
    /// because that filter reads it. The Add order also matters: get_coin_prefab_from_type returns
    /// the first match in this list.
    /// </summary>
    public override void init(SmartValue<float> barrier_duration, SmartValue<float> plow_speed_up_duration) {
        base.init(barrier_duration, plow_speed_up_duration);

        s_mini_game_manager.set_mini_games(this, m_mini_games);

        m_coin_list = new List<Coin>();
        m_coin_list.Add(m_default_coin_prefab);
        m_coin_list.Add(m_dozer_dollar_chip_prefab);
        m_coin_list.Add(m_dozer_dollar_chip_slots_prefab);
        m_coin_list.Add(m_wall_chip_prefab);
        m_coin_list.Add(m_gambler_chip_prefab);
        m_coin_list.Add(m_slot_chip_prefab);
        m_coin_list.Add(m_gift_coin_prefab);
        m_coin_list.Add(m_giant_rewarder_coin_prefab);
        m_coin_list.Add(m_giant_coin_prefab);
        m_coin_list.Add(m_coin_shower_prefab);
        m_coin_list.Add(m_xp_15_prefab);
        m_coin_list.Add(m_xp_30_prefab);
        m_coin_list.Add(m_xp_50_prefab);
        m_coin_list.Add(m_xp_75_prefab);
        m_coin_list.Add(m_xp_100_prefab);
        m_coin_list.Add(m_xp_125_prefab);
        m_coin_list.Add(m_xp_150_prefab);
        m_coin_list.Add(m_xp_200_prefab);
        m_coin_list.Add(m_silver_4_prefab);
        m_coin_list.Add(m_silver_6_prefab);
        m_coin_list.Add(m_silver_7_prefab);
        m_coin_list.Add(m_silver_8_prefab);
        m_coin_list.Add(m_silver_9_prefab);
        m_coin_list.Add(m_silver_10_prefab);
        m_coin_list.Add(m_silver_11_prefab);
        m_coin_list.Add(m_silver_12_prefab);
        m_coin_list.Add(m_silver_13_prefab);
        m_coin_list.Add(m_silver_14_prefab);

        // The level argument is ignored by update_available_chip_stack. The direct call with 0
        // builds the Silver list once right away, and the subscription rebuilds it on every later
        // level change.
        s_bonus_system.ChipStackSize.on_level_changed_event += update_available_chip_stack;
        update_available_chip_stack(0);

        // Walls are numbered by their order among the children, and that index becomes part of the
        // save key. For example, wall 2 loads from Identifier + "." + prefix + "2".
        // save_machine_info builds the same key, so reordering the walls would pair them with
        // another wall's saved state.
        m_walls = GetComponentsInChildren<CoinWall>();
        for (int i = 0; i<m_walls.Length; i++) {
            if(m_walls[i] != null) {
                m_walls[i].init(barrier_duration);
                m_walls[i].load_state( this.Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }

        s_bonus_items_manager.set_items(m_available_premium_powers);

        s_bonus_item_slide_in_buttons_manager.load_bonus_buttons(m_bonus_buttons_loader_name);

        Pan_Player[] pans = GetComponentsInChildren<Pan_Player>();
        foreach (Pan_Player p in pans) {
            p.on_collider_event += on_collect_collider_listener;
        }

        Pan_Carnie[] gutters = GetComponentsInChildren<Pan_Carnie>();
        foreach (Pan_Carnie g in gutters) {
            g.on_collider_event += on_gutter_collider_listener;
        }

        CoinDropButton[] drop_buttons = GetComponentsInChildren<CoinDropButton>();
        foreach (CoinDropButton b in drop_buttons) {
            b.init();
            b.on_button_down_event += on_drop_coin_button_listener;
        }

        PitCollider[] pits = GetComponentsInChildren<PitCollider>();
        foreach (PitCollider p in pits) {
            p.init(s_bonus_system, s_progression);
        }

        // A missing friction component is only logged. on_num_coins_set_listener checks for null
        // before using either one.
        m_floor_friction = GetComponentInChildren<FloorFriction>();
        if (m_floor_friction == null) {
            Debug.LogError("m_floor_friction is null!", this);
        }

        m_coin_friction = GetComponentInChildren<CoinFriction>();
        if (m_coin_friction == null) {
            Debug.LogError("m_coin_friction is null!", this);
        }
        
        m_named_values.register_value("AvailableCoinDrops", m_available_coin_drops);

        // Static event, so the subscription stays until shutdown removes it.
        CoinDropSystem.coin_available_event += on_coin_available_event;

        m_bonus_test_timer = GetComponentInChildren<BonusTestTimer>();
        if(m_bonus_test_timer != null) {
            m_bonus_test_timer.init(s_bonus_item_slide_in_buttons_manager);
        }
        
        if(m_hud_root_object != null) {
            CasinoHUD hud = m_hud_root_object.GetComponentInChildren<CasinoHUD>();
            if(hud != null) {
                hud.init(s_mini_game_manager, s_dialog_manager);
            }
        }

        DialogPurchaseSpins.set_handlers(s_mini_game_manager, s_dialog_manager, s_dozer_dollar_manager);
    }

    /// <summary>
    /// Acts only when the new screen is Main, and runs at most one branch, in priority order. If
    /// the chip dozer tutorial isn't done, it plays the tutorial and also marks the welcome screen
    /// as shown, which skips the welcome screen for that session. Otherwise the first Main visit of
    /// the session handles offline regen and opens Welcome. Returning from Welcome runs sales
    /// logic. Any other return shows unlock dialogs, but only while no dialog is open.
    /// </summary>
    protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed) {
        if (new_screen != ScreenType.Main) {
            return;
        }

        if (!s_tutorial_manager.IsChipDozerTutorialDone) {
            s_tutorial_manager.play_chip_dozer_tutorial();
            s_welcome_screen_shown_during_session = true;
        } else if (!s_welcome_screen_shown_during_session) {
            s_regen_manager.handle_offline_item_regen();
            Menus.set_screen(ScreenType.Welcome, false);
            s_welcome_screen_shown_during_session = true;
        } else if (old_screen == ScreenType.Welcome) {
            MonoBehaviourSingleton<ProductSaleManager>.Instance.try_to_execute_sales_logic();
        } else if (s_dialog_manager.NumDialogs == 0) {
            s_machine_unlock_events.try_to_show_dialogs();
        }
    }

    /// <summary>
    /// Each item is added to item storage before it is moved. The two "Silver" "4" stacks use
    /// different spots, A and B. The prize comes from the collections manager instead of
    /// create_item.
    /// </summary>
    public override void setup_game_board() {
        ItemCollectable item = null;
        Transform item_transform = null;

        item = create_item("Gambler", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_GAMBLER_COIN_POSITION;
            item_transform.Rotate(INITIAL_GAMBLER_COIN_ROTATION.x, INITIAL_GAMBLER_COIN_ROTATION.y, INITIAL_GAMBLER_COIN_ROTATION.z, Space.World);
        }

        item = create_item("Gift", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_GIFT_COIN_POSITION;
            item_transform.Rotate(INITIAL_GIFT_COIN_ROTATION.x, INITIAL_GIFT_COIN_ROTATION.y, INITIAL_GIFT_COIN_ROTATION.z, Space.World);
        }

        item = create_item("Slots", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_SPIN_COIN_POSITION;
            item_transform.Rotate(INITIAL_SPIN_COIN_ROTATION.x, INITIAL_SPIN_COIN_ROTATION.y, INITIAL_SPIN_COIN_ROTATION.z, Space.World);
        }

        item = create_item("Silver", "4");
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_CHIP_STACK_A_POSITION;
            item_transform.Rotate(INITIAL_CHIP_STACK_A_ROTATION.x, INITIAL_CHIP_STACK_A_ROTATION.y, INITIAL_CHIP_STACK_A_ROTATION.z, Space.World);
        }

        item = create_item("Silver", "4");
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_CHIP_STACK_B_POSITION;
            item_transform.Rotate(INITIAL_CHIP_STACK_B_ROTATION.x, INITIAL_CHIP_STACK_B_ROTATION.y, INITIAL_CHIP_STACK_B_ROTATION.z, Space.World);
        }


        ItemCollectable new_prize = s_collections_manager.create_item("FancyBear", "Pink");
        s_item_storage.add_item_collectable(new_prize);
        item_transform = new_prize.transform;
        item_transform.position = INITIAL_PRIZE_POSITION;
        item_transform.rotation = INITIAL_PRIZE_ROTATION;


        // Credits the player only when regen has coins left to fill, a positive value.
        if (s_regen_manager.CoinsToMaxRegen > 0) {
            s_coin_manager.add_coin_to_player(s_regen_manager.CoinsToMaxRegen, null);
        }

        foreach (string reward_name in INITIAL_SLOT_MACHINE_REWARDS) {
            s_mini_game_manager.enqueue_forced_reward(CasinoMachine.SLOT_GAME_NAME, 1, reward_name);
        }

        foreach (string reward_name in INITIAL_CHANCE_CHIP_REWARDS) {
            s_mini_game_manager.enqueue_forced_reward(CHANCE_CHIP_GAME_NAME, 1, reward_name);
        }
    }

    /// <summary>
    /// Builds the candidate list fresh on each call. It starts with the XP coins whose
    /// prerequisites are met, adds the wall chip only if its prerequisites are met, always adds
    /// four more chips, and adds the dozer dollar chip only when can_spawn_dozer_dollar_coin allows
    /// it. It returns null when get_random_coin_from_list returns null.
    /// </summary>
    public override GameObject get_random_special_coin_prefab() {

        List<Coin> special_coins = new List<Coin>(get_available_xp_coin_types());

        if (FeaturePrerequisite.are_feature_prerequisites_met(m_wall_chip_prefab.gameObject)) {
            special_coins.Add(m_wall_chip_prefab);
        }

        special_coins.Add(m_gambler_chip_prefab);
        special_coins.Add(m_slot_chip_prefab);
        special_coins.Add(m_gift_coin_prefab);
        special_coins.Add(m_giant_rewarder_coin_prefab);

        if (can_spawn_dozer_dollar_coin()) {
            special_coins.Add(m_dozer_dollar_chip_prefab);
        }

        Coin coin_prefab = get_random_coin_from_list(special_coins);
        if (coin_prefab == null) {
            return null;
        }

        return coin_prefab.gameObject;
    }

    /// <summary>
    /// Keeps m_coin_list order and keeps only XP-category coins whose feature prerequisites are
    /// met.
    /// </summary>
    List<Coin> get_available_xp_coin_types() {
        List<Coin> xp_coins = new List<Coin>();

        foreach (Coin coin in m_coin_list) {
            if (!coin.IsCategoryXpCoin) {
                continue;
            }

            if (!FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject)) {
                continue;
            }

            xp_coins.Add(coin);
        }

        return xp_coins;
    }

    public override void on_num_coins_set_listener(int total_coins) {
        if (m_floor_friction != null) {
            m_floor_friction.set_total_coins(total_coins);
        }

        if (m_coin_friction != null) {
            m_coin_friction.set_total_coins(total_coins);
        }
    }

    /// <summary>
    /// A Silver request with no item id is resolved at random among the unlocked stacks. Any other
    /// request returns the first entry in m_coin_list whose GroupId matches and, when item_id is
    /// given, whose ItemId also matches. For example, ("Silver", "4") returns the first Silver coin
    /// with ItemId "4", and a group with no match returns null.
    /// </summary>
    public override GameObject get_coin_prefab_from_type(string group_id, string item_id = null) {

        if (group_id == "Silver" && string.IsNullOrEmpty(item_id)) {
            return determine_silver_prefab();
        }

        int count = m_coin_list.Count;
        Coin coin_script = null;
        for (int i = 0; i < count; ++i) {
            coin_script = m_coin_list[i];
            if (coin_script.GroupId == group_id) {
                if (string.IsNullOrEmpty(item_id) || coin_script.ItemId == item_id) {
                    return coin_script.gameObject;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the list from scratch with the Silver coins whose feature prerequisites are
    /// currently met, then swaps in the new list.
    /// </summary>
    void update_available_chip_stack(int new_level) {
        List<Coin> new_available_chip_stacks = new List<Coin>();

        foreach (Coin coin in m_coin_list) {
            if (coin.GroupId != "Silver") {
                continue;
            }

            if (!FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject)) {
                continue;
            }

            new_available_chip_stacks.Add(coin);
        }

        m_available_chip_stacks = new_available_chip_stacks;
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the maximum, so the index is always between 0 and
    /// Count - 1. This expects at least one available chip stack.
    /// </summary>
    GameObject determine_silver_prefab() {
        int index = UnityEngine.Random.Range(0, m_available_chip_stacks.Count);

        return m_available_chip_stacks[index].gameObject;
    }

    public override void on_spawn_special_listener() {
        spawn_special();
    }

    /// <summary>
    /// Worked cycle with no saved counter: the default is 2, so the first call spawns a prize and
    /// stores 0. The next two calls convert a coin (counter 0, then 1). The call after that spawns
    /// a prize again. When the cap of non-Silver specials is reached at counter 0 or 1, nothing
    /// spawns but the counter still advances.
    /// </summary>
    public override void spawn_special() {
        // check how many non silver chip stacks are in the play area.
        int num_non_silver_specials = 0;
        ItemCollectable next_item = s_item_storage.get_item_by_index(0, "Coin", null, null);
        while (next_item != null) {
            if (next_item.GroupId != "Basic" && next_item.GroupId != "Silver") {
                num_non_silver_specials++;
            }

            next_item = s_item_storage.get_next_item(next_item, "Coin", null, null);
        }

        bool can_still_spawn_specials = num_non_silver_specials < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY;

        // Kept in PlayerPrefs rather than in the machine save, so the cycle position carries over
        // between sessions. The default of interval minus one makes the very first call a prize
        // drop.
        int drop_counter = PlayerPrefs.GetInt(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);
        if (can_still_spawn_specials && drop_counter != TRINKET_DROP_INTERVAL - 1) {
            CoinConverter.convert_random_coin_to_specific_special(get_random_special_coin_prefab(), true, CoinConverter.SpecialCoinSpawnType.Normal);
        } else if(drop_counter == TRINKET_DROP_INTERVAL - 1) {
            s_collections_manager.spawn_random_prize_within_limits(Identifier, CollectionsManager.PrizeSpawnType.Normal);
        }

        // The counter moves on after every call, whether or not anything spawned, then wraps back
        // to 0 at the interval.
        drop_counter++;
        drop_counter %= TRINKET_DROP_INTERVAL;
        PlayerPrefs.SetInt(SPECIAL_DROP_COUNTER_SAVE_KEY, drop_counter);
    }

    /// <summary>
    /// Uses the same key scheme as the load in init, so each wall's state round-trips under its
    /// child index.
    /// </summary>
    protected override void save_machine_info() {
        base.save_machine_info();

        for (int i = 0; i < m_walls.Length; i++) {
            if (m_walls[i] != null) {
                m_walls[i].save_state(this.Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }
    }

    /// <summary>
    /// Undoes what init set up here: it shuts down the walls, removes the static event handler and
    /// clears the bonus items.
    /// </summary>
    public override void shutdown() {
        base.shutdown();

        foreach(CoinWall wall in m_walls) {
            if(wall != null) {
                wall.shutdown();
            }
        }

        CoinDropSystem.coin_available_event -= on_coin_available_event;

        s_bonus_items_manager.clear_items();
    }

    /// <summary>
    /// Pauses or resumes only the wall timers; base.pause isn't called.
    /// </summary>
    public override void pause(bool on_off) {

        foreach (CoinWall wall in m_walls) {
            if (wall != null) {
                wall.pause_timer(on_off);
            }
        }
    }

    public override void raise_walls() {
        foreach (CoinWall wall in m_walls) {
            if (wall != null) {
                wall.raise();
            }
        }
    }

    /// <summary>
    /// The chance value is read from the bonus system each time. On success, the landed coin
    /// becomes a random unlocked Silver stack through get_coin_prefab_from_type("Silver").
    /// </summary>
    public override void handle_basic_coin_landing_conversion(Coin landed_coin) {
        if (UnityHelper.get_random_chance_from_0_to_1(s_bonus_system.ChanceToChangeBasicToChipStackOnLanding.Value)) {
            CoinConverter.convert_coin_to_special(landed_coin.gameObject, get_coin_prefab_from_type("Silver"), true, CoinConverter.SpecialCoinSpawnType.ChipStackPrizeLineBonus);
        }
    }

    /// <summary>
    /// Handler for the static CoinDropSystem event; it copies the count into the registered smart
    /// value.
    /// </summary>
    public void on_coin_available_event(int num_coins_available) {
        m_available_coin_drops.Value = num_coins_available;
    }
}
