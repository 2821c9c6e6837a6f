/*
 * Runs one coin-pusher machine. init registers the mini games, publishes a level-gated bool flag,
 * fills m_coin_list for prefab lookups and loads the scratch-off resource, which shutdown later
 * unloads. spawn_special handles special drops. On the step of a saved three-step cycle where the
 * counter is 2, it first tries a collection prize. Otherwise, or when no prize appears, it
 * converts a board coin into a scripted FTUE coin, a forced red coin, a random special or, once
 * the field cap is reached, a silver coin. Group lookups go through get_coin_prefab_from_type,
 * which returns null while m_coin_list is null or empty, so init must run before any spawn.
 */
using System;
using System.Collections.Generic;

public class MachineOriginal : Machine
{
  /// <summary>
  /// Prefabs are assigned in the Unity inspector, and init adds every one of them to m_coin_list.
  /// Several of their GroupIds also serve as RandomCoinSelector item keys.
  /// </summary>
  [UnityEngine.SerializeField]
  private Coin m_dozer_dollar_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_wall_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_silver_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_silver_burst_prefab;

  [UnityEngine.SerializeField]
  private Coin m_red_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_blue_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_gift_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_giant_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_daily_quest_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_spin_wheel_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_scratch_off_coin_prefab;

  /// <summary>
  /// get_coin_prefab_from_type maps the names "XP15" through "XP200" to group "XP" with item ids
  /// "15" through "200". m_xp_15_prefab's GroupId stands for the whole XP group in the selector.
  /// </summary>
  [UnityEngine.SerializeField]
  private Coin m_xp_15_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_30_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_50_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_75_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_100_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_125_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_150_prefab;

  [UnityEngine.SerializeField]
  private Coin m_xp_200_prefab;

  [UnityEngine.SerializeField]
  private Coin m_seasonal_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_timed_boost_multiplier_shake_points_prefab;

  [UnityEngine.SerializeField]
  private Coin m_timed_boost_multiplier_crafting_item_spawn_rate_prefab;

  [UnityEngine.SerializeField]
  private Coin m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab;

  [UnityEngine.SerializeField]
  private Coin m_timed_boost_bonus_mode_prefab;

  [UnityEngine.SerializeField]
  private Coin m_instant_boost_speed_dozer_prefab;

  [UnityEngine.SerializeField]
  private Coin m_instant_boost_giant_coin_shower_prefab;

  [UnityEngine.SerializeField]
  private Coin m_instant_boost_mega_push_with_coin_wave_prefab;

  [UnityEngine.SerializeField]
  private Coin m_instant_boost_jackpot_sequence_prefab;

  [UnityEngine.SerializeField]
  private Coin m_instant_boost_frost_coin_prefab;

  /// <summary>
  /// Loaded in init and unloaded in shutdown.
  /// </summary>
  [UnityEngine.SerializeField]
  private ResourceID m_scratch_off_mini_game_resource_id;

  /// <summary>
  /// spawn_special multiplies this by the timed bonus-mode factor to get the cap on counted special
  /// coins on the field.
  /// </summary>
  private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
  /// <summary>
  /// Length of the saved drop cycle. A prize is attempted when the counter equals 2, after which
  /// the counter wraps through 0 and 1.
  /// </summary>
  private const int TRINKET_DROP_INTERVAL = 3;
  private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN = 60;
  /// <summary>
  /// spawn_special reads and writes the cycle counter under this key through SaveSystemHelper.
  /// MachinePirates uses the same key, so both machines read and advance one counter.
  /// </summary>
  private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";
  /// <summary>
  /// Holds the value registered in init under "MachineUnlockEvents.CanChangeMachines".
  /// on_level_changed_listener is the only later writer, and it only sets it to true.
  /// </summary>
  private NamedValueBool m_can_change_machines;

  public MachineOriginal()
    : base()
  {
  }

