/*
 * Runs the machine-selection screen: progress pips across all machines, unlock and "new"
 * animations for each machine, and a one-time pick-a-dozer dialog. Awake gathers the pips under
 * each machine's ProgressPips child, sorts them by name, registers click callbacks and named
 * values, and subscribes to screen changes. Entering the MachineSelect screen resets the animators
 * from saved flags, may play the chip-dozer unlock sound once, and starts a coroutine that marks
 * the current level's pip and broadcasts "unlock" to the first pip. When animation_end_callback
 * runs during that animation, it opens the dialog for levels 8 to 24 until the close callback
 * records that the dialog was shown.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MachineSelectionUI : MonoBehaviour, ICDNamedValueRegistry, ICallbackRegistry
{
    /// <summary>
    /// This is the inclusive level range in which the pick-a-dozer dialog can open. The maximum is
    /// also used for the sparkle flag when the dialog closes.
    /// </summary>
    const int PICK_A_DOZER_MIN_LEVEL = 8;
    const int PICK_A_DOZER_MAX_LEVEL = 24;

    const int AUTO_SCROLL_TRIGGER = 5;
    const float UNLOCK_SCROLL_DELAY = 2f;
    const float PICK_A_DOZER_DIALOG_DELAY = 1f;
    const string PLAYED_UNLOCK_SAVE_KEY_SUFFIX = ".MachineLocked";
    const string NEW_MACHINE_SAVE_KEY_SUFFIX = ".NewMachine";
    const string PICK_A_DOZER_DIALOG_SHOWN_KEY = "pick_a_dozer_shown";
    const string CHIP_DOZER_UNLOCKING_SHOWN_KEY = "ChipDozerUnlockingShown";

    const string PROGRESS_PIPS = "ProgressPips";
    const string MACHINE = "Machine";
    const string SCROLL_MARKER_TOP = "MarkerTop";
    const string SCROLL_MARKER_BOTTOM = "MarkerBottom";

    [SerializeField]
    private Transform[] m_machines = null;

    [SerializeField]
    private MachineSelectButton[] m_machine_buttons = null;

    [SerializeField]
    private ResourceLoader m_pick_a_dozer_loader = null;

    private List<GameObject> m_children = new List<GameObject>();
    /// <summary>
    /// For each machine, this holds the index of its last pip, counted over all machines in
    /// m_machines order. Example: machines with 5 and 4 pips give {4, 8}.
    /// </summary>
    private int[] m_levels;

    public static event Action<string> on_machine_clicked_when_all_unlocked_event = null;
    private bool m_is_animating = false;
    private bool m_pick_a_dozer_shown = false;
    private bool m_has_chip_dozer_unlocking_been_shown = false;
    private ScrollingPanel m_scroll_panel;
    CallbackRegistry m_callbacks = new CallbackRegistry();
    protected SmartValue<int> m_current_level_value;
    protected SmartValue<bool> m_is_original_machine_sparkling;
    private static readonly int PIP_CURRENT = Animator.StringToHash("CurrentPip");
    private static readonly int RESET = Animator.StringToHash("Reset");
    private static readonly int MACHINE_UNLOCKED = Animator.StringToHash("MachineUnlocked");
    private static readonly int IS_NEW_MACHINE = Animator.StringToHash("NewMachine");

    /// <summary>
    /// This registry is static and shared by every instance, and the interface methods forward to
    /// it. Callbacks, by contrast, belong to each instance.
    /// </summary>
    static CDNamedValueRegistry s_named_values = new CDNamedValueRegistry();
    void ICDNamedValueRegistry.register_value(string name, CDNamedValue value_in) {
        s_named_values.register_value(name, value_in);
    }
    
    CDNamedValue ICDNamedValueRegistry.get_named_value(string name) {
        return s_named_values.get_named_value(name);
    }
    
    T ICDNamedValueRegistry.get_named_value<T>(string name) {
        return s_named_values.get_named_value<T>(name);
    }
    
    void ICDNamedValueRegistry.output_debug_info() {
        s_named_values.output_debug_info();
    }

    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
    {
        return m_callbacks.call(name, index, game_object);
    }

    void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback) 
    {
        m_callbacks.register_callback(name, callback);
    } 

    System.Collections.Generic.IEnumerable<string> ICallbackRegistry.get_callbacks() { return m_callbacks.get_callbacks(); }

    public void Awake()
    {
        m_pick_a_dozer_shown = PlayerPrefHelper.load_bool(PICK_A_DOZER_DIALOG_SHOWN_KEY, false);
        m_has_chip_dozer_unlocking_been_shown = PlayerPrefHelper.load_bool(CHIP_DOZER_UNLOCKING_SHOWN_KEY, false);

        // Every entry in m_machines needs a ProgressPips child. Otherwise Find returns null and
        // the loop over its children throws.
        m_levels = new int[m_machines.Length];
        m_scroll_panel = gameObject.GetComponent<ScrollingPanel>();
        
        int counter = 0;
        int levels = 0;
        foreach (Transform go in m_machines)
        {
            // track pips
            Transform pips_parent = go.transform.Find(PROGRESS_PIPS);
            Transform machine_parent = go.transform.Find(MACHINE);


            foreach (Transform pip in pips_parent)
            {
                m_children.Add(pip.gameObject);
                levels += 1;
            }

            m_levels[counter] = levels-1;
            counter++;
        }

        reset_pips();

        // Sort pips
        m_children.Sort(delegate(GameObject a, GameObject b)
        {
            return a.name.CompareTo(b.name);
        });

        Menus.on_after_screen_change_event += on_after_screen_changed_listener;

        ((ICallbackRegistry)this).register_callback("OnRedBrickButtonClicked", new CallbackRegistryDelegate(on_redbrick_machine_clicked));
        ((ICallbackRegistry)this).register_callback("OnCasinoButtonClicked", new CallbackRegistryDelegate(on_casino_machine_clicked));
        ((ICallbackRegistry)this).register_callback("PickADozerClose", new CallbackRegistryDelegate(pick_a_dozer_close_callback));

        m_current_level_value = new SmartValue<int>("ProgressionCurrentLevel");
        s_named_values.register_value(m_current_level_value.Name, m_current_level_value);

        m_is_original_machine_sparkling = new SmartValue<bool>("IsOriginalMachineSparkling",false);
        s_named_values.register_value(m_is_original_machine_sparkling.Name, m_is_original_machine_sparkling);

        // Player.Level is set from the current level once, here in Awake.
        SmartValue<int> player_level = new SmartValue<int>("Player.Level",MonoBehaviourSingleton<Progression>.Instance.CurrentLevel);
        s_named_values.register_value(player_level.Name, player_level);

    }

    void OnDestroy()
    {
        Menus.on_after_screen_change_event -= on_after_screen_changed_listener;
    }

    private void on_redbrick_machine_clicked(int index, GameObject button)
    {
        fire_machine_clicked_events("RedBrick");
    }

    private void on_casino_machine_clicked(int index, GameObject button)
    {
        fire_machine_clicked_events("Casino");
    }

    /// <summary>
    /// This scans every button to find the highest unlock level and clears the "new" flag of the
    /// clicked machine if it is unlocked. The event fires only when the current level reaches every
    /// unlock level. Example: unlock levels 1 and 15 at player level 12 clear the flag but raise no
    /// event.
    /// </summary>
    private void fire_machine_clicked_events(string machine_id)
    {
        // Find highest unlock level for all dozers
        int highest_unlock_level = 0;
        foreach (MachineSelectButton ms in m_machine_buttons){
            if (ms.UnlockLevel > highest_unlock_level){
                highest_unlock_level = ms.UnlockLevel;
            }
            if(MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= ms.UnlockLevel)
            {
                if(ms.MachineName == machine_id)
                {
                    // Saving false stops reset_pips from setting NewMachine for this machine,
                    // whose default is true.
                    PlayerPrefHelper.save_bool(build_new_machine_save_key(machine_id), false);
                }
            }
        }

        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= highest_unlock_level)
        {
            if(MachineSelectionUI.on_machine_clicked_when_all_unlocked_event != null)
            {
                MachineSelectionUI.on_machine_clicked_when_all_unlocked_event(machine_id);
            }
        }
    }

    private void on_after_screen_changed_listener(ScreenType old_screen, ScreenType new_screen, bool screen_change_was_forced)
    {
        if (new_screen == ScreenType.MachineSelect)
        {
            // m_is_animating stops the animation from restarting while it is already running.
            // Leaving the screen clears the flag, so the next visit plays it again.
            if (!m_is_animating)
            {
                reset_pips();

                try_to_play_chip_dozer_unlock_music();

                StartCoroutine("start_animate_coroutine");
                m_is_animating = true;
                
            }
        }
        else if (old_screen == ScreenType.MachineSelect)
        {
            m_is_animating = false;
        }
    }

    private IEnumerator start_animate_coroutine()
    {
        m_is_animating = true;

        m_current_level_value.Value = MonoBehaviourSingleton<Progression>.Instance.CurrentLevel;

        m_scroll_panel.jump_to_target("Bottom", ScrollingPanel.SeekMode.center);

        for (int i = 0; i < m_machine_buttons.Length; i++)
        {
            if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= m_machine_buttons[i].UnlockLevel)
            {
                Animator machine_anim = ((MonoBehaviour)m_machine_buttons[i]).GetComponent<Animator>();

                if (machine_anim != null)
                {
                    // On the first visit after a machine unlocks, its animator gets false and the
                    // flag is saved as true, so later visits pass true. This uses the button's own
                    // Animator, while reset_pips uses the Machine child of m_machines[i].
                    bool unlocked_has_played = PlayerPrefHelper.load_bool(build_machine_unlocked_save_key(m_machine_buttons[i].MachineName), false);
                    machine_anim.SetBool(MACHINE_UNLOCKED, unlocked_has_played);

                    if(!unlocked_has_played) {
                        PlayerPrefHelper.save_bool(build_machine_unlocked_save_key(m_machine_buttons[i].MachineName), true);
                    }
                }
            }
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        GameObject last_pip = null;
        // Level L lights pip L-1, clamped to the last pip. Example: level 30 with 24 pips lights
        // index 23. CurrentLevel must be at least 1.
        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel - 1 >= m_children.Count)
        {
            last_pip = m_children[m_children.Count - 1];
        }
        else
        {
            last_pip = m_children[MonoBehaviourSingleton<Progression>.Instance.CurrentLevel - 1];
        }

        if (last_pip != null)
        {
            Animator anim = last_pip.GetComponent<Animator>();

            if (anim != null)
            {
                anim.SetBool(PIP_CURRENT, true); 
            }
        }

        // m_children[0] is the first pip by name, so at least one pip must exist.
        m_children[0].BroadcastMessage("on_command", "unlock");
    }

    private void animation_end_callback()
    {
        // If the player left the screen, m_is_animating is false and a late callback does nothing.
        if(!m_is_animating)
        {
            return;
        }

        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= PICK_A_DOZER_MIN_LEVEL && MonoBehaviourSingleton<Progression>.Instance.CurrentLevel <= PICK_A_DOZER_MAX_LEVEL && !m_pick_a_dozer_shown)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.open_from_loader(m_pick_a_dozer_loader);
            // Scrolling stays disabled until pick_a_dozer_close_callback turns it back on.
            ScrollingPanel.IsScrollingDisabled = true;
        }

        m_is_animating = false;
    }

    private void reset_pips()
    {
        foreach (GameObject pip in m_children)
        {
            Animator anim = pip.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger(RESET); 
            }
        }

        // The loop is bounded by m_machine_buttons but indexes m_machines, so both arrays must
        // match by index and m_machines must be at least as long.
        for (int i = 0; i < m_machine_buttons.Length; i++)
        {
            Transform t = m_machines[i].transform.Find(MACHINE);
            Animator anim = t.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger(RESET);
                bool unlocked_already = PlayerPrefHelper.load_bool(build_machine_unlocked_save_key(m_machine_buttons[i].MachineName), false);
                // The "new" flag defaults to true, so a machine stays marked new until it is
                // clicked while unlocked.
                bool new_machine = PlayerPrefHelper.load_bool(build_new_machine_save_key(m_machine_buttons[i].MachineName), true);
                anim.SetBool(MACHINE_UNLOCKED, unlocked_already);
                anim.SetBool(IS_NEW_MACHINE, new_machine);
            }
        }
    }

    private void try_to_play_chip_dozer_unlock_music()
    {
        // With no Casino button, int.MaxValue keeps the condition below from ever being true.
        int unlock_level = int.MaxValue;
        foreach (MachineSelectButton ms in m_machine_buttons){
            if (ms.MachineName == "Casino"){
                unlock_level = ms.UnlockLevel;
                break;
            }
        }

        if(!m_has_chip_dozer_unlocking_been_shown && MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= unlock_level)
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.UnlockChipDozer);
            m_has_chip_dozer_unlocking_been_shown = true;
            PlayerPrefHelper.save_bool(CHIP_DOZER_UNLOCKING_SHOWN_KEY, true);
        }
    }

    private void pick_a_dozer_close_callback(int param, GameObject callback_object)
    {
        PlayerPrefHelper.save_bool(PICK_A_DOZER_DIALOG_SHOWN_KEY, true);
        m_pick_a_dozer_shown = true;
        MonoBehaviourSingleton<DialogManager>.Instance.close_up_to_next_back_stop();
        ScrollingPanel.IsScrollingDisabled = false;
        // The original machine sparkles only when the player's level is 24 or below at close time.
        m_is_original_machine_sparkling.Value = MonoBehaviourSingleton<Progression>.Instance.CurrentLevel <= PICK_A_DOZER_MAX_LEVEL;
    }

    private string build_machine_unlocked_save_key(string machine_name)
    {
        return machine_name + PLAYED_UNLOCK_SAVE_KEY_SUFFIX;
    }

    private string build_new_machine_save_key(string machine_name)
    {
        return machine_name + NEW_MACHINE_SAVE_KEY_SUFFIX;
    }
}
