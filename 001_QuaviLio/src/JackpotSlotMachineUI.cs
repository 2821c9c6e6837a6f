using UnityEngine;

using Match3;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Singleton containing all of the UI that is shown only on the vegas casino feature.
/// </summary>
public class JackpotSlotMachineUI : MonoBehaviourSingleton<JackpotSlotMachineUI>
{
    /// <summary>
    /// Plain delegate field: assigning to it replaces any earlier listener.
    /// on_auto_spin_free_spins_coroutine invokes it once the free-spin counter reaches zero,
    /// passing the machine's primary-currency winnings.
    /// </summary>
    public static System.Action<int> on_spin_bonus_final_result = null;
    /// <summary>
    /// Raised by on_spin_finished_listener_coroutine after the winning-icon sequence of a normal
    /// spin. Spins inside a free-spins sequence skip it.
    /// </summary>
    public static event System.Action on_spin_finished_event;

    /// <summary>
    /// Once the number of collectables on the field reaches this count, on_spin_resolved opens the
    /// too-many-items dialog instead of offering the lever or the keep-spinning dialog.
    /// </summary>
    [SerializeField] private int m_too_many_items_threshold = 75;
    /// <summary>
    /// Delay after the win popup opens before the displayed winnings are copied from the machine,
    /// so the popup is on screen before its numbers change.
    /// </summary>
    [SerializeField] private float m_win_popup_counting_delay = 1.0f;
    /// <summary>
    /// Time the win popup stays up before its position tween is reversed to slide it away.
    /// </summary>
    [SerializeField] private float m_win_popup_duration = 3.0f;
    /// <summary>
    /// Time between reversing the popup tween and closing the popup's dialog, so the slide-out can
    /// finish.
    /// </summary>
    [SerializeField] private float m_win_popup_dismiss_delay = 0.8f;
    /// <summary>
    /// Pause after the reward effect ends, before double-or-nothing is cleaned up and
    /// on_spin_resolved runs.
    /// </summary>
    [SerializeField] private float m_payout_resolved_delay = 2.0f;
    /// <summary>
    /// Wait after a free-spins sequence starts before the first auto spin, giving the fireworks and
    /// bonus letters time to play.
    /// </summary>
    [SerializeField] private float m_free_spins_started_wait = 3.0f;
    /// <summary>
    /// Wait after a free-spin result, and any win popup, before the next auto spin starts.
    /// </summary>
    [SerializeField] private float m_free_spins_loss_wait = 0.5f;
    [SerializeField] private float m_free_spins_effect_duration = 2.5f;
    /// <summary>
    /// Delay before the keep-spinning dialog opens when a resolved spin leaves no spins.
    /// </summary>
    [SerializeField] private float m_keep_spinning_delay = 1.5f;
    /// <summary>
    /// Delay between choosing double-or-nothing, which starts the transition animation, and the
    /// actual double-or-nothing spin.
    /// </summary>
    [SerializeField] private float m_double_or_nothing_auto_spin_delay = 1.5f;
    /// <summary>
    /// Wait between a finished spin with currency winnings and the opening of the double-or-nothing
    /// dialog.
    /// </summary>
    [SerializeField] private float m_double_or_nothing_dialog_delay = 1.5f;
    /// <summary>
    /// How long a double-or-nothing result stays visible before its dialog closes.
    /// </summary>
    [SerializeField] private float m_double_or_nothing_result_duration = 1.5f;
    /// <summary>
    /// Delay before the resource bar is dismissed after a lever pull or debug spin.
    /// </summary>
    [SerializeField] private float m_resource_bar_hide_delay = 1.0f;

    [SerializeField] private float m_firework_duration = 3.0f;

    [SerializeField] private float m_winning_icon_glow_wait = 0.5f;
    /// <summary>
    /// Extra wait after the reel win effect. It is used both for a three-of-a-kind result and for a
    /// won double-or-nothing.
    /// </summary>
    [SerializeField] private float m_winning_icon_effect_wait = 1.0f;
    /// <summary>
    /// Shared by the free-spins meter fill loop and the free-spin icon pulse, so both last the same
    /// time.
    /// </summary>
    [SerializeField] private float m_free_spins_fill_duration = 1.0f;
    /// <summary>
    /// Maps normalized fill time (0 to 1) to the interpolation weight used each frame by
    /// free_spin_fill_coroutine.
    /// </summary>
    [SerializeField] private AnimationCurve m_free_spins_fill_curve = null;

    /// <summary>
    /// update_currency_winnings scans this array from last to first and activates only the first
    /// entry whose ItemThreshold the total winnings reach. With thresholds in ascending order, the
    /// highest rank reached wins.
    /// </summary>
    [SerializeField] private JackpotSlotWinUX[] m_slot_win_ux = null;
    /// <summary>
    /// Only debug_spin changes the zoom types. They are forwarded to spin from the debug camera
    /// listener.
    /// </summary>
    private SlotMachineZoomInType m_zoom_in_type = SlotMachineZoomInType.Default;
    private SlotMachineZoomOutType m_zoom_out_type = SlotMachineZoomOutType.Default;