  public override void init(NamedValue<float> barrier_duration)
  {
    base.init(barrier_duration);
    MonoBehaviourSingleton<MiniGameManager>.Instance.set_mini_games(this, this.m_mini_games);
    // The flag starts true only for players already at level 25 or higher. For example, a player
    // at level 24 registers false until a level change reaches 25.
    this.m_can_change_machines = NamedValueRegistry.Root.set_bool("MachineUnlockEvents.CanChangeMachines", MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= 25);
    // A fresh list replaces any earlier one on each init. Order matters, because
    // get_coin_prefab_from_type returns the first match. A bare "XP" lookup yields whichever XP
    // prefab comes first here.
    this.m_coin_list = new List<Coin>();
    this.m_coin_list.Add(this.m_default_coin_prefab);
    this.m_coin_list.Add(this.m_dozer_dollar_coin_prefab);
    this.m_coin_list.Add(this.m_wall_coin_prefab);
    this.m_coin_list.Add(this.m_silver_coin_prefab);
    this.m_coin_list.Add(this.m_silver_burst_prefab);
    this.m_coin_list.Add(this.m_red_coin_prefab);
    this.m_coin_list.Add(this.m_blue_coin_prefab);
    this.m_coin_list.Add(this.m_gift_coin_prefab);
    this.m_coin_list.Add(this.m_giant_coin_prefab);
    this.m_coin_list.Add(this.m_daily_quest_coin_prefab);
    this.m_coin_list.Add(this.m_spin_wheel_coin_prefab);
    this.m_coin_list.Add(this.m_xp_15_prefab);
    this.m_coin_list.Add(this.m_xp_30_prefab);
    this.m_coin_list.Add(this.m_xp_50_prefab);
    this.m_coin_list.Add(this.m_xp_75_prefab);
    this.m_coin_list.Add(this.m_xp_100_prefab);
    this.m_coin_list.Add(this.m_xp_125_prefab);
    this.m_coin_list.Add(this.m_xp_150_prefab);
    this.m_coin_list.Add(this.m_xp_200_prefab);
    this.m_coin_list.Add(this.m_scratch_off_coin_prefab);
    this.m_coin_list.Add(this.m_seasonal_coin_prefab);
    this.m_coin_list.Add(this.m_timed_boost_multiplier_shake_points_prefab);
    this.m_coin_list.Add(this.m_timed_boost_multiplier_crafting_item_spawn_rate_prefab);
    this.m_coin_list.Add(this.m_timed_boost_multiplier_crafting_item_rare_spawn_weight_prefab);
    this.m_coin_list.Add(this.m_timed_boost_bonus_mode_prefab);
    this.m_coin_list.Add(this.m_instant_boost_speed_dozer_prefab);
    this.m_coin_list.Add(this.m_instant_boost_giant_coin_shower_prefab);
    this.m_coin_list.Add(this.m_instant_boost_mega_push_with_coin_wave_prefab);
    this.m_coin_list.Add(this.m_instant_boost_jackpot_sequence_prefab);
    this.m_coin_list.Add(this.m_instant_boost_frost_coin_prefab);
    // The resource is loaded before ScratchOffManager.init runs, and shutdown undoes the two steps
    // in reverse order.
    ResourceLoader.get_loader_from_id(this.m_scratch_off_mini_game_resource_id).load();
    MonoBehaviourSingleton<ScratchOffManager>.Instance.init();
  }

  protected override void on_level_changed_listener(int current_Level, int previous_level)
  {
    base.on_level_changed_listener(current_Level, previous_level);
    // Only the new level is checked, so a jump from 10 to 30 also raises the flag. Nothing here
    // sets it back to false, so it stays true even if the level later drops below 25.
    if (current_Level >= 25)
    {
      this.m_can_change_machines.set_value(true);
    }
  }

  protected override void init_default_rubber_banding_coin_weights()
  {
    // There is one selector entry per group. All XP prefabs share the m_xp_15_prefab.GroupId
    // entry, and get_random_special_coin_prefab_rubberbanded picks the concrete XP prefab later.
    // Giant, seasonal and boost coins are not among these items.
    string[] items = new string[11]
    {
      this.m_blue_coin_prefab.GroupId,
      this.m_dozer_dollar_coin_prefab.GroupId,
      this.m_gift_coin_prefab.GroupId,
      this.m_red_coin_prefab.GroupId,
      this.m_silver_coin_prefab.GroupId,
      this.m_silver_burst_prefab.GroupId,
      this.m_wall_coin_prefab.GroupId,
      this.m_xp_15_prefab.GroupId,
      this.m_scratch_off_coin_prefab.GroupId,
      this.m_daily_quest_coin_prefab.GroupId,
      this.m_spin_wheel_coin_prefab.GroupId
    };
    RandomCoinSelector.init_default_weights(items, "CoinWeights");
    // The XP bonus multiplier starts at zero. get_random_special_coin_prefab_rubberbanded
    // overwrites it with the count of unlocked XP prefabs on every call.
    RandomCoinSelector.set_bonus_multiplier(this.m_xp_15_prefab.GroupId, 0.0f);
  }

  protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
  {
    base.on_after_screen_change_listener(old_screen, new_screen, screen_was_forced_to_changed);
    if (new_screen != ScreenType.Main)
    {
      return;
    }
    // This is the new-player path. s_welcome_screen_shown_during_session is static on Machine, so
    // setting it suppresses the welcome branch below in every Machine subclass while it stays
    // true.
    if (StateScript.IsNewPlayer && !TutorialManager.IgnorePlayerRedirects)
    {
      MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();
      MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;
      MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(this.m_you_have_coins_ftue, new Action(this.on_tutorial_dismissed_listener));
      MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(this.m_you_have_coins_ftue);
      Machine.s_welcome_screen_shown_during_session = true;
      return;
    }
    else
    {
      // On the first main-screen arrival for a returning player, offline regeneration runs before
      // the switch to the Welcome screen. Setting the flag stops this from repeating when the
      // player returns to Main.
      if (!Machine.s_welcome_screen_shown_during_session)
      {
        MonoBehaviourSingleton<RegenManager>.Instance.handle_offline_item_regen();
        Menus.set_screen(ScreenType.Welcome, false);
        Machine.s_welcome_screen_shown_during_session = true;
        return;
      }
      // Coming back from Welcome, a scratch-off game with points already earned is resumed first.
      // The seasonal reward game shows only when no scratch-off points are pending, and any other
      // arrival checks only the seasonal reward.
      if (old_screen == ScreenType.Welcome)
      {
        MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();
        if (MonoBehaviourSingleton<ScratchOffManager>.Instance.CurrentPointsEarned > 0)
        {
          MonoBehaviourSingleton<ScratchOffManager>.Instance.resume_play_from_quit();
          return;
        }
        else
        {
          if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
          {
            SeasonalContentManager.Instance.show_reward_game();
            return;
          }
        }
      }
      else
      {
        if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
        {
          SeasonalContentManager.Instance.show_reward_game();
          return;
        }
      }
    }
  }

  public override void shutdown()
  {
    // The base class shuts down first, then the scratch-off setup is torn down in the reverse of
    // init's order.
    base.shutdown();
    MonoBehaviourSingleton<ScratchOffManager>.Instance.shutdown();
    ResourceLoader.get_loader_from_id(this.m_scratch_off_mini_game_resource_id).unload();
  }

  public override UnityEngine.GameObject get_random_special_coin_prefab(bool update_weights)
  {
    // With rubber banding on, the weighted selector decides. Otherwise the candidate list is
    // rebuilt on every call from m_special_coin_types plus whatever is currently unlocked.
    if (this.SpecialCoinRubberBandingEnabled)
    {
      return this.get_random_special_coin_prefab_rubberbanded(update_weights);
    }
    List<Coin> coinList = new List<Coin>((IEnumerable<Coin>) this.m_special_coin_types);
    coinList.AddRange((IEnumerable<Coin>) this.get_available_xp_coin_types());
    // Each extra candidate is gated by its current condition. For example, silver burst joins only
    // when its bonus level is above 0, and the dozer dollar only while CanSpawnPremiumCurrencyCoin
    // holds.
    if (MonoBehaviourSingleton<BonusSystem>.Instance.SilverBurst.Level > 0)
    {
      coinList.Add(this.m_silver_burst_prefab);
    }
    if (FeaturePrerequisite.are_feature_prerequisites_met(this.m_wall_coin_prefab.gameObject))
    {
      coinList.Add(this.m_wall_coin_prefab);
    }
    if (this.CanSpawnPremiumCurrencyCoin)
    {
      coinList.Add(this.m_dozer_dollar_coin_prefab);
    }
    if (FeaturePrerequisite.are_feature_prerequisites_met(this.m_scratch_off_coin_prefab.gameObject))
    {
      coinList.Add(this.m_scratch_off_coin_prefab);
    }
    if (FeaturePrerequisite.are_feature_prerequisites_met(this.m_instant_boost_frost_coin_prefab.gameObject))
    {
      coinList.Add(this.m_instant_boost_frost_coin_prefab);
    }
    Coin randomCoinFromList = Machine.get_random_coin_from_list(coinList);
    // A null pick is returned as null rather than dereferenced.
    if (randomCoinFromList == null)
    {
      return null;
    }
    return randomCoinFromList.gameObject;
  }

