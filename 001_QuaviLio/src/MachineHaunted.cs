using System.Collections.Generic;
using UnityEngine;

public class MachineHaunted : Machine
{
  [SerializeField]
  private Coin m_dozer_dollar_coin_prefab;
  [SerializeField]
  private Coin m_wall_coin_prefab;
  [SerializeField]
  private Coin m_silver_coin_prefab;
  [SerializeField]
  private Coin m_red_coin_prefab;
  [SerializeField]
  private Coin m_blue_coin_prefab;
  [SerializeField]
  private Coin m_gift_coin_prefab;
  [SerializeField]
  private Coin m_giant_coin_prefab;
  [SerializeField]
  private Coin m_moon_coin_prefab;
  [SerializeField]
  private Coin m_ghost_coin_prefab;
  [SerializeField]
  private Coin m_full_moon_silver_coin_prefab;
  [SerializeField]
  private Coin m_full_moon_ghost_coin_prefab;
  [SerializeField]
  private Coin m_daily_quest_coin_prefab;
  [SerializeField]
  private Coin m_spin_wheel_coin_prefab;
  [SerializeField]
  private Coin m_xp_15_prefab;
  [SerializeField]
  private Coin m_xp_30_prefab;
  [SerializeField]
  private Coin m_xp_50_prefab;
  [SerializeField]
  private Coin m_xp_75_prefab;
  [SerializeField]
  private Coin m_xp_100_prefab;
  [SerializeField]
  private Coin m_xp_125_prefab;
  [SerializeField]
  private Coin m_xp_150_prefab;
  [SerializeField]
  private Coin m_xp_200_prefab;
  [SerializeField]
  private Sound.SerializableMusicData m_background_music;
  [SerializeField]
  private ResourceID m_scratch_off_mini_game_resource_id;
  //Store off whether or not we have completed the original FTUE so we know to do new things
  private static bool m_has_original_ftue_been_activated = false;

  /// <summary>
  /// Caps the count of special coins other than Basic and Silver; spawn_special scales it by the
  /// timed boost factor, so with a factor of 2 up to 8 may be on the field before only silver
  /// spawns.
  /// </summary>
  private const int MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY = 4;  //how many special coins our machine can handle (except for silver)
  /// <summary>
  /// spawn_special keeps a saved counter modulo this value, so it cycles 0, 1, 2, and a collection
  /// prize is tried only when it reads 2, once in every three special spawns.
  /// </summary>
  private const int TRINKET_DROP_INTERVAL = 3;
  private const int GHOST_COST = 5;
  /// <summary>
  /// When more coins than this are on the board and no Red coin is on the field, spawn_special
  /// forces a Red coin instead of a random special.
  /// </summary>
  private const int COIN_TOTAL_THRESHOLD_FOR_RED_COIN = 60;//if we have more than this amount of coins on the field, spawn a red coin
  /// <summary>
  /// Save key for the special spawn counter, so the three-spawn prize cycle carries over between
  /// sessions.
  /// </summary>
  private const string SPECIAL_DROP_COUNTER_SAVE_KEY = "special_drop_counter";

  public override void init(NamedValue<float> barrier_duration)
  {
    base.init(barrier_duration);

    // Rebuilt on every init. get_coin_prefab_from_type scans it in this order and returns the
    // first match, so with an empty item id the earliest coin of a group wins.
    m_coin_list = new List<Coin>(); //we are going to construct a coin list of all of the coins we can spawn in the built, special + regular
    m_coin_list.Add(m_default_coin_prefab);
    m_coin_list.Add(m_silver_coin_prefab);
    m_coin_list.Add(m_dozer_dollar_coin_prefab);
    m_coin_list.Add(m_wall_coin_prefab);
    m_coin_list.Add(m_red_coin_prefab);
    m_coin_list.Add(m_blue_coin_prefab);
    m_coin_list.Add(m_gift_coin_prefab);
    m_coin_list.Add(m_giant_coin_prefab);
    m_coin_list.Add(m_moon_coin_prefab);
    m_coin_list.Add(m_ghost_coin_prefab);
    m_coin_list.Add(m_full_moon_silver_coin_prefab);
    m_coin_list.Add(m_full_moon_ghost_coin_prefab);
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

    // Preload the Scratch Off scene.
    ResourceLoader.get_loader_from_id(m_scratch_off_mini_game_resource_id).load();

    MonoBehaviourSingleton<ScratchOffManager>.Instance.init(); //the machine controls the scratch off game so it has to handle init
    MonoBehaviourSingleton<FullMoonMode>.Instance.init(); //we need to do some initialization on the Full Moon Mode singleton
    MonoBehaviourSingleton<Sound>.Instance.play_music(m_background_music);//start playing the background music
    MonoBehaviourSingleton<HauntedTutorialManager>.Instance.init();
    MonoBehaviourSingleton<Leaderboards>.Instance.initialize();
    MonoBehaviourSingleton<Achievements>.Instance.initialize();
  }

