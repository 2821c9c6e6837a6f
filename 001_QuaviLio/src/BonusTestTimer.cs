using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// System for testing bonus content.
/// </summary>
public class BonusTestTimer : MonoBehaviour
{
    [SerializeField] private BonusToastPlacement m_toast_placement;  // Currently only have one, this allows for future expansion

    /// <summary>
    /// Used as the one-shot length of the show timer; refresh_bonus_interval overwrites it from the
    /// global toast cooldown, so this starting value only matters before init runs.
    /// </summary>
    private float m_bonus_interval = 5;  // A bonus test area once per this many seconds.
    private const float IMPULSE_SAVE_BUTTON_DELAY = 0.5f;
    private const float HIDE_TOAST_DELAY = 0.5f;

    private Timer m_show_bonus_timer;
    private bool m_is_show_bonus_timer_initialized;

    private Timer m_hide_bonus_timer;
    private bool m_is_hide_bonus_timer_initialized;

    private List<BonusTest> m_bonus_tests;  // All our tests.
    private BonusTest m_active_test;  // The test currently loaded in the toast
    private BonusTest m_last_passing_test;  // For repeat prevention.

    private bool m_awaiting_confirmation;  // We don't want to show a new toast if we're in the middle of a confirmation process.
    /// <summary>
    /// Registered at 1 in init and only written again while a test is active, so after a toast
    /// hides it keeps its last fill value.
    /// </summary>
    private NamedValueFloat m_toast_timer_fill;  // Where the 'duration' for the active toast goes, from 0 to 1.  0 is empty (no active toast)
    private bool m_show_toast_coroutine_started;

    public static int ToastCounter { get; set; }

    public BonusToastPlacement ToastPlacement
    {
        get
        {
            return m_toast_placement;
        }
    }