  private UnityEngine.GameObject get_random_special_coin_prefab_rubberbanded(bool update_weights)
  {
    List<Coin> availableXpCoinTypes = this.get_available_xp_coin_types();
    // Enable flags are recomputed on every call, so a feature unlocked mid-session becomes
    // selectable on the next pick without rebuilding the weights.
    RandomCoinSelector.enable_item(this.m_dozer_dollar_coin_prefab.GroupId, this.CanSpawnPremiumCurrencyCoin);
    RandomCoinSelector.enable_item(this.m_wall_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(this.m_wall_coin_prefab.gameObject));
    RandomCoinSelector.enable_item(this.m_spin_wheel_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(this.m_spin_wheel_coin_prefab.gameObject));
    // The shared XP entry is enabled when at least one XP prefab is unlocked, and its multiplier
    // equals the number unlocked. For example, three unlocked XP prefabs give a multiplier of 3.
    RandomCoinSelector.enable_item(this.m_xp_15_prefab.GroupId, availableXpCoinTypes.Count > 0);
    RandomCoinSelector.enable_item(this.m_scratch_off_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(this.m_scratch_off_coin_prefab.gameObject));
    RandomCoinSelector.enable_item(this.m_instant_boost_frost_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(this.m_instant_boost_frost_coin_prefab.gameObject));
    RandomCoinSelector.set_bonus_multiplier(this.m_xp_15_prefab.GroupId, availableXpCoinTypes.Count);
    // update_weights is passed straight to the selector. spawn_special passes true.
    string coin_group_id = RandomCoinSelector.choose_item(update_weights);
    // A chosen XP group becomes one concrete unlocked XP prefab. Any other group id is looked up
    // by group alone.
    if (coin_group_id == this.m_xp_15_prefab.GroupId)
    {
      Coin randomCoinFromList = Machine.get_random_coin_from_list(availableXpCoinTypes);
      return !(randomCoinFromList != null) ? null : randomCoinFromList.gameObject;
    }
    return this.get_coin_prefab_from_type(coin_group_id);
  }