  /// <summary>
  /// The XP group id stands for all XP coins; its multiplier starts at 0 and is set to the count of
  /// available XP types on each rubber-banded pick.
  /// </summary>
  protected override void init_default_rubber_banding_coin_weights()
  {
    // Set up default weights.
    string[] coin_group_ids =
    {
      m_blue_coin_prefab.GroupId,
      m_dozer_dollar_coin_prefab.GroupId,
      m_gift_coin_prefab.GroupId,
      m_red_coin_prefab.GroupId,
      m_wall_coin_prefab.GroupId,
      m_xp_15_prefab.GroupId,
      m_ghost_coin_prefab.GroupId,
      m_moon_coin_prefab.GroupId
    };

    RandomCoinSelector.init_default_weights(coin_group_ids, "CoinWeights");
    // A zero multiplier keeps the XP group from being picked until the rubber-banded path sets its
    // real multiplier.
    RandomCoinSelector.set_bonus_multiplier(m_xp_15_prefab.GroupId, 0f);
  }

  protected override void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
  {
    base.on_after_screen_change_listener(old_screen, new_screen, screen_was_forced_to_changed);

    //if the screen type is not Main, fuggetaboutit
    if (new_screen != ScreenType.Main) { return; }

    //so now we know the main screen was shown...

    //if we're a new player who has never seen this screen before...
    if (StateScript.IsNewPlayer && !m_has_original_ftue_been_activated && TutorialManager.IgnorePlayerRedirects)
    {//new player stuff
      //make sure the currency is updated, because we are about to show the ftue bubble
      MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();

      //hide the tap here hints
      MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;

      //add and then show the current tutorial
      MonoBehaviourSingleton<TutorialManager>.Instance.add_tutorial(m_you_have_coins_ftue, on_tutorial_dismissed_listener);
      // s_welcome_screen_shown_during_session is set by this branch as well, so the welcome screen
      // is skipped later in the session.
      MonoBehaviourSingleton<TutorialManager>.Instance.show_tutorial(m_you_have_coins_ftue);

      //we've already shown the welcome screen during this session
      s_welcome_screen_shown_during_session = true;
    }
    else if (!s_welcome_screen_shown_during_session)
    {//returning player with offline items to regen...

      //bring up the welcome screen
      MonoBehaviourSingleton<RegenManager>.Instance.handle_offline_item_regen();
      // Opening Welcome leaves Main, so this listener fires again on return and reaches the
      // old_screen == Welcome branch below.
      Menus.set_screen(ScreenType.Welcome, false);

      //we've already shown the welcome screen during this session
      s_welcome_screen_shown_during_session = true;
    }
    else if (old_screen == ScreenType.Welcome)
    { //came back from the welcome screen
      //update currency (if not a new player)
      MonoBehaviourSingleton<CoinManagerUI>.Instance.update_coin_amount();

      //Handle any Reward games needing to launch
      if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
        SeasonalContentManager.Instance.show_reward_game();
      else if (MonoBehaviourSingleton<ScratchOffManager>.Instance.CurrentPointsEarned > 0)
        MonoBehaviourSingleton<ScratchOffManager>.Instance.resume_play_from_quit();
    }
    else if (SeasonalContentManager.Instance.IsWaitingtoShowRewardGame)
    {
      //this appears at first glance to be unnecessary because we can hit the preceding block
      //  (which also calls Instance.show_reward_game())...
      //  except for the case of a returning user to show their reward game.
      //  which makes up a failsafe, is what it does!
      SeasonalContentManager.Instance.show_reward_game();
    }
  }