    // Returns the active test ID, or null if there is no active test.
    public string ActiveTestId
    {
        get
        {
            if (m_active_test != null)
            {
                return m_active_test.Identifier;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The time remaining for the active test.
    /// </summary>
    public float ActiveTestTimeRemaining
    {
        get
        {
            return m_hide_bonus_timer == null ? 0f : m_hide_bonus_timer.get_remaining_time();
        }
    }

    /// <summary>
    /// The time remaining before the next test will be displayed, if a new test is awaiting processing.
    /// </summary>
    public float NextTestPollTimeRemaining
    {
        get
        {
            return m_show_bonus_timer == null ? 0f : m_show_bonus_timer.get_remaining_time();
        }
    }

    /// <summary>
    /// All the tests.
    /// </summary>
    public List<BonusTest> BonusTests
    {
        get
        {
            if (m_bonus_tests == null)
            {
                load_bonus_tests();
            }

            return m_bonus_tests;
        }
    }

    /// <summary>
    /// Starts empty so that a poll before init passes every global check; init replaces it with the
    /// real set.
    /// </summary>
    private Dictionary<string, System.Func<bool>> m_show_conditionals = new Dictionary<string, System.Func<bool>>();
    public Dictionary<string, System.Func<bool>> ShowConditionals
    {
        get
        {
            return m_show_conditionals;
        }
    }

    /// <summary>
    /// Every entry must return true for a poll to pick a test; a false one just reschedules the
    /// poll. Keys are labels and are never looked up.
    /// </summary>
    private Dictionary<string, System.Func<bool>> generate_show_conditionals()
    {
        return new Dictionary<string, System.Func<bool>>()
        {
            {"System Level Unlock", () => { return MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ABVariables.TOAST_GLOBAL_MIN_LEVEL.Value; }},
            {"App Start Delay", () => { return Time.realtimeSinceStartup > ABVariables.TOAST_GLOBAL_DELAY_AFTER_APP_START.Value; }},
            {"TapHere Not Showing", () => { return MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden; }},
            {"Tutorial Not Showing", () => { return !MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing; }},
            {"No Toast Showing or Overridable", () => { return m_active_test == null || m_active_test.AllowsOverride || m_hide_bonus_timer.is_expired(); }},
            {"Toast Awaiting Confirmation", () => { return !m_awaiting_confirmation; }},
        };
    }

    private void Awake()
    {
        m_show_bonus_timer = new Timer();
        m_hide_bonus_timer = new Timer();
    }

    // Sets everything up.
    public void init()
    {
        // Subscribes to static and singleton events; calling init twice would attach every
        // listener twice. OnDestroy detaches them all.
        m_show_conditionals = generate_show_conditionals();
        ToastCounter = 0;
        BonusItemSlideInButtonsManager.on_button_pressed_event += bonus_button_pressed_listener;
        BonusItemSlideInButtonsManager.on_purchase_made_event += bonus_purchased_listener;
        BonusItemSlideInButtonsManager.on_confirmation_cancelled_event += confirmation_cancelled_listener;
        BonusItemSlideInButtonsManager.on_ad_watch_event += watch_ad_listener;
        CollectionsManager.on_prize_guttered_event += on_prize_guttered_listener;
        Singleton<ItemCollector>.Instance.on_item_guttered_event += on_item_guttered_listener;
        Singleton<ItemCollector>.Instance.on_item_collected_event += on_item_collected_listener;
        ImpulseSaveDialog.on_dialog_resolved_event += on_impulse_save_dialog_resolved_listener;
        OfferPackBase.on_offer_awarded_event += on_offer_awarded_listener;
        HUDManager.on_menu_screen_changed_event += on_menu_screen_enabled_changed_listener;
        // Also clears the cached test list and re-arms the show timer with the current cooldown.
        refresh_bonus_interval();
        // Starts full, not at zero.
        m_toast_timer_fill = NamedValueRegistry.Root.set_float("BonusTest.ToastTimerFill", 1f);
    }

    // Finds all the bonus tests and loads their button's icons.
    private void load_bonus_tests()
    {
        // Includes inactive children is not requested, so only active BonusTest children are
        // found.
        BonusTest[] all_tests = gameObject.GetComponentsInChildren<BonusTest>();
        List<BonusItemSlideInButton> buttons = MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.get_buttons_with_placement(m_toast_placement);
        m_bonus_tests = new List<BonusTest>();

        // Only use the bonus tests that have buttons.
        foreach (var test in all_tests)
        {
            // A test matching several buttons with the same identifier is added once per match, so
            // duplicates enter the list.
            foreach (var button in buttons)
            {
                if (test.Identifier == button.Identifier)
                {
                    m_bonus_tests.Add(test);
                }
            }
        }
    }

    // Ticks all our timers.
    private void Update()
    {
        // Don't interrupt a mini game or scratch off game.
        if (Menus.CurrentScreen == ScreenType.Main &&
            !MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing &&
            !ScratchOffManager.IsGameShowing &&
            !MachineProxy.CurrentMachine.IsPaused)
        {
            // Both timers pause whenever the player leaves the main screen, a mini game or
            // scratch-off is up, or the machine is paused, so toast time only runs during play.
            m_show_bonus_timer.update();
            m_hide_bonus_timer.update();

            if (m_active_test != null)
            {
                // Remaining over full duration: 3 of 10 seconds left gives a fill of 0.3. A zero
                // Duration would divide by zero.
                m_toast_timer_fill.set_value(m_hide_bonus_timer.get_remaining_time() / m_active_test.Duration);
            }
        }
    }

    // Clean up.
    private void OnDestroy()
    {
        BonusItemSlideInButtonsManager.on_button_pressed_event -= bonus_button_pressed_listener;
        BonusItemSlideInButtonsManager.on_purchase_made_event -= bonus_purchased_listener;
        BonusItemSlideInButtonsManager.on_confirmation_cancelled_event -= confirmation_cancelled_listener;
        BonusItemSlideInButtonsManager.on_ad_watch_event -= watch_ad_listener;
        CollectionsManager.on_prize_guttered_event -= on_prize_guttered_listener;
        Singleton<ItemCollector>.Instance.on_item_guttered_event -= on_item_guttered_listener;
        Singleton<ItemCollector>.Instance.on_item_collected_event -= on_item_collected_listener;
        ImpulseSaveDialog.on_dialog_resolved_event -= on_impulse_save_dialog_resolved_listener;
        OfferPackBase.on_offer_awarded_event -= on_offer_awarded_listener;
        HUDManager.on_menu_screen_changed_event -= on_menu_screen_enabled_changed_listener;
    }

    private void start_interval_timer()
    {
        // The one-shot callback and length are bound only once; refresh_bonus_interval clears the
        // flag so a new cooldown takes effect.
        if (!m_is_show_bonus_timer_initialized)
        {
            m_is_show_bonus_timer_initialized = true;
            m_show_bonus_timer.init_one_shot_timer(m_bonus_interval, show_bonus_listener);
        }

        // Restarts the countdown from its full length rather than resuming.
        m_show_bonus_timer.reset(0f);
    }

    private void start_duration_timer()
    {
        // The duration is bound on first use only, so the reset below is what applies each test's
        // own Duration.
        if (!m_is_hide_bonus_timer_initialized)
        {
            m_is_hide_bonus_timer_initialized = true;
            m_hide_bonus_timer.init_one_shot_timer(m_active_test.Duration, hide_bonus_listener);
        }
        
        m_hide_bonus_timer.reset(m_active_test.Duration);
    }

    /// Checks if a bonus test can be shown, and if not sets a timer to check again in an interval.
    private void show_bonus_listener()
    {
        // The list is set to null by refresh_bonus_interval, so it is reloaded lazily here.
        if (m_bonus_tests == null)
        {
            load_bonus_tests();
        }

        // Check if global requirements are met, wait if they're not, since they will change later.
        foreach (var conditional in m_show_conditionals)
        {
            // Any failing global check, including an unoverridable toast or a pending
            // confirmation, only postpones the poll.
            if (!conditional.Value())
            {
                start_interval_timer();
                return;
            }
        }

        // Get a valid bonus
        BonusTest activatable_test = get_valid_bonus();

        // If we found a valid bonus
        if (activatable_test != null)
        {
            // Check if the last passing bonus is the same as this one, and if the last passing bonus
            // can't be repeated.
            if (activatable_test.CanBeRepeated || activatable_test != m_last_passing_test)
            {
                // If there isn't a bonus showing, or the active bonus is overridable by this test
                if (m_active_test == null || m_active_test.is_overridden_by(activatable_test))
                {
                    // Hide the old bonus, and show the new one after a delay.
                    float hide_bonus_delay = (m_active_test == null) ? 0f : HIDE_TOAST_DELAY;
                    // The show timer is not restarted here; the coroutine restarts it once the new
                    // toast is up.
                    StartCoroutine(show_new_toast_coroutine(activatable_test, hide_bonus_delay));
                }
                // The active test isn't overridable by this test, so try again in an interval.
                else
                {
                    start_interval_timer();
                }
            }
            // No repeatable test was found, so try again in an interval.
            else
            {
                start_interval_timer();
            }
        }
        // No test was valid, so try again in an interval.
        else
        {
            start_interval_timer();
        }
    }

    private System.Collections.IEnumerator show_new_toast_coroutine(BonusTest new_test, float delay)
    {
        // Only one show sequence runs at a time; a second request during the delay is dropped, not
        // queued.
        if (m_show_toast_coroutine_started)
        {
            yield break;
        }

        m_show_toast_coroutine_started = true;

        if (m_active_test != null)  // We will have already checked if the active test is overridable by the new test at this point
        {
            // Hiding resets the show timer, but the coroutine restarts it after the new toast is
            // shown.
            hide_bonus_listener();
        }

        yield return new WaitForSeconds(delay);

        m_active_test = new_test;
        // Recorded so the next poll can refuse the same test unless it can be repeated.
        m_last_passing_test = m_active_test;
        MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.show_bonus_button(m_active_test.Identifier, m_active_test.PremiumItem);
        m_active_test.bonus_shown();

        // Stamps the running toast count on the test before incrementing, so the first toast shown
        // gets 0.
        m_active_test.LastDisplayCountValue = ToastCounter;
        ToastCounter++;

        start_duration_timer();

        // Start the main timer so we can check again once the active test has finished.
        start_interval_timer();
        m_show_toast_coroutine_started = false;
    }

    // Finds a valid bonus.
    private BonusTest get_valid_bonus()
    {
        // Lower Priority wins; 0 means the test takes no part in this pass. A force-show test
        // stops the scan at once, even if an earlier test had a lower value.
        int best_priority = int.MaxValue;
        BonusTest best_option = null;

        // Look at each test, the first valid test (valid conditionals, non-zero priority, lowest priority value)
        // will be returned.  If no valid priority tests are valid, we will resort to legacy tests below.
        for (int i = 0, len = m_bonus_tests.Count; i < len; ++i)
        {
            BonusTest test = m_bonus_tests[i];
            if (test.conditions_are_met())
            {
                if (test.is_force_show_active())
                {
                    best_option = test;
                    break;
                }
                else if (test.Priority != 0 && test.Priority < best_priority)
                {
                    best_option = test;
                    best_priority = best_option.Priority;
                }
            }
        }

        if (best_option == null)
        {
            // Fallback only when no nonzero-priority test qualified.
            best_option = get_legacy_valid_bonus();
        }

        return best_option;
    }

    private BonusTest get_legacy_valid_bonus()
    {
        // In the legacy pass higher LegacyPriority wins, the reverse of the main pass; ties keep
        // the earlier test.
        int best_priority = int.MinValue;
        BonusTest best_option = null;

        for (int i = 0, len = m_bonus_tests.Count; i < len; ++i )
        {
            BonusTest test = m_bonus_tests[i];
            if (test.conditions_are_met() && test.Priority == 0 && test.LegacyPriority > best_priority)
            {
                best_option = test;
                best_priority = test.LegacyPriority;
            }
        }

        return best_option;
    }

    // Hides the any active bonus test.
    public void hide_current_bonus()
    {
        if (m_active_test != null)
        {
            MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.hide_bonus_button_immediate(this, m_active_test.Identifier);
            m_active_test = null;
            // Zero leaves the countdown running from its full interval.
            m_show_bonus_timer.reset(0f);  // Restart the show timer from zero now that we've displayed and dismissed a bonus
        }
    }

    private void hide_bonus_listener()
    {
        if (m_active_test != null)
        {
            hide_current_bonus();
        }
    }

    // Called by any bonus button pressed.
    private void bonus_button_pressed_listener(string button_name, bool confirmation_opened)
    {
        if (m_active_test != null && m_active_test.Identifier == button_name)
        {
            // The button is hidden at once whichever path follows.
            MonoBehaviourSingleton<BonusItemSlideInButtonsManager>.Instance.hide_bonus_button_immediate(this, m_active_test.Identifier);
            // If we still show the confirmation screen, the player can back out and not buy the item. Therefore we must
            // not disable the test (sets the test priority to max) unless we purchase the item. A flag is also set to
            // allow the purchased_listener to disable the test.
            if (m_active_test.WaitForPurchased)
            {
                // With a confirmation step the test stays active and all new toasts are blocked
                // until purchase, cancel or ad resolves it.
                m_active_test.LegacyPriority++;
                m_awaiting_confirmation = true;
            }
            // No confirmation screen with "I don't want this"-button, so the player can only progress by not purchasing.
            else
            {
                // Without confirmation the press itself counts, so the test is dropped and its
                // legacy priority goes up by two.
                m_active_test.LegacyPriority += 2;
                m_active_test = null;
                m_awaiting_confirmation = false;
            }
        }
        else
        {
            // A press on any other button also clears a pending confirmation.
            m_awaiting_confirmation = false;
        }
    }

    // Called by any bonus button pressed that implements a confirmation screen.
    // This allows the player to dismiss the confirmation screen by pressing outside
    //  the window or press "I don't want this", thereby having the test counted as
    // "shown" (priority = max).
    private void bonus_purchased_listener(string button_name, string source)
    {
        if (m_active_test != null && m_active_test.Identifier == button_name)
        {
            // Confirmation path total: +1 on press plus +2 here gives +3.
            m_active_test.LegacyPriority += 2;
            m_active_test = null;
        }

        // Cleared even for a button that is not the active test, so a stale pending state cannot
        // block toasts.
        m_awaiting_confirmation = false;
    }

    /// <summary>
    /// Discards the active test when its confirmation is cancelled.
    /// </summary>
    /// <param name="button_name">Button that was dismissed.</param>
    private void confirmation_cancelled_listener(string button_name)
    {
        if (m_active_test != null && m_active_test.Identifier == button_name)
        {
            // A cancel leaves the +1 from the press in place.
            m_active_test = null;
        }

        m_awaiting_confirmation = false;
    }

    private void watch_ad_listener(string button_name)
    {
        if (m_active_test != null && m_active_test.Identifier == button_name)
        {
            m_active_test = null;
            // The pending flag is left as is when the ad is for some other button.
            m_awaiting_confirmation = false;
        }
    }

    // Called by anything guttered.
    private void on_item_guttered_listener(ItemCollectable item)
    {
        if (!ABVariables.IsImpulseSaveEnabled)
        {
            return;
        }

        // Don't interrupt the impulse save offer
        if (m_active_test != null && m_active_test.Identifier == ImpulseSavePremiumItem.IDENTIFIER)
        {
            return;
        }

        // Gutter a spawned puzzle
        if (item.SystemId == "Puzzle")
        {
            BonusTest impulse_save_test = get_bonus_test_by_name(ImpulseSavePremiumItem.IDENTIFIER);
            if (impulse_save_test != null)
            {
                // Bypasses the global checks and priority; only the single-run guard in the
                // coroutine can block it.
                StartCoroutine(show_new_toast_coroutine(impulse_save_test, HIDE_TOAST_DELAY));
            }
        }
    }

    // Called by Prizes Only
    private void on_prize_guttered_listener(ItemCollectable item)
    {
        if (!ABVariables.IsImpulseSaveEnabled)
        {
            return;
        }

        // Don't interrupt the impulse save offer
        if (m_active_test != null && m_active_test.Identifier == ImpulseSavePremiumItem.IDENTIFIER)
        {
            return;
        }

        BonusTest impulse_save_test = get_bonus_test_by_name(ImpulseSavePremiumItem.IDENTIFIER);
        if (impulse_save_test != null)
        {
            StartCoroutine(show_new_toast_coroutine(impulse_save_test, HIDE_TOAST_DELAY));
        }
    }

    // Called by anything collected.
    private void on_item_collected_listener(ItemCollectable item)
    {
        // A non-overridable toast still within its duration is left alone.
        if (m_active_test != null 
         && !m_active_test.AllowsOverride
         && !m_hide_bonus_timer.is_expired())
        {
            return;
        }

        // Don't interrupt any other toasts.
        if( m_active_test != null 
         && m_active_test.Identifier != "CoinWallsExtension")
        {
            return;
        }

        // Collect any speed item.
        if (item.GroupId == "Speed")
        {
            BonusTest coin_walls_test = get_bonus_test_by_name("CoinWallsExtension");
            if (coin_walls_test != null)
            {
                // No delay, so an active coin walls toast is hidden and re-shown immediately.
                StartCoroutine(show_new_toast_coroutine(coin_walls_test, 0f));
            }
        }
    }

    // Called by the impulse save dialog after responding to the dialog.
    private void on_impulse_save_dialog_resolved_listener()
    {
        m_active_test = null;
        m_awaiting_confirmation = false;
    }

    // Called by a special offer after the purchase is complete.
    private void on_offer_awarded_listener()
    {
        // Force the special offer toast to hide early, since the character will be coming out of the machine.
        if (m_active_test != null &&
            m_active_test is BonusTestSpecialOffer &&
            !MonoBehaviourSingleton<ShopSaleManager>.Instance.IsAnySaleActive)
        {
            // Skipped while any shop sale is active, so the toast runs its full duration then.
            m_hide_bonus_timer.force_expiration_of_one_shot_timer(0f);
        }
    }

    private void on_menu_screen_enabled_changed_listener()
    {
        refresh_bonus_interval();
    }

    // Wipes current timer, and gets a new delay.
    private void refresh_bonus_interval()
    {
        // Called on every menu screen change, which also drops the cached tests and restarts the
        // poll countdown.
        m_bonus_interval = ABVariables.TOAST_GLOBAL_COOLDOWN.Value;
        m_is_show_bonus_timer_initialized = false;
        m_bonus_tests = null;
        start_interval_timer();
    }

    /// <summary>
    /// Gets a bonus test instance by name.
    /// </summary>
    public BonusTest get_bonus_test_by_name(string name)
    {
        // Returns the first match; null when no loaded test has that identifier.
        if (m_bonus_tests == null)
        {
            load_bonus_tests();  // Lazy instantiation
        }
        
        foreach (var test in m_bonus_tests)
        {
            if (test.Identifier == name)
            {
                return test;
            }
        }

        return null;
    }

    /// <summary>
    /// Debug function for forcing a test to show immediately.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public void debug_show_specific_test(BonusTest test)
    {
        // Acts only on tests already loaded; it does not trigger a load.
        if (m_bonus_tests.is_null_or_empty() || !m_bonus_tests.Contains(test))
        {
            return;
        }

        float hide_bonus_delay = (m_active_test == null) ? 0f : HIDE_TOAST_DELAY;
        StartCoroutine(show_new_toast_coroutine(test, hide_bonus_delay));
    }

    /// <summary>
    /// Debug function which mimics the logic of show_bonus_listener minus the waiting for time summary/cooldown bits.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public void debug_force_show_next_valid_test()
    {
        // Get a valid bonus
        BonusTest activatable_test = get_valid_bonus();

        // If we found a valid bonus
        if (activatable_test != null)
        {
            // Check if the last passing bonus is the same as this one, and if the last passing bonus
            // can't be repeated.
            if (activatable_test.CanBeRepeated || activatable_test != m_last_passing_test)
            {
                // If there isn't a bonus showing, or the active bonus is overridable by this test
                if (m_active_test == null || m_active_test.is_overridden_by(activatable_test))
                {
                    // Hide the old bonus, and show the new one after a delay.
                    float hide_bonus_delay = (m_active_test == null) ? 0f : HIDE_TOAST_DELAY;
                    StartCoroutine(show_new_toast_coroutine(activatable_test, hide_bonus_delay));
                }
                // The active test isn't overridable by this test, so try again in an interval.
                else
                {
                    start_interval_timer();
                }
            }
            // No repeatable test was found, so try again in an interval.
            else
            {
                start_interval_timer();
            }
        }
        // No test was valid, so try again in an interval.
        else
        {
            start_interval_timer();
        }
    }
}
