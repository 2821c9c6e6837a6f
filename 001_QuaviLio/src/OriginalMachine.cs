/*
 * Configures a concrete coin-pusher machine on top of Machine. init builds m_coin_list, the lookup
 * table of coin prefabs, and restores each child CoinWall from a key built from Identifier. It
 * also hooks child pans, drop buttons and pit colliders to the base listeners, and sets up the
 * per-platform special coin list. save_machine_info, shutdown, pause and raise_walls walk the same
 * walls, so init must run before any of them. get_coin_prefab_from_type turns external colour and
 * XP ids into the group and item ids carried by prefabs and searches m_coin_list. spawn_special
 * uses a counter kept in PlayerPrefs to rotate between special coins and prize attempts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OriginalMachine : Machine {
    /// <summary>
    /// spawn_special counts coins whose GroupId is neither "Basic" nor "Silver", red coins
    /// included. At 4 or more such coins, a non-prize turn converts to silver instead.
    /// </summary>
    private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
    /// <summary>
    /// The saved counter cycles 0, 1, 2; the value TRINKET_DROP_INTERVAL - 1 (2) marks the prize
    /// turn, so one call in three tries for a prize.
    /// </summary>
    private const int TRINKET_DROP_INTERVAL = 3;
    /// <summary>
    /// On iPad a red coin is forced only when more than 70 coins are on the board and none of them
    /// is red.
    /// </summary>
    private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN_IPAD = 70;
    /// <summary>
    /// The non-iPad version of the same rule: 61 or more coins and no red coin forces a red;
    /// exactly 60 does not.
    /// </summary>
    private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN = 60;
    /// <summary>
    /// Holds the PlayerPrefs key for the rotation counter, so the counter carries over between
    /// sessions.
    /// </summary>
    private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";
    
    /// <summary>
    /// World-space starting spots used by setup_game_board for the opening layout.
    /// </summary>
    private static readonly Vector3 INITIAL_SILVER_COIN_POSITION = new Vector3(-0.1732925f, 0.1675164f, -1.738722f);
    private static readonly Vector3 INITIAL_RED_COIN_POSITION = new Vector3(-0.3827879f, 0.1675164f, -1.062207f);
    private static readonly Vector3 INITIAL_BLUE_COIN_POSITION = new Vector3(0.4126971f, 0.1675164f, -0.4546311f);
    private static readonly Vector3 INITIAL_PRIZE_POSITION = new Vector3(0.1865917f, 0.2784545f, -1.350929f);
    
    /// <summary>
    /// Degrees about the local X axis, applied with Transform.Rotate, so they add to the prefab's
    /// own rotation.
    /// </summary>
    private const float INITIAL_SILVER_COIN_RX = 90f;                        
    private const float INITIAL_RED_COIN_RX = 90f;                        
    private const float INITIAL_BLUE_COIN_RX = 90f;                        
    
    /// <summary>
    /// The prize is given this absolute rotation rather than a relative Rotate.
    /// </summary>
    private static readonly Quaternion INITIAL_PRIZE_ROTATION = Quaternion.Euler(270f, 52.85173f, 0f); // (x, y, z)
    
    /// <summary>
    /// Holds the base pool of special coin candidates; apply_per_platform_configuration appends one
    /// of the two platform lists to it in place during init.
    /// </summary>
    [SerializeField] private List<Coin> m_special_coin_types;
    [SerializeField] private List<Coin> m_special_coin_types_ipad;
    [SerializeField] private List<Coin> m_special_coin_types_non_ipad;
    
    [SerializeField] private Coin m_dozer_dollar_coin_prefab;
    [SerializeField] private Coin m_wall_coin_prefab;
    [SerializeField] private Coin m_silver_coin_prefab;
    [SerializeField] private Coin m_silver_burst_prefab;
    [SerializeField] private Coin m_red_coin_prefab;
    [SerializeField] private Coin m_blue_coin_prefab;
    [SerializeField] private Coin m_gift_coin_prefab;
    [SerializeField] private Coin m_game_center_coin_prefab;
    [SerializeField] private Coin m_giant_coin_prefab;
    [SerializeField] private Coin m_speed_coin_prefab;
    [SerializeField] private Coin m_xp_15_prefab;
    [SerializeField] private Coin m_xp_30_prefab;
    [SerializeField] private Coin m_xp_50_prefab;
    [SerializeField] private Coin m_xp_75_prefab;
    [SerializeField] private Coin m_xp_100_prefab;
    [SerializeField] private Coin m_xp_125_prefab;
    [SerializeField] private Coin m_xp_150_prefab;
    [SerializeField] private Coin m_xp_200_prefab;
    
    /// <summary>
    /// Because this field is static, it is shared by every instance and outlives a machine reload.
    /// Once set, the coin counter prompt is not activated again for the rest of the app's run.
    /// </summary>
    private static bool m_has_original_ftue_been_activated = false;
    
    /// <summary>
    /// Also prefixes the wall save keys and is passed to the prize spawner, so changing it orphans
    /// saved wall state.
    /// </summary>
    public override string Identifier {
        get { return "RedBrick"; }
    }
    
    public override bool InitialLayoutUsesBoxColliders {
        get { return false; }
    }
    
    /// <summary>
    /// Filled in init. save_machine_info, shutdown, pause and raise_walls use it without a null
    /// check, so they require init to have run.
    /// </summary>
    private CoinWall[] m_walls = null;
    private FloorFriction m_floor_friction = null;
    private CoinFriction m_coin_friction = null;
    private BonusTestTimer m_bonus_test_timer = null;
    
    public override void init(SmartValue<float> barrier_duration, SmartValue<float> plow_speed_up_duration) {
        base.init(barrier_duration, plow_speed_up_duration);
        
        // get_coin_prefab_from_type scans this list in this order and returns the first match.
        // When several prefabs share a group, and the item id is null or matches, the earlier
        // entry wins.
        m_coin_list = new List<Coin>();
        m_coin_list.Add(m_default_coin_prefab);
        m_coin_list.Add(m_dozer_dollar_coin_prefab);
        m_coin_list.Add(m_wall_coin_prefab);
        m_coin_list.Add(m_silver_coin_prefab);
        m_coin_list.Add(m_silver_burst_prefab);
        m_coin_list.Add(m_red_coin_prefab);
        m_coin_list.Add(m_blue_coin_prefab);
        m_coin_list.Add(m_gift_coin_prefab);
        m_coin_list.Add(m_game_center_coin_prefab);
        m_coin_list.Add(m_giant_coin_prefab);
        m_coin_list.Add(m_speed_coin_prefab);
        m_coin_list.Add(m_xp_15_prefab);
        m_coin_list.Add(m_xp_30_prefab);
        m_coin_list.Add(m_xp_50_prefab);
        m_coin_list.Add(m_xp_75_prefab);
        m_coin_list.Add(m_xp_100_prefab);
        m_coin_list.Add(m_xp_125_prefab);
        m_coin_list.Add(m_xp_150_prefab);
        m_coin_list.Add(m_xp_200_prefab);
        
        // Each wall's key is Identifier + "." + prefix + index. With the "0" format, the third
        // wall gets "RedBrick.<prefix>2" with no padding; save_machine_info must build the same
        // string.
        m_walls = GetComponentsInChildren<CoinWall>();
        for (int i = 0; i < m_walls.Length; i++) {
            if (m_walls[i] != null) {
                m_walls[i].init(barrier_duration);
                m_walls[i].load_state(Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }
        
        s_bonus_items_manager.set_items(m_available_premium_powers);
        s_bonus_item_slide_in_buttons_manager.load_bonus_buttons(m_bonus_buttons_loader_name);
        
        // Player pans feed the base collect listener and carnie pans feed the gutter listener, so
        // trigger hits reach Machine through these subscriptions.
        Pan_Player[] pan_players = GetComponentsInChildren<Pan_Player>();
        foreach (Pan_Player pan_player in pan_players) {
            pan_player.on_collider_event += on_collect_collider_listener;
        }
        
        Pan_Carnie[] pan_carnies = GetComponentsInChildren<Pan_Carnie>();
        foreach (Pan_Carnie pan_carnie in pan_carnies) {
            pan_carnie.on_collider_event += on_gutter_collider_listener;
        }
        
        CoinDropButton[] coin_drop_buttons = GetComponentsInChildren<CoinDropButton>();
        foreach (CoinDropButton coin_drop_button in coin_drop_buttons) {
            // Each button is initialised before it is subscribed.
            coin_drop_button.init();
            coin_drop_button.on_button_down_event += this.on_drop_coin_button_listener;
        }
        
        PitCollider[] pit_colliders = GetComponentsInChildren<PitCollider>();
        foreach (PitCollider pit_collider in pit_colliders) {
            pit_collider.init(s_bonus_system, s_progression);
        }
        
        // A missing friction component is only logged; on_num_coins_set_listener checks both
        // references for null before using them.
        m_floor_friction = GetComponentInChildren<FloorFriction>();
        if (m_floor_friction == null) {
            Debug.LogError("m_floor_friction is null!", this);
        }
        m_coin_friction = GetComponentInChildren<CoinFriction>();
        if (m_coin_friction == null) {
            Debug.LogError("m_coin_friction is null!", this);
        }
        // The bonus test timer is optional, so its absence raises no error.
        m_bonus_test_timer = GetComponentInChildren<BonusTestTimer>();
        if (m_bonus_test_timer != null) {
            m_bonus_test_timer.init(s_bonus_item_slide_in_buttons_manager);
        }
        
        // This has to follow the base init because it grows m_special_coin_types, which
        // get_random_special_coin_prefab copies on every call.
        apply_per_platform_configuration();
    }
    
    /// <summary>
    /// This handler reacts only on arrival at the Main screen. The branches form a priority chain:
    /// new FTUE tutorial, then the original coin-counter prompt, then the welcome screen once per
    /// session, then machine unlock dialogs.
    /// </summary>
    protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed) {
        if (new_screen != ScreenType.Main) {
            return;
        }
        
        // Setting s_welcome_screen_shown_during_session in the first two branches keeps the
        // welcome screen from appearing later in the same session.
        if (s_tutorial_manager.IsUsingNewFTUETutorial && s_tutorial_manager.IsFTUETutorialDone == false && s_tutorial_manager.IsNewTutorialActive == false) {
            s_tutorial_manager.play_ftue_tutorial();
            s_welcome_screen_shown_during_session = true;
        } else if (s_tutorial_manager.IsUsingNewFTUETutorial == false && State.IsNewPlayer && m_has_original_ftue_been_activated == false) {
            // Turn on the Coin Counter highlight to attract the player to the coinage area.
            CoinCountPromptBinding coin_count_prompt_binding = s_tutorial_prompt_manager.CoinCountPrompt;
            if (coin_count_prompt_binding != null) {
                coin_count_prompt_binding.activate();
                // The static flag is set only when the prompt binding exists. Without the binding,
                // the prompt is tried again on the next visit to Main.
                m_has_original_ftue_been_activated = true;
            }
            s_welcome_screen_shown_during_session = true;
        } else if (s_welcome_screen_shown_during_session == false) {
            s_regen_manager.handle_offline_item_regen();
            // Offline regeneration is handled just before the welcome screen is shown, and both
            // happen once per session.
            Menus.set_screen(ScreenType.Welcome, false);
            s_welcome_screen_shown_during_session = true;
        } else if ((old_screen == ScreenType.Welcome && !MonoBehaviourSingleton<ProductSaleManager>.Instance.try_to_execute_sales_logic()) ||
            s_dialog_manager.NumDialogs == 0) {
            
            // Reached when the player comes back from Welcome and try_to_execute_sales_logic
            // returns false, or when no dialogs are open. Returning from Welcome always runs the
            // sales logic first because of short-circuit evaluation.
            s_machine_unlock_events.try_to_show_dialogs();
        }
    }
    
    protected override void save_machine_info() {
        base.save_machine_info();
        
        for (int i = 0; i < m_walls.Length; i++) {
            if (m_walls[i] != null) {
                // This must match the key built in init, or walls load state other than what was
                // saved.
                m_walls[i].save_state(Identifier + "." + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallPrefix) + i.ToString("0"));
            }
        }
    }
    
    public override void shutdown() {
        base.shutdown();
        
        for (int i = 0; i < m_walls.Length; i++) {
            if (m_walls[i] != null) {
                m_walls[i].shutdown();
            }
        }
        // Clears the items that init passed to s_bonus_items_manager.
        s_bonus_items_manager.clear_items();
    }
    
    /// <summary>
    /// Places the opening layout: silver, red and blue coins, then a pink bear prize. A coin is
    /// skipped when create_item returns null. Each piece is registered with s_item_storage before
    /// it is positioned.
    /// </summary>
    public override void setup_game_board() {
        ItemCollectable item = null;
        Transform item_transform = null;
        
        item = create_item("Silver", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_SILVER_COIN_POSITION;
            item_transform.Rotate(INITIAL_SILVER_COIN_RX, 0, 0);
        }
        
        item = create_item("Red", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_RED_COIN_POSITION;
            item_transform.Rotate(INITIAL_RED_COIN_RX, 0, 0);
        }
        
        item = create_item("Blue", null);
        if (item != null) {
            s_item_storage.add_item_collectable(item);
            item_transform = item.transform;
            item_transform.position = INITIAL_BLUE_COIN_POSITION;
            item_transform.Rotate(INITIAL_BLUE_COIN_RX, 0, 0);
        }
        
        {
            ItemCollectable pinkBear = s_collections_manager.create_item("Bear", "Pink");
            s_item_storage.add_item_collectable(pinkBear);
            item_transform = pinkBear.transform;
            item_transform.position = INITIAL_PRIZE_POSITION;
            item_transform.rotation = INITIAL_PRIZE_ROTATION;
        }
    }
    
    /// <summary>
    /// Only the wall timers are paused here.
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
    
    public override void speed_up_plow() {
        Plow.speed_up();
    }
    
    private void apply_per_platform_configuration() {
        // Exactly one platform list is appended, so iPad and other devices get different extra
        // special coins.
        if (Platforms.platform == Platform.IPAD) {
            m_special_coin_types.AddRange(m_special_coin_types_ipad);
        } else {
            m_special_coin_types.AddRange(m_special_coin_types_non_ipad);
        }
    }
    
    /// <summary>
    /// Builds a fresh candidate list from the base pool, available XP coins and coins gated by
    /// bonus level, feature prerequisites, dozer dollar rules and the speed coin test flag, then
    /// picks one. The copy keeps these additions out of m_special_coin_types. Returns null when no
    /// coin is picked, and spawn_special passes that null straight to CoinConverter.
    /// </summary>
    public override GameObject get_random_special_coin_prefab() {
        // Get the basic special coin types available.
        List<Coin> special_types = new List<Coin>(m_special_coin_types);
        
        // Add xp type special coins.
        special_types.AddRange(get_available_xp_coin_types());
        
        // Add silver burst type special coin, if available.
        if (s_bonus_system.SilverBurst.Level > 0) {
            special_types.Add(m_silver_burst_prefab);
        }
        
        // Add wall coin type special coin, if available.
        if (FeaturePrerequisite.are_feature_prerequisites_met(m_wall_coin_prefab.gameObject)) {
            special_types.Add(m_wall_coin_prefab);
        }
        
        // Add dozer dollar coin type special coin, if available.
        if (can_spawn_dozer_dollar_coin()) {
            special_types.Add(m_dozer_dollar_coin_prefab);
        }
        
        // Add speed coin type special coin.
        if (MultivariativeTestManager.SpeedCoinsEnabled) {
            special_types.Add(m_speed_coin_prefab);
        }
        
        // Randomly choose one of the supported special coin types!
        Coin special_coin_prefab = get_random_coin_from_list(special_types);
        if (special_coin_prefab == null) {
            // NOTE: This condition can occur if there are no special coins available to spawn.
            return null;
        }
        
        return special_coin_prefab.gameObject;
    }
    
    public override GameObject get_coin_prefab_from_type(string group_id, string item_id = null) {
        // Unmapped ids pass through unchanged. For example, "XP75" becomes group "XP" with item
        // "75", and "Silver" stays "Silver" with whatever item id the caller supplied.
        switch (group_id) {
            // Red Brick coin set up means Basic coins are Gold. The ProgressionManager returns Gold for the XP requirements.
            case "Gold": {
                group_id = "Basic";
                break;
            }
            // Red Brick coin set up means Gift coins are Orange. The ProgressionManager returns Orange for the Bonus requirements.
            case "Orange": {
                group_id = "Gift";
                break;
            }
            // Red Brick coin set up means Wall coins are Teal. The ProgressionManager returns Teal for the Bonus requirements.
            case "Teal": {
                group_id = "Wall";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP15": {
                group_id = "XP";
                item_id = "15";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP30": {
                group_id = "XP";
                item_id = "30";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP50": {
                group_id = "XP";
                item_id = "50";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP75": {
                group_id = "XP";
                item_id = "75";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP100": {
                group_id = "XP";
                item_id = "100";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP125": {
                group_id = "XP";
                item_id = "125";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP150": {
                group_id = "XP";
                item_id = "150";
                break;
            }
            // Red Brick coin set up includes granular XP coins. Convert the ProgressionManager's "XP" id into its granular type.
            case "XP200": {
                group_id = "XP";
                item_id = "200";
                break;
            }
        }
        
        // Case: Basic type so ignore item ID
        if (group_id == "Basic") {
            item_id = null;
        }
        
        // Case: All remaining types
        int num_coins = m_coin_list.Count;
        Coin temp_coin = null;
        for (int i = 0; i < num_coins; i++) {
            temp_coin = m_coin_list[i];
            if (temp_coin.GroupId == group_id) {
                // A null or empty item id matches any coin in the group. If nothing matches, the
                // method returns null.
                if (string.IsNullOrEmpty(item_id) || temp_coin.ItemId == item_id) {
                    return temp_coin.gameObject;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Returns a new list of every XP-category prefab in m_coin_list whose feature prerequisites
    /// are met, in m_coin_list order.
    /// </summary>
    private List<Coin> get_available_xp_coin_types() {
        List<Coin> available_xp_coin_list = new List<Coin>();
        foreach (Coin coin in m_coin_list) {
            if (coin.IsCategoryXpCoin) {
                if (FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject)) {
                    available_xp_coin_list.Add(coin);
                }
            }
        }
        return available_xp_coin_list;
    }
    
    /// <summary>
    /// Passes the board total to both friction components, each skipped when it was not found in
    /// init.
    /// </summary>
    public override void on_num_coins_set_listener(int total_coins) {
        if (m_floor_friction != null) {
            m_floor_friction.set_total_coins(total_coins);
        }
        if (m_coin_friction != null) {
            m_coin_friction.set_total_coins(total_coins);
        }
    }
    
    public override void on_silver_bonus_listener() {
        // Convert one random coin to a special silver coin.
        CoinConverter.convert_random_coin_to_specific_special(get_coin_prefab_from_type("Silver"), true, CoinConverter.SpecialCoinSpawnType.Normal);
    }
    
    public override void on_spawn_special_listener() {
        spawn_special();
    }
    
    /// <summary>
    /// Trace for a stored counter of 0 on a non-iPad device, with 3 specials on the field, 65 coins
    /// and no red coin: a red coin is forced. With the counter at 2, the first branch is skipped
    /// and a prize is attempted, falling back to silver if the spawner returns null. With no saved
    /// key, the first call is treated as a prize turn.
    /// </summary>
    public override void spawn_special() {
        int num_special_coins = 0;
        int num_red_coins = 0;
        // Only items with SystemId "Coin" are counted, so prizes already on the field do not limit
        // specials.
        foreach (ItemCollectable item_collectable in Machine.s_item_storage.CollectablesOnField) {
            if (item_collectable.SystemId == "Coin") {
                if (item_collectable.GroupId != "Basic" && item_collectable.GroupId != "Silver") {
                    num_special_coins++;
                }
                if (item_collectable.GroupId == "Red") {
                    num_red_coins++;
                }
            }
        }
        
        bool can_spawn_special = num_special_coins < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY;
        
        int special_drop_type_counter = PlayerPrefs.GetInt(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);
        
        // A prize turn skips this branch even when there is room for more specials.
        if (can_spawn_special && special_drop_type_counter != TRINKET_DROP_INTERVAL - 1) {
            int coins_on_field = Machine.s_item_storage.NumCoinsOnBoard;
            int coin_threshold_for_red_coin = 0;
            if (Platforms.platform == Platform.IPAD) {
                coin_threshold_for_red_coin = COIN_TOTAL_THRESHOLD_FOR_RED_COIN_IPAD;
            } else {
                coin_threshold_for_red_coin = COIN_TOTAL_THRESHOLD_FOR_RED_COIN;
            }
            // The check is strictly greater than the threshold, and a red coin is forced only when
            // no red coin is already on the field.
            if (coins_on_field > coin_threshold_for_red_coin && num_red_coins <= 0) {
                CoinConverter.convert_random_coin_to_specific_special(m_red_coin_prefab.gameObject, true, CoinConverter.SpecialCoinSpawnType.Normal);
            } else {
                CoinConverter.convert_random_coin_to_specific_special(get_random_special_coin_prefab(), true, CoinConverter.SpecialCoinSpawnType.Normal);
            }
        } else if (special_drop_type_counter != TRINKET_DROP_INTERVAL - 1 || s_collections_manager.spawn_random_prize_within_limits(Identifier, CollectionsManager.PrizeSpawnType.Normal) == null) {
            // On a non-prize turn this branch is reached only when specials are at the cap. Thanks
            // to short-circuit evaluation, the prize spawner runs only on the prize turn.
            CoinConverter.convert_random_coin_to_specific_special(get_coin_prefab_from_type("Silver"), true, CoinConverter.SpecialCoinSpawnType.Normal);
        }
        
        // The counter advances on every call, whichever branch ran: 0→1→2→0.
        special_drop_type_counter++;
        special_drop_type_counter %= TRINKET_DROP_INTERVAL;
        
        // The counter is only written to PlayerPrefs here; State.save_game_state's
        // PlayerPrefs.Save flushes it to disk.
        PlayerPrefs.SetInt(SPECIAL_DROP_COUNTER_SAVE_KEY, special_drop_type_counter);
    }
    
    public override void handle_basic_coin_landing_conversion(Coin landed_coin) {
        // Try to make lucky silver drop conversion.
        if (UnityHelper.get_random_chance_from_0_to_1(s_bonus_system.ChanceToChangeBasicToSilverOnLanding.Value)) {
            // The chance comes from the bonus system. A hit swaps the landed coin for the Silver
            // prefab, tagged as a SilverCoinPrizeLineBonus spawn.
            CoinConverter.convert_coin_to_special(landed_coin.gameObject, get_coin_prefab_from_type("Silver"), true, CoinConverter.SpecialCoinSpawnType.SilverCoinPrizeLineBonus);
        }
    }
}