    /// <summary>
    /// HUD prefab that holds the lever. The Lever property loads it on first access, and unload_ui
    /// unloads it.
    /// </summary>
    [SerializeField] private ResourceID m_slot_machine_hud_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_payout_table_dialog_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_keep_spinning_dialog_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_win_popup_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_double_or_nothing_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_too_many_items_dialog_resource_id = new ResourceID();
    [SerializeField] private ResourceID m_resource_bar_resource_id = new ResourceID();
    
    /// <summary>
    /// Set true when the camera arrives at the machine and false in close_ui. Touch input is
    /// ignored while it is false.
    /// </summary>
    private bool m_can_pull_lever = false;
    private Lever m_lever = null;
    /// <summary>
    /// Object under the finger when the touch began. Later touch phases act only while this is the
    /// lever button.
    /// </summary>
    private GameObject m_down_button = null;
    private GameObject m_lever_button = null;
    /// <summary>
    /// Normalized y of the drag origin. It is moved to the current y whenever the finger is at or
    /// above it, so the drag is measured from the highest point reached.
    /// </summary>
    private float m_touch_start_position = 0;
    /// <summary>
    /// Downward drag in normalized units. On release it is compared with
    /// MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER.
    /// </summary>
    private float m_touch_delta_position = 0;

    /// <summary>
    /// Dialog handles returned by open_from_id. They are kept so the matching close calls can
    /// target the same dialog later.
    /// </summary>
    private GameObject m_double_or_nothing_dialog = null;
    private GameObject m_keep_spinning_dialog = null;
    private GameObject m_win_popup = null;
    private GameObject m_payout_table_dialog = null;
    private GameObject m_dozer_full_dialog = null;

    /// <summary>
    /// Created by show_keep_spinning_dialog. It is dismissed on lever pull, back button or debug
    /// spin, and passed to the not-enough-currency dialog.
    /// </summary>
    private ResourceBar m_resource_bar = null;

    /// <summary>
    /// Lazily loads the HUD prefab, caches the lever and its button, and subscribes to lever
    /// visibility. After unload_ui clears m_lever, the next access loads the HUD again.
    /// </summary>
    private Lever Lever
    {
        get
        {
            if(m_lever == null)
            {
                ResourceLoader loader = ResourceLoader.get_loader_from_id(m_slot_machine_hud_resource_id);
                m_lever = loader.load().GetComponentInChildren<Lever>();
                m_lever_button = m_lever.m_lever_button;
                m_lever.on_lever_visible_event += on_lever_visible_listener;
            }

            return m_lever;
        }
    }

    /// <summary>
    /// Handles to registry entries created in init, so UI bindings can read machine state by key.
    /// They stay null until init runs.
    /// </summary>
    private NamedValueBool m_is_double_or_nothing_active = null;
    private NamedValueBool m_is_free_spins_sequence_active = null;
    /// <summary>
    /// Auto spins left in a free-spins sequence. on_spin_resolved sets it to 5 when a sequence
    /// starts, and each auto spin decrements it before checking for zero.
    /// </summary>
    private NamedValueInt m_free_spins = null;
    /// <summary>
    /// Holds a CurrencyWinningsType cast to int, so bindings can choose which currencies to show.
    /// </summary>
    private NamedValueInt m_currency_winnings_type_named_value = null;
    /// <summary>
    /// Displayed winnings, which can lag behind the machine's raw winnings until
    /// update_currency_display_values copies them. Spin resolution and a lost double-or-nothing
    /// reset them to zero.
    /// </summary>
    private NamedValueInt m_reward_displayed_primary_currency = null;
    private NamedValueInt m_reward_displayed_premium_currency = null;

    /// <summary>
    /// Only debug_spin sets a forced payout. Normal lever spins call spin without arguments.
    /// </summary>
    private JackpotSlotMachinePayout m_winning_payout = null;
    private SlotMachineAnimationEndType m_end_type = SlotMachineAnimationEndType.Invalid;

    /// <summary>
    /// Premium is also the value chosen when both amounts are zero, because
    /// update_currency_winnings falls through to it.
    /// </summary>
    private enum CurrencyWinningsType
    {
        Primary,
        Premium,
        Both
    }

    /// <summary>
    /// A drag of 0.3 normalized screen height maps to a lever rotation of 1. For example, a drag of
    /// 0.15 gives 0.5.
    /// </summary>
    private const float PERCENT_DRAG_TO_ROTATE_LEVER = 0.3f;
    /// <summary>
    /// Minimum normalized drag needed for a release to start a spin. At 0.15 it equals half of the
    /// full-rotation drag.
    /// </summary>
    private const float MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER = 0.15f;