  public override void save_machine_info()
  {
    base.save_machine_info();
    MonoBehaviourSingleton<Leaderboards>.Instance.save_data();
    MonoBehaviourSingleton<Achievements>.Instance.save_data();
  }

  public override void shutdown()
  {
    base.shutdown();

    //mute music
    MonoBehaviourSingleton<Sound>.Instance.stop_music(m_background_music.Music, false, 0.0f);
  }

  public override void pause(bool pause, bool clear_prior_pauses = false, string caller = "")
  {
    base.pause(pause, clear_prior_pauses, caller);

    //if unpausing, restart the music
    if (!IsPaused)
    {
      MonoBehaviourSingleton<Sound>.Instance.play_music(m_background_music);
    }
  }

  /// <summary>
  /// Uses weighted selection when rubber banding is on; otherwise every eligible special is equally
  /// likely. Returns null when the random pick yields no coin.
  /// </summary>
  public override GameObject get_random_special_coin_prefab(bool update_weights)
  {
    if (SpecialCoinRubberBandingEnabled)
    {
      // Rubber banding is active. Use special weighted randomness.
      return get_random_special_coin_prefab_rubberbanded(update_weights);
    }

    // Rubber banding is not active. Revert to random selection uniformly of all special coins.
    List<Coin> special_coin_types = new List<Coin>(m_special_coin_types);

    // Add XP coins to list of coins that can spawn.
    special_coin_types.AddRange(get_available_xp_coin_types());

    // Check if the Moon Coin prefab's feature prerequisites are met. If so, add it so it can spawn.
    if (FeaturePrerequisite.are_feature_prerequisites_met(m_moon_coin_prefab.gameObject))
      special_coin_types.Add(m_moon_coin_prefab);

    // Check if the Wall Coin prefab's feature prerequisites are met. If so, add it so it can spawn.
    if (FeaturePrerequisite.are_feature_prerequisites_met(m_wall_coin_prefab.gameObject))
      special_coin_types.Add(m_wall_coin_prefab);

    // Conditionally add Premium Currency coin.
    if (CanSpawnPremiumCurrencyCoin)
      special_coin_types.Add(m_dozer_dollar_coin_prefab);

    // Grab a random coin.
    Coin spawned_prefab = get_random_coin_from_list(special_coin_types);

    return spawned_prefab != null ? spawned_prefab.gameObject : null;
  }

  /// <summary>
  /// Weights treat all XP coins as one entry; when that entry wins, one available XP coin is then
  /// picked uniformly.
  /// </summary>
  private GameObject get_random_special_coin_prefab_rubberbanded(bool update_weights)
  {
    // Get a list of all available Coins. This list will be polled from if an XP coin is returned.
    List<Coin> available_xp_coin_types = get_available_xp_coin_types();

    // Enable/disable special coins based on game state.
    RandomCoinSelector.enable_item(m_dozer_dollar_coin_prefab.GroupId, CanSpawnPremiumCurrencyCoin);
    // Enable flags are refreshed on every call because prerequisites and premium eligibility can
    // change between spawns.
    RandomCoinSelector.enable_item(m_wall_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(m_wall_coin_prefab.gameObject));
    RandomCoinSelector.enable_item(m_moon_coin_prefab.GroupId, FeaturePrerequisite.are_feature_prerequisites_met(m_moon_coin_prefab.gameObject));

    // Enable/disable XP coin based on availability.
    RandomCoinSelector.enable_item(m_xp_15_prefab.GroupId, available_xp_coin_types.Count > 0);

    // Set the XP weight multiplier to the number of available XP coin types. Setting to 1 is basically a no-op, because if there's only one available XP type, all
    // the coins returned will be that type no matter what.
    RandomCoinSelector.set_bonus_multiplier(m_xp_15_prefab.GroupId, available_xp_coin_types.Count);

    // Not an actual spawnable coin. Instead, we're using this ID to indicate we need a random XP coin.
    string random_coin_id = RandomCoinSelector.choose_item(update_weights);

    // The XP group id is a placeholder for "some XP coin", so it is resolved from the available
    // list and never by id.
    if (random_coin_id == m_xp_15_prefab.GroupId)
    {
      Coin random_xp_coin = get_random_coin_from_list(available_xp_coin_types);
      return random_xp_coin != null ? random_xp_coin.gameObject : null;
    }
    else
    {
      return get_coin_prefab_from_type(random_coin_id);
    }
  }

