/*
 * Runs the "welcome back" dialog that features one content item when the player returns. On first
 * use it builds a static list of candidate items; each candidate carries a priority and a set of
 * condition checks. Start registers the named values and callbacks that the UI binds to, then
 * initialize_and_reset_dialog picks the item and starts a two-stage loading timer. Until that
 * timer finishes, s_loading_time_complete stays false and most button listeners do nothing. A new
 * session on resume re-runs the same reset. OnDestroy spawns pending prizes, clears the static
 * state, unsubscribes from events and returns to the main screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class DialogWelcomeBack : MonoBehaviour,
                                                INamedValueProvider, 
                                                ICallbackProvider 
{
  /// <summary>
  /// True while an instance is live, because s_dialog is set in initialize_and_reset_dialog and
  /// cleared in OnDestroy.
  /// </summary>
  public static bool IsDisplayed { get { return s_dialog != null; } }
  /// <summary>
  /// Reads the int stored in the "WelcomeBack.ActiveItem" named value back as the enum, and gives
  /// Invalid when no dialog exists.
  /// </summary>
  public static DialogWelcomeBack.ActiveItem ActiveContentItem 
  {
    get { return s_dialog != null ? ((ActiveItem) s_dialog.m_active_item.get_value()) : DialogWelcomeBack.ActiveItem.Invalid; }
  }
  /// <summary>
  /// Stays true from reset until the loading timer chain completes; it is false when no dialog
  /// exists, because s_loading_time_complete starts true and OnDestroy sets it true again.
  /// </summary>
  public static bool DisableBackButton { get { return !s_loading_time_complete; } }
  /// <summary>
  /// Built lazily on first access and never rebuilt, so each ABVariables priority is read only once
  /// per run.
  /// </summary>
  public static List<DialogWelcomeBack.ShowConditionalInfo> ActiveItemConditionalInfo 
  {
    get
    {
      // The null check alone decides whether to build, so the list is created only once.
      if (s_active_item_conditional_info == null)
        setup_conditionals();
      return s_active_item_conditional_info;
    }
  }
  /// <summary>
  /// Written as true for new players in new_player_init.
  /// </summary>
  private const string WELCOME_BACK_HAS_SHOWN_NEW_MENU_SAVE_KEY = "WelcomeBack.HasShownNewMenu";
  public const string WELCOME_BACK_HAS_SHOWN_CRAFTING_INFO_SAVE_KEY = "WelcomeBack.HasShownCraftingInfo";
  /// <summary>
  /// Fired once from Start with the DialogBase name and the chosen item; it is not fired again when
  /// a resume re-runs the reset.
  /// </summary>
  public static Action<string, DialogWelcomeBack.ActiveItem> on_welcome_back_displayed_event;
  /// <summary>
  /// Fired at the end of OnDestroy, after all cleanup, and skipped when the editor is quitting.
  /// </summary>
  public static Action on_welcome_back_dismissed_event;
  [SerializeField] 
  private float m_help_auto_close_time = 30f;
  [SerializeField] 
  private float m_minimum_loading_wait_seconds = 2f;
  /// <summary>
  /// Total loading time for a normal show, not an extra wait: the second stage lasts maximum minus
  /// minimum, so the defaults give 2 s + 3 s = 5 s.
  /// </summary>
  [SerializeField] 
  private float m_maximum_loading_wait_seconds = 5f;
  [SerializeField] 
  private DialogWelcomeBack.ActiveItem m_default_active_item = DialogWelcomeBack.ActiveItem.PrimaryCurrencyOfferwall;
  [HideInInspector, SerializeField]
  private List<ResourceID> m_button_resources = new List<ResourceID>();
  [SerializeField]
  private ResourceID m_flyoff_primary_currency_reward;
  [SerializeField]
  private WidgetPlayerResource m_widget_primary_currency_new_hud;
  [SerializeField]
  private UITweener[] m_show_help_tweens;
  [SerializeField]
  private UITweener m_enable_close_tween;
  [SerializeField]
  private GameObject m_loading_spin;
  [SerializeField]
  private Transform m_fly_off_start_position;
  /// <summary>
  /// The named values below are assigned in register_named_values; Start calls it before any
  /// set_value, and the set_value calls would fail on null fields otherwise.
  /// </summary>
  private NamedValueInt m_active_item;
  private NamedValueObject m_active_item_object;
  private Timer m_auto_close_help_timer;
  private Timer m_loading_timer;
  private bool m_display_help;
  /// <summary>
  /// Set by initialize_and_reset_dialog; true on resume, so loading ends after the minimum wait
  /// alone.
  /// </summary>
  private bool m_use_minimum_loading_time_only;
  private NamedValueBool m_is_at_max_regen;
  private NamedValueString m_prize_line_name;
  private NamedValueString m_prize_line_description;
  private NamedValueObject m_prize_line_object;
  private NamedValueInt m_add_coins_incentive_amt;
  /// <summary>
  /// The collection whose featured-new-prize-line dialog is enabled; the new-prize-line condition
  /// reads it, and OnDestroy spawns from it and then clears it.
  /// </summary>
  private static Collection s_new_prize_line;
  /// <summary>
  /// The single live instance that the static accessors and debug helpers act on.
  /// </summary>
  private static DialogWelcomeBack s_dialog;
  private static List<DialogWelcomeBack.ShowConditionalInfo> s_active_item_conditional_info;
  /// <summary>
  /// Gates the button listeners; initialize_and_reset_dialog sets it false, and loading_complete
  /// and OnDestroy set it true.
  /// </summary>
  private static bool s_loading_time_complete = true;
  /// <summary>
  /// Replaced in Start by an ABVariables value; the number 20 applies only if Start has not run.
  /// </summary>
  private int m_add_coins_video_reward_amt = 20;
  private bool m_test_for_video_load = true;
  /// <summary>
  /// Set only in the editor when the application quits, so OnDestroy skips its spawning and cleanup
  /// during teardown.
  /// </summary>
  private bool m_editor_is_quitting;

  /// <summary>
  /// Compiled in only for editor or DEBUG builds; any call is removed elsewhere.
  /// </summary>
  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_go_to_next_content_item(bool force_cycle)
  {
    DialogWelcomeBack.ActiveItem current_item;
    DialogWelcomeBack.ActiveItem start_item;
    // Forced cycling steps to the next enum value even if its conditions fail; the other branch
    // looks for the next item that can show.
    if (force_cycle)
    {
      if (s_dialog != null)
        s_dialog.update_active_item((int) EnumExtensions.get_next<ActiveItem>(DialogWelcomeBack.ActiveContentItem, true));
    }
    else
    {
      // The start item is remembered so the loop can stop after one full wrap with no showable
      // item.
      current_item = DialogWelcomeBack.ActiveContentItem;
      start_item = DialogWelcomeBack.ActiveContentItem;
      bool process = false;
      while (!process)
      {
        current_item = EnumExtensions.get_next<ActiveItem>(current_item, true);
        // Skips Invalid, whose numeric value is 0 and which has no conditional entry.
        if (current_item == 0)
          current_item = EnumExtensions.get_next<ActiveItem>(current_item, true);
        // A full wrap with nothing showable leaves the active item unchanged.
        if (current_item == start_item)
          return;
        process = true;
        DialogWelcomeBack.ShowConditionalInfo nextContentItem = DialogWelcomeBack.ActiveItemConditionalInfo.First<ShowConditionalInfo>((Func<ShowConditionalInfo, bool>) (x => x.ItemType == current_item));
        if (nextContentItem != null)
        {
          // can_show returns null when every condition passes, and process then stays true; a
          // false result means the search continues.
          bool? nullable = nextContentItem.can_show();
          if (nullable.HasValue)
            process = nullable.GetValueOrDefault();
        }
        else
          process = false;
      }
      // Without a live dialog the search result is discarded.
      if (s_dialog == null)
        return;
      s_dialog.update_active_item((int) current_item);
    }
  }

  [Conditional("UNITY_EDITOR")]
  [Conditional("DEBUG")]
  public static void debug_skip_dismiss_timer()
  {
    if (s_dialog == null)
      return;
    // Ends the loading wait early, then closes the dialog through DialogManager.
    s_dialog.m_loading_timer.force_expiration_of_one_shot_timer(0.0f);
    MonoBehaviourSingleton<DialogManager>.Instance.close(s_dialog.gameObject);
  }

  public static void update_max_regen_status()
  {
    if (s_dialog == null)
      return;
    // Counts as at max regen when no regen coins are pending and the primary currency balance has
    // reached RegenLimit; with RegenLimit 100, a balance of 100 and 0 pending gives true.
    s_dialog.m_is_at_max_regen.set_value(MonoBehaviourSingleton<RegenManagerUI>.Instance.CoinRegenAmount == 0 && MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) >= MonoBehaviourSingleton<RegenManager>.Instance.RegenLimit);
  }

  public void register_named_values()
  {
    // Each key is created on the root registry with a neutral initial value; the UI reads these
    // keys, and later code updates the stored handles.
    m_active_item = NamedValueRegistry.Root.set_int("WelcomeBack.ActiveItem", 0);
    m_active_item_object = NamedValueRegistry.Root.set_object("WelcomeBack.ActiveItemObject", null);
    m_prize_line_name = NamedValueRegistry.Root.set_string("WelcomeBack.PrizeLineName", string.Empty);
    m_prize_line_description = NamedValueRegistry.Root.set_string("WelcomeBack.PrizeLineDescription", string.Empty);
    m_prize_line_object = NamedValueRegistry.Root.set_object("WelcomeBack.PrizeLineObject", null);
    m_add_coins_incentive_amt = NamedValueRegistry.Root.set_int("WelcomeBack.AddCoinsIncentiveAmount", 0);
    m_is_at_max_regen = NamedValueRegistry.Root.set_bool("WelcomeBack.IsAtMaxRegen", false);
  }

  /// <summary>
  /// Binds the callback names used by the dialog's buttons to this instance's listeners;
  /// for_validation is not read here.
  /// </summary>
  public void register_callbacks(bool for_validation = false)
  {
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_help_button_click", (index, button) => on_help_button_click_listener(index, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_close_click", (force_close, button) => on_close_click_listener(force_close, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_add_coins_watch_video", (index, button) => on_add_coins_watch_video_listener(index, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_spawn_crafting_event_keys_watch_video", (index, button) => on_spawn_crafting_event_keys_watch_video_listener(index, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_purchase_offer_pack_listener", (index, button) => on_purchase_offer_pack_listener(index, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_spin_wheel_video", (index, button) => on_spin_wheel_video_listener(index, button));
    DefaultCallbackRegistry.Instance.register_callback("WelcomeBack.on_sweepstakes_offer", (index, button) => on_sweepstakes_offer_listener(index, button));
  }

  private void Start()
  {
    // Read before the incentive amount named value is set from it below.
    this.m_add_coins_video_reward_amt = ABVariables.WELCOME_BACK_ADD_COINS_VIDEO_REWARD_AMT.Value;
    // Registration must come before the set_value calls that follow, which use the handles it
    // stores.
    this.register_named_values();
    this.register_callbacks();
    this.m_add_coins_incentive_amt.set_value(this.m_add_coins_video_reward_amt);
    this.m_active_item.set_value((int) DialogWelcomeBack.ActiveItem.PrimaryCurrencyOfferwall);
    this.m_is_at_max_regen.set_value(MonoBehaviourSingleton<RegenManagerUI>.Instance.CoinRegenAmount == 0 && MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) >= MonoBehaviourSingleton<RegenManager>.Instance.RegenLimit);
    // These static events are removed in OnDestroy, so a destroyed dialog is not called back.
    IncentiveRewardWelcomeDialogCraftingEventKey.on_video_complete_event += this.on_crafting_event_key_video_complete;
    IncentiveRewardAddCoinsVideo.on_video_complete_event += this.on_add_coins_video_complete_listener;
    IncentiveRewardSpinWheel.on_video_complete_event += this.on_spin_wheel_video_complete_listener;
    SessionManager.OnApplicationResumeEvent += this.on_application_resume_listener;
    // Both timers must exist before initialize_and_reset_dialog, which starts the loading timer.
    this.m_auto_close_help_timer = new Timer();
    this.m_loading_timer = new Timer();
    // The first show uses the full minimum-plus-remainder loading wait.
    this.initialize_and_reset_dialog(false);
    // The display event is raised only when a listener exists, and after the active item is chosen
    // so it reports the right one.
    if (DialogWelcomeBack.on_welcome_back_displayed_event == null)
      return;
    DialogBase component = this.gameObject.GetComponent<DialogBase>();
    DialogWelcomeBack.on_welcome_back_displayed_event(component.Name, DialogWelcomeBack.ActiveContentItem);
  }

  /// <summary>
  /// Each candidate's checks return null to pass and false to veto; a candidate whose checks all
  /// pass can be chosen by priority.
  /// </summary>
  private static void setup_conditionals()
  {
    DialogWelcomeBack.s_active_item_conditional_info = new List<DialogWelcomeBack.ShowConditionalInfo>();
    Dictionary<string, Func<bool?>> crafting_event_conditions = new Dictionary<string, Func<bool?>>();
    // Passes only when the crafting-event video placement is available.
    crafting_event_conditions.Add("Incent Placement Available", () =>
    {
      // The 0/1 ternary reduces to: placement available gives null (pass), otherwise false.
      if ((MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.WelcomeBackCraftingEvent) ? 0 : 1) == 0)
        return new bool?();
      return new bool?(false);
    });
    // The crafting event also needs content ready for the current date range and its tutorial
    // already shown.
    crafting_event_conditions.Add("Event Active", () => CraftingEventManager.Instance.IsContentReadyForActiveDateRange ? (bool?) null : false);
    crafting_event_conditions.Add("Event FTUE Shown", () => CraftingEventManager.Instance.HasShownEventTutorial ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.CraftingEvent, ABVariables.WELCOME_BACK_PRIORITY_CRAFTING_EVENT.Value, crafting_event_conditions));
    Dictionary<string, Func<bool?>> seasonal_content_conditions = new Dictionary<string, Func<bool?>>();
    seasonal_content_conditions.Add("Seasonal Event Welcome Display Active", () => SeasonalContentManager.Instance.ShowSeasonalContentWelcomeBackImage ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.SeasonalContent, ABVariables.WELCOME_BACK_PRIORITY_SEASONAL_CONTENT.Value, seasonal_content_conditions));
    Dictionary<string, Func<bool?>> new_prize_line_conditions = new Dictionary<string, Func<bool?>>();
    new_prize_line_conditions.Add("CollectionsManagerUI: New Prizeline Available", () => MonoBehaviourSingleton<CollectionsManagerUI>.Instance.IsNewPrizeLineAvailable ? (bool?) null : false);
    // Depends on s_new_prize_line, which set_new_prize_line_object fills before the priority pass
    // runs.
    new_prize_line_conditions.Add("Collection: New Prizeline Available", () => DialogWelcomeBack.s_new_prize_line != null && DialogWelcomeBack.s_new_prize_line.IsAvailable ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.NewPrizelineContent, ABVariables.WELCOME_BACK_PRIORITY_NEW_PRIZE_CONTENT.Value, new_prize_line_conditions));
    Dictionary<string, Func<bool?>> special_packs_conditions = new Dictionary<string, Func<bool?>>();
    special_packs_conditions.Add("Offerpack Available", () => MonoBehaviourSingleton<ShopManager>.Instance.IsOfferPackAvailable ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.SpecialPacks, ABVariables.WELCOME_BACK_PRIORITY_SPECIAL_PACKS.Value, special_packs_conditions));
    Dictionary<string, Func<bool?>> spin_wheel_video_conditions = new Dictionary<string, Func<bool?>>();
    spin_wheel_video_conditions.Add("Fortune Wheel Unlocked", () => MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked ? (bool?) null : false);
    spin_wheel_video_conditions.Add("Incent Placement Available", () => MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.SpinWheel) ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.FortuneWheelVideo, ABVariables.WELCOME_BACK_PRIORITY_SPIN_WHEEL_VIDEO.Value, spin_wheel_video_conditions));
    Dictionary<string, Func<bool?>> add_coins_video_conditions = new Dictionary<string, Func<bool?>>();
    add_coins_video_conditions.Add("Incent Placement Available", () => MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.WelcomeBack) ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.PrimaryCurrencyVideo, ABVariables.WELCOME_BACK_PRIORITY_ADD_COINS_VIDEO.Value, add_coins_video_conditions));
    Dictionary<string, Func<bool?>> primary_offerwall_conditions = new Dictionary<string, Func<bool?>>();
    primary_offerwall_conditions.Add("Primary Offerwall Or Video Available", () => MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePrimaryAvailable ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.PrimaryCurrencyOfferwall, ABVariables.WELCOME_BACK_PRIORITY_TJ_OFFERWALL.Value, primary_offerwall_conditions));
    Dictionary<string, Func<bool?>> premium_offerwall_conditions = new Dictionary<string, Func<bool?>>();
    premium_offerwall_conditions.Add("Premium Offerwall Or Video Available", () => MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePremiumAvailable ? (bool?) null : false);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.PremiumCurrencyOfferwall, ABVariables.WELCOME_BACK_PRIORITY_IS_OFFERWALL.Value, premium_offerwall_conditions));
    Dictionary<string, Func<bool?>> sweepstakes_conditions = new Dictionary<string, Func<bool?>>();
    sweepstakes_conditions.Add("Sweepstakes Enabled", () => MonoBehaviourSingleton<SweepstakesClientManager>.Instance.Enabled ? (bool?) null : false);
    // Fails only when there are neither pending results nor unclaimed entries; either one lets it
    // pass.
    sweepstakes_conditions.Add("Sweepstakes Offer Available", () => !MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasPendingResults && !MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasUnclaimedEntries ? new bool?(false) : (bool?) null);
    DialogWelcomeBack.s_active_item_conditional_info.Add(new DialogWelcomeBack.ShowConditionalInfo(DialogWelcomeBack.ActiveItem.SweepstakesOffer, ABVariables.WELCOME_BACK_PRIORITY_SWEEPSTAKES.Value, sweepstakes_conditions));
  }

  /// <summary>
  /// Shared by the first show (full wait) and a new-session resume (minimum wait only).
  /// </summary>
  private void initialize_and_reset_dialog(bool use_minimum_time_only)
  {
    this.m_use_minimum_loading_time_only = use_minimum_time_only;
    DialogWelcomeBack.s_dialog = this;
    // Gates the listeners and the back button until the loading chain ends.
    DialogWelcomeBack.s_loading_time_complete = false;
    // Must run before the priority pass, because a new-prize-line condition reads
    // s_new_prize_line.
    this.set_new_prize_line_object();
    this.set_active_item_by_priority();
    // Stage one of the loading wait; on_minimum_loading_timer_expired either ends loading or
    // starts stage two.
    this.m_loading_timer.init_one_shot_timer(this.m_minimum_loading_wait_seconds, new Action(this.on_minimum_loading_timer_expired));
    this.launch_flyoffs();
    // Outside the editor, the loading timer runs normally.
    if (!Application.isEditor)
      return;
    this.m_loading_timer.force_expiration_of_one_shot_timer(0.0f);
  }

  /// <summary>
  /// Only a new session re-picks the item and restarts loading, using the shorter minimum-only
  /// wait.
  /// </summary>
  private void on_application_resume_listener(bool is_new_session)
  {
    if (!is_new_session)
      return;
    this.initialize_and_reset_dialog(true);
  }

  /// <summary>
  /// The flag is set only in the editor, so device shutdown still runs the normal OnDestroy path.
  /// </summary>
  private void OnApplicationQuit()
  {
    if (!Application.isEditor)
      return;
    this.m_editor_is_quitting = true;
  }

  /// <summary>
  /// Runs when the dialog object is destroyed, for example after DialogManager.close.
  /// </summary>
  private void OnDestroy()
  {
    if (this.m_editor_is_quitting)
      return;
    // Both spawns run before s_new_prize_line is cleared, since try_to_spawn_new_prizeline reads
    // it.
    this.try_to_spawn_seasonal_prize();
    this.try_to_spawn_new_prizeline();
    // Restored to true so DisableBackButton reads false once no dialog exists.
    DialogWelcomeBack.s_loading_time_complete = true;
    DialogWelcomeBack.s_new_prize_line = (Collection) null;
    DialogWelcomeBack.s_dialog = (DialogWelcomeBack) null;
    // Calls pause with false under the "WelcomeBack" tag on the current machine.
    MachineProxy.CurrentMachine.pause(false, false, "WelcomeBack");
    // Detaches the static event handlers added in Start.
    IncentiveRewardWelcomeDialogCraftingEventKey.on_video_complete_event -= this.on_crafting_event_key_video_complete;
    IncentiveRewardAddCoinsVideo.on_video_complete_event -= this.on_add_coins_video_complete_listener;
    IncentiveRewardSpinWheel.on_video_complete_event -= this.on_spin_wheel_video_complete_listener;
    SessionManager.OnApplicationResumeEvent -= this.on_application_resume_listener;
    // Returns to the main screen after the dialog is gone.
    Menus.set_screen(ScreenType.Main, false);
    if (DialogWelcomeBack.on_welcome_back_dismissed_event == null)
      return;
    DialogWelcomeBack.on_welcome_back_dismissed_event();
  }

  /// <summary>
  /// For new players, records that the new menu was already shown; the work is wrapped in stopwatch
  /// timing.
  /// </summary>
  public static void new_player_init()
  {
    StopwatchHelper.Start(string.Empty);
    if (StateScript.IsNewPlayer)
      SaveSystemHelper.save_bool(WELCOME_BACK_HAS_SHOWN_NEW_MENU_SAVE_KEY, true);
    StopwatchHelper.Stop(string.Empty);
  }

  /// <summary>
  /// A candidate is chosen only if every one of its checks passes. The lowest priority wins; for
  /// passing priorities 3, 1 and 2 the item with 1 is chosen. If no candidate passes, the default
  /// item is used.
  /// </summary>
  private void set_active_item_by_priority()
  {
    DialogWelcomeBack.ShowConditionalInfo showConditionalInfo1 = (DialogWelcomeBack.ShowConditionalInfo) null;
    foreach (DialogWelcomeBack.ShowConditionalInfo showConditionalInfo2 in DialogWelcomeBack.ActiveItemConditionalInfo)
    {
      bool? nullable = showConditionalInfo2.can_show();
      // Null here means every check passed, so the entry competes on priority.
      if (!nullable.HasValue)
      {
        // A later candidate replaces the current one only if its priority is strictly lower and
        // above -1, so on a tie the earlier list entry stays.
        if (showConditionalInfo1 == null || showConditionalInfo2.Priority < showConditionalInfo1.Priority && showConditionalInfo2.Priority > -1)
          showConditionalInfo1 = showConditionalInfo2;
      }
      else
      {
        // A false result skips the entry; a true result selects it at once, ahead of any priority
        // comparison.
        if (!nullable.GetValueOrDefault())
          continue;
        this.update_active_item((int) showConditionalInfo2.ItemType);
        if (showConditionalInfo2.OnShownActions != null)
          showConditionalInfo2.OnShownActions();
        return;
      }
    }
    // No candidate passed, so the serialized default item is shown.
    if (showConditionalInfo1 == null)
    {
      this.update_active_item((int) this.m_default_active_item);
    }
    else
    {
      this.update_active_item((int) showConditionalInfo1.ItemType);
      if (showConditionalInfo1.OnShownActions == null)
        return;
      showConditionalInfo1.OnShownActions();
    }
  }

  /// <summary>
  /// Stores the item's numeric value and loads the matching button prefab; an index with no list
  /// entry publishes a null object instead.
  /// </summary>
  private void update_active_item(int item_index)
  {
    this.m_active_item.set_value(item_index);
    // SweepstakesOffer (12), for example, needs at least 13 entries for its prefab to load.
    if (((IList<ResourceID>) this.m_button_resources).is_index_valid(item_index))
      this.m_active_item_object.set_value((UnityEngine.Object) MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(this.m_button_resources[item_index]));
    else
      this.m_active_item_object.set_value((UnityEngine.Object) null);
  }

  /// <summary>
  /// Toggles the help panel: the first click shows it and starts the auto-close timer, and a second
  /// click forces that timer to expire.
  /// </summary>
  private void on_help_button_click_listener(int index, GameObject button)
  {
    // m_display_help is cleared in on_help_auto_close_timer_expired, the callback given to that
    // timer.
    if (!this.m_display_help)
    {
      this.m_display_help = true;
      TweenHelper.play_tweens(this.m_show_help_tweens);
      // The timer is reset before it is re-initialised, so a fresh countdown starts each time the
      // panel opens.
      this.m_auto_close_help_timer.reset(0.0f);
      this.m_auto_close_help_timer.init_one_shot_timer(this.m_help_auto_close_time, new Action(this.on_help_auto_close_timer_expired));
    }
    else
      this.m_auto_close_help_timer.force_expiration_of_one_shot_timer();
  }

  /// <summary>
  /// Picks the first collection whose featured-new-prize-line dialog is enabled and publishes its
  /// name, description and display object.
  /// </summary>
  private void set_new_prize_line_object()
  {
    // Array.Find returns null when no collection matches, and then the named values keep their
    // previous contents.
    DialogWelcomeBack.s_new_prize_line = Array.Find<Collection>(MonoBehaviourSingleton<CollectionsManager>.Instance.Collections, (Predicate<Collection>) (x => x.FeaturedNewPrizeLineDialogEnabled));
    if (DialogWelcomeBack.s_new_prize_line == null)
      return;
    this.m_prize_line_name.set_value(DialogWelcomeBack.s_new_prize_line.CollectionDisplayInfo.collection_name);
    this.m_prize_line_description.set_value(DialogWelcomeBack.s_new_prize_line.CollectionDisplayInfo.base_bonus_text);
    // Uses the featured prize's GameObject if one is set; otherwise uses the first item prefab's
    // GameObject.
    this.m_prize_line_object.set_value((UnityEngine.Object) (!(DialogWelcomeBack.s_new_prize_line.FeaturedNewPrize == null) ? ((Component) DialogWelcomeBack.s_new_prize_line.FeaturedNewPrize).gameObject : ((Component) DialogWelcomeBack.s_new_prize_line.ItemPrefabs[0]).gameObject));
  }

  private void try_to_spawn_seasonal_prize()
  {
    if (!SeasonalContentManager.Instance.CanSpawnDailySeasonalPrize)
      return;
    SeasonalContentManager.Instance.spawn_daily_seasonal_prize();
  }

  /// <summary>
  /// Spawns the featured prize if present, then turns off the collection's dialog flag so the
  /// lookup in set_new_prize_line_object skips it next time.
  /// </summary>
  private void try_to_spawn_new_prizeline()
  {
    if (DialogWelcomeBack.s_new_prize_line == null)
      return;
    // The false argument and FeaturedNewPrizeLine spawn type are passed through to
    // CollectionsManager.
    if (DialogWelcomeBack.s_new_prize_line.FeaturedNewPrize != null)
      MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize(DialogWelcomeBack.s_new_prize_line.FeaturedNewPrize.GroupId, DialogWelcomeBack.s_new_prize_line.FeaturedNewPrize.ItemId, CollectionsManager.PrizeSpawnType.FeaturedNewPrizeLine, false);
    // This runs even when there is no featured prize, so the collection is not featured again.
    DialogWelcomeBack.s_new_prize_line.FeaturedNewPrizeLineDialogEnabled = false;
  }

  /// <summary>
  /// Like the other action listeners, it ignores clicks until loading completes.
  /// </summary>
  public void on_sweepstakes_offer_listener(int index = 0, GameObject button = null)
  {
    if (!DialogWelcomeBack.s_loading_time_complete)
      return;
    MonoBehaviourSingleton<SweepstakesClientManager>.Instance.on_open_entries_dialog_listener();
  }

  public void on_spin_wheel_video_listener(int index = 0, GameObject button = null)
  {
    if (!DialogWelcomeBack.s_loading_time_complete)
      return;
    MonoBehaviourSingleton<SpinWheelManager>.Instance.on_watch_video_receiver(index, button);
  }

  /// <summary>
  /// A non-zero force_close closes the dialog even during loading; the video-complete handlers pass
  /// 1 for this reason.
  /// </summary>
  private void on_close_click_listener(int force_close, GameObject button)
  {
    // Clicks made during loading with force_close 0 are ignored.
    if (!DialogWelcomeBack.s_loading_time_complete && force_close == 0)
      return;
    MonoBehaviourSingleton<DialogManager>.Instance.close(((Component) this).gameObject);
  }

  private void on_help_auto_close_timer_expired()
  {
    this.m_display_help = false;
    TweenHelper.play_tweens(this.m_show_help_tweens, false);
  }

  /// <summary>
  /// Ends stage one of loading; on a resume it ends loading now, otherwise it waits the remaining
  /// max-minus-min seconds.
  /// </summary>
  private void on_minimum_loading_timer_expired()
  {
    // On a resume the second stage is skipped.
    if (this.m_use_minimum_loading_time_only)
      this.loading_complete();
    else
      this.m_loading_timer.init_one_shot_timer(this.m_maximum_loading_wait_seconds - this.m_minimum_loading_wait_seconds, new Action(this.on_loading_timer_expired));
  }

  /// <summary>
  /// Hides the spinner, replays the close-enable tween from its start, and then opens the gate for
  /// all listeners.
  /// </summary>
  private void loading_complete()
  {
    this.m_loading_spin.SetActive(false);
    this.m_enable_close_tween.ResetToBeginning();
    this.m_enable_close_tween.PlayForward();
    DialogWelcomeBack.s_loading_time_complete = true;
  }

  private void on_loading_timer_expired()
  {
    this.loading_complete();
  }

  /// <summary>
  /// Timer callbacks fire only through these update calls, so loading and help auto-close advance
  /// with the frame loop.
  /// </summary>
  private void Update()
  {
    if (this.m_auto_close_help_timer != null)
      this.m_auto_close_help_timer.update();
    if (this.m_loading_timer == null)
      return;
    this.m_loading_timer.update();
  }

  /// <summary>
  /// Shows the pending regenerated coins flying from the start position to the HUD currency widget.
  /// </summary>
  private void launch_flyoffs()
  {
    int coinRegenAmount = MonoBehaviourSingleton<RegenManagerUI>.Instance.CoinRegenAmount;
    // With no pending regen coins, nothing is shown.
    if (coinRegenAmount <= 0)
      return;
    MonoBehaviourSingleton<FlyoffManager>.Instance.show_resource_flyoffs(this.m_flyoff_primary_currency_reward, coinRegenAmount, this.m_widget_primary_currency_new_hud, 0.0f, this.m_fly_off_start_position, true, false);
  }

  /// <summary>
  /// Needs both finished loading and IAP readiness; the dialog closes right after the purchase
  /// starts, without waiting for the outcome.
  /// </summary>
  private void on_purchase_offer_pack_listener(int index, GameObject button)
  {
    // If either condition fails, the click does nothing.
    if (!DialogWelcomeBack.s_loading_time_complete || !IAPManager.Instance.ReadyForPurchases)
      return;
    MonoBehaviourSingleton<OfferPackManager>.Instance.purchase_current_pack(IAPPurchaseSource.WelcomeBackDynamicPlacement, MonoBehaviourSingleton<OfferPackManager>.Instance.FocusOfferPosition);
    MonoBehaviourSingleton<DialogManager>.Instance.close(((Component) this).gameObject);
  }

  /// <summary>
  /// When offline, it shows a 3-second message instead of a video; when online, it requests the
  /// WelcomeBack add-coins incentive video.
  /// </summary>
  public void on_add_coins_watch_video_listener(int index = 0, GameObject button = null)
  {
    if (!DialogWelcomeBack.s_loading_time_complete)
      return;
    // NetworkStateManager.isConnected decides which path runs.
    if (!NetworkStateManager.isConnected)
      StatusMessage.show_message("Internet Connection Required", 3f, false, false);
    else
      MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.WelcomeBack, IncentiveRewardType.AddCoins);
  }

  /// <summary>
  /// Grants the ABVariables reward amount as primary currency, then force-closes the dialog.
  /// </summary>
  private void on_add_coins_video_complete_listener()
  {
    MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, this.m_add_coins_video_reward_amt, PlayerResourceChangeType.IncentiveAd);
    // Passing 1 closes the dialog even if the loading gate is still closed.
    this.on_close_click_listener(1, (GameObject) null);
  }

  private void on_spin_wheel_video_complete_listener()
  {
    this.on_close_click_listener(1, (GameObject) null);
  }

  private void on_crafting_event_key_video_complete()
  {
    this.on_close_click_listener(1, (GameObject) null);
  }

  public void on_spawn_crafting_event_keys_watch_video_listener(int index = 0, GameObject button = null)
  {
    if (!DialogWelcomeBack.s_loading_time_complete)
      return;
    if (!NetworkStateManager.isConnected)
      StatusMessage.show_message("Internet Connection Required", 3f, false, false);
    else
      MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.WelcomeBackCraftingEvent, IncentiveRewardType.WelcomeDialogCraftingEventKey);
  }

  /// <summary>
  /// The numeric values index m_button_resources and are stored as ints in the
  /// "WelcomeBack.ActiveItem" named value, so changing a number changes which prefab loads.
  /// </summary>
  public enum ActiveItem
  {
    Invalid = 0,
    SeasonalContent = 1,
    NewPrizelineContent = 2,
    SpecialPacks = 3,
    FortuneWheelVideo = 4,
    PrimaryCurrencyVideo = 5,
    PrimaryCurrencyOfferwall = 7,
    PremiumCurrencyOfferwall = 8,
    CraftingEvent = 11,
    SweepstakesOffer = 12,
  }

  /// <summary>
  /// One candidate for the featured slot: its item, its priority and the checks that decide whether
  /// it can show.
  /// </summary>
  public class ShowConditionalInfo
  {
    public DialogWelcomeBack.ActiveItem ItemType;
    /// <summary>
    /// Lower values are preferred; only candidates above -1 can replace an already chosen
    /// candidate.
    /// </summary>
    public int Priority;
    /// <summary>
    /// Each function returns null to pass or false to veto; a true result forces the item to show.
    /// </summary>
    public Dictionary<string, Func<bool?>> BooleanFunctions;
    /// <summary>
    /// Invoked after the item is chosen by the priority pass; setup_conditionals supplies none.
    /// </summary>
    public Action OnShownActions;

    public ShowConditionalInfo(DialogWelcomeBack.ActiveItem item_type, int priority, Dictionary<string, Func<bool?>> boolean_functions, Action on_shown_action = null)
    {
      this.ItemType = item_type;
      this.Priority = priority;
      this.BooleanFunctions = boolean_functions;
      this.OnShownActions = on_shown_action;
    }

    /// <summary>
    /// Returns the first non-null result in the dictionary's enumeration order, or null if every
    /// check passes. An empty dictionary also gives null.
    /// </summary>
    public bool? can_show()
    {
      // Checks after the first decisive result are not evaluated.
      foreach (KeyValuePair<string, Func<bool?>> booleanFunction in this.BooleanFunctions)
      {
        bool? nullable = booleanFunction.Value();
        if (nullable.HasValue)
          return nullable;
      }
      // Null means no check vetoed the item.
      return new bool?();
    }
  }
}
