/*
 * Decides which special coins and chip stacks the casino board spawns, and maps coin group and
 * item ids to prefabs. init must run first: it registers every serialized prefab in m_coin_list,
 * fills m_available_chip_stacks and rebuilds it when the chip stack level changes, and sets the
 * collider drop chances. spawn_special caps the special coins on the board and uses a saved
 * counter so every third call tries a collection prize first. Otherwise it converts a coin using
 * either a scripted FTUE coin or get_random_special_coin_prefab. That picker either rolls weighted
 * groups through RandomCoinSelector or draws from a list of all eligible prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MachineCasino : Machine {
  public const string SLOT_GAME_NAME = "SlotMachine";
  public const string CHANCE_CHIP_GAME_NAME = "ChanceChip";

  /* === CHIP DOZER START === */
  // never allow more than 4 special silver and above coins in play
  // this is to prevent the premium currency coins appearing too often
  // and also balance difficulty
  private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;

  // the interval when the trinket should drop
  private const int TRINKET_DROP_INTERVAL = 3;

  // the save key to keep track of the special drop counter
  private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";

  /// <summary>
  /// These are assigned in the inspector. Several methods read GroupId or gameObject on them
  /// directly, so each must be set before init runs.
  /// </summary>
  [SerializeField] private Coin m_dozer_dollar_chip_prefab     = null;
  [SerializeField] private Coin m_wall_chip_prefab             = null;
  [SerializeField] private Coin m_gambler_chip_prefab          = null;
  [SerializeField] private Coin m_slot_chip_prefab             = null;

  [SerializeField] private Coin m_gift_coin_prefab             = null;
  [SerializeField] private Coin m_giant_rewarder_coin_prefab   = null;
  [SerializeField] private Coin m_giant_coin_prefab            = null;
  [SerializeField] private Coin m_coin_shower_prefab           = null;
  [SerializeField] private Coin m_daily_quest_coin_prefab      = null;
  [SerializeField] private Coin m_spin_wheel_coin_prefab       = null;

  [SerializeField] private Coin m_xp_15_prefab = null;
  [SerializeField] private Coin m_xp_30_prefab = null;
  [SerializeField] private Coin m_xp_50_prefab = null;
  [SerializeField] private Coin m_xp_75_prefab = null;
  [SerializeField] private Coin m_xp_100_prefab = null;
  [SerializeField] private Coin m_xp_125_prefab = null;
  [SerializeField] private Coin m_xp_150_prefab = null;
  [SerializeField] private Coin m_xp_200_prefab = null;

  /// <summary>
  /// Any coin in m_coin_list sharing m_silver_4_prefab's GroupId counts as a chip stack; that group
  /// id acts as the key for the whole chip-stack group throughout this class.
  /// </summary>
  [SerializeField] private Coin m_silver_4_prefab              = null;
  [SerializeField] private Coin m_silver_6_prefab              = null;
  [SerializeField] private Coin m_silver_7_prefab              = null;
  [SerializeField] private Coin m_silver_8_prefab              = null;
  [SerializeField] private Coin m_silver_9_prefab              = null;
  [SerializeField] private Coin m_silver_10_prefab             = null;
  [SerializeField] private Coin m_silver_11_prefab             = null;
  [SerializeField] private Coin m_silver_12_prefab             = null;
  [SerializeField] private Coin m_silver_13_prefab             = null;
  [SerializeField] private Coin m_silver_14_prefab             = null;
  [SerializeField] private Coin m_seasonal_coin_prefab         = null;

  [SerializeField] private Coin m_timed_boost_multiplier_shake_points_prefab = null;
  [SerializeField] private Coin m_timed_boost_multiplier_crafting_item_spawn_rate_prefab = null;
  [SerializeField] private Coin m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab = null;
  [SerializeField] private Coin m_timed_boost_bonus_mode_prefab = null;
  [SerializeField] private Coin m_instant_boost_speed_dozer_prefab = null;
  [SerializeField] private Coin m_instant_boost_giant_coin_shower_prefab = null;
  [SerializeField] private Coin m_instant_boost_mega_push_with_coin_wave_prefab = null;
  [SerializeField] private Coin m_instant_boost_jackpot_sequence_prefab = null;
  [SerializeField] private Coin m_instant_boost_frost_coin_prefab = null;
  /* === CHIP DOZER END === */

  [SerializeField] private TutorialPrompt m_chip_dozer_tutorial = null;
  
  /// <summary>
  /// Comes from an AB variable in init and may be null; BoxColliderDropChance then falls back to
  /// the base chance.
  /// </summary>
  private Sigmoid m_box_collider_drop_chance;
  /// <summary>
  /// Chip stacks whose feature prerequisites are met; update_available_chip_stack replaces this
  /// list as a whole instead of editing it.
  /// </summary>
  private List<Coin> m_available_chip_stacks = new List<Coin>();

  /// <summary>
  /// The sigmoid of completed collection tiers is used only when the sigmoid exists, the AB flag is
  /// on and the board holds fewer coins than the cutoff. Once the coin count reaches the cutoff,
  /// the base chance applies.
  /// </summary>
  public override float BoxColliderDropChance {
    get {
      if (m_box_collider_drop_chance != null && ABVariables.CHIP_DOZER_BOX_COLLIDER_ENABLED.Value
        && MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard < ABVariables.CASINO_BOX_COLLIDER_COIN_COUNT_CUTOFF.Value) {
        return m_box_collider_drop_chance.value(MonoBehaviourSingleton<CollectionsManager>.Instance.TotalTiersCompleted);
      }
      
      return base.BoxColliderDropChance;
    }
  }

  public override void init(NamedValue<float> barrier_duration) {
    NamedValueRegistry.Root.set_bool("MachineUnlockEvents.CanChangeMachines", true);

    base.init(barrier_duration);

    // Hands this machine's mini games to the shared manager so slot and chance chip games can run
    // from it.
    MonoBehaviourSingleton<MiniGameManager>.Instance.set_mini_games(this, m_mini_games);
    // The spin purchase dialog that the slots open buys spins through these managers.
    DialogPurchaseSpins.set_handlers(MonoBehaviourSingleton<MiniGameManager>.Instance, MonoBehaviourSingleton<DialogManager>.Instance, MonoBehaviourSingleton<DozerDollarManager>.Instance);

    // The list is rebuilt on every init. get_coin_prefab_from_type returns the first match in this
    // order, so the order of Add calls decides which prefab a bare group id resolves to.
    m_coin_list = new List<Coin>();
    m_coin_list.Add(m_default_coin_prefab);
    m_coin_list.Add(m_dozer_dollar_chip_prefab);
    m_coin_list.Add(m_wall_chip_prefab);
    m_coin_list.Add(m_gambler_chip_prefab);
    m_coin_list.Add(m_slot_chip_prefab);

    m_coin_list.Add(m_gift_coin_prefab);
    m_coin_list.Add(m_giant_rewarder_coin_prefab);
    m_coin_list.Add(m_giant_coin_prefab);
    m_coin_list.Add(m_coin_shower_prefab);
    m_coin_list.Add(m_daily_quest_coin_prefab);
    m_coin_list.Add(m_spin_wheel_coin_prefab);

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
    m_coin_list.Add(m_seasonal_coin_prefab);

    m_coin_list.Add(m_timed_boost_multiplier_shake_points_prefab);
    m_coin_list.Add(m_timed_boost_multiplier_crafting_item_spawn_rate_prefab);
    m_coin_list.Add(m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab);
    m_coin_list.Add(m_timed_boost_bonus_mode_prefab);
    m_coin_list.Add(m_instant_boost_speed_dozer_prefab);
    m_coin_list.Add(m_instant_boost_giant_coin_shower_prefab);
    m_coin_list.Add(m_instant_boost_mega_push_with_coin_wave_prefab);
    m_coin_list.Add(m_instant_boost_jackpot_sequence_prefab);
    m_coin_list.Add(m_instant_boost_frost_coin_prefab);

    // update_available_chip_stack does not read the level it is given, so any level change just
    // re-evaluates each chip's prerequisites.
    MonoBehaviourSingleton<BonusSystem>.Instance.ChipStackSize.on_level_changed_event += update_available_chip_stack;

    // Fills the chip stack list immediately, so spawns before the first level change already see
    // the unlocked chips.
    update_available_chip_stack(0);

    // Pit colliders are initialised only when the AB flag is on and a sigmoid is configured;
    // otherwise they are left untouched.
    if (ABVariables.CHIP_DOZER_PIT_COLLIDER_ENABLED.Value) {
      PrizelineTierPitCollider[] colliders = GetComponentsInChildren<PrizelineTierPitCollider>();
      Sigmoid drop_chance = ABVariables.CASINO_PIT_COLLIDER_SIGMOID;

      if (drop_chance != null) {
        foreach (PrizelineTierPitCollider c in colliders) {
          c.init(MonoBehaviourSingleton<CollectionsManager>.Instance, drop_chance);
        }
      }
    }

    m_box_collider_drop_chance = ABVariables.CASINO_BOX_COLLIDER_SIGMOID;

    // The tutorial is queued and shown only if TutorialManager has no record of it being shown.
    bool chip_dozer_tutorial_shown = MonoBehaviourSingleton<TutorialManager>.Instance.get_has_been_shown(m_chip_dozer_tutorial);
    if (!chip_dozer_tutorial_shown) {
      MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_chip_dozer_tutorial, null);
      MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_chip_dozer_tutorial);
    }
  }

  /// <summary>
  /// Each weighted category has one representative group id. The XP and silver entries stand for
  /// every XP coin and every chip stack, and get_random_special_coin_prefab_rubberbanded turns them
  /// into a concrete prefab later.
  /// </summary>
  protected override void init_default_rubber_banding_coin_weights() {
    string[] group_ids = {
      m_gambler_chip_prefab.GroupId,
      m_dozer_dollar_chip_prefab.GroupId,
      m_gift_coin_prefab.GroupId,
      m_giant_rewarder_coin_prefab.GroupId,
      m_silver_4_prefab.GroupId,
      m_wall_chip_prefab.GroupId,
      m_xp_15_prefab.GroupId,
      m_slot_chip_prefab.GroupId,
      m_daily_quest_coin_prefab.GroupId,
      m_spin_wheel_coin_prefab.GroupId
    };
    RandomCoinSelector.init_default_weights(group_ids, "ChipWeights");

    // The XP bonus multiplier starts at zero; each rubberbanded pick resets it to the number of
    // unlocked XP coins.
    RandomCoinSelector.set_bonus_multiplier(m_xp_15_prefab.GroupId, 0.0f);
  }

  /// <summary>
  /// This reacts only to arrivals on the main screen. The first arrival in a session runs offline
  /// regen and redirects to the welcome screen. Returning from the welcome screen refreshes the
  /// coin display and then resumes rewards; a return from any other screen resumes rewards without
  /// the refresh. In both cases a pending seasonal reward game takes priority over pending mini
  /// game rewards.
  /// </summary>
  protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed) {
    base.on_after_screen_change_listener(old_screen, new_screen, screen_was_forced_to_changed);

    if (new_screen != ScreenType.Main) {
      return;
    }

    if (!Machine.s_welcome_screen_shown_during_session) {
      MonoBehaviourSingleton<RegenManager>.Instance.handle_offline_item_regen();
      Menus.set_screen(ScreenType.Welcome);

      Machine.s_welcome_screen_shown_during_session = true;
    }
    // If the welcome screen was shown, but we're just coming back to the main screen from another screen
    // we need to show the correct prize prompts
    else if (old_screen == ScreenType.Welcome) {
      MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();

      if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame) {
        SeasonalContentManager.Instance.show_reward_game();
      }
      else if (MonoBehaviourSingleton<MiniGameManager>.Instance.HasAnyPendingRewards) {
        MonoBehaviourSingleton<MiniGameManager>.Instance.resume_mini_game();
      }
    }
    else if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame) {
      SeasonalContentManager.Instance.show_reward_game();
    }
    else if (MonoBehaviourSingleton<MiniGameManager>.Instance.HasAnyPendingRewards) {
      MonoBehaviourSingleton<MiniGameManager>.Instance.resume_mini_game();
    }
  }

  /// <summary>
  /// When rubber banding is off, every eligible prefab is gathered into one list and a single pick
  /// is made from it.
  /// </summary>
  public override GameObject get_random_special_coin_prefab(bool update_weights) {
    if (this.SpecialCoinRubberBandingEnabled) {
      return get_random_special_coin_prefab_rubberbanded(update_weights);
    }

    // The base list is copied so the additions below do not change m_special_coin_types.
    List<Coin> special_coin_types = new List<Coin>(this.m_special_coin_types);
    special_coin_types.AddRange(get_available_xp_coin_types());
    special_coin_types.AddRange(m_available_chip_stacks);

    if (FeaturePrerequisite.are_feature_prerequisites_met(m_wall_chip_prefab.gameObject)) {
      special_coin_types.Add(m_wall_chip_prefab);
    }

    if (FeaturePrerequisite.are_feature_prerequisites_met(m_instant_boost_frost_coin_prefab.gameObject)) {
      special_coin_types.Add(m_instant_boost_frost_coin_prefab);
    }

    // The premium dozer dollar chip joins the pool only when CanSpawnPremiumCurrencyCoin allows
    // it.
    if (this.CanSpawnPremiumCurrencyCoin) {
      special_coin_types.Add(m_dozer_dollar_chip_prefab);
    }

    // A null pick is returned as null instead of being dereferenced.
    Coin coin = Machine.get_random_coin_from_list(special_coin_types);
    return coin == null ? null : coin.gameObject;
  }

  /// <summary>
  /// Gated groups are enabled or disabled on every call, before choose_item, so locked content
  /// cannot be chosen.
  /// </summary>
  private GameObject get_random_special_coin_prefab_rubberbanded(bool update_weights) {
    List<Coin> available_xps = this.get_available_xp_coin_types();

    RandomCoinSelector.enable_item(m_dozer_dollar_chip_prefab.GroupId, this.CanSpawnPremiumCurrencyCoin);
    RandomCoinSelector.enable_item(m_wall_chip_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(m_wall_chip_prefab.gameObject));
    RandomCoinSelector.enable_item(m_spin_wheel_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(m_spin_wheel_coin_prefab.gameObject));

    RandomCoinSelector.enable_item(m_xp_15_prefab.GroupId, available_xps.Count > 0);
    // For example, three unlocked XP coins set the multiplier to 3. With none, the multiplier is 0
    // and the group is also disabled.
    RandomCoinSelector.set_bonus_multiplier(m_xp_15_prefab.GroupId, available_xps.Count);

    RandomCoinSelector.enable_item(m_silver_4_prefab.GroupId, m_available_chip_stacks.Count > 0);
    RandomCoinSelector.enable_item(m_instant_boost_frost_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(m_instant_boost_frost_coin_prefab.gameObject));

    // The XP and silver groups are resolved to a concrete prefab from their current lists. Any
    // other group goes through get_coin_prefab_from_type with no item id, which returns the first
    // prefab in m_coin_list with that group.
    String group_id = RandomCoinSelector.choose_item(update_weights);
    if (group_id == m_xp_15_prefab.GroupId) {
      Coin coin = Machine.get_random_coin_from_list(available_xps);
      return coin == null ? null : coin.gameObject;
    } else if (group_id == m_silver_4_prefab.GroupId) {
      Coin silver_chip = Machine.get_random_coin_from_list(m_available_chip_stacks);
      return silver_chip == null ? null : silver_chip.gameObject;
    }

    return get_coin_prefab_from_type(group_id);
  }

  /// <summary>
  /// A new list is built on each call from m_coin_list, keeping XP coins whose prerequisites are
  /// met.
  /// </summary>
  private List<Coin> get_available_xp_coin_types() {
    List<Coin> xp_coins = new List<Coin>();
    foreach (Coin c in m_coin_list) {
      if (c.IsCategoryXpCoin && FeaturePrerequisite.are_feature_prerequisites_met(c.gameObject)) {
        xp_coins.Add(c);
      }
    }
    return xp_coins;
  }

  public override GameObject get_coin_prefab_from_type(string group_id, string item_id = null) {
    // Returns null before init has filled the list.
    if (m_coin_list.is_null_or_empty()) {
      return null;
    }

    //for gettng the default machine prefab.
    if (group_id == m_silver_4_prefab.GroupId && string.IsNullOrEmpty(item_id)) {
      return determine_silver_prefab();
    }

    //the weighted sum rubberbander refers to the giant rewarder coin as "GiantRewarder"; this maps it to the casino's group id.
    if (group_id == "GiantRewarder") {
      group_id = m_giant_rewarder_coin_prefab.GroupId;
    }

    //weighted sum rubberbandier refers to silver chips with 'Silver' and their item id for casino is in the form of GroupId + Level.
    //this reassigns item_id to match naming conventions to retrieve the correct coin prefab.
    if (group_id == "Silver") {
      group_id = m_silver_4_prefab.GroupId;

      if (item_id == "4") {
        item_id = m_silver_4_prefab.ItemId;
      }

      if (item_id == "7") {
        item_id = m_silver_7_prefab.ItemId;
      }

      if (item_id == "11") {
        item_id = m_silver_11_prefab.ItemId;
      }
    }

    int count = m_coin_list.Count;
    Coin current_spawner = null;

    // Linear search with first match winning; a null or empty item_id matches any prefab in the
    // group.
    for (int i = 0; i < count; i++) {
      current_spawner = m_coin_list[i];
      if (current_spawner.GroupId == group_id) {
        if (string.IsNullOrEmpty(item_id) || current_spawner.ItemId == item_id) {
          return current_spawner.gameObject;
        }
      }
    }

    // Null when no prefab has the group, or none has the requested item id.
    return null;
  }


  private void update_available_chip_stack(int new_level) {
    List<Coin> available_prizes = new List<Coin>();

    foreach (Coin c in m_coin_list) {
      if (c.GroupId == m_silver_4_prefab.GroupId && FeaturePrerequisite.are_feature_prerequisites_met(c.gameObject)) {
        available_prizes.Add(c);
      }
    }

    // Swapping in a new list means a list fetched earlier by a caller is not changed.
    m_available_chip_stacks = available_prizes;
  }

  private GameObject determine_silver_prefab() {
    if (this.m_available_chip_stacks.is_null_or_empty()) {
      return null;
    }

    // The integer Range excludes its maximum, so the index runs from 0 to Count-1.
    int rand = UnityEngine.Random.Range(0, this.m_available_chip_stacks.Count);
    GameObject coin = this.m_available_chip_stacks[rand].gameObject;

    return coin;
  }

  protected override void on_spawn_special_listener() {
    this.spawn_special();
  }

  /// <summary>
  /// Counts the special coins on the board, may try a collection prize, then may convert a board
  /// coin into a special, and always advances the saved drop counter.
  /// </summary>
  public override void spawn_special() {
    int num_non_silver_coins = 0;

    // Walks every stored item of type "Coin" from index 0 through get_next_item until it returns
    // null.
    for (ItemCollectable item = MonoBehaviourSingleton<ItemStorage>.Instance.get_item_by_index(0, "Coin"); item != null; item = MonoBehaviourSingleton<ItemStorage>.Instance.get_next_item(item, "Coin")) {
      // Basic coins and chip stacks do not count toward the cap.
      if (item.GroupId != "Basic" && item.GroupId != m_silver_4_prefab.GroupId) {
        num_non_silver_coins++;
      }
    }

    // if we are still allowed to spawn, try to spawn a premium currency or an xp coin
    bool allow_spawn = (num_non_silver_coins < MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY * Machine.s_timed_boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField);
    // The default is 2, so the first call with no saved value already attempts a prize.
    int special_drop_counter = SaveSystemHelper.get_int(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);

    GameObject prefab = null;
    // The prize attempt ignores the special coin cap. Its result decides whether a coin conversion
    // follows.
    if (special_drop_counter == TRINKET_DROP_INTERVAL - 1) {
      prefab = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize_within_limits(this.Identifier);
    }

    // Conversion happens only if no prize spawned and the cap allows it. A scripted FTUE coin
    // takes precedence over a random pick.
    if (prefab == null && allow_spawn) {
      // Captured before get_next_coin is called and passed along with the FTUE conversion.
      int current_coin_index = MonoBehaviourSingleton<FTUESpawnManager>.Instance.CurrentCoinIndex;
      FTUECoinSpawn ftue_coin = MonoBehaviourSingleton<FTUESpawnManager>.Instance.get_next_coin();

      if (ftue_coin != null && ftue_coin.Coin != null) {
        CoinConverter.convert_closest_coin_to_specific_special(ftue_coin.SpawnPoint, ftue_coin.Coin, true, Coin.CoinSpawnType.FTUE, current_coin_index);
      } else {
        CoinConverter.convert_random_coin_to_specific_special(this.get_random_special_coin_prefab(true), true, Coin.CoinSpawnType.Normal);
      }
    }

    // update the spawn drop counter
    special_drop_counter = special_drop_counter + 1;
    // The counter cycles 2, 0, 1, 2: from 2 it becomes 3 % 3 = 0. It advances even when nothing
    // spawned, so prize attempts land on every third call.
    special_drop_counter = special_drop_counter % TRINKET_DROP_INTERVAL;
    SaveSystemHelper.set_int(SPECIAL_DROP_COUNTER_SAVE_KEY, special_drop_counter);
  }

  public override Coin handle_basic_coin_landing_conversion(Coin landed_coin) {
    Coin coin = landed_coin;

    // When the bonus chance roll fails, the landed coin is returned unchanged. On success, the
    // silver group lookup supplies a random unlocked chip stack as the target prefab.
    if (MonoBehaviourSingleton<BonusSystem>.Instance.ChanceToChangeBasicToChipStackOnLanding.get_random_chance()) {
      coin = CoinConverter.convert_coin_to_special(landed_coin,
        this.get_coin_prefab_from_type(m_silver_4_prefab.GroupId, null),
        true,
        Coin.CoinSpawnType.SilverBonus,
        -1);
    }
    return coin;
  }
}