  /// <summary>
  /// Accepts older type names as well as group ids and maps them to group and item ids. An unknown
  /// type id is used as a group id as given. Returns null when nothing matches or the list is
  /// empty.
  /// </summary>
  public override GameObject get_coin_prefab_from_type(string type_id, string item_id = null)
  {
    if (m_coin_list.is_null_or_empty())
      return null;

    // Translate type ids to group ids.
    string group_id = type_id;

    switch (type_id)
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
      case "XP":
        group_id = "XP";
        List<Coin> temp_list = get_available_xp_coin_types();
        // With no XP coin available, rand_coin is null and item_id stays as passed, so a null item
        // id returns the first XP coin in m_coin_list.
        Coin rand_coin = temp_list.get_random_entry<Coin>();
        if (rand_coin != null)
        {
          item_id = rand_coin.ItemId;
        }
        break;
    }

    // The basic group has no item ids.
    if (group_id == "Basic")
      item_id = null;

    // The first coin whose group matches and whose item id matches, or any coin of the group when
    // the item id is empty, wins, so list order decides ties.
    int list_count = m_coin_list.Count;
    Coin coin;

    // Loop through all the coins in the coin list.
    for (int i = 0; i < list_count; ++i)
    {
      coin = m_coin_list[i];

      // If the group ID does not match the specified type, skip this coin.
      if (coin.GroupId != group_id)
        continue;

      // If the group ID and item ID match this coin's group ID and item ID, return its prefab.
      if (string.IsNullOrEmpty(item_id) || coin.ItemId == item_id)
        return coin.gameObject;
    }

