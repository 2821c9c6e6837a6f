/*
 * Runs an ordered list of tutorial screens, one at a time, and drives each screen's open and close
 * from game events. play_next_tutorial_in_section either shows the current entry at once or first
 * deactivates the section and subscribes to a coin-landed, coin-collected or prize-collected event
 * that shows it later. It also subscribes one close trigger (coin drop, screen change or dialog
 * opened), and that trigger calls tutorial_screen_finished, which advances the index and plays the
 * next entry. When the index runs past the list, the section deactivates and raises its completion
 * event. set_handlers must run first, because activation, deactivation and the listeners use its
 * static references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class TutorialSection : MonoBehaviour
{
    /// <summary>
    /// Per-screen settings edited in the inspector. The activate flags are tested in the order coin
    /// land, coin collected, prize collected, and the close settings in the order coin drop, screen
    /// change, dialog name; only the first match of each group is used.
    /// </summary>
    [Serializable]
    private class TutorialDescription
    {
        public GameObject m_tutorial_screen_object;
        public bool m_pause_while_active = false;
        public bool m_disable_scrolling_while_active = false;
        public bool m_disable_hardware_back_button_while_active = false;
        public bool m_spin_prizes = false;
        public bool m_close_after_coin_drop = false;
        /// <summary>
        /// None means no screen-change close is subscribed for this entry.
        /// </summary>
        public ScreenType m_close_after_change_to_screen = ScreenType.None;
        public bool m_activate_after_coin_land = false;
        public bool m_activate_after_coin_collected = false;
        public bool m_activate_after_prize_collected = false;
        public bool m_go_to_main_after_dismiss = false;
        /// <summary>
        /// Only values above zero are awarded when the screen is dismissed.
        /// </summary>
        public int m_coins_gained_on_dismiss = 0;
        /// <summary>
        /// Empty means no dialog-based close, because play_next_tutorial_in_section tests it with
        /// IsNullOrEmpty.
        /// </summary>
        public string m_close_after_dialog_opened = string.Empty;
        public string m_collection_to_scroll_to_on_activate = string.Empty;
        /// <summary>
        /// Names are looked up in the mapping passed to set_handlers, and names with no entry are
        /// skipped.
        /// </summary>
        public string[] m_additional_objects_to_enable;
        public string[] m_additional_objects_to_disable;
    }

    [SerializeField] private TutorialDescription[] m_tutorial_objects;
    [SerializeField] private bool m_do_not_reload_if_quit_early = false;

    [SerializeField] private GameObject[] m_common_objects = null;
    [SerializeField] private GameObject[] m_non_ipad_objects = null;
    [SerializeField] private GameObject[] m_ipad_objects = null;

    /// <summary>
    /// Index into m_tutorial_objects of the screen now playing or waiting. It only moves forward,
    /// in tutorial_screen_finished.
    /// </summary>
    private int m_current_tutorial_index = 0;
    /// <summary>
    /// False while an entry waits for its activation event. The screen-change and dialog listeners
    /// ignore calls until it turns true.
    /// </summary>
    private bool m_screen_activated = false;


    public event System.Action m_tutorial_section_complete_event;
    /// <summary>
    /// Raised at the end of every activation, for any section instance.
    /// </summary>
    public static event System.Action s_current_selection_activated_event;

    private static GameSpeed s_game_speed = null;
    private static CoinManager s_coin_manager = null;
    private static DialogManager s_dialog_manager = null;
    private static ResourceLoader s_prizes_screen_loader = null;
    private static Dictionary<string, GameObject> s_additional_tutorial_objects_mapping = null;

    /// <summary>
    /// Set from m_spin_prizes on activation and cleared on deactivation, so it reflects the last
    /// section that changed it.
    /// </summary>
    public static bool IsPrizeRotating
    {
        get;
        private set;
    }

    public bool IsTutorialScreenShowing
    {
        get
        {
            return m_screen_activated;
        }
    }

    public bool DontReloadIfQuitEarly
    {
        get
        {
            return m_do_not_reload_if_quit_early;
        }
    }


    /// <summary>
    /// Must be called before any section plays, since activation uses the coin manager, prizes
    /// loader and object mapping stored here.
    /// </summary>
    public static void set_handlers(
        DialogManager dialog_manager,
        CoinManager coin_manager,
        GameSpeed game_speed,
        ResourceLoader prizes_screen_loader,
        Dictionary<string, GameObject> additional_tutorial_objects)
    {
        s_game_speed = game_speed;
        s_coin_manager = coin_manager;
        s_dialog_manager = dialog_manager;
        s_prizes_screen_loader = prizes_screen_loader;
        s_additional_tutorial_objects_mapping = additional_tutorial_objects;
    }

    public bool play_next_tutorial_in_section()
    {
        // Activation and deactivation both call CurrentMachine.pause, so without a machine nothing
        // runs, false is returned, and the completion event is not raised.
        if (MachineProxy.HasCurrentMachine == false)
        {
            return false;
        }

        if (GameHelper.is_index_valid(m_tutorial_objects, m_current_tutorial_index))
        {
            TutorialDescription current_tutorial = m_tutorial_objects[m_current_tutorial_index];

            // Cleared first so the close listeners ignore events until this entry is actually on
            // screen.
            m_screen_activated = false;

            set_ipad_objects_active();

            // Waiting entries deactivate the section, which unpauses the machine and restores
            // speed and input, so play can continue until the awaited event shows the screen.
            if (current_tutorial.m_activate_after_coin_land)
            {
                CoinLandingTrigger.on_coin_landed_event += on_coin_landed_listener;

                deactivate_tutorials_in_section();
            }
            else if (current_tutorial.m_activate_after_coin_collected)
            {
                CoinManager.on_coin_collected_event += coin_collected_event_listener;

                deactivate_tutorials_in_section();
            }
            else if (current_tutorial.m_activate_after_prize_collected)
            {
                CollectionsManager.on_prize_collected_event += prize_collected_event_listener;

                deactivate_tutorials_in_section();
            }
            else
            {
                activate_tutorial_in_section();
            }

            // At most one close trigger is subscribed, chosen in the order coin drop, target
            // screen, dialog name. Entries with none of these must be finished through
            // tutorial_screen_finished called from elsewhere.
            if (current_tutorial.m_close_after_coin_drop)
            {
                // hide the tap to continue indicator immediately so it doesn't show during the coin drop part
                MonoBehaviourSingleton<TapHereIndicator>.Instance.TapHereHidden = true;
                Menus.on_before_screen_change_event += on_before_screen_change_listener;
                CoinDropSystem.coin_drop_event += coin_drop_event_listener;
            }
            else if (current_tutorial.m_close_after_change_to_screen != ScreenType.None)
            {
                Menus.on_after_screen_change_event += on_after_screen_change_listener;
            }
            else if (string.IsNullOrEmpty(current_tutorial.m_close_after_dialog_opened) == false)
            {
                DialogManager.on_dialog_opened_event += on_after_dialog_opened_listener;
            }

            return true;
        }

        // Reached once the index is past the last entry. For example, with three entries,
        // dismissing the third moves the index to 3.
        deactivate_tutorials_in_section();

        if (m_tutorial_section_complete_event != null)
        {
            m_tutorial_section_complete_event();
        }

        return false;
    }

    /// <summary>
    /// Disabling runs after enabling, so a name listed in both arrays ends up inactive.
    /// </summary>
    private void enable_and_disable_objects_for_current_tutorial(TutorialDescription current_tutorial)
    {
        foreach (string object_name in current_tutorial.m_additional_objects_to_enable)
        {
            GameObject game_object = null;
            if (s_additional_tutorial_objects_mapping.TryGetValue(object_name, out game_object) == false)
            {
                continue;
            }

            game_object.SetActive(true);
        }

        foreach (string object_name in current_tutorial.m_additional_objects_to_disable)
        {
            GameObject game_object = null;
            if (s_additional_tutorial_objects_mapping.TryGetValue(object_name, out game_object) == false)
            {
                continue;
            }

            game_object.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true while another entry is left to play, and false when the section has just
    /// completed or no machine exists.
    /// </summary>
    public bool tutorial_screen_finished()
    {
        if (m_tutorial_objects[m_current_tutorial_index].m_coins_gained_on_dismiss > 0)
        {
            s_coin_manager.add_coin_to_player(m_tutorial_objects[m_current_tutorial_index].m_coins_gained_on_dismiss, PlayerResourceChangeSource.Tutorial);
        }

        if (m_tutorial_objects[m_current_tutorial_index].m_go_to_main_after_dismiss)
        {
            Menus.set_screen(ScreenType.Main);
        }

        // Advanced only after the reward and screen change, so both use the settings of the screen
        // being dismissed.
        m_current_tutorial_index++;
        return play_next_tutorial_in_section();
    }

    /// <summary>
    /// Restores default speed, scrolling and the back button, hides every tutorial screen, mapped
    /// object and common object, and unpauses the machine. The section GameObject itself stays
    /// active.
    /// </summary>
    private void deactivate_tutorials_in_section()
    {
        GameSpeed.resume_default_game_speed();
        ScrollingPanel.IsScrollingDisabled = false;
        MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.IsBackButtonEnabled = true;

        for (int tutorial_index = 0; tutorial_index < m_tutorial_objects.Length; ++tutorial_index)
        {
            m_tutorial_objects[tutorial_index].m_tutorial_screen_object.SetActive(false);
        }

        foreach (KeyValuePair<string, GameObject> kvp in s_additional_tutorial_objects_mapping)
        {
            kvp.Value.SetActive(false);
        }

        IsPrizeRotating = false;

        MachineProxy.CurrentMachine.pause(false);

        set_common_objects_active(false);
    }

    /// <summary>
    /// Assumes m_current_tutorial_index is valid. Callers reach it only after
    /// play_next_tutorial_in_section has checked the index.
    /// </summary>
    private void activate_tutorial_in_section()
    {
        gameObject.SetActive(true);

        if (m_tutorial_objects[m_current_tutorial_index].m_pause_while_active)
        {
            // Time.timeScale is brought back through resume_default_game_speed when a tutorial
            // that does not pause activates, or when the section deactivates.
            Time.timeScale = 0.0f;
        }
        else
        {
            // Resuming here also undoes a time scale of zero left by a previous pausing entry.
            GameSpeed.resume_default_game_speed();
        }

        if (m_tutorial_objects[m_current_tutorial_index].m_disable_scrolling_while_active)
        {
            ScrollingPanel.IsScrollingDisabled = true;
        }
        else
        {
            ScrollingPanel.IsScrollingDisabled = false;
        }

        // The back button is enabled exactly when the entry does not ask to disable it.
        MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.IsBackButtonEnabled = !m_tutorial_objects[m_current_tutorial_index].m_disable_hardware_back_button_while_active;

        IsPrizeRotating = m_tutorial_objects[m_current_tutorial_index].m_spin_prizes;

        for (int tutorial_index = 0; tutorial_index < m_tutorial_objects.Length; ++tutorial_index)
        {
            // Only the screen at the current index stays active, and all others are turned off.
            m_tutorial_objects[tutorial_index].m_tutorial_screen_object.SetActive(tutorial_index == m_current_tutorial_index);
        }

        // The scroll is skipped if no ScrollingPanel is found under the prizes screen loader.
        if (string.IsNullOrEmpty(m_tutorial_objects[m_current_tutorial_index].m_collection_to_scroll_to_on_activate) == false)
        {
            ScrollingPanel panel = s_prizes_screen_loader.gameObject.GetComponentInChildren<ScrollingPanel>();
            if (panel != null)
            {
                panel.move_to_target(m_tutorial_objects[m_current_tutorial_index].m_collection_to_scroll_to_on_activate);
            }
        }

        // Set after the screen settings and before the extra objects and the activation event, so
        // listeners see the machine already paused.
        MachineProxy.CurrentMachine.pause(true);

        set_common_objects_active(true);

        enable_and_disable_objects_for_current_tutorial(m_tutorial_objects[m_current_tutorial_index]);

        // From here on, the screen-change and dialog close listeners may finish this entry.
        m_screen_activated = true;

        if (s_current_selection_activated_event != null)
        {
            s_current_selection_activated_event();
        }
    }

    //--- Events ---//
    private void on_coin_landed_listener(Coin landed_coin)
    {
        // Each activation listener unsubscribes itself first, so it fires once per waiting entry.
        CoinLandingTrigger.on_coin_landed_event -= on_coin_landed_listener;
        activate_tutorial_in_section();
    }

    private void coin_collected_event_listener(Coin coin, int coins_earned, bool rescued_from_gutter)
    {
        CoinManager.on_coin_collected_event -= coin_collected_event_listener;
        activate_tutorial_in_section();
    }

    private void prize_collected_event_listener(ItemCollectable prize, int xp_earned, bool rescued_from_gutter)
    {
        CollectionsManager.on_prize_collected_event -= prize_collected_event_listener;
        activate_tutorial_in_section();
    }

    private void coin_drop_event_listener(Coin coin)
    {
        // Unsubscribed here because it was subscribed together with this listener, only for
        // coin-drop entries.
        CoinDropSystem.coin_drop_event -= coin_drop_event_listener;

        // have to disable the flight icons since unity remembers the state b/c of the blur animation in the BlinkPulseOnEnable component
        foreach (KeyValuePair<string, GameObject> kvp in s_additional_tutorial_objects_mapping)
        {
            var blink_pulse_on_enable_component = kvp.Value.GetComponent<BlinkPulseOnEnable>();
            if (blink_pulse_on_enable_component != null)
            {
                blink_pulse_on_enable_component.disable();
            }
        }

        Menus.on_before_screen_change_event -= on_before_screen_change_listener;
        tutorial_screen_finished();
    }

    private void on_before_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
    {
        // Entering the quit screen hides the blinking objects, and leaving it shows them again.
        // This only happens while a coin-drop entry is waiting.
        if (new_screen == ScreenType.Quit)
        {
            foreach (KeyValuePair<string, GameObject> kvp in s_additional_tutorial_objects_mapping)
            {
                var blink_pulse_on_enable_component = kvp.Value.GetComponent<BlinkPulseOnEnable>();
                if (blink_pulse_on_enable_component != null)
                {
                    blink_pulse_on_enable_component.hide(true);
                }
            }
        }

        if (old_screen == ScreenType.Quit)
        {
            foreach (KeyValuePair<string, GameObject> kvp in s_additional_tutorial_objects_mapping)
            {
                var blink_pulse_on_enable_component = kvp.Value.GetComponent<BlinkPulseOnEnable>();
                if (blink_pulse_on_enable_component != null)
                {
                    blink_pulse_on_enable_component.hide(false);
                }
            }
        }
    }

    private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool forced)
    {
        // Screen changes that happen while the entry waits for its activation event do not close
        // it.
        if (m_screen_activated == false)
        {
            return;
        }

        // A change to any other screen keeps the listener subscribed until the target screen is
        // reached.
        if (m_tutorial_objects[m_current_tutorial_index].m_close_after_change_to_screen == new_screen)
        {
            Menus.on_after_screen_change_event -= on_after_screen_change_listener;
            tutorial_screen_finished();
        }
    }

    private void on_after_dialog_opened_listener(string dialog_name)
    {
        if (m_screen_activated == false)
        {
            return;
        }

        // Dialog names must match exactly. Other dialogs leave the listener in place.
        if (m_tutorial_objects[m_current_tutorial_index].m_close_after_dialog_opened == dialog_name)
        {
            DialogManager.on_dialog_opened_event -= on_after_dialog_opened_listener;
            tutorial_screen_finished();
        }
    }

    /// <summary>
    /// Turned on with every activation and off with every deactivation.
    /// </summary>
    private void set_common_objects_active(bool active)
    {
        for (int object_index = 0; object_index < m_common_objects.Length; ++object_index)
        {
            m_common_objects[object_index].SetActive(active);
        }
    }

    private void set_ipad_objects_active()
    {
        // The two iPad platform values select the iPad set, and every other platform selects the
        // non-iPad set; null entries are skipped.
        bool is_ipad = Platforms.platform == Platform.IPAD_IOS ||
                       Platforms.platform == Platform.IPAD_AMAZON;
        for (int object_index = 0; object_index < m_non_ipad_objects.Length; ++object_index)
        {
            if (m_non_ipad_objects[object_index] != null)
            {
                m_non_ipad_objects[object_index].SetActive(!is_ipad);
            }
        }

        for (int object_index = 0; object_index < m_ipad_objects.Length; ++object_index)
        {
            if (m_ipad_objects[object_index] != null)
            {
                m_ipad_objects[object_index].SetActive(is_ipad);
            }
        }
    }
}
