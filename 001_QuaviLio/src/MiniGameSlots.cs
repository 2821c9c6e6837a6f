/*
 * Runs a slot-machine mini-game over the paused coin machine. enable_game fades in a backdrop and
 * shows a lever HUD, and a lever drag (or autodrop when the lever appears) calls initiate_game,
 * which spends one spin and picks the result. Coroutines reset the lights, start the reels in
 * turn, stop them in turn and flash. Each reel's stop callback calls end_game once no reel is
 * spinning. end_game pays or queues the reward, saves, and then re-shows the lever, opens a spin
 * purchase dialog or hides. m_are_reels_spinning and IsCameraTweeningOut gate input and hiding,
 * and the spin count and both reward queues persist through SaveSystemHelper.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniGameSlots : MiniGame
{
	// EVENTS
	public static event System.Action on_reels_start_spinning_event;	
	/// <summary>
	/// Raised from end_game with the tag "SpinResult", the reward name, an empty string and the
	/// amount read at level 0 of that reward.
	/// </summary>
	public static event System.Action<string, string, string, int> on_slots_payout_event;
	/// <summary>
	/// Raised after the purchase dialog has opened and its hidden listener is attached.
	/// </summary>
	public static event System.Action on_spin_purchase_dialog_shown_event;

	/* -------- Properties ---------------*/

    public bool IsCameraTweeningOut
    {
        // Set true by hide_game_internal and cleared by camera_movement_complete, which acts only
        // while it is true. While it is set, touch input is ignored.
        get;
        private set;
    }

    /// <summary>
    /// ALL is set when a finger lands on the lever. EVEN and ODD alternate during the win flash,
    /// and NONE is the resting state.
    /// </summary>
    private enum LightStatusValue
    {
        NONE = 0,
        ODD,
        EVEN,
        ALL
    }
    /// <summary>
    /// Handle created in init on the root NamedValueRegistry under "LightStatus", so the light
    /// state is held in the registry rather than in a plain field. It must not be used before init
    /// runs.
    /// </summary>
    private NamedValueInt m_light_status_svalue;
    private LightStatusValue LightStatus
    {
        set { m_light_status_svalue.set_value((int)value); }
        get { return (LightStatusValue)m_light_status_svalue.get_value(); }
    }


    /* -------------- Serialized Data ---------*/

    // These are objects to control
    [SerializeField] private GameObject m_slots_camera;
    [SerializeField] private GameObject m_camera_tween_controller;    
    /// <summary>
    /// Indexed in step with REEL_STOP_SOUNDS and LIGHTS_REEL_STOP_ANIMATION, which have three
    /// entries each, and start_spinning compares results 0 to 2. Three reels are therefore
    /// expected.
    /// </summary>
    [SerializeField] private Reel[] m_reels;
    /// <summary>
    /// Optional per reel. Entries are checked with is_index_valid before use, so a shorter array
    /// just skips effects for the later reels.
    /// </summary>
    [SerializeField] private GameObject[] m_reel_spin_effect;
    [SerializeField] private GameObject[] m_reel_stop_effect;
    [SerializeField] private GameObject m_dark_plane;
	[SerializeField] private GameObject m_gradient_ramp;
    [SerializeField] private GameObject m_visual_blocker;

    // These are Animations
    [SerializeField] private Animation m_light_animation;
    [SerializeField] private Animation m_initiate_game_animation;
    [SerializeField] private ParticleSystem m_initiate_game_particles;
    /// <summary>
    /// Played forward when a spin starts and in reverse when it ends.
    /// </summary>
    private const string INITIATE_GAME_ANIMATION_CLIP_NAME = "SlotSpinTransition";
    /// <summary>
    /// Played forward after a delay in enable_game and in reverse in hide_game_internal.
    /// </summary>
    private const string DISPLAY_GAME_ANIMATION_CLIP_NAME = "SlotTreeTransition";
    private const string LIGHTS_IDLE_ANIMATION = "idleLightTrace_Reels";
    private const string LIGHTS_REEL_SPIN_START = "Lights_3ReelsSpin";
    /// <summary>
    /// Index i is played after reel i stops, so each step names how many reels are still spinning.
    /// </summary>
    private readonly string[] LIGHTS_REEL_STOP_ANIMATION = new string[] { "Lights_2ReelsSpin", "Lights_1ReelsSpin", "Lights_0ReelsSpin" };
    private const string LIGHTS_REEL_FLASH = "AllCasinoLightsOn";
    private const string LIGHTS_RESET = "Lights_reset";

    // These are timings
    [SerializeField] private float m_total_spin_time = 7.0f;  // How long before the machine shuts down
    /// <summary>
    /// Reel i starts once i times this value has passed. With 0.5 and three reels they start at 0,
    /// 0.5 and 1.0 seconds.
    /// </summary>
    [SerializeField] private float m_time_between_reel_startups = 0.5f;
    /// <summary>
    /// Wait after the first reel begins spinning down, before the second one.
    /// </summary>
    [SerializeField] private float m_time_between_reel_shutdowns = 1.0f;
    /// <summary>
    /// Wait after the second reel begins spinning down, before the last one.
    /// </summary>
    [SerializeField] private float m_time_before_last_reel_shutdown = 1.5f;
    [SerializeField] private float m_time_before_play_lever_up_sound = 0.75f;
    [SerializeField] private float m_visual_blocker_hide_game_delay = 1.65f;
    [SerializeField] private float m_display_game_animation_show_delay = 1.3f;

    // These are values
    [SerializeField] private int m_number_of_light_changes = 4;
    [SerializeField] private float m_time_between_light_changes = 0.5f;
    [SerializeField] private float m_time_between_reward_drops = 1.0f;
	[SerializeField] private float m_time_before_rewards = 2.0f;
    [SerializeField] private float m_time_before_flash_animation = 1.0f;
    [SerializeField] private float m_dark_plane_time_to_fade_in_out = 0.5f;
    [SerializeField] private float m_gradient_time_to_fade_in_out = 2.0f;
    [SerializeField] private float m_show_hud_delay = 1.25f;
    /// <summary>
    /// Normalized screen height that a lever drag has to exceed to start a spin. Smaller drags snap
    /// the lever back.
    /// </summary>
    private const float MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER = 0.15f;
    /// <summary>
    /// Drag distance that maps to a full lever rotation. A 0.15 drag gives 0.15 / 0.3 = 0.5.
    /// </summary>
    private const float PERCENT_DRAG_TO_ROTATE_LEVER = 0.3f;

    // These are Resources
    [SerializeField] private ResourceID m_purchase_spins_dialog_resource_id;

    // These are Sounds
    private readonly Sound.SoundFX[] REEL_STOP_SOUNDS = new Sound.SoundFX[] { Sound.SoundFX.CasinoSlotReelStop1, Sound.SoundFX.CasinoSlotReelStop2, Sound.SoundFX.CasinoSlotReelStop3 };

        
    /* ---------- Protected Members -------------*/
    private Lever m_lever;
    private GameObject m_lever_button;
    private MiniGameSlotsHUD m_slots_hud;
    private GameObject m_down_button;
    /// <summary>
    /// Normalized y where the lever drag is measured from. It moves along with the finger whenever
    /// the drag goes the other way.
    /// </summary>
    private float m_touch_start_position;
    private float m_touch_delta_position;
    /// <summary>
    /// Name of the reward the current spin will land on. Null or empty means a losing spin.
    /// </summary>
    private string m_winning_reward = string.Empty;
    /// <summary>
    /// True from initiate_game until end_game. It blocks touches and makes hide_game do nothing
    /// mid-spin.
    /// </summary>
    private bool m_are_reels_spinning;
    /// <summary>
    /// Rewards other than chips and coins wait here until process_wins_coroutine pays them out
    /// after a delay. The queue is saved so a payout survives a restart.
    /// </summary>
    private Queue<string> m_winning_reward_queue = new Queue<string>();

    /* ---------- Public Methods ------------*/
    public override void init()
    {
        base.init();

        // Creates the registry entry at NONE before anything reads LightStatus.
        m_light_status_svalue = NamedValueRegistry.Root.set_int("LightStatus", (int)LightStatusValue.NONE);

        // These subscriptions are removed in shutdown, so init and shutdown must be called in
        // pairs.
        InputManager.OnTouchResultEvent += on_touched_event_listener;
        MonoBehaviourSingleton<BonusSystem>.Instance.SlotsRewardAmounts.on_level_changed_event += on_crown_level_change_listener;

        // Force a random reward value for all the reels
        for (int reel_index = 0; reel_index < m_reels.Length; reel_index++)
        {
            // Each reel starts on a random reward index, so the idle reels differ between
            // sessions.
            int starting_reward_index = Random.Range(0, AvailableRewards.Count);
            // REEL_STOP_SOUNDS is indexed by reel, which limits this to three reels.
            m_reels[reel_index].init(this, starting_reward_index, REEL_STOP_SOUNDS[reel_index]);
            m_reels[reel_index].on_reel_stopped_event += single_reel_complete_listener;
        }

        // Need to set the tween out to start at the correct location
        TweenPosition tween_position = m_slots_camera.GetComponent<TweenPosition>();

        if (tween_position != null)
        {
            // The camera tween starts from wherever the main camera is at init time.
            tween_position.from = Camera.main.transform.position;
        }

        // start off the idle lighting
        if (m_light_animation != null)
        {
            m_light_animation.Play(LIGHTS_IDLE_ANIMATION);
        }

        if (m_dark_plane != null)
        {
            m_dark_plane.GetComponent<Renderer>().enabled = false;
        }
		m_gradient_ramp.GetComponent<Renderer>().enabled = false;
        IsCameraTweeningOut = false;
        // Loads the saved spin count and queues before process_wins_coroutine starts, so rewards
        // left from a previous session are paid.
        load_data();

        // Process wins
        StartCoroutine(process_wins_coroutine());
    }

    public override void shutdown()
    {
        InputManager.OnTouchResultEvent -= on_touched_event_listener;
        MonoBehaviourSingleton<BonusSystem>.Instance.SlotsRewardAmounts.on_level_changed_event -= on_crown_level_change_listener;

        // Only the HUD is released here. Spins and queues are written by save_data at their own
        // points, not here.
        unload();
    }

    private void unload()
    {
        ResourceLoader hud_loader = ResourceLoader.find_loader(m_hud_loader_name);

        // Unloads only a HUD that is actually cached, so calling this twice is harmless.
        if (hud_loader != null && hud_loader.CachedResource != null)
        {
            hud_loader.unload();
        }
    }

    protected override void load_data()
    {
        // Missing keys give 0 spins and empty queues.
        ConsumableCount = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsConsumable), 0);
        int reward_queue_count = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsRewardQueueCount), 0);

        for (int i = 0; i < reward_queue_count; i++)
        {
            // Items are stored at the base key plus a zero-padded index: "00", "01", and so on up
            // to count - 1. Entries past the saved count are never read.
            string reward_item = SaveSystemHelper.get_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsRewardQueueItem) + i.ToString("00"), string.Empty);

            // Empty entries are dropped, so the rebuilt queue can be shorter than the saved count.
            if (!string.IsNullOrEmpty(reward_item))
            {
                m_winning_reward_queue.Enqueue(reward_item);
            }
        }

        int forced_reward_queue_count = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsForcedRewardQueueCount), 0);

        for (int i = 0; i < forced_reward_queue_count; i++)
        {
            string reward_item = SaveSystemHelper.get_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsForcedRewardQueueItem) + i.ToString("00"), string.Empty);

            if (!string.IsNullOrEmpty(reward_item))
            {
                // Forced results are taken ahead of the random roll by initiate_game.
                m_forced_reward_result_queue.Enqueue(reward_item);
            }
        }        
    }

    protected override void save_data()
    {
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsConsumable), ConsumableCount);

        int reward_queue_count = 0;

        // Enumerating a Queue runs from front to back without dequeuing, so the saved order is the
        // payout order.
        foreach (string item in m_winning_reward_queue)
        {
            SaveSystemHelper.set_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsRewardQueueItem) + reward_queue_count.ToString("00"), item);
            reward_queue_count++;
        }

        // The count is written after the items, and load_data reads only that many. Leftover keys
        // from a longer earlier queue are ignored.
        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsRewardQueueCount), reward_queue_count);
        
        int forced_reward_queue_count = 0;

        foreach (string item in m_forced_reward_result_queue)
        {
            SaveSystemHelper.set_string(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsForcedRewardQueueItem) + forced_reward_queue_count.ToString("00"), item);
            forced_reward_queue_count++;
        }

        SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.MiniGameSlotsForcedRewardQueueCount), forced_reward_queue_count);
    }


    /* ------------ Base Methods ------------------ */
    public override void enable_game()
    {
        // With no spins left the game cannot open.
        if (ConsumableCount <= 0)
        {
            return;
        }

        // Need to check if we are already showing
        if (!IsGameShowing && Menus.CurrentScreen == ScreenType.Main)
        {
            IsGameShowing = true;
            // Paused under the "MiniGameSlots" tag. hide_game_internal unpauses with the same tag.
            MachineProxy.CurrentMachine.pause(true, false, "MiniGameSlots");
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
            MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = true;
            MonoBehaviourSingleton<DialogManager>.Instance.close_all_dialogs();
			
			StartCoroutine(animate_game_object_alpha_coroutine(m_gradient_ramp, 0.0f, 1.0f, m_gradient_time_to_fade_in_out));

			// Loads and wires the HUD if needed and shows the camera and lever before the HUD is
			// hidden.
			display_game();
            MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
            MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotMusicStart, 0f, 1f, false, false, 1f);

            if (m_visual_blocker != null)
            {
                m_visual_blocker.SetActive(false);
            }

            if (m_initiate_game_animation != null)
            {
                // Rewinds the display clip to its start at forward speed, because
                // hide_game_internal leaves it at its end with speed -1.
                AnimationState intiate_game_animation_state = m_initiate_game_animation[DISPLAY_GAME_ANIMATION_CLIP_NAME];
                intiate_game_animation_state.time = 0;
                intiate_game_animation_state.speed = 1;

                GameHelper.wait_to_call(this, () =>
                {
                    m_initiate_game_animation.Play(DISPLAY_GAME_ANIMATION_CLIP_NAME);
                }, m_display_game_animation_show_delay, false);
            }

            // Listen for a screen change game will end
            Menus.on_before_screen_change_event += on_before_screen_change_event_listener;
        }
    }

    protected override void display_game()
    {
        ResourceLoader hud_loader = ResourceLoader.find_loader(m_hud_loader_name);

        // The HUD is loaded and wired only when it isn't cached. After unload, the next call
        // reloads it and subscribes the new lever.
        if (hud_loader != null && hud_loader.CachedResource == null)
        {
            var hud_game_object = hud_loader.load();

            if (hud_game_object == null)
            {
                // A failed load returns before the camera or lever is touched.
                return;
            }

            m_lever = hud_game_object.GetComponentInChildren<Lever>();
            m_lever_button = m_lever.m_lever_button;
            m_lever.on_lever_visible_event += on_lever_visible_listener;

            m_slots_hud = hud_game_object.GetComponent<MiniGameSlotsHUD>();
            m_slots_hud.init(this);
        }

        m_slots_camera.SetActive(true);
        m_camera_tween_controller.SetActive(true);
        // Showing the lever raises on_lever_visible_event. Under autodrop,
        // on_lever_visible_listener then starts a spin straight away.
        m_lever.show_lever();
    }

    protected override void initiate_game()
    {
        if (ConsumableCount <= 0)
        {
            return;
        }

        // Set before anything else so touches and hide_game are blocked for the whole spin.
        m_are_reels_spinning = true;
        ConsumableCount--;

        bool success = false;

        // A forced result is used first. If its name can't be resolved, success becomes true, the
        // name is cleared and the normal roll below decides instead.
        if (m_forced_reward_result_queue.Count > 0)
        {
            m_winning_reward = m_forced_reward_result_queue.Dequeue();
            success = get_reward_by_name(m_winning_reward) == null;
        }

        if (success)
        {
            m_winning_reward = null;
        }

        // With an empty forced queue, m_winning_reward still holds the empty string end_game left
        // there, so the roll runs.
        if (string.IsNullOrEmpty(m_winning_reward) || success)
        {
            bool is_winner = MonoBehaviourSingleton<BonusSystem>.Instance.SlotsWinRate.get_random_chance(1.0f);

            // On a loss m_winning_reward stays empty, and start_spinning then builds a
            // non-matching result.
            if (is_winner)
            {
                m_winning_reward = determine_reward();
            }
        }

        start_spinning();
        StartCoroutine(animate_game_object_alpha_coroutine(m_dark_plane, 0.0f, 1.0f, m_dark_plane_time_to_fade_in_out));

        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotLeverDown, 0.0f, 1f, false, false, 1.0f);
        // The lever-up sound is scheduled with a delay so it follows the lever-down sound.
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotLeverUp, m_time_before_play_lever_up_sound, 1, false, false, 1.0f);

        if (m_initiate_game_particles != null)
        {
            m_initiate_game_particles.Play();
        }
    }

    protected override void end_game()
    {
        // Called by single_reel_complete_listener once every reel has stopped.
        MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop, false);		
		StartCoroutine(animate_game_object_alpha_coroutine(m_dark_plane, 1.0f, 0.0f, m_dark_plane_time_to_fade_in_out));

		if (!string.IsNullOrEmpty(m_winning_reward))
        {
            // Chip and coin rewards are granted and saved at once. Any other reward waits in the
            // queue until the game hides.
            if (m_winning_reward == "SlotChips")
            {
                // specifically, chip rewards 
                activate_reward("SlotChips");
                save_data();
            }
            else if(m_winning_reward == "CoinSlot")
            {
                activate_reward("CoinSlot");
                save_data();
            }
            else
            {
                m_winning_reward_queue.Enqueue(m_winning_reward);
            }

            // get_reward_by_name has to resolve this name, because the amount is read from its
            // Reward at level 0.
            int reward_amount = get_reward_by_name(m_winning_reward).Reward.get_reward_amount(0);
            m_slots_hud.play_reward_animation(m_winning_reward, reward_amount);

            if (on_slots_payout_event != null)
            {
                on_slots_payout_event("SpinResult", m_winning_reward, "", reward_amount);
            }

            // Cleared so the next initiate_game runs the roll unless a forced result is waiting.
            m_winning_reward = string.Empty;
        }

        // Saves the decremented spin count and any reward just queued.
        save_data();

        if (ConsumableCount <= 0)
        {
            // Under autodrop there is no purchase prompt, and the game just closes.
            if (MachineProxy.CurrentMachine.IsAutodropOn)
            {
                hide_game_internal();
            }
            else
            {
                // No more spins left, show the IAP dialog
                StartCoroutine(wait_to_show_spin_purchase_dialog(m_slots_hud.get_reward_animation_time()));
            }
        }        
        else
        {
            // Re-shows the lever. Under autodrop this chains straight into the next spin through
            // on_lever_visible_listener.
            display_game();
        }

        // Cleared only now, so hide_game and touches stay blocked until the result has been
        // handled.
        m_are_reels_spinning = false;

        if (m_initiate_game_animation != null)
        {
            // Set up the animation to play in reverse
            AnimationState intiate_game_animation_state = m_initiate_game_animation[INITIATE_GAME_ANIMATION_CLIP_NAME];
            // Starting at the clip's end with speed -1 plays the spin transition backwards.
            intiate_game_animation_state.time = intiate_game_animation_state.length;
            intiate_game_animation_state.speed = -1;

            m_initiate_game_animation.Play(INITIATE_GAME_ANIMATION_CLIP_NAME);
        }
    }

	private IEnumerator wait_to_show_spin_purchase_dialog(float time)
    {
        yield return new WaitForSeconds(time);
        var spin_purchase_gameobject = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_purchase_spins_dialog_resource_id, null);
        var spin_purchase_dialog = spin_purchase_gameobject.GetComponent<DialogBase>();
        // When the dialog closes, the listener either resumes or exits depending on whether spins
        // were bought.
        spin_purchase_dialog.on_hidden_event += on_spin_purchase_dialog_hidden_event_listener;

        if (on_spin_purchase_dialog_shown_event != null)
        {
            on_spin_purchase_dialog_shown_event();
        }
    }

    private void on_spin_purchase_dialog_hidden_event_listener(DialogBase obj)
    {
        // If the game was already hidden while the dialog was open, closing it does nothing.
        if (IsGameShowing)
        {
            if (ConsumableCount <= 0)
            {
                // We exit because the player did not make a purchase
                hide_game_internal();
            }
            else
            {
                display_game();
            }
        }
    }

    public override void hide_game()
    {
        // No need to restart the purchase dialog if the game is ended during it.
        if (!m_are_reels_spinning)
        {
            hide_game_internal();
        }
    }

    protected override void hide_game_internal()
    {
        // Give the animation back control to hide the block
        if (m_initiate_game_animation != null)
        {
            // Set up the animation to play in reverse
            AnimationState intiate_game_animation_state = m_initiate_game_animation[DISPLAY_GAME_ANIMATION_CLIP_NAME];
            intiate_game_animation_state.time = intiate_game_animation_state.length;
            intiate_game_animation_state.speed = -1;

            m_initiate_game_animation.Play(DISPLAY_GAME_ANIMATION_CLIP_NAME);
        }

        MachineProxy.CurrentMachine.pause(false, false, "MiniGameSlots");
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(true);
        MonoBehaviourSingleton<HUDManager>.Instance.TapHereHidden = false;

        m_lever.hide_lever();
        m_camera_tween_controller.SetActive(false);        
        MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);
        // The HUD comes back after m_show_hud_delay. The slot camera is switched off later in
        // camera_movement_complete.
        GameHelper.wait_to_call(this, MonoBehaviourSingleton<HUDManager>.Instance.show_hud, m_show_hud_delay, false);
        // Lets camera_movement_complete finish the teardown and blocks touches meanwhile.
        IsCameraTweeningOut = true;
        return_to_idle_animation();
        LightStatus = LightStatusValue.NONE;

        // Remove the screen change listener
        Menus.on_before_screen_change_event -= on_before_screen_change_event_listener;
		StartCoroutine(animate_game_object_alpha_coroutine(m_gradient_ramp, 1.0f, 0.0f, m_gradient_time_to_fade_in_out));

        // Process wins
        StartCoroutine(process_wins_coroutine());

        if (m_visual_blocker != null)
        {
            // The blocker is re-enabled after a delay so the reversed display clip plays first.
            GameHelper.wait_to_call(this, () => 
            { 
                m_visual_blocker.SetActive(true); 
            }, m_visual_blocker_hide_game_delay, false);
        }
    }

	/* ------------- Protected Methods --------------- */
    /// <summary>
    /// Process Wins Coroutine
    /// </summary>
    /// <returns></returns>
	private IEnumerator process_wins_coroutine()
    {
		// The delay lets the hide transition run before the first reward drops.
		yield return new WaitForSeconds(m_time_before_rewards);

        // One reward is paid per m_time_between_reward_drops. Each payout is saved at once, so
        // rewards already paid are not paid again after a restart.
        while(m_winning_reward_queue.Count > 0)
        {            
            string reward = m_winning_reward_queue.Dequeue();
            
            // Empty entries are skipped without a wait.
            if (!string.IsNullOrEmpty(reward))
            {
                activate_reward(reward);
                save_data();
                yield return new WaitForSeconds(m_time_between_reward_drops);
            }
        }
    }    
    
    /// <summary>
    /// Animate Game Object Alpha Coroutine
    /// </summary>
    /// <param name="fade_object"></param>
    /// <param name="start_alpha"></param>
    /// <param name="end_alpha"></param>
    /// <param name="total_time"></param>
    /// <returns></returns>
    private IEnumerator animate_game_object_alpha_coroutine (GameObject fade_object, float start_alpha, float end_alpha, float total_time)
    {
        if (fade_object == null)
        {
            yield break;
        }

	    // The renderer is enabled before fading, since init and earlier fade-outs leave it
	    // disabled.
	    fade_object.GetComponent<Renderer>().enabled = true;
	    Color plane_color = fade_object.GetComponent<Renderer>().material.color;
	    // t runs from 0 to 1 over total_time seconds. With 0.5 seconds and 60 fps, each frame adds
	    // about 1/60 × 2 ≈ 0.033.
	    float inverse_total_time = 1.0f / total_time;
	    for (float t = 0; t < 1.0f; t += Time.deltaTime * inverse_total_time)
	    {
		    plane_color.a = Mathf.Lerp(start_alpha, end_alpha, t);
		    fade_object.GetComponent<Renderer>().material.color = plane_color;
		    yield return new WaitForEndOfFrame();
	    }

	    // The exact end alpha is set after the loop, because t stops just short of or past 1.
	    plane_color.a = end_alpha;
	    fade_object.GetComponent<Renderer>().material.color = plane_color;
	    // A fade to zero also disables the renderer so the object stops drawing.
	    if (Mathf.Approximately(end_alpha, 0))
	    {
		    fade_object.GetComponent<Renderer>().enabled = false;
	    }
    }

    /// <summary>
    /// On Before Screen Change Event Listener
    /// </summary>
    /// <param name="old_screen"></param>
    /// <param name="new_screen"></param>
    /// <param name="forced_change"></param>
    private void on_before_screen_change_event_listener(ScreenType old_screen, ScreenType new_screen, bool forced_change)
    {
        // The HUD exists only after display_game has loaded it. It is shown on the main screen and
        // hidden on any other screen.
        if (m_slots_hud != null)
        {
            if (new_screen == ScreenType.Main)
            {
                m_slots_hud.gameObject.SetActive(true);
            }
            else
            {
                m_slots_hud.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Camera Movement Complete
    /// </summary>
	private void camera_movement_complete()
	{
		// Acts only after hide_game_internal has begun the tween out, so the same callback does
		// nothing while the camera moves in.
		if (!IsCameraTweeningOut)
		{
			return;
		}
		
		// Unloading here means the next display_game reloads the HUD and resubscribes to the new
		// lever.
		unload();
        m_slots_camera.SetActive(false);
		IsCameraTweeningOut = false;
		// Cleared last, so enable_game cannot reopen the game until the camera is fully out.
		IsGameShowing = false;
	}

    /// <summary>
    /// Start Spinning
    /// </summary>
    private void start_spinning()
    {
        MiniGameReward[] rewards = new MiniGameReward[m_reels.Length];

        // For a win every reel gets the same reward, which makes all three match.
        if (!string.IsNullOrEmpty(m_winning_reward))
        {
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i] = get_reward_by_name(m_winning_reward);

                if (rewards[i] == null)
                {
                    Debug.LogError("reward not found/unlocked yet! " + m_winning_reward, this);
                    // An unresolved name returns before the start event or any reel spins.
                    return;
                }
            }
        }
        else
        {
            // No winning reward, this is a loser. Make sure we don't get a match			
            // Set up an array for the win indexes
            int[] win_indexes = new int[m_reels.Length];

            // Start off with a win state, then verify the index doesn't match the neighboring one.
            // This is our assumption of a win. 
            bool is_win_state = true;

            for (int i = 0; i < win_indexes.Length; ++i)
            {
                win_indexes[i] = Random.Range(0, AvailableRewards.Count);

                // Make sure the index doesn't win
                if (i > 0 && (win_indexes[i] != win_indexes[i - 1]))
                {
                    is_win_state = false;
                }
            }

            // An all-equal set such as [2, 2, 2] rerolls only the last reel until it differs from
            // the one before it, giving for example [2, 2, 0].
            while (is_win_state)
            {
                // With fewer than two reels nothing can match, so the reroll is skipped.
                if (win_indexes.Length < 2)
                {
                    // Don't really know what to do in this case, so I'm just going to stop the loop
                    is_win_state = false;
                    continue;
                }

                win_indexes[win_indexes.Length - 1] = Random.Range(0, AvailableRewards.Count);

                // Make sure the index doesn't win
                if (win_indexes[win_indexes.Length - 1] != win_indexes[win_indexes.Length - 2])
                {
                    is_win_state = false;
                }
            }

            for (int i = 0; i < win_indexes.Length; ++i)
            {
                rewards[i] = AvailableRewards[win_indexes[i]];
            }
        }

        if (on_reels_start_spinning_event != null)
        {
            on_reels_start_spinning_event();
        }

        // Calls the coroutine overload with the chosen rewards.
        StartCoroutine(start_spinning(rewards));
    }

    /// <summary>
    /// Start Spinning
    /// </summary>
    /// <param name="rewards"></param>
    /// <returns></returns>
    private IEnumerator start_spinning(MiniGameReward[] rewards)
    {
        float time_spinning = 0.0f;
        MiniGameReward[] final_rewards = rewards;

        // The light reset clip finishes before the spin lights start.
        yield return StartCoroutine(play_reset_animation());

        if (m_light_animation != null)
        {
            m_light_animation.Play(LIGHTS_REEL_SPIN_START);
        }

        if (m_initiate_game_animation != null)
        {
            // Assuming this animation is supposed to be playing...			
            AnimationState intiate_game_animation_state = m_initiate_game_animation[INITIATE_GAME_ANIMATION_CLIP_NAME];
            intiate_game_animation_state.speed = 1;
            m_initiate_game_animation.Play(INITIATE_GAME_ANIMATION_CLIP_NAME);
            

            // The reels start only after the spin transition has played through.
            yield return new WaitForSeconds(intiate_game_animation_state.length);
        }

        MonoBehaviourSingleton<Sound>.Instance.play_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop, 0f, 1f, false);

        // The loop runs until every reel's start time has passed. With 0.5 seconds and three reels
        // that is about 1.5 seconds, with reels starting at 0, 0.5 and 1.0.
        while (time_spinning <= m_time_between_reel_startups * m_reels.Length)
        {
            for (int i = 0; i < m_reels.Length; ++i)
            {
                // IsSpinning keeps a reel that has already started from being restarted on later
                // frames.
                if (time_spinning >= m_time_between_reel_startups * i && !m_reels[i].IsSpinning)
                {
                    m_reels[i].start_spin(final_rewards[i]);
                }

                if (m_reel_spin_effect.is_index_valid(i))
                {
                    m_reel_spin_effect[i].SetActive(true);
                }
            }

            time_spinning += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // The shutdown begins so that the whole spin takes m_total_spin_time. With 7.0 and about
        // 1.5 spent starting up, 5.5 seconds remain.
        float time_remaining = m_total_spin_time - time_spinning;
        // The flash counts as a win when results 0, 1 and 2 are the same reward. A random
        // non-matching loss can never qualify, because its last reel always differs from the one
        // before it.
        StartCoroutine(handle_spin_down(time_remaining, final_rewards[0] == final_rewards[1] && final_rewards[0] == final_rewards[2]));
    }

    /// <summary>
    /// Handle Spin Down
    /// </summary>
    /// <param name="time_remaining"></param>
    /// <param name="win"></param>
    /// <returns></returns>
    private IEnumerator handle_spin_down(float time_remaining, bool win)
    {
        yield return new WaitForSeconds(time_remaining);

        // Reels stop in order, and the lights for reel i play only after its wait. With the
        // defaults the gaps are 1.0 and 1.5 seconds, then the last reel's own SpinDownTime.
        for (int i = 0; i < m_reels.Length; ++i)
        {
            m_reels[i].start_spin_down();

            if (i == 0)
            {
                yield return new WaitForSeconds(m_time_between_reel_shutdowns);
            }
            else if (i == 1)
            {
                yield return new WaitForSeconds(m_time_before_last_reel_shutdown);
            }
            else
            {
                yield return new WaitForSeconds(m_reels[i].SpinDownTime);
            }

            if (m_light_animation != null)
            {
                m_light_animation.Play(LIGHTS_REEL_STOP_ANIMATION[i]);
            }

            if (m_reel_spin_effect.is_index_valid(i))
            {
                m_reel_spin_effect[i].SetActive(false);
            }

            if (m_reel_stop_effect.is_index_valid(i))
            {
                m_reel_stop_effect[i].SetActive(true);
            }
        }

        yield return new WaitForSeconds(m_time_before_flash_animation);

        // Started as a separate coroutine, so the stop effects below turn off right away rather
        // than after the flash.
        StartCoroutine(play_flash_animation(win));

        for (int i = 0; i < m_reel_stop_effect.Length; ++i)
        {
            m_reel_stop_effect[i].SetActive(false);
        }
    }

    /// <summary>
    /// Play Flash Animation
    /// </summary>
    /// <param name="win"></param>
    /// <returns></returns>
    private IEnumerator play_flash_animation(bool win)
    {
        if (win)
        {
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotWinning, 0f, 1f, false, false, 1.0f);
        }

        yield return StartCoroutine(play_reset_animation());

        if (m_light_animation != null)
        {
            m_light_animation.Play(LIGHTS_REEL_FLASH);
            AnimationClip flash_animation = m_light_animation.GetClip(LIGHTS_REEL_FLASH);
            yield return new WaitForSeconds(flash_animation.length);
        }

        // Simulate a win
        if (win)
        {
            for (int i = 0; i < m_number_of_light_changes; ++i)
            {
                // The state alternates EVEN and ODD. From NONE the first toggle gives EVEN.
                LightStatus = (LightStatus == LightStatusValue.EVEN ? LightStatusValue.ODD : LightStatusValue.EVEN);
                yield return new WaitForSeconds(m_time_between_light_changes);

                // If LightStatus has become ALL during the wait, the toggling stops. The idle
                // reset below is then skipped as well.
                if (LightStatus == LightStatusValue.ALL)
                {
                    break;
                }
            }
        }

        // The music restarts and the lights go back to idle only when the lever isn't holding the
        // lights at ALL.
        if (LightStatus != LightStatusValue.ALL)
        {
            // Restart the background music (the win sound plays over it)
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotMusicStart, 0f, 1f, false, false, 1.0f);

            LightStatus = LightStatusValue.NONE;
            return_to_idle_animation();
        }
    }

	/// <summary>
	/// Play Reset Animation Coroutine
	/// </summary>
	/// <returns></returns>
	private IEnumerator play_reset_animation ()
	{		
		if (m_light_animation != null)
		{		
			m_light_animation.Play(LIGHTS_RESET);
		 	AnimationClip reset_animation = m_light_animation.GetClip(LIGHTS_RESET);
			// The caller waits for the reset clip's full length before it continues.
			yield return new WaitForSeconds(reset_animation.length);
		}
	}

    /// <summary>
    ///  Return to Idle Animation
    /// </summary>
    private void return_to_idle_animation()
    {
        if (m_light_animation != null)
        {
            m_light_animation.Play(LIGHTS_IDLE_ANIMATION);
        }

        if (m_initiate_game_particles != null)
        {
            // Stops the particles started by initiate_game or by a lever touch.
            m_initiate_game_particles.Stop();
        }
    }

    /// <summary>
    /// Single reel Complete Listener
    /// </summary>
    private void single_reel_complete_listener()
    {
        // Each reel raises this when it stops, so only the call made after the last reel stops
        // reaches end_game.
        bool all_reels_complete = true;

        for (int i = 0; i < m_reels.Length; ++i)
        {
            if (m_reels[i].IsSpinning)
            {
                all_reels_complete = false;
                break;
            }
        }

        if (all_reels_complete)
        {
            end_game();
        }
    }

    /// <summary>
    /// Reset Lever
    /// </summary>
    /// <param name="initiated_spin"></param>
    private void reset_lever(bool initiated_spin)
    {
        m_lever.reset_lever_animation(initiated_spin);

        // Clears the drag state so the next touch starts from a clean state.
        m_down_button = null;
        m_touch_start_position = 0;
        m_touch_delta_position = 0;
    }

    /// <summary>
    /// On Crown Level change Listener
    /// </summary>
    /// <param name="level"></param>
    private void on_crown_level_change_listener(int level)
    {
        // Takes a copy before update_available_rewards, so it can be compared with the new list.
        List<MiniGameReward> old_rewards = new List<MiniGameReward>(AvailableRewards);

        update_available_rewards();

        if (old_rewards.Count < AvailableRewards.Count)
        {
            // New rewards were unlocked, add them to the queue
            bool new_rewards = false;

            for (int i = 0; i < AvailableRewards.Count; ++i)
            {
                // Each newly unlocked reward is queued as a forced result, so the next spins land
                // on it, one per spin in unlock order.
                if (!old_rewards.Contains(AvailableRewards[i]))
                {
                    m_forced_reward_result_queue.Enqueue(AvailableRewards[i].Reward.Identifier);
                    new_rewards = true;
                }
            }

            if (new_rewards)
            {
                // Saved only when something was queued, so the forced results survive a restart.
                save_data();
            }
        }

        for (int i = 0; i < m_reels.Length; ++i)
        {
            // The reels refresh their icons whether or not anything was unlocked.
            m_reels[i].reset_reel_icons();
        }
    }

	/// <summary>
	/// On Touched Event Listener
	/// </summary>
	/// <param name="touch_results"></param>
	private void on_touched_event_listener(List<TouchResult> touch_results)
	{
		// Touches count only while the game is open, idle and not tweening out. Only the first
		// touch in the list is read.
		if (!IsGameShowing || m_are_reels_spinning || IsCameraTweeningOut)
		{
			return;
		}
		
		if (touch_results[0].Phase == TouchPhase.Began)
		{
			m_down_button = touch_results[0].TouchedObject;
			// Only a press that starts on the lever begins a drag. Other presses leave
			// m_down_button set so later phases ignore them.
			if (m_down_button != m_lever_button)
			{
				return;
			}
			
			m_touch_start_position = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;

            // Holding the lever sets ALL, which also ends a win flash loop still toggling.
            LightStatus = LightStatusValue.ALL;

            // This stops every coroutine on this component, including a pending reward payout,
            // fades and any flash sequence. Only the reset clip is restarted.
            StopAllCoroutines();
            StartCoroutine(play_reset_animation());
            if (m_initiate_game_particles != null)
            {
                m_initiate_game_particles.Play();
            }
		}
		else if (touch_results[0].Phase == TouchPhase.Ended)
		{
			if (m_down_button == m_lever_button)
			{
				// A release spins only when the drag went past 0.15. For example, a start y of 0.6
				// released at 0.4 gives a drag of 0.2, which spins.
				if (m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER)
				{
					initiate_game();
				}
				else
				{
					return_to_idle_animation();
				}

                LightStatus = LightStatusValue.NONE;
				reset_lever(m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER);
			}
		}
		else
		{
			if (m_down_button != m_lever_button)
			{
				return;
			}
			
			// Sliding off the lever acts like a release, judged by how far the drag had reached.
			if (touch_results[0].TouchedObject != m_down_button)
			{
				// If they move off, I'm going to assume that they want to cancel the event.
				if (m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER)
				{
					initiate_game();
				}
				else
				{
					return_to_idle_animation();
				}

                LightStatus = LightStatusValue.NONE;
				reset_lever(m_touch_delta_position > MIN_TOUCH_DRAG_TO_ACTIVATE_LEVER);
				return;
			}
			
			// The drag is the start y minus the current y. A drag of 0.1 rotates the lever by 0.1
			// / 0.3 ≈ 0.33 of its travel.
			m_touch_delta_position = m_touch_start_position - NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;
			// Moving the other way moves the start point to the finger, so the drag never goes
			// negative for long and reverses count from the new position.
			if (m_touch_delta_position <= 0)
			{
				m_touch_start_position = NormalizedScreenCoordinates.from_pixel(touch_results[0].ScreenTouchPosition).y;
			}

			m_lever.set_lever_rotation(m_touch_delta_position / PERCENT_DRAG_TO_ROTATE_LEVER);
		}
	}
	
	private void on_lever_visible_listener(bool showing_lever)
	{
		// Under autodrop each appearance of the lever starts a spin at once. With end_game's
		// display_game, spins chain until none are left.
		if (showing_lever && MachineProxy.CurrentMachine.IsAutodropOn)
        {
            initiate_game();
            reset_lever(true);
        }
	}
}