    return null;
  }

  /// <summary>
  /// Only XP coins whose feature prerequisites are met are included; the list can be empty, for
  /// example at max level.
  /// </summary>
  private List<Coin> get_available_xp_coin_types()
  {
    // XP coins count as special coins but don't conform to special coin rules; this function handles any edge cases where XP coins cannot spawn (e.g. max
    // level has been reached).
    List<Coin> available_xp_coin_types = new List<Coin>();
    foreach (Coin coin in m_coin_list)
    {
      if (coin.IsCategoryXpCoin && FeaturePrerequisite.are_feature_prerequisites_met(coin.gameObject))
        available_xp_coin_types.Add(coin);
    }

    return available_xp_coin_types;
  }

  protected override void on_silver_bonus_listener()
  {
    CoinConverter.convert_random_coin_to_specific_special(get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.Normal);
  }

  protected override void on_spawn_special_listener()
  {
    spawn_special();
  }

  /// <summary>
  /// Order per spawn is a collection prize on every third call, then a scripted tutorial coin, then
  /// a random special or silver. The counter advances even when nothing spawns.
  /// </summary>
  public override void spawn_special()
  {
    // Count specials currently on field.
    int num_special_coins_on_field = 0;
    int num_red_coin_on_field = 0;

    // Iterate through specials on field to determine how many specials are on the field.
    foreach (ItemCollectable item_collectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
    {
      if (item_collectable.SystemId != "Coin")
        continue;

      // Silver and Basic coins are excluded from the cap, so silver can always spawn when the
      // limit is reached.
      if (item_collectable.GroupId != "Basic" && item_collectable.GroupId != "Silver")
      {
        num_special_coins_on_field++;
      }

      if (item_collectable.GroupId == "Red")
        num_red_coin_on_field++;
    }

    // Determine whether random spawn randomness should proceed by checking if the number of non-silver specials on the field is less than the threshold.
    bool random_specials_can_spawn = (num_special_coins_on_field < (MAX_NON_SILVER_SPECIAL_COINS_IN_PLAY * s_timed_boost_bonus_mode.ActiveFactorMaxSpecialCoinsOnField));

    // Defaults to 2 when nothing is saved, so the first special spawn of a new save tries a prize.
    int special_drop_counter = SaveSystemHelper.get_int(SPECIAL_DROP_COUNTER_SAVE_KEY, TRINKET_DROP_INTERVAL - 1);

    GameObject spawned_prize = null;

    //Trinkets get the first chance to spawn, on every 3rd spawn.
    if (special_drop_counter == TRINKET_DROP_INTERVAL - 1)
    {
      spawned_prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize_within_limits(Identifier);
    }


    //If we didn't spawn a trinket, spawn a coin
    if (spawned_prize == null)
    {
      // Read before get_next_coin, which presumably advances the index, so the converter gets the
      // index of the coin being spawned.
      int coin_index = MonoBehaviourSingleton<FTUESpawnManager>.Instance.CurrentCoinIndex;
      FTUECoinSpawn ftue = MonoBehaviourSingleton<FTUESpawnManager>.Instance.get_next_coin();
      if (ftue != null && ftue.Coin != null) //non-silver dollar coin spawning with tutorial
      {
        GameObject coin_to_spawn;
        Vector3 target_spawn_point;
        Coin.CoinSpawnType spawn_type = Coin.CoinSpawnType.FTUE;
        target_spawn_point = ftue.SpawnPoint;
        coin_to_spawn = ftue.Coin;


        CoinConverter.convert_closest_coin_to_specific_special(target_spawn_point, coin_to_spawn, true, spawn_type, coin_index);
      }
      else //normal spawn behavior
      {
        GameObject coin_to_spawn = null; //to spawn silver or non-silver
        if (random_specials_can_spawn) //non-silver coin can spawn
        {
          int COIN_TOTAL_THRESHOLD = COIN_TOTAL_THRESHOLD_FOR_RED_COIN; //if we have more than this amount of coins on the field, spawn a red coin

          // Uses > so that exactly 60 coins does not force a Red coin; only one forced Red may be
          // on the field.
          if (MonoBehaviourSingleton<ItemStorage>.Instance.NumCoinsOnBoard > COIN_TOTAL_THRESHOLD && num_red_coin_on_field <= 0) //spawn a red if coin total is too large and none is on the field
          {
            coin_to_spawn = m_red_coin_prefab.gameObject;
          }
          else//try to pick at random
          {
            // Passing true lets the rubber-banding selector update its weights for this pick.
            coin_to_spawn = get_random_special_coin_prefab(true);
          }
        }
        else //no more specials can spawn, spawn a silver
        {
          coin_to_spawn = get_coin_prefab_from_type("Silver");
        }

        CoinConverter.convert_random_coin_to_specific_special(coin_to_spawn, true, Coin.CoinSpawnType.Normal);//"convert" attaches inside
      }
    }

    // Wraps 2 back to 0, so the stored value is always 0, 1 or 2.
    ++special_drop_counter;
    special_drop_counter %= TRINKET_DROP_INTERVAL;

    SaveSystemHelper.set_int(SPECIAL_DROP_COUNTER_SAVE_KEY, special_drop_counter);
  }

  public override Coin handle_basic_coin_landing_conversion(Coin landed_coin)
  {
    Coin converted_coin = landed_coin;
    // On success the landed basic coin is replaced with a Silver coin; the returned coin should be
    // used in place of the argument.
    if (MonoBehaviourSingleton<BonusSystem>.Instance.ChanceToChangeBasicToSilverOnLanding.get_random_chance(1.0f))
    {
      converted_coin = CoinConverter.convert_coin_to_special(landed_coin, get_coin_prefab_from_type("Silver"), true, Coin.CoinSpawnType.SilverBonus);
    }

    return converted_coin;
  }
}
