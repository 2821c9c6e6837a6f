/*
 * Offers one crafting boost at a time for crafting-item currencies, and rolls a new one at random
 * each time a fixed interval ends. The price of each currency grows with every paid purchase in
 * the current interval. Purchased boosts wait in a queue and are rewarded later, when the player
 * returns to the main screen or closes the crafting screen. Two coroutines drive the countdown and
 * the expiry, and the boost, expiry time, purchase count and queue are saved and restored through
 * SaveSystemHelper. init must run before load, and load or set_boost must run before save or
 * purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public sealed class CraftingBoostOfTheDay : MonoBehaviour, IHasCraftingCost {
  /// <summary>
  /// Keys shared by load and save; the pending queue is stored under one key as a single '|'-joined
  /// string of boost type names.
  /// </summary>
  private const string SAVE_KEY_END_TIME             ="CraftingSystem.BoostOfTheDay.EndTime";
  private const string SAVE_KEY_PURCHASE_COUNT       ="CraftingSystem.BoostOfTheDay.PurchaseCount";
  private const string SAVE_KEY_CURRENT_BOOST_ID     ="CraftingSystem.BoostOfTheDay.CurrentBoostID";
  private const string SAVE_KEY_PENDING_BOOSTS_TO_REWARD ="CraftingSystem.BoostOfTheDay.PendingBoostsToReward";
  /// <summary>
  /// The fine interval refreshes the countdown text, and the coarse interval checks for expiry.
  /// </summary>
  private const float TIMER_INTERVAL_FINE = 0.1f;
  private const float TIMER_INTERVAL_COARSE = 1.0f;

  /// <summary>
  /// Static shared waits, so the coroutines yield the same instances on every loop instead of
  /// allocating new ones.
  /// </summary>
  private static readonly WaitForSeconds TIMER_WAIT_FINE   =new WaitForSeconds(TIMER_INTERVAL_FINE);
  private static readonly WaitForSeconds TIMER_WAIT_COARSE =new WaitForSeconds(TIMER_INTERVAL_COARSE);

  public const int COST_ITEM_TYPES_MAX = 3;

  /// <summary>
  /// Static events are raised by any instance; the metrics event receives the reward identifier and
  /// the purchase count as it stood before the purchase.
  /// </summary>
  public static event Action s_on_purchase_event = null;
  public static event Action<string, int> on_purchase_metrics_event = null;
  public static event Action on_boost_tap_with_insufficient_resources_event = null;
  public static event Action on_boost_repopulated_event = null;

  public event Action on_refresh_cost_event;
  public event Action on_purchase_event;

  [SerializeField] private CraftingBoostOfTheDayWeightedData m_ftue_boost_data;

  /// <summary>
  /// Converted to seconds in init, so changing it after init has no effect.
  /// </summary>
  [SerializeField] private float m_repopulate_interval_hours = 24.0f;

  /// <summary>
  /// Added once per paid purchase in the current interval, and only to currencies whose base cost
  /// is nonzero (see refresh_cost).
  /// </summary>
  [SerializeField] private int m_cost_increment_common = 8;
  [SerializeField] private int m_cost_increment_uncommon = 4;
  [SerializeField] private int m_cost_increment_rare = 2;
  [SerializeField] private int m_cost_increment_super_rare = 1;

  private readonly CraftingCost m_cost = new CraftingCost();
  private readonly List<CraftingBoostOfTheDayWeightedData> m_pending_boosts_to_reward =new List<CraftingBoostOfTheDayWeightedData>(COST_ITEM_TYPES_MAX + 1); // plenty
  private readonly StringBuilder m_string_builder=new StringBuilder(64);

  private float m_repopulate_interval_seconds;

  private NamedValueBool   m_is_timed;
  private NamedValueString m_display_name;
  private NamedValueString m_info_text;
  private NamedValueString m_sprite_name;
  private NamedValueString m_display_duration;
  private NamedValueString m_time_remaining;
  private NamedValueInt    m_rarity;

  /// <summary>
  /// Built in init from child components; every lookup of a boost by type scans this array in
  /// order.
  /// </summary>
  private CraftingBoostOfTheDayWeightedData[] m_boost_weight_table;
  /// <summary>
  /// Reused by each roll so that no new list is allocated.
  /// </summary>
  private List<CraftingBoostOfTheDayWeightedData> m_boost_selection_pool;

  /// <summary>
  /// Null until load or set_boost runs; CurrentBoost, save, refresh_cost and purchase dereference
  /// it.
  /// </summary>
  private CraftingBoostOfTheDayWeightedData m_current_boost_data;

  public BoostBase CurrentBoost { get { return m_current_boost_data.Boost; } }
  public CraftingCost Cost      { get { return m_cost; } }

  public CraftingBoostOfTheDayWeightedData[] BoostWeightTable { get { return m_boost_weight_table; } }

  /// <summary>
  /// m_end_time is wall-clock time and is what gets saved; m_end_time_relative counts on
  /// Time.unscaledTime, so the in-session countdown keeps running when timeScale is changed.
  /// </summary>
  private DateTime m_end_time;
  private float    m_seconds_remaining;
  private float    m_end_time_relative; // measured from the result of Time.unscaledTime; updated when m_seconds_remaining is set
  /// <summary>
  /// Paid purchases since the current boost was rolled; every repopulation resets it to zero.
  /// </summary>
  private int      m_purchase_count;



  /// <summary>
  /// Builds the table and named values that load and populate need, hooks up the screen and machine
  /// listeners and starts both timers. Until load sets m_end_time_relative it is 0, so the
  /// countdown reads as expired and the first coarse tick would roll a boost.
  /// </summary>
  public void init() {
    DefaultCallbackRegistry.Instance.register_callback("CraftingSystem.BoostOfTheDay.purchase", purchase);

    // The call includes this object's own component and only active children, so an inactive
    // child's entry never enters the table.
    m_boost_weight_table = GetComponentsInChildren<CraftingBoostOfTheDayWeightedData>();
    m_boost_selection_pool =new List<CraftingBoostOfTheDayWeightedData>(m_boost_weight_table.Length);

    // For example, 24 hours gives 86400 seconds.
    m_repopulate_interval_seconds = 3600f * m_repopulate_interval_hours;

    NamedValueRegistry registry =NamedValueRegistry.Root;
    m_is_timed         =registry.set_bool(  "CraftingSystem.BoostOfTheDay.IsTimed");
    m_display_name     =registry.set_string("CraftingSystem.BoostOfTheDay.DisplayName");
    m_info_text        =registry.set_string("CraftingSystem.BoostOfTheDay.InfoText");
    m_sprite_name      =registry.set_string("CraftingSystem.BoostOfTheDay.SpriteName");
    m_display_duration =registry.set_string("CraftingSystem.BoostOfTheDay.DisplayDuration");
    m_time_remaining   =registry.set_string("CraftingSystem.BoostOfTheDay.TimeRemaining");
    m_rarity           =registry.set_int(   "CraftingSystem.BoostOfTheDay.Rarity");

    Menus.on_after_screen_change_event      += on_after_screen_change_listener;
    ScreenCrafting.on_crafting_screen_closed_event += on_crafting_screen_closed_listener;
    MachineProxy.on_post_machine_set_event  += on_post_machine_set_listener;

    StartCoroutine(update_timer_fine_coroutine());
    StartCoroutine(update_timer_coarse_coroutine());
  }

  public void load() {
    // Read once, so the expiry test and the remaining time below use the same instant.
    DateTime now =GCDateTime.Now;

    CraftingBoostOfTheDayWeightedData boost_data=null;

    string saved_boost_id =SaveSystemHelper.get_string(SAVE_KEY_CURRENT_BOOST_ID);
    BoostType saved_boost_type =BoostType.Invalid;
    if(!string.IsNullOrEmpty(saved_boost_id)) {
      try {
        // Enum.Parse throws on a name it does not know; the empty catch leaves the type Invalid,
        // which forces a fresh roll below.
        saved_boost_type =(BoostType)Enum.Parse(typeof(BoostType), saved_boost_id);
      } catch {
      }
    }

    // If we had no saved boost or @now is past the expiration time, repopulate.
    m_end_time =SaveSystemHelper.get_date(SAVE_KEY_END_TIME, DateTime.MinValue);
    bool repopulated=false;
    // An end time equal to now counts as expired. A fresh roll opens a full window from now rather
    // than from the old end time, so time that passed while the game was closed is not carried
    // over.
    if(saved_boost_type==BoostType.Invalid || m_end_time<=now) {
      m_end_time =now + TimeSpan.FromSeconds(m_repopulate_interval_seconds);
      m_purchase_count =0;
      boost_data =randomly_select_next_boost();
      repopulated =true;
    }
    // If a valid boost was saved and it is still valid for @now, populate with only that boost.
    else {
      // Restoring the count keeps the escalated price from the last session.
      m_purchase_count =SaveSystemHelper.get_int(SAVE_KEY_PURCHASE_COUNT);
      for(int i=0; i<m_boost_weight_table.Length; ++i) {
        boost_data=m_boost_weight_table[i];
        if(boost_data.Boost.Type==saved_boost_type) {
          break;
        }
      }
    }

    // A missing key yields an empty string, which Split turns into one empty entry that the check
    // below skips; a saved value with two type names separated by '|' yields two entries.
    string[] pending_boost_ids =SaveSystemHelper.get_string(SAVE_KEY_PENDING_BOOSTS_TO_REWARD, string.Empty).Split('|');
    BoostType pending_boost_type;
    CraftingBoostOfTheDayWeightedData pending_boost_data;
    foreach(string pending_boost_id in pending_boost_ids) {
      if(string.IsNullOrEmpty(pending_boost_id)) {
        continue;
      }
      try {
        pending_boost_type =(BoostType)Enum.Parse(typeof(BoostType), pending_boost_id);
      } catch {
        continue;
      }
      // Each saved type maps to the first table entry of that type; types with no entry in the
      // table are dropped.
      for(int i=0; i<m_boost_weight_table.Length; ++i) {
        pending_boost_data =m_boost_weight_table[i];
        if(pending_boost_type==pending_boost_data.Boost.Type) {
          m_pending_boosts_to_reward.Add(pending_boost_data);
          break;
        }
      }
    }

    // For example, an end time two hours away gives 7200 seconds, and the relative end becomes
    // unscaledTime + 7200.
    m_seconds_remaining =(float)(m_end_time - now).TotalSeconds;
    m_end_time_relative =Time.unscaledTime + m_seconds_remaining;

    // Runs after the timer fields are set; populate publishes the boost and prices it with the
    // restored count.
    populate(boost_data);

    // Raised only when a new boost was rolled, not when a saved one is restored.
    if(on_boost_repopulated_event!=null && repopulated) {
      on_boost_repopulated_event();
    }
  }

  /// <summary>
  /// Needs a current boost, so it must not run before load or set_boost.
  /// </summary>
  public void save() {
    SaveSystemHelper.set_string(SAVE_KEY_CURRENT_BOOST_ID, m_current_boost_data.Boost.Type.ToString());
    SaveSystemHelper.set_date(SAVE_KEY_END_TIME, m_end_time);
    SaveSystemHelper.set_int(SAVE_KEY_PURCHASE_COUNT, m_purchase_count);

    // The builder is reused; with three pending boosts it produces their three type names joined
    // by '|', and an empty queue saves an empty string, which load reads back as no pending
    // boosts.
    m_string_builder.Length =0;
    int count =m_pending_boosts_to_reward.Count;
    if(count>0) {
      m_string_builder.Append(m_pending_boosts_to_reward[0].Boost.Type.ToString());
    }
    for(int i=1; i<count; ++i) { // Append pending boost IDs, delimited by '|'
      m_string_builder.Append('|').Append(m_pending_boosts_to_reward[i].Boost.Type.ToString());
    }
    SaveSystemHelper.set_string(SAVE_KEY_PENDING_BOOSTS_TO_REWARD, m_string_builder.ToString());
  }


  /// <summary>
  /// Gives each queued reward in the order it was bought, then empties the queue; until this runs,
  /// save keeps the queued entries.
  /// </summary>
  public void give_pending_rewards() {
    int count =m_pending_boosts_to_reward.Count;
    for(int i=0; i<count; ++i) {
      m_pending_boosts_to_reward[i].Reward.give_reward();
    }
    m_pending_boosts_to_reward.Clear();
  }

  /// <summary>
  /// The paid path checks affordability, deducts all four currencies (zero amounts included),
  /// notifies, then increments the count and re-prices. The free path only notifies, leaving the
  /// price and count unchanged. Both paths queue the boost for a later reward.
  /// </summary>
  public void purchase(bool is_free =false) {
    if(!is_free) {
      if(!m_cost.can_purchase()) {
        if(on_boost_tap_with_insufficient_resources_event!=null) {
          on_boost_tap_with_insufficient_resources_event();
        }
        return;
      }

      PlayerResourceManager resource_manager =MonoBehaviourSingleton<PlayerResourceManager>.Instance;
      resource_manager.remove_amount(PlayerResourceType.CraftingItemCommon,    m_cost.Common,    PlayerResourceChangeType.CraftingRewardPurchase);
      resource_manager.remove_amount(PlayerResourceType.CraftingItemUncommon,  m_cost.Uncommon,  PlayerResourceChangeType.CraftingRewardPurchase);
      resource_manager.remove_amount(PlayerResourceType.CraftingItemRare,      m_cost.Rare,      PlayerResourceChangeType.CraftingRewardPurchase);
      resource_manager.remove_amount(PlayerResourceType.CraftingItemSuperRare, m_cost.SuperRare, PlayerResourceChangeType.CraftingRewardPurchase);

      // Listeners run before the increment, so the first paid purchase reports a count of 0.
      on_purchase();
      m_purchase_count++;
      refresh_cost();
    } else {
      on_purchase();
    }

    m_pending_boosts_to_reward.Add(m_current_boost_data);
  }
  /// <summary>
  /// Overload with the two-argument callback shape; it ignores both arguments and always charges.
  /// </summary>
  public void purchase(int index_in, GameObject object_in) { // DefaultCallbackRegistry wrapper
    purchase(is_free: false);
  }


  /// <summary>
  /// Listeners are notified in this order: instance, static, metrics.
  /// </summary>
  private void on_purchase() {
    if(on_purchase_event!=null) {
      on_purchase_event();
    }

    // Notify static listeners.
    if(s_on_purchase_event!=null) {
      s_on_purchase_event();
    }

    // Notify metrics listeners.
    if(on_purchase_metrics_event!=null) {
      on_purchase_metrics_event(m_current_boost_data.Reward.Identifier, m_purchase_count); // @NOTE: It is currently safe to assume that m_current_boost_data is valid (can't purchase in this state).
    }
  }

  /// <summary>
  /// Pushes the boost's text, sprite and rarity into the registry values; the duration is set only
  /// for timed boosts and cleared otherwise. It ends with refresh_cost, so the price matches the
  /// new boost at the current count.
  /// </summary>
  private void populate(CraftingBoostOfTheDayWeightedData boost_data) {
    m_current_boost_data =boost_data;

    m_display_name.set_value(boost_data.Boost.DisplayName);
    m_info_text.set_value(boost_data.Boost.InfoText);
    m_sprite_name.set_value(boost_data.Boost.SpriteName);
    m_rarity.set_value((int)boost_data.Boost.Rarity);

    TimedBoostBase timed_boost =boost_data.Boost as TimedBoostBase;
    if(timed_boost!=null) {
      m_is_timed.set_value(true);
      m_display_duration.set_value(timed_boost.DisplayDefaultDuration);
    } else {
      m_is_timed.set_value(false);
      m_display_duration.set_value(string.Empty);
    }

    refresh_cost();
  }

  /// <summary>
  /// Re-publishes the name and info text when a machine is set; does nothing while no boost is
  /// loaded.
  /// </summary>
  private void on_post_machine_set_listener(Machine machine, string load_type) {
    if(m_current_boost_data!=null) {
      m_display_name.set_value(m_current_boost_data.Boost.DisplayName);
      m_info_text.set_value(m_current_boost_data.Boost.InfoText);
    }
  }

  /// <summary>
  /// Each nonzero base cost rises by count times its increment. For example, a common base of 20
  /// after 2 purchases with an increment of 8 costs 20 + 16 = 36, while a zero base stays 0 at any
  /// count.
  /// </summary>
  private void refresh_cost() {
    CraftingBoostOfTheDayWeightedData data=m_current_boost_data;

    m_cost.Common    =(data.BaseCostCommon    ==0 ? 0 : data.BaseCostCommon    +(m_purchase_count*m_cost_increment_common));
    m_cost.Uncommon  =(data.BaseCostUncommon  ==0 ? 0 : data.BaseCostUncommon  +(m_purchase_count*m_cost_increment_uncommon));
    m_cost.Rare      =(data.BaseCostRare      ==0 ? 0 : data.BaseCostRare      +(m_purchase_count*m_cost_increment_rare));
    m_cost.SuperRare =(data.BaseCostSuperRare ==0 ? 0 : data.BaseCostSuperRare +(m_purchase_count*m_cost_increment_super_rare));

    if(on_refresh_cost_event!=null) {
      on_refresh_cost_event(); // Notify listeners.
    }
  }

  /// <summary>
  /// Reads the super-rare unlock state from CraftingManager and passes it to the filtering
  /// overload.
  /// </summary>
  private CraftingBoostOfTheDayWeightedData randomly_select_next_boost() {
    return randomly_select_next_boost(MonoBehaviourSingleton<CraftingManager>.Instance.SuperRareUnlocked);
  }

  /// <summary>
  /// Builds the pool of eligible boosts, then makes a pick weighted by each entry's Weight.
  /// Skipping the current boost means a roll never repeats the boost just shown, although on the
  /// first load nothing is skipped because the current boost is still null.
  /// </summary>
  private CraftingBoostOfTheDayWeightedData randomly_select_next_boost(bool is_super_rare_unlocked) {
    m_boost_selection_pool.Clear();
    for(int i=0; i<m_boost_weight_table.Length; ++i) {
      CraftingBoostOfTheDayWeightedData boost =m_boost_weight_table[i];
      if(boost==m_current_boost_data) { // Ignore the current boost
        continue;
      }
      if(boost.BaseCostSuperRare>0 && !is_super_rare_unlocked) {  // Ignore boosts that require super rares when the super rare crafting machine isn't unlocked yet.
        continue;
      }
      if(boost.Reward is RewardCoinSpawn && !((boost.Reward as RewardCoinSpawn).AreFeaturePrerequisitesMet)) { // Ignore spawners whose feature prerequisites aren't met yet.
        continue;
      }
      m_boost_selection_pool.Add(boost); // Add this boost to the selection pool
    }

    return WeightedObjectHelper.get_random_weighted_entry(m_boost_selection_pool);
  }

  /// <summary>
  /// Starts a full new window from now on all three clocks and resets the count. Unlike the coarse
  /// timer, it does not raise on_boost_repopulated_event and does not touch the pending queue.
  /// </summary>
  private void set_boost(CraftingBoostOfTheDayWeightedData boost_data) {
    m_seconds_remaining =m_repopulate_interval_seconds;
    m_end_time_relative =Time.unscaledTime + m_repopulate_interval_seconds;
    m_end_time          =GCDateTime.Now.AddSeconds(m_repopulate_interval_seconds);
    m_purchase_count    =0;

    populate(boost_data);
  }

  /// <summary>
  /// If the variable cannot be parsed, the method returns and leaves the current boost and timer as
  /// they are.
  /// </summary>
  public void activate_ftue_boost() {
    // Try parsing the default FTUE boost ID from AB Test milestone; give up if it can't be parsed.
    string boost_id =ABVariables.CRAFTING_OPTIMIZATION_FTUE_BOOST.Value;
    BoostType boost_type =BoostType.Invalid;
    try {
      boost_type =(BoostType)Enum.Parse(typeof(BoostType), boost_id);
    } catch {
      return;
    }

    // Search for the matching boost data.
    CraftingBoostOfTheDayWeightedData boost_data =null;
    for(int i=0; i<m_boost_weight_table.Length; ++i) {
      if(m_boost_weight_table[i].Boost.Type==boost_type) {
        boost_data =m_boost_weight_table[i];
        break;
      }
    }

    // If we couldn't find the AB test boost among our table, go with the hard default from the inspector.
    if(boost_data==null) {
      boost_data =m_ftue_boost_data;
    }

    // Starts a full window for the chosen boost, so the normal rotation resumes from this point.
    set_boost(boost_data);
  }

  /// <summary>
  /// Must follow a boost being set, since it reads the current boost's reward. The free purchase
  /// queues the reward like a paid one but does not charge or raise the price.
  /// </summary>
  public void award_ftue_boost() {
    RewardBase reward =m_current_boost_data.Reward;

    // If this is a coin spawner, make it spawn things from the center of the screen.
    if(reward is RewardCoinSpawn) {
      (reward as RewardCoinSpawn).add_force_spawn_transform(MachineProxy.CurrentMachine.get_named_transform("ItemSpawnTransformCenter"));
    }

    purchase(is_free: true);
  }


  // Coroutines //
  private IEnumerator update_timer_fine_coroutine() {
    while(true) {
      yield return TIMER_WAIT_FINE;
        m_seconds_remaining =m_end_time_relative - Time.unscaledTime; // Set this once per frame to fix problems with update timing.

        m_time_remaining.set_value(DateTimeUtilities.get_formatted_time_span(m_seconds_remaining));
    }
  }

  /// <summary>
  /// Once per second, checks for expiry and shifts every clock by exactly one interval from the old
  /// end, which keeps later rotations on the same schedule. For example, -0.4 s becomes 86399.6 s
  /// with a 24-hour interval. If the value is still not positive after one step, the next tick adds
  /// another interval.
  /// </summary>
  private IEnumerator update_timer_coarse_coroutine() {
    while(true) {
      yield return TIMER_WAIT_COARSE;

      if(m_seconds_remaining<=0) {
        m_seconds_remaining +=m_repopulate_interval_seconds;
        m_end_time_relative +=m_repopulate_interval_seconds;
        m_end_time          =m_end_time.AddSeconds(m_repopulate_interval_seconds);
        m_purchase_count    =0;

        populate(randomly_select_next_boost());

        if(on_boost_repopulated_event!=null) {
          on_boost_repopulated_event();
        }
      }
    }
  }

  /// <summary>
  /// Pays out only when arriving at Main from an actual previous screen, so the first screen set
  /// from Invalid does not trigger rewards.
  /// </summary>
  private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool forced) {
    if(old_screen!=ScreenType.Invalid && new_screen==ScreenType.Main) {
      give_pending_rewards();
    }
  }

  private void on_crafting_screen_closed_listener() {
    give_pending_rewards();
  }


  #region Debug
  /// <summary>
  /// Because of the Conditional attribute, calls to this method are compiled out of builds without
  /// DEBUG.
  /// </summary>
  [Conditional("DEBUG")]
  public void debug_repopulate() {
    set_boost(randomly_select_next_boost());
  }

  /// <summary>
  /// Sets all three clocks together; for example, 5 makes the boost expire on the first coarse tick
  /// after five seconds.
  /// </summary>
  [Conditional("DEBUG")]
  public void debug_set_time_remaining(float seconds) {
    m_seconds_remaining =seconds;
    m_end_time_relative =Time.unscaledTime + seconds;
    m_end_time          =GCDateTime.Now.AddSeconds(seconds);
  }

  /// <summary>
  /// Counts the positive base costs of each entry so they can be compared with COST_ITEM_TYPES_MAX;
  /// calls exist only in editor builds.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  public void validity_checks() {
    for(int i =0; i < m_boost_weight_table.Length; ++i) {
      CraftingBoostOfTheDayWeightedData data = m_boost_weight_table[i];
      int num_currencies_configured =0;
      num_currencies_configured += (data.BaseCostCommon    >0 ? 1 : 0);
      num_currencies_configured += (data.BaseCostUncommon  >0 ? 1 : 0);
      num_currencies_configured += (data.BaseCostRare      >0 ? 1 : 0);
      num_currencies_configured += (data.BaseCostSuperRare >0 ? 1 : 0);
      if(num_currencies_configured>COST_ITEM_TYPES_MAX) {
      }
    }
  }
  #endregion
}
