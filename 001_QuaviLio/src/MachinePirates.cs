/*
 * Runs a coin-pusher machine whose coin set includes a slot chip. init registers the mini games
 * and fills m_coin_list, which get_coin_prefab_from_type scans to turn group and item ids into
 * prefabs. spawn_special follows a saved three-step cycle: on the step where the counter is 2 it
 * tries a collection prize. Otherwise, or when no prize appears, it converts a board coin into a
 * scripted FTUE coin, a forced red coin, a random special or, past the field cap, a silver coin.
 * Random specials come from RandomCoinSelector when rubber banding is on, and from a list built
 * per call otherwise.
 */
using System;
using System.Collections.Generic;

public class MachinePirates : Machine
{
  /// <summary>
  /// Prefabs are assigned in the Unity inspector, and init adds every one of them to m_coin_list.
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

  /// <summary>
  /// Has its own entry in the rubber-banding weights.
  /// </summary>
  [UnityEngine.SerializeField]
  private Coin m_slot_chip_prefab;

  [UnityEngine.SerializeField]
  private Coin m_daily_quest_coin_prefab;

  [UnityEngine.SerializeField]
  private Coin m_spin_wheel_coin_prefab;

  /// <summary>
  /// These are reached through the "XP15" to "XP200" aliases in get_coin_prefab_from_type.
  /// m_xp_15_prefab's GroupId stands for the whole XP group in the selector.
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

  /// <summary>
  /// This field is static, so every instance shares it. When it is true, the new-player tutorial
  /// branch is skipped on reaching Main.
  /// </summary>
  private static bool m_has_original_ftue_been_activated;
  /// <summary>
  /// Multiplied by the timed bonus-mode factor in spawn_special to get the cap on special coins on
  /// the field.
  /// </summary>
  private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;
  /// <summary>
  /// A prize is attempted when the saved counter equals 2, after which the counter wraps through 0
  /// and 1.
  /// </summary>
  private const int TRINKET_DROP_INTERVAL = 3;
  private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN = 60;
  /// <summary>
  /// MachineOriginal uses the same save key, so both machines read and advance one shared counter.
  /// </summary>
  private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";

  public MachinePirates()
    : base()
  {
  }

  public override void init(NamedValue<float> barrier_duration)
  {
    base.init(barrier_duration);
    MonoBehaviourSingleton<MiniGameManager>.Instance.set_mini_games(this, this.m_mini_games);
    // A fresh list replaces any earlier one. get_coin_prefab_from_type returns the first match, so
    // this order decides which prefab answers a lookup by group alone.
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
    this.m_coin_list.Add(this.m_slot_chip_prefab);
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
  }

  protected override void init_default_rubber_banding_coin_weights()
  {
    // Nine selector entries. All XP prefabs share the m_xp_15_prefab.GroupId entry, and the giant,
    // daily-quest and spin-wheel coins are not included.
    string[] items = new string[9]
    {
      this.m_blue_coin_prefab.GroupId,
      this.m_dozer_dollar_coin_prefab.GroupId,
      this.m_gift_coin_prefab.GroupId,
      this.m_red_coin_prefab.GroupId,
      this.m_silver_coin_prefab.GroupId,
      this.m_silver_burst_prefab.GroupId,
      this.m_wall_coin_prefab.GroupId,
      this.m_xp_15_prefab.GroupId,
      this.m_slot_chip_prefab.GroupId
    };
    RandomCoinSelector.init_default_weights(items, "CoinWeights");
    // Starts at zero and is overwritten with the unlocked XP prefab count on every rubber-banded
    // pick.
    RandomCoinSelector.set_bonus_multiplier(this.m_xp_15_prefab.GroupId, 0.0f);
  }

  protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
  {
    base.on_after_screen_change_listener(old_screen, new_screen, screen_was_forced_to_changed);
    if (new_screen != ScreenType.Main)
    {
      return;
    }
    // The new-player path also requires the static FTUE flag to be false. Setting
    // s_welcome_screen_shown_during_session, a static on Machine, suppresses the welcome branch in
    // every Machine subclass.
    if (StateScript.IsNewPlayer && !MachinePirates.m_has_original_ftue_been_activated && !TutorialManager.IgnorePlayerRedirects)
    {
      MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;
      MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(this.m_you_have_coins_ftue, new Action(this.on_tutorial_dismissed_listener));
      MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(this.m_you_have_coins_ftue);
      Machine.s_welcome_screen_shown_during_session = true;
      return;
    }
    else
    {
      // On the first main-screen arrival of a returning player, offline regeneration runs, then
      // the Welcome screen opens. The flag stops this from repeating.
      if (!Machine.s_welcome_screen_shown_during_session)
      {
        MonoBehaviourSingleton<RegenManager>.Instance.handle_offline_item_regen();
        Menus.set_screen(ScreenType.Welcome, false);
        Machine.s_welcome_screen_shown_during_session = true;
        return;
      }
      // Both branches run the same seasonal reward check, so the previous screen makes no
      // difference here.
      if (old_screen == ScreenType.Welcome)
      {
        if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
        {
          SeasonalContentManager.Instance.show_reward_game();
          return;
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

  public override UnityEngine.GameObject get_random_special_coin_prefab(bool update_weights)
  {
    // With rubber banding on, the weighted selector decides. Otherwise the candidate list is
    // rebuilt from m_special_coin_types, the unlocked XP prefabs and whichever gated extras
    // currently qualify.
    if (this.SpecialCoinRubberBandingEnabled)
    {
      return this.get_random_special_coin_prefab_rubberbanded(update_weights);
    }
    List<Coin> coinList = new List<Coin>((IEnumerable<Coin>) this.m_special_coin_types);
    coinList.AddRange((IEnumerable<Coin>) this.get_available_xp_coin_types());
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
    // Enable flags are recomputed on every call. Silver burst is selectable only while its bonus
    // level is above 0.
    RandomCoinSelector.enable_item(this.m_dozer_dollar_coin_prefab.GroupId, this.CanSpawnPremiumCurrencyCoin);
    RandomCoinSelector.enable_item(this.m_wall_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(this.m_wall_coin_prefab.gameObject));
    RandomCoinSelector.enable_item(this.m_silver_burst_prefab.GroupId, MonoBehaviourSingleton<BonusSystem>.Instance.SilverBurst.Level > 0);
    // The shared XP entry is enabled when any XP prefab is unlocked, and its multiplier is that
    // count, so two unlocked give 2.
    RandomCoinSelector.enable_item(this.m_xp_15_prefab.GroupId, availableXpCoinTypes.Count > 0);
    RandomCoinSelector.set_bonus_multiplier(this.m_xp_15_prefab.GroupId, availableXpCoinTypes.Count);
    string coin_group_id = RandomCoinSelector.choose_item(update_weights);
    // A chosen XP group becomes one concrete unlocked XP prefab. Any other group is resolved by
    // name.
    if (coin_group_id == this.m_xp_15_prefab.GroupId)
    {
      Coin randomCoinFromList = Machine.get_random_coin_from_list(availableXpCoinTypes);
      return !(randomCoinFromList != null) ? null : randomCoinFromList.gameObject;
    }
    return this.get_coin_prefab_from_type(coin_group_id);
  }

  /// <summary>
  /// Linear scan of m_coin_list that returns null for an empty list or when nothing matches.
  /// </summary>
  public override UnityEngine.GameObject get_coin_prefab_from_type(string group_id, string item_id = null)
  {
    if (this.m_coin_list.is_null_or_empty())
    {
      return null;
    }
    // The XP aliases overwrite any caller-supplied item_id, so "XP125" becomes group "XP" with
    // item "125".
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
    // Basic ignores the item id, so the first Basic entry matches.
    if (group_id == "Basic")
    {
      item_id = null;
    }
    int count = this.m_coin_list.Count;
    for (int index = 0; index < count; ++index)
    {
      Coin coin = this.m_coin_list[index];
      // With no item id, the first entry of the group in list order is returned.
      if (coin.GroupId == group_id && (string.IsNullOrEmpty(item_id) || coin.ItemId == item_id))
      {
        return coin.gameObject;
      }
    }
    return null;
  }

  /// <summary>
  /// Collects the unlocked XP-category coins in list order. The result is empty before any are
  /// unlocked.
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
    // Converts a random board coin to the prefab found under "Silver".
    CoinConverter.convert_random_coin_to_specific_special(this.get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.Normal);
  }

  protected override void on_spawn_special_listener()
  {
    this.spawn_special();
  }

  public override void spawn_special()
  {
    int num_special_coins_on_field = 0;
    int num_red_coins_on_field = 0;
    foreach (ItemCollectable itemCollectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
    {
      if (itemCollectable.SystemId == "Coin")
      {
        // Only Basic and Silver are excluded here, so seasonal and every other non-basic coin
        // count toward the cap.
        if (itemCollectable.GroupId != "Basic" && itemCollectable.GroupId != "Silver")
        {
          ++num_special_coins_on_field;
        }
        // A red coin also counts as special.
        if (itemCollectable.GroupId == "Red")
        {
          ++num_red_coins_on_field;
        }
      }
    }
    bool random_specials_can_spawn = !((double) num_special_coins_on_field >= (double) MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY * (double) Machine.s_timed_boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField);
    // With no saved value the counter defaults to 2, so the first call already attempts a prize.
    int special_drop_counter = SaveSystemHelper.get_int(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);
    UnityEngine.GameObject prize = null;
    if (special_drop_counter == TRINKET_DROP_INTERVAL - 1)
    {
      prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize_within_limits(this.Identifier, CollectionsManager.PrizeSpawnType.Normal);
    }
    // This runs both off the prize step and when the collections manager spawns nothing.
    if (prize == null)
    {
      // The index is read before get_next_coin is called and passed along with that coin.
      int currentCoinIndex = MonoBehaviourSingleton<FTUESpawnManager>.Instance.CurrentCoinIndex;
      FTUECoinSpawn nextCoin = MonoBehaviourSingleton<FTUESpawnManager>.Instance.get_next_coin();
      // A scripted FTUE coin takes priority over the cap and the red-coin rule.
      if (nextCoin != null && nextCoin.Coin != null)
      {
        CoinConverter.convert_closest_coin_to_specific_special(nextCoin.SpawnPoint, nextCoin.Coin, true, Coin.CoinSpawnType.FTUE, currentCoinIndex);
      }
      else
      {
        UnityEngine.GameObject coinPrefab = null;
        if (random_specials_can_spawn)
        {
          // With more than COIN_TOTAL_THRESHOLD_FOR_RED_COIN (60) coins on the board and no red coin
          // on the field, a red coin is spawned.
          if (MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard > COIN_TOTAL_THRESHOLD_FOR_RED_COIN && num_red_coins_on_field <= 0)
            coinPrefab = this.m_red_coin_prefab.gameObject;
          else
            coinPrefab = this.get_random_special_coin_prefab(true);
        }
        else
          coinPrefab = this.get_coin_prefab_from_type("Silver");
        CoinConverter.convert_random_coin_to_specific_special(coinPrefab, true, Coin.CoinSpawnType.Normal);
      }
    }
    // The counter advances on every call, cycling 2 → 0 → 1 → 2.
    SaveSystemHelper.set_int(SPECIAL_DROP_COUNTER_SAVE_KEY, (special_drop_counter + 1) % TRINKET_DROP_INTERVAL);
  }

  public override Coin handle_basic_coin_landing_conversion(Coin landed_coin)
  {
    Coin coin = landed_coin;
    // The bonus-system chance is rolled on every landing. When the roll fails, the landed coin is
    // returned unchanged.
    if (MonoBehaviourSingleton<BonusSystem>.Instance.ChanceToChangeBasicToSilverOnLanding.get_random_chance(1f))
    {
      coin = CoinConverter.convert_coin_to_special(landed_coin, this.get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.SilverBonus, -1);
    }
    return coin;
  }
}