    /// <summary>
    /// Because of the Conditional attributes, calls to this method are removed unless DEBUG or
    /// UNITY_EDITOR is defined where the call is compiled.
    /// </summary>
    [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
    public void debug_spin(JackpotSlotMachinePayout winning_payout = null,
                           SlotMachineAnimationEndType end_type = SlotMachineAnimationEndType.Invalid,
                           SlotMachineZoomInType zoom_in_type = SlotMachineZoomInType.Default,
                           SlotMachineZoomOutType zoom_out_type = SlotMachineZoomOutType.Default)
    {
        // Refuses to start while the camera already shows the machine, the screen is locked or any
        // dialog is open.
        if (MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsViewingSlotMachine ||
            Menus.IsScreenLocked ||
            MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0)
        {
            return;
        }        

        // Grants one spin when none are left, so the forced spin has one to use.
        if(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins == 0)
        {
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(1);
        }

        // Stored so the camera listener can forward them to spin once the transition ends.
        m_winning_payout = winning_payout;
        m_end_type = end_type;
        m_zoom_in_type = zoom_in_type;
        m_zoom_out_type = zoom_out_type;

        // One-shot subscription: the listener removes itself on first call.
        JackpotCameraAnimation.on_main_screen_to_slot_machine_event += on_debug_main_screen_to_slot_machine_listener;
        MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_main_screen_to_slot_machine();
    }

    public void on_debug_main_screen_to_slot_machine_listener()
    {
        // Unsubscribes first, so later camera transitions to the machine do not start more debug
        // spins.
        JackpotCameraAnimation.on_main_screen_to_slot_machine_event -= on_debug_main_screen_to_slot_machine_listener;
        // Mirrors the paid lever path: closes any keep-spinning dialog and schedules the resource
        // bar's removal before spinning.
        MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_keep_spinning_dialog);

        if (m_resource_bar != null)
        {
            GameHelper.wait_to_call(this, () => { m_resource_bar.dismiss(); }, m_resource_bar_hide_delay);
        }

        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.LeverPulled);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();
        // Passes true, the same value a real successful pull passes.
        reset_lever(true);