  /// <summary>
  /// Turns a group id and an optional item id into a prefab by scanning m_coin_list. It returns
  /// null for an empty list or when nothing matches.
  /// </summary>
  public override UnityEngine.GameObject get_coin_prefab_from_type(string group_id, string item_id = null)
  {
    if (this.m_coin_list.is_null_or_empty())
    {
      return null;
    }
    // Alias names are rewritten first. The XP aliases also overwrite any item_id the caller
    // passed, so "XP50" becomes group "XP" with item "50".
    switch (group_id)
    {
      case "Gold":
        group_id = "Basic";
        break;
      case "Orange":
        group_id = "Gift";
        break;
      case "Teal":
        group_id = "Wall";
        break;
      case "XP15":
        group_id = "XP";
        item_id = "15";
        break;
      case "XP30":
        group_id = "XP";
        item_id = "30";
        break;
      case "XP50":
        group_id = "XP";
        item_id = "50";
        break;
      case "XP75":
        group_id = "XP";
        item_id = "75";
        break;
      case "XP100":
        group_id = "XP";
        item_id = "100";
        break;
      case "XP125":
        group_id = "XP";
        item_id = "125";
        break;
      case "XP150":
        group_id = "XP";
        item_id = "150";
        break;
      case "XP200":
        group_id = "XP";
        item_id = "200";
        break;
    }
    // Basic coins ignore the item id, so the first Basic entry matches.
    if (group_id == "Basic")
    {
      item_id = null;
    }
    int count = this.m_coin_list.Count;
    for (int index = 0; index < count; ++index)
    {
      Coin coin = this.m_coin_list[index];
      // A null or empty item id matches any item in the group, so the first entry of that group in
      // list order wins.
      if (coin.GroupId == group_id && (string.IsNullOrEmpty(item_id) || coin.ItemId == item_id))
      {
        return coin.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// Collects the XP-category coins in m_coin_list whose feature prerequisites are met, keeping
  /// list order. The result is empty until an XP prefab is unlocked, which disables the XP entry in
  /// the rubber-banded path.
  /// </summary>
  private List<Coin> get_available_xp_coin_types()
  {
    List<Coin> coinList = new List<Coin>();
    using (List<Coin>.Enumerator enumerator = this.m_coin_list.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Coin current = enumerator.Current;
        if (current.IsCategoryXpCoin && FeaturePrerequisite.are_feature_prerequisites_met(current.gameObject))
        {
          coinList.Add(current);
        }
      }
    }
    return coinList;
  }

  protected override void on_silver_bonus_listener()
  {
    // Converts a random board coin to silver. The prefab comes from the "Silver" group lookup, so
    // this depends on init having filled m_coin_list.
    CoinConverter.convert_random_coin_to_specific_special(this.get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.Normal);
  }

  protected override void on_spawn_special_listener()
  {
    // The spawn-special event takes the same path as a direct call.
    this.spawn_special();
  }

  public override void spawn_special()
  {
    int num_special_coins_on_field = 0;
    int num_red_coins_on_field = 0;
    foreach (ItemCollectable itemCollectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
    {
      // Only collectables whose system is "Coin" are counted.
      if (itemCollectable.SystemId == "Coin")
      {
        // Seasonal coins are excluded along with Basic and Silver, so they never count toward the
        // cap.
        if (itemCollectable.GroupId != "Basic" && itemCollectable.GroupId != "Silver" && itemCollectable.GroupId != "Seasonal")
        {
          ++num_special_coins_on_field;
        }
        // A red coin counts both as special and as red.
        if (itemCollectable.GroupId == "Red")
        {
          ++num_red_coins_on_field;
        }
      }
    }
    // Counts the non-basic, non-silver, non-seasonal coins on the field against 4 times the
    // bonus-mode factor. At the cap, random_specials_can_spawn is false, and any random special
    // spawn is replaced by a silver coin. With a factor of 1, the fourth such coin blocks more;
    // with a factor of 2, the cap becomes 8.
    bool random_specials_can_spawn = !((double) num_special_coins_on_field >= (double) MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY * (double) Machine.s_timed_boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField);
    // With no saved value the counter defaults to 2, so the very first call already attempts a
    // prize.
    int special_drop_counter = SaveSystemHelper.get_int(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);
    UnityEngine.GameObject prize = null;
    if (special_drop_counter == TRINKET_DROP_INTERVAL - 1)
    {
      prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize_within_limits(this.Identifier, CollectionsManager.PrizeSpawnType.Normal);
    }
    // prize is null both off the prize step and when the collections manager spawns nothing. In
    // either case a coin is produced instead.
    if (prize == null)
    {
      // The index is read before get_next_coin is called, then passed with that coin to the
      // conversion.
      int currentCoinIndex = MonoBehaviourSingleton<FTUESpawnManager>.Instance.CurrentCoinIndex;
      FTUECoinSpawn nextCoin = MonoBehaviourSingleton<FTUESpawnManager>.Instance.get_next_coin();
      // A scripted FTUE coin takes priority over the field cap and the red-coin rule.
      if (nextCoin != null && nextCoin.Coin != null)
      {
        CoinConverter.convert_closest_coin_to_specific_special(nextCoin.SpawnPoint, nextCoin.Coin, true, Coin.CoinSpawnType.FTUE, currentCoinIndex);
      }
      else
      {
        UnityEngine.GameObject coinPrefab = null;
        if (random_specials_can_spawn)
        {
          // If more than COIN_TOTAL_THRESHOLD_FOR_RED_COIN (60) coins are on the board and no red
          // coin is on the field, a red coin is forced instead of a random one.
          if (MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard > COIN_TOTAL_THRESHOLD_FOR_RED_COIN && num_red_coins_on_field <= 0)
            coinPrefab = this.m_red_coin_prefab.gameObject;
          else
            coinPrefab = this.get_random_special_coin_prefab(true);
        }
        else
          coinPrefab = this.get_coin_prefab_from_type("Silver");
        // Silver is the fallback once the cap is reached, so a capped drop still converts a coin.
        CoinConverter.convert_random_coin_to_specific_special(coinPrefab, true, Coin.CoinSpawnType.Normal);
      }
    }
    // The counter advances on every call, whichever branch ran, cycling 2 → 0 → 1 → 2, so a prize
    // is attempted on every third call.
    SaveSystemHelper.set_int(SPECIAL_DROP_COUNTER_SAVE_KEY, (special_drop_counter + 1) % TRINKET_DROP_INTERVAL);
  }

  public override Coin handle_basic_coin_landing_conversion(Coin landed_coin)
  {
    Coin coin = landed_coin;
    // A landed coin becomes silver only when the inherited check allows it. Otherwise the same
    // coin is returned unchanged.
    if (this.can_change_basic_to_silver_on_landing())
    {
      coin = CoinConverter.convert_coin_to_special(landed_coin, this.get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.SilverBonus, -1);
    }
    return coin;
  }
}
