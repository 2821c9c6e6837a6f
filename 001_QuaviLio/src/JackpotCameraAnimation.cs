using System;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class JackpotCameraAnimation : MonoBehaviourSingleton<JackpotCameraAnimation>
{
    #region custom types
    [Serializable]
    private class SlotMachineZoomInAnimationData
    {
        public AnimationClip Clip;
        public SlotMachineZoomInType ZoomType = SlotMachineZoomInType.Default;
    }

    [Serializable]
    private class SlotMachineZoomOutAnimationData
    {
        public AnimationClip Clip;
        public SlotMachineZoomOutType ZoomType = SlotMachineZoomOutType.Default;
    }
    #endregion

    #region statics
    public static event Action on_main_screen_to_slot_machine_event;
    public static event Action on_slot_machine_to_main_screen_event;
    public static event Action on_slot_machine_to_main_screen_finished_event;
    #endregion

    #region properties
    public bool IsViewingSlotMachine { get; private set; }
    public bool IsAnimating { get; private set; }
    #endregion

    #region unity methods
    private void Awake()
    {
        Instance = this;
        m_animation = GetComponentInChildren<Animation>();
    }
    #endregion

    #region methods
    /// <summary>
    /// Ignored while any camera clip plays. IsAnimating is cleared only by the animation-event
    /// receivers below, so each zoom clip must carry one.
    /// </summary>
    public void play_slot_machine_zoom_in(SlotMachineZoomInType zoom_in_type)
    {
        if (IsAnimating)
            return;

        // The first entry whose ZoomType matches is used. If no entry matches, nothing plays and
        // IsAnimating stays false.
        SlotMachineZoomInAnimationData data = m_slot_machine_zoom_in_data.FirstOrDefault(x => x.ZoomType == zoom_in_type);

        if (data == null)
            return;

        IsAnimating = true;

        // Only the matching clip's state gets its speed changed, so the zoom keeps pace with the
        // current slot spin speed.
        foreach (AnimationState anim_state in m_animation)
        {
            if (anim_state.name == data.Clip.name)
            {
                anim_state.speed = MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.SlotSpinSpeed;
            }
        }

        // Play is keyed by clip name, so the clip must also be added to this Animation component,
        // not just referenced here.
        m_animation.Play(data.Clip.name);
    }

    /// <summary>
    /// Mirror of the zoom-in path. Zoom-out clips must also end in an event that calls
    /// on_slot_machine_zoom_out_receiver.
    /// </summary>
    public void play_slot_machine_zoom_out(SlotMachineZoomOutType zoom_out_type)
    {
        if (IsAnimating)
            return;

        SlotMachineZoomOutAnimationData data = m_slot_machine_zoom_out_data.FirstOrDefault(x => x.ZoomType == zoom_out_type);

        if (data == null)
            return;

        IsAnimating = true;

        foreach (AnimationState anim_state in m_animation)
        {
            if (anim_state.name == data.Clip.name)
            {
                anim_state.speed = MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.SlotSpinSpeed;
            }
        }

        m_animation.Play(data.Clip.name);
    }

    /// <summary>
    /// While the jackpot show runs, only camera-only moves are allowed, because the show itself
    /// hides and restores the UI.
    /// </summary>
    public void play_main_screen_to_slot_machine(bool camera_movement_only = false)
    {
        if (!MonoBehaviourSingleton<JackpotEffect>.Instance.IsJackpotEffectActive || camera_movement_only)
            StartCoroutine(play_main_screen_to_slot_machine_coroutine(camera_movement_only));
    }

    /// <summary>
    /// The state checks run after the shake wait, because viewing, pause or animating state can
    /// change while waiting.
    /// </summary>
    private System.Collections.IEnumerator play_main_screen_to_slot_machine_coroutine(bool camera_movement_only = false)
    {
        // Need to wait until the app stops shaking
        yield return new WaitUntil(() => { return !MonoBehaviourSingleton<ShakeSystem>.Instance.IsShaking; });

        // Already viewing the slot machine
        if (IsViewingSlotMachine)
            yield break;

        // Machine is paused, do not proceed
        if (MachineProxy.CurrentMachine.IsPaused)
            yield break;

        // Can't animate when already animating
        if (IsAnimating)
            yield break;

        // Lock Screen
        Menus.IsScreenLocked = true;

        // Play camera animation
        m_animation.Play(m_main_screen_to_slot_machine.name);

        // This is set after Play, but in the same frame, so no animation event can clear it first.
        IsAnimating = true;

        // Disable Rate Us pop up
        MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = false;

        // Camera Movement only, don't toggle anything else
        if (camera_movement_only)
            yield break;

        // Hide HUD
        MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();

        // Hide Tap here
        MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;

        // Enable flush surface
        MachineProxy.CurrentMachine.activate_flush_surface(true);

        // Play lights
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.MainToSlotMachine, SlotMachineLightsType.Idle);

        // Disable Shake
        MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;

        // Disable ad Banner
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();

        // Disable popups
        MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();

        // Broadcast
        if (on_main_screen_to_slot_machine_event != null)
            on_main_screen_to_slot_machine_event();
    }

    /// <summary>
    /// Works only from the settled slot-machine view. A call made mid-move is dropped, not queued.
    /// </summary>
    public void play_slot_machine_to_main_screen(bool camera_movement_only = false)
    {
        // Must be viewing slot machine
        if (!IsViewingSlotMachine)
            return;

        // Can't animate when already animating
        if (IsAnimating)
            return;

        // Play animation
        m_animation.Play(m_slot_machine_to_main_screen.name);
        // Tap-here, shake, the ad banner and the screen lock are restored only in
        // on_moved_to_main_screen_finished_receiver. That happens even for camera-only moves, so
        // the clip must fire that event.
        IsAnimating = true;

        // Enable Rate Us pop up
        MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;

        // Camera Movement only, don't toggle anything else
        if (camera_movement_only)
            return;

        // Show HUD
        MonoBehaviourSingleton<HUDManager>.Instance.show_hud();

        // Enable popups
        MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);

        // Disable flush surface
        MachineProxy.CurrentMachine.activate_flush_surface(false);

        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_fireworks();
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.stop_reel_effects();

        // Play Lights
        MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.SlotMachineToMain, SlotMachineLightsType.Idle);

        // Broadcast
        if (on_slot_machine_to_main_screen_event != null)
            on_slot_machine_to_main_screen_event();
    }

    /// <summary>
    /// Callback via animation fx
    /// </summary>
    public void on_slot_machine_zoom_in_receiver()
    {
        // Called by an animation event at the end of the zoom-in clip. Without it, every later
        // camera call is refused.
        IsAnimating = false;
    }
    
    /// <summary>
    /// Callback via animation fx
    /// </summary>
    public void on_slot_machine_zoom_out_receiver()
    {
        IsAnimating = false;
    }

    /// <summary>
    /// Callback via animation fx
    /// </summary>
    public void on_moved_to_slot_machine_finished_receiver()
    {
        // The view flag flips only when the move ends, so play_slot_machine_to_main_screen refuses
        // while the move is still in flight.
        IsViewingSlotMachine = true;
        IsAnimating = false;
    }

    /// <summary>
    /// Callback via animation fx
    /// </summary>
    public void on_moved_to_main_screen_finished_receiver()
    {
        IsViewingSlotMachine = false;
        IsAnimating = false;

        // These are restored here rather than when the move starts, so shaking and ads stay off
        // until the camera is back.
        MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = false;
        MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(true);

        if (on_slot_machine_to_main_screen_finished_event != null)
            on_slot_machine_to_main_screen_finished_event();

        // Unlocked last, after listeners of the finished event have run, so input cannot reach the
        // menus while they react.
        Menus.IsScreenLocked = false;
    }
    #endregion

    #region members
    [SerializeField]
    private SlotMachineZoomInAnimationData[] m_slot_machine_zoom_in_data;
    [SerializeField]
    private SlotMachineZoomOutAnimationData[] m_slot_machine_zoom_out_data;
    [SerializeField]
    private AnimationClip m_main_screen_to_slot_machine;        // Animation that handles the camera movement from main screen to slot machine screen
    [SerializeField]
    private AnimationClip m_slot_machine_to_main_screen;        // Animation that handles the camera movement from slot machine screen to main screen

    private Animation m_animation;
    #endregion
}