        MonoBehaviourSingleton<JackpotSlotMachine>.Instance.spin(m_winning_payout, m_end_type, m_zoom_in_type, m_zoom_out_type);
    }

    /// <summary>
    /// Subscribes the listeners that shutdown removes and creates the named values that later
    /// methods read. It must run before any spin resolves or any callback fires.
    /// </summary>
    public void init()
    {
        JackpotCameraAnimation.on_main_screen_to_slot_machine_event += on_main_screen_to_slot_machine_listener;
        JackpotCameraAnimation.on_slot_machine_to_main_screen_event += on_slot_machine_to_main_screen_listener;
        JackpotMachineAnimation.on_spin_finished_event += on_spin_finished_listener;
        JackpotMachineAnimation.on_spin_double_or_nothing_finished_event += on_spin_double_or_nothing_finished_listener;
        InputManager.OnTouchResultEvent += on_touched_event_listener;
        
        // The registry keys are what bindings look up. The returned handles are cached so later
        // set_value calls update the same entries.
        m_is_double_or_nothing_active = NamedValueRegistry.Root.set_bool("JackpotSlotMachine.IsDoubleOrNothingActive", false);
        m_is_free_spins_sequence_active = NamedValueRegistry.Root.set_bool("JackpotSlotMachine.IsFreeSpinsSequenceActive", false);
        m_free_spins = NamedValueRegistry.Root.set_int("JackpotSlotMachine.FreeSpins", 0);
        m_currency_winnings_type_named_value = NamedValueRegistry.Root.set_int("JackpotSlotMachine.CurrencyWinningsType", (int)CurrencyWinningsType.Primary);
        m_reward_displayed_primary_currency = NamedValueRegistry.Root.set_int("JackpotSlotMachine.WinningsPrimaryCurrency", 0);
        m_reward_displayed_premium_currency = NamedValueRegistry.Root.set_int("JackpotSlotMachine.WinningsPremiumCurrency", 0);

        // Buttons reach these handlers by string name. The handlers ignore their index and button
        // arguments.
        DefaultCallbackRegistry.Instance.register_callback("JackpotSlotMachine.OnPayoutButtonClicked", on_payout_button_clicked);
        DefaultCallbackRegistry.Instance.register_callback("JackpotSlotMachine.OnBackButtonClicked", on_back_button_clicked);
        DefaultCallbackRegistry.Instance.register_callback("JackpotSlotMachine.OnSinglePayoutClicked", on_single_payout_clicked_reciever);
        DefaultCallbackRegistry.Instance.register_callback("JackpotSlotMachine.OnDoubleOrNothingClicked", on_spin_double_or_nothing_clicked_reciever);

        for (int i = 0; i < m_slot_win_ux.Length; ++i)
        {
            m_slot_win_ux[i].init();
        }

        // Syncs the free-spins meter to the machine's current progress without animation.
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.set_free_spins_value(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FreeSpinsPercentComplete);
    }        

    public void hide_ui()
    {
        // Going through the Lever property loads the HUD if it is not loaded yet.
        Lever.hide_lever();
    }

    public void show_ui()
    {
        // Clears any partial drag state before the lever is shown again.
        reset_lever(false);
        Lever.show_lever();
    }

    public void on_hardware_back_button_pressed()
    {
        // Uses m_lever directly rather than the property, so the check never loads the HUD. The
        // back action is blocked during a free-spins sequence.
        if (m_lever != null && m_lever.IsVisible && !m_is_free_spins_sequence_active.get_value())
        {

            // If a payout table was opened, it is closed instead of leaving the machine.
            if(m_payout_table_dialog != null)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.close(m_payout_table_dialog);
            }
            else
            {
                // Dummy arguments: on_back_button_clicked does not use them.
                on_back_button_clicked(0, null);
            }
        }
    }

    /// <summary>
    /// The player keeps the winnings: the double-or-nothing dialog closes and the payout sequence
    /// starts.
    /// </summary>
    private void on_single_payout_clicked_reciever(int index, GameObject button)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_double_or_nothing_dialog);
        StartCoroutine(on_reward_payout_coroutine());
    }

    private void on_spin_double_or_nothing_clicked_reciever(int index, GameObject button)
    {
        // Set before spinning, so the later payout or loss path knows to transition out of
        // double-or-nothing.
        m_is_double_or_nothing_active.set_value(true);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.transition_in_double_or_nothing();
        GameHelper.wait_to_call(this, MonoBehaviourSingleton<JackpotSlotMachine>.Instance.spin_double_or_nothing, m_double_or_nothing_auto_spin_delay);
    }

    private void on_payout_button_clicked(int index, GameObject button)
    {
        // Handle kept so the hardware back button can close this dialog before anything else.
        m_payout_table_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_payout_table_dialog_resource_id);
    }

    /// <summary>
    /// Closes the keep-spinning dialog and resource bar, then starts the camera return. close_ui
    /// runs later from the camera's arrival listener.
    /// </summary>
    private void on_back_button_clicked(int index, GameObject button)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_keep_spinning_dialog);

        if(m_resource_bar != null)
        {
            m_resource_bar.dismiss();
        }

        MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_to_main_screen();
    }
    
    /// <summary>
    /// Registered by on_spin_resolved only while the too-many-items dialog is open.
    /// </summary>
    private void on_purchase_coin_wall_clicked_reciever(int index, GameObject button)
    {
        StartCoroutine(on_purchase_coin_wall_clicked_reciever_coroutine());
    }

    private IEnumerator on_purchase_coin_wall_clicked_reciever_coroutine()
    {
        // Waits for any camera animation to finish before charging or opening another dialog.
        yield return new WaitUntil(() => !MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsAnimating);
        // The cost is read once and used for the check and the charge. The not-enough dialog reads
        // the value again.
        int cost = ABVariables.PREMIUM_CURRENCY_COST_COIN_WALL.Value;
        if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost))
        {
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, cost, PlayerResourceChangeType.MiniGameConsumable, null, "CoinWallSlots");
                        
            // Walls are raised one second after the charge.
            GameHelper.wait_to_call(this, MachineProxy.CurrentMachine.raise_walls, 1.0f);
        }
        else
        {
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium,
                                                                                                            "CoinWallsSlotMachine",
                                                                                                            ABVariables.PREMIUM_CURRENCY_COST_COIN_WALL.Value,
                                                                                                            true,
                                                                                                            m_resource_bar);
        }
    }

    /// <summary>
    /// Runs when the too-many-items dialog hides. It removes itself, unregisters the purchase
    /// callback added in on_spin_resolved, and returns the camera to the main screen.
    /// </summary>
    private void on_dismiss_coin_wall_clicked_reciever(DialogBase dialog)
    {
        dialog.on_hidden_event -= on_dismiss_coin_wall_clicked_reciever;
        DefaultCallbackRegistry.Instance.unregister_callback("DozerFull.OnPurchaseCoinWall");
        MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_to_main_screen();
    }

    /// <summary>
    /// Final step of every spin path: payout, plain loss and lost double-or-nothing. It clears the
    /// displayed winnings, then either starts a free-spins sequence or zooms out and chooses the
    /// next prompt.
    /// </summary>
    private void on_spin_resolved()
    {
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();
        m_reward_displayed_primary_currency.set_value(0);
        m_reward_displayed_premium_currency.set_value(0);

        if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.HasFreeSpins)
        {
            // The earned free spins are consumed here and turned into a five-spin auto sequence.
            // It runs behind the lever UI, with hardware back blocked while the flag is set.
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.use_free_spins();
            m_free_spins.set_value(5);
            m_is_free_spins_sequence_active.set_value(true);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.display_bonus_letters();
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_fireworks(m_firework_duration);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge,
                                                                                SlotMachineLightsType.Idle);
            show_ui();
            StartCoroutine(on_auto_spin_free_spins_coroutine(m_free_spins_started_wait));
        }
        else
        {
            // Reaching here with the flag still set means a free-spins sequence just ended, so the
            // jackpot letters return.
            if (m_is_free_spins_sequence_active.get_value())
            {
                MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.display_jackpot_letters();
            }

            m_is_free_spins_sequence_active.set_value(false);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.Idle);
            MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_zoom_out(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.CameraZoomOutType);

            // Checked before the spin count, so a full field blocks further play even when spins
            // remain.
            if (MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count >= m_too_many_items_threshold)
            {
                DefaultCallbackRegistry.Instance.register_callback("DozerFull.OnPurchaseCoinWall", on_purchase_coin_wall_clicked_reciever);
                m_dozer_full_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_too_many_items_dialog_resource_id);
                m_dozer_full_dialog.GetComponent<DialogBase>().on_hidden_event += on_dismiss_coin_wall_clicked_reciever;
            }
            else if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0)
            {
                show_ui();
            }
            else
            {
                // With no spins left, the keep-spinning offer appears after a delay.
                GameHelper.wait_to_call(this, () => { show_keep_spinning_dialog(); }, m_keep_spinning_delay);
            }
        }
    }

    /// <summary>
    /// Opens the offer, creates the resource bar under the UI camera and shows the lever. Pulling
    /// it with zero spins makes on_lever_pulled buy a spin.
    /// </summary>
    private void show_keep_spinning_dialog()
    {
        m_keep_spinning_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_keep_spinning_dialog_resource_id);
        m_resource_bar = MonoBehaviourSingleton<ResourceManager>.Instance.create(m_resource_bar_resource_id, UICamera.mainCamera.transform, true).GetComponent<ResourceBar>();
        show_ui();
    }

    /// <summary>
    /// Starts one free spin, then decrements the counter. The result arrives through
    /// on_spin_finished_listener, whose free_spins_result_coroutine schedules the next call while
    /// spins remain. Starting from 5, the fifth call reaches 0, hides the lever and reports the
    /// final result.
    /// </summary>
    private IEnumerator on_auto_spin_free_spins_coroutine(float delay = 0.0f)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();
        MonoBehaviourSingleton<JackpotSlotMachine>.Instance.spin_free_spins_sequence();
        m_free_spins.set_value(m_free_spins.get_value() - 1);

        if (m_free_spins.get_value() == 0)
        {
            hide_ui();
            if (on_spin_bonus_final_result != null)
            {
                on_spin_bonus_final_result(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency);
            }
        }
    }

    /// <summary>
    /// Collects coin rewards and item winnings into one list, plays the celebration and waits for
    /// the reward effect and a delay. It then ends double-or-nothing if active and resolves the
    /// spin.
    /// </summary>
    private IEnumerator on_reward_payout_coroutine()
    {
        int premium_amount = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPremiumCurrency;
        int primary_amount = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency;

        List<ItemCollectableID> rewards_to_collect = new List<ItemCollectableID>();

        // Coin objects are generated only when some currency was won.
        if (primary_amount > 0 || premium_amount > 0)
        {
            List<ItemCollectableID> coin_drops = MonoBehaviourSingleton<JackpotEffect>.Instance.generate_reward_objects(premium_amount, primary_amount);
            rewards_to_collect.AddRange(coin_drops);
        }

        if(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsItems.Count > 0)
        {
            rewards_to_collect.AddRange(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsItems);
            // Cleared after copying, so the same items cannot be paid out twice.
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsItems.Clear();
        }

        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotWinning);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_fireworks(m_firework_duration);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge,
                                                                            SlotMachineLightsType.Idle);

        // Blocks until the reward effect coroutine finishes collecting the listed rewards.
        yield return StartCoroutine(MonoBehaviourSingleton<JackpotEffect>.Instance.slot_machine_reward_coroutine(rewards_to_collect));

        yield return new WaitForSeconds(m_payout_resolved_delay);

        if (m_is_double_or_nothing_active.get_value())
        {
            m_is_double_or_nothing_active.set_value(false);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.transition_out_double_or_nothing();
        }

        on_spin_resolved();
    }

    /// <summary>
    /// Classifies the winnings, checks whether the raw winnings differ from what is displayed,
    /// optionally syncs the display, and lights at most one win-rank entry.
    /// </summary>
    private void update_currency_winnings(bool update_display_values)
    {
        int primary_currency_amount = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency;
        int premium_currency_amount = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPremiumCurrency;

        // For example, primary 100 and premium 0 gives Primary. Both positive gives Both. Both
        // zero gives Premium.
        if(primary_currency_amount > 0 && premium_currency_amount > 0)
        {
            m_currency_winnings_type_named_value.set_value((int)CurrencyWinningsType.Both);
        }
        else if(primary_currency_amount > 0)
        {
            m_currency_winnings_type_named_value.set_value((int)CurrencyWinningsType.Primary);
        }
        else
        {
            m_currency_winnings_type_named_value.set_value((int)CurrencyWinningsType.Premium);
        }

        // Computed before any display update, so it compares against the previously shown values.
        // A zero-winnings spin after on_spin_resolved zeroed the display gives false and turns
        // every rank off.
        bool raw_values_updated = primary_currency_amount != m_reward_displayed_primary_currency.get_value() || premium_currency_amount != m_reward_displayed_premium_currency.get_value();

        if (update_display_values)
        {
            update_currency_display_values();
        }

        bool rank_found = false;
        // Example: thresholds 10, 50, 200 with a total of 75. Index 2 fails and is turned off,
        // index 1 matches and is turned on, and index 0 is turned off because a rank was already
        // found.
        for (int i = m_slot_win_ux.Length - 1; i >= 0; --i)
        {
            if (rank_found || !raw_values_updated)
            {
                m_slot_win_ux[i].IsActive = false;
            }
            else if (primary_currency_amount + premium_currency_amount >= m_slot_win_ux[i].ItemThreshold)
            {
                m_slot_win_ux[i].IsActive = true;
                rank_found = true;
            }
            else
            {
                m_slot_win_ux[i].IsActive = false;
            }
        }
    }

    private void update_currency_display_values()
    {
        m_reward_displayed_primary_currency.set_value(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency);
        m_reward_displayed_premium_currency.set_value(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPremiumCurrency);
    }

    private IEnumerator free_spins_result_coroutine()
    {
        // Any active rank from update_currency_winnings means this free-spin result shows a win
        // popup.
        bool has_slot_win_ux = m_slot_win_ux.FirstOrDefault(x => x.IsActive) != null;

        if (has_slot_win_ux)
        {
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_fireworks(m_firework_duration);
            m_win_popup = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_win_popup_resource_id);
            // During free spins the display is not updated when the spin finishes. It is updated
            // here, after the popup opens.
            GameHelper.wait_to_call(this, update_currency_display_values, m_win_popup_counting_delay);
            yield return new WaitForSeconds(m_win_popup_duration);

            // The popup slides out by playing its position tween in reverse before the dialog
            // closes.
            TweenPosition tween = m_win_popup.GetComponentInChildren<TweenPosition>();
            tween.PlayReverse();
            yield return new WaitForSeconds(m_win_popup_dismiss_delay);
            MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_win_popup);
        }

        // Schedules the next auto spin while spins remain. When the counter is zero, nothing
        // further is scheduled here.
        if (m_free_spins > 0)
        {
            StartCoroutine(on_auto_spin_free_spins_coroutine(m_free_spins_loss_wait));
        }
    }

    /// <summary>
    /// Highlights winning reels. Three matching icons highlight every reel and play the win effect;
    /// otherwise only FreeSpins or GameCircus icons are highlighted. Any FreeSpins icon then fills
    /// the meter for a partial match, or only pulses it for a full match.
    /// </summary>
    private IEnumerator winning_icon_sequence_coroutine()
    {
        // Indexes 0 to 2 of FinalIcons are read, so this follows three reels.
        bool[] is_winning_icon = new bool[3];
        JackpotSlotMachineIconType[] icons = MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FinalIcons;
        bool has_free_spins_icons = false;
        bool has_full_matching_icons = false;

        if (icons[0] == icons[1] && icons[0] == icons[2])
        {
            is_winning_icon[0] = true;
            is_winning_icon[1] = true;
            is_winning_icon[2] = true;
            has_full_matching_icons = true;
        }
        else
        {
            for (int i = 0; i < icons.Length; ++i)
            {
                if (icons[i] == JackpotSlotMachineIconType.FreeSpins || icons[i] == JackpotSlotMachineIconType.GameCircus)
                {
                    is_winning_icon[i] = true;
                }
            }
        }

        for (int i = 0; i < is_winning_icon.Length; ++i)
        {
            if (is_winning_icon[i])
            {
                MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_reel_effect(i);
            }
        }
        
        // The extra wait applies only to a full match, before the common glow wait.
        if (has_full_matching_icons)
        {
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_reel_win_effect();
            yield return new WaitForSeconds(m_winning_icon_effect_wait);
        }

        yield return new WaitForSeconds(m_winning_icon_glow_wait);

        for (int i = 0; i < icons.Length; ++i)
        {
            if (icons[i] == JackpotSlotMachineIconType.FreeSpins)
            {
                has_free_spins_icons = true;
                break;
            }
        }

        if (has_free_spins_icons)
        {
            if (!has_full_matching_icons)
            {
                yield return StartCoroutine(free_spin_fill_coroutine(true));
            }
            else
            {
                MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.pulse_free_spin_icon(m_free_spins_fill_duration);
            }
        }
    }

    /// <summary>
    /// Animates the free-spins meter from the previous points ratio to the current percent, shaped
    /// by the curve. Example: previous 3 of max 10 gives 0.3; with a target of 0.5 and a linear
    /// curve, halfway through shows 0.4.
    /// </summary>
    private IEnumerator free_spin_fill_coroutine(bool play_icon_effects)
    {
        if(play_icon_effects)
        {
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_free_spin_icon_effect(m_free_spins_effect_duration);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.pulse_free_spin_icon(m_free_spins_fill_duration);
        }
        

        float time_start = Time.time;

        // If the duration is zero or less, the loop is skipped and only the final set below runs.
        while (Time.time - time_start < m_free_spins_fill_duration)
        {
            // Clamped so a late frame cannot push t past 1.
            float t = Mathf.Min(1.0f, (Time.time - time_start) / m_free_spins_fill_duration);
            float lerp_t = m_free_spins_fill_curve.Evaluate(t);

            // The float casts avoid integer division. With ints, 3 / 10 would give 0.
            float free_spins_value = Mathf.Lerp((float)MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FreeSpinsPointsPrevious / (float)MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FreeSpinsPointsMax,
                                                MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FreeSpinsPercentComplete,
                                                lerp_t);

            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.set_free_spins_value(free_spins_value);

            // One meter update per frame.
            yield return new WaitForEndOfFrame();
        }

        // Sets the exact target value, because the loop can exit before t reaches 1.
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.set_free_spins_value(MonoBehaviourSingleton<JackpotSlotMachine>.Instance.FreeSpinsPercentComplete);
    }

    private void on_spin_finished_listener()
    {
        StartCoroutine(on_spin_finished_listener_coroutine());
    }

    /// <summary>
    /// Runs when the machine animation reports the end of a spin. Outside a free-spins sequence the
    /// display updates at once; inside one, the win popup updates it later.
    /// </summary>
    private IEnumerator on_spin_finished_listener_coroutine()
    {
        update_currency_winnings(!m_is_free_spins_sequence_active.get_value());
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_lights();
        
        yield return StartCoroutine(winning_icon_sequence_coroutine());

        // The result coroutine runs alongside this one, not awaited. With spins left, this
        // coroutine stops and the result coroutine starts the next auto spin. On the last spin the
        // meter refills, then execution falls through to the payout logic.
        if (m_is_free_spins_sequence_active.get_value())
        {            
            StartCoroutine(free_spins_result_coroutine());

            if (m_free_spins <= 0)
            {
                yield return StartCoroutine(free_spin_fill_coroutine(false));
            }
            else
            {
                yield break;
            }
        }
        else
        {
            if (on_spin_finished_event != null)
            {
                on_spin_finished_event();
            }
        }

        // Currency winnings outside a free-spins sequence lead to the double-or-nothing offer.
        // Item-only winnings and final free-spin winnings go straight to payout. No winnings
        // resolve with the letdown sound.
        if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.HasWinnings)
        {
            if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.HasCurrencyWinnings && !m_is_free_spins_sequence_active.get_value())
            {
                yield return new WaitForSeconds(m_double_or_nothing_dialog_delay);
                MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();
                m_double_or_nothing_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_double_or_nothing_resource_id);
            }
            else
            {
                StartCoroutine(on_reward_payout_coroutine());
            }
        }
        else
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotSlotLetdown);
            on_spin_resolved();
        }
    }

    private void on_spin_double_or_nothing_finished_listener(bool won)
    {
        StartCoroutine(on_spin_double_or_nothing_finished_coroutine(won));
    }

    /// <summary>
    /// A win doubles both currencies, for example 150 primary becomes 300, then refreshes the
    /// display and ranks. A loss zeroes the raw and displayed values. After the result duration the
    /// dialog closes, and any remaining winnings are paid out.
    /// </summary>
    private IEnumerator on_spin_double_or_nothing_finished_coroutine(bool won)
    {
        if (won)
        {            
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPremiumCurrency *= 2;
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency *= 2;

            update_currency_winnings(true);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge,
                                                                                SlotMachineLightsType.Idle);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_reel_win_effect();
            yield return new WaitForSeconds(m_winning_icon_effect_wait);
        }
        else
        {
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPremiumCurrency = 0;
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.WinningsPrimaryCurrency = 0;
            m_reward_displayed_primary_currency.set_value(0);
            m_reward_displayed_premium_currency.set_value(0);
        }

        yield return new WaitForSeconds(m_double_or_nothing_result_duration);
        MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_double_or_nothing_dialog);

        if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.HasWinnings)
        {
            // Payout ends double-or-nothing itself, in on_reward_payout_coroutine.
            StartCoroutine(on_reward_payout_coroutine());
        }
        else
        {
            // With nothing to pay, double-or-nothing is ended here before resolving.
            m_is_double_or_nothing_active.set_value(false);
            MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.transition_out_double_or_nothing();
            on_spin_resolved();
        }
    }

    /// <summary>
    /// The camera reached the machine: the lever is shown and touch input is accepted.
    /// </summary>
    private void on_main_screen_to_slot_machine_listener()
    {
        show_ui();
        m_can_pull_lever = true;
    }

    /// <summary>
    /// Removes what init added, when the machine shuts down.
    /// </summary>
    public void shutdown()
    {
        JackpotCameraAnimation.on_main_screen_to_slot_machine_event -= on_main_screen_to_slot_machine_listener;
        JackpotCameraAnimation.on_slot_machine_to_main_screen_event -= on_slot_machine_to_main_screen_listener;
        JackpotMachineAnimation.on_spin_finished_event -= on_spin_finished_listener;
        JackpotMachineAnimation.on_spin_double_or_nothing_finished_event -= on_spin_double_or_nothing_finished_listener;
        InputManager.OnTouchResultEvent -= on_touched_event_listener;
    }

    /// <summary>
    /// Order matters: hide_ui uses the Lever property while the HUD is still loaded, and unload_ui
    /// then clears m_lever.
    /// </summary>
    public void close_ui()
    {
        hide_ui();
        m_can_pull_lever = false;
        unload_ui();
    }

    private void on_slot_machine_to_main_screen_listener()
    {
        close_ui();
    }

    /// <summary>
    /// Dereferences m_lever, so the HUD must be loaded. close_ui guarantees this by calling hide_ui
    /// first. After this, the next Lever access reloads the prefab.
    /// </summary>
    private void unload_ui()
    {
        m_lever.on_lever_visible_event -= on_lever_visible_listener;
        m_lever = null;
        m_lever_button = null;

        ResourceLoader loader = ResourceLoader.get_loader_from_id(m_slot_machine_hud_resource_id);
        loader.unload();
    }

    /// <summary>
    /// Handles the drag-down lever gesture using the first touch only. Began records the origin if
    /// the touch is on the lever button. Later move phases update the drag and rotation, or treat
    /// leaving the button as a release. Ended spins only if the drag exceeds 0.15.
    /// </summary>
    private void on_touched_event_listener(List<TouchResult> touch_results)
    {        
        if (!m_can_pull_lever || MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.IsAnimating)
        {
            return;
        }

        if (touch_results[0].Phase == TouchPhase.Began)
        {
            m_down_button = touch_results[0].TouchedObject;

            // A touch that starts elsewhere leaves m_down_button set to another object, so the
            // later phases of that touch are ignored.
            if(m_down_button != m_lever_button)
            {
                return;
            }

            m_touch_start_position = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;
        }
        else if (touch_results[0].Phase == TouchPhase.Ended)
        {
            // Releasing after a drag of 0.15 or less only resets the lever, with no spin.
            if (m_down_button == m_lever_button)
            {
                bool initiate_spin = m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER;

                if (initiate_spin)
                {
                    on_lever_pulled();
                }

                reset_lever(initiate_spin);
            }
        }
        else
        {
            if (m_down_button != m_lever_button)
            {
                return;
            }

            // A finger sliding off the lever button counts as a release, evaluated with the drag
            // measured so far.
            if (touch_results[0].TouchedObject != m_down_button)
            {
                bool initiate_spin = m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER;

                if (initiate_spin)
                {
                    on_lever_pulled();
                }

                reset_lever(initiate_spin);
                return;
            }
            
            // Positive when the current y is below the drag origin.
            m_touch_delta_position = m_touch_start_position - NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;

            // At or above the origin, the origin follows the finger, so moving up never builds a
            // negative drag.
            if (m_touch_delta_position <= 0.0f)
            {
                m_touch_start_position = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;
            }

            // For example, a delta of 0.15 gives a rotation of 0.5.
            Lever.set_lever_rotation(m_touch_delta_position / PERCENT_DRAG_TO_ROTATE_LEVER);
        }
    }

    /// <summary>
    /// With spins left, the machine spins. Without spins, the lever buys one spin for 1 premium
    /// currency: it closes the keep-spinning dialog, schedules the resource bar's removal, then
    /// either charges, adds a spin and spins, or opens the not-enough dialog.
    /// </summary>
    private void on_lever_pulled()
    {
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.LeverPulled);
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();

        if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0)
        {
            MonoBehaviourSingleton<JackpotSlotMachine>.Instance.spin();
        }
        else
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(m_keep_spinning_dialog);

            if (m_resource_bar != null)
            {
                GameHelper.wait_to_call(this, () => { m_resource_bar.dismiss(); }, m_resource_bar_hide_delay);
            }

            if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, 1))
            {
                MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, 1, PlayerResourceChangeType.MiniGameConsumable, null, "KeepSpinning");
                MonoBehaviourSingleton<JackpotSlotMachine>.Instance.add_spins(1);
                MonoBehaviourSingleton<JackpotSlotMachine>.Instance.spin();
            }
            else
            {
                MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium,
                                                                                                                "KeepSpinning",
                                                                                                                1,
                                                                                                                m_resource_bar != null);
                // Subscribed after the dialog opens. The listener removes itself when the dialog
                // is dismissed.
                NotEnoughCurrencyDialogManager.on_not_enough_currency_dialog_dismissed_event += on_not_enough_currency_dialog_dismissed_listener;
            }
        }
    }

    /// <summary>
    /// When has_left_caller is true, the camera returns to the main screen. Otherwise the lever is
    /// shown if spins are now available, or the keep-spinning offer opens again.
    /// </summary>
    private void on_not_enough_currency_dialog_dismissed_listener(string dialog_id, NotEnoughCurrencyDialogManager.CurrencyType currency, NotEnoughCurrencyDialogManager.ButtonType button, ShopProductType product_type, bool has_left_caller)
    {
        if (has_left_caller)
        {
            MonoBehaviourSingleton<JackpotCameraAnimation>.Instance.play_slot_machine_to_main_screen();
        }
        else if (MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0)
        {
            show_ui();
        }
        else
        {
            show_keep_spinning_dialog();
        }

        NotEnoughCurrencyDialogManager.on_not_enough_currency_dialog_dismissed_event -= on_not_enough_currency_dialog_dismissed_listener;
    }

    /// <summary>
    /// Resets the lever animation and clears the touch tracking, so the next gesture starts from
    /// zero. Going through the Lever property loads the HUD if needed.
    /// </summary>
    public void reset_lever(bool initiated_spin)
    {
        Lever.reset_lever_animation(initiated_spin);
        m_down_button = null;
        m_touch_start_position = 0;
        m_touch_delta_position = 0;
    }

    /// <summary>
    /// When the lever appears while the current machine's autodrop is on, the hardware back action
    /// runs one second later. That leaves the machine unless its own checks block it.
    /// </summary>
    private void on_lever_visible_listener(bool showing_lever)
    {
        if (showing_lever && MachineProxy.CurrentMachine.IsAutodropOn)
        {
            GameHelper.wait_to_call(this, on_hardware_back_button_pressed, 1.0f);
        }
    }

    private void Awake()
    {
        // Assign this component to the singleton instance.
        MonoBehaviourSingleton<JackpotSlotMachineUI>.Instance = this;
    }
}
