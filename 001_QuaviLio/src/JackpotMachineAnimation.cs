/*
 * Drives the slot machine's animations, reel icon sprites, particle effects, lights and sound, and
 * reports spin progress through static events. Awake maps every clip found on child Animation
 * components to the component that plays it, and play_clip resolves clips through that table. A
 * spin stores the icon grid and end type, and it resets a per-column row counter. Named callbacks
 * registered with DefaultCallbackRegistry then advance that counter, swap in sprites, chain the
 * end clip, play reel-stop sounds and raise the finished events. Lights are a separate set of
 * clips on this object's own Animation, selected by SlotMachineLightsType.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/*
Attaches to an instance of Animation prefab & animates the MR OCTOPUS jackpot slot machine when you spin it.
Will be a parent so it can reach child animation objects & play animations on them.
*/

public class JackpotMachineAnimation : MonoBehaviourSingleton<JackpotMachineAnimation>
{
	public static event System.Action on_spin_started;
	public static event System.Action on_spin_finished_event;
	public static event System.Action<bool> on_spin_double_or_nothing_finished_event;

	/// <summary>
	/// Rows and columns of the icon grid passed to spin, which set_slot_icon indexes as [column,
	/// row].
	/// </summary>
	public const int SLOT_MACHINE_ICONS_ROWS = 30;
	public const int SLOT_MACHINE_ICONS_COLUMNS = 3;

	[SerializeField]
	private AnimationClip m_dice_launch_animation;

	[SerializeField]
	private AnimationClip m_slot_machine_up;

	[SerializeField]
	private AnimationClip m_slot_machine_down;

	[SerializeField]
	private AnimationClip m_slot_spin;

	[SerializeField]
	private AnimationClip m_slot_spin_double_or_nothing_win;

	[SerializeField]
	private AnimationClip m_slot_spin_double_or_nothing_loss;

	[SerializeField]
	private AnimationClip m_display_bonus_letters;

	[SerializeField]
	private AnimationClip m_bonus_meter_fill;

	[SerializeField]
	private AnimationClip m_transition_in_double_or_nothing;

	[SerializeField]
	private AnimationClip m_transition_out_double_or_nothing;

	[SerializeField]
	private SpriteRenderer[] m_primary_reel_icons = new SpriteRenderer[3];

	[SerializeField]
	private SpriteRenderer[] m_secondary_reel_icons = new SpriteRenderer[3];

	[SerializeField]
	private SlotEndAnimationData[] m_slot_end_data;

	[SerializeField]
	private MachineLightsAnimationData[] m_machine_lights_data;

	[SerializeField]
	private TweenScale m_free_spins_icon_tween;

	[SerializeField]
	private Transform m_double_icon;

	[SerializeField]
	private Transform m_nothing_icon;
    
	[SerializeField]
	private GameObject[] m_spin_game_objects;

	[SerializeField]
	private GameObject[] m_double_or_nothing_spin_game_objects;

	[SerializeField]
	private ParticleSystem[] m_fireworks_particle_systems;

	[SerializeField]
	private ParticleSystem[] m_reel_particle_system;

	[SerializeField]
	private ParticleSystem m_reel_win_effect;

    [SerializeField]
	private ParticleSystem m_free_spins_particle_system;

	[SerializeField]
	private float m_slot_spin_speed = 1f;

	/// <summary>
	/// Chosen per spin. It selects the clip that on_spin_start_finished_receiver chains, and it is
	/// also read by reset_icon_sprites at the start of the next spin.
	/// </summary>
	private SlotMachineAnimationEndType m_slot_machine_end_type = SlotMachineAnimationEndType.Default;

	/// <summary>
	/// One row counter per column, shared by the primary and secondary reset callbacks of that
	/// column, so each callback for a column moves the same counter one row further.
	/// </summary>
	private int[] m_current_rows = new int[SLOT_MACHINE_ICONS_COLUMNS];

	/// <summary>
	/// Maps a clip to the Animation component that can play it. A clip absent from the table is
	/// ignored by play_clip and set_free_spins_value.
	/// </summary>
	private Dictionary<AnimationClip, Animation> m_animation_table = new Dictionary<AnimationClip, Animation>();

	/// <summary>
	/// Starts true, so the first transition_in_double_or_nothing leaves the double and nothing
	/// icons where they are.
	/// </summary>
	private bool m_won_last_double_or_nothing = true;

	private JackpotSlotMachineIcon[,] m_slot_machine_icons;
	
	/// <summary>
	/// Set when a spin finishes so that the next spin first swaps the primary and secondary icons
	/// back before reels move again.
	/// </summary>
	private bool m_reset_icons_on_spin;

	private Animation m_lights_animation;

	public float MachineUpAnimationLength { get { return m_slot_machine_up.length; } }

	public float SlotSpinSpeed { get { return m_slot_spin_speed; } }
    
    // TweenScale table accepting [reel,column]
    private TweenScale[,] m_icon_tweens;

	void Awake()
	{
		// Assigned before the callbacks and play_lights below, which reach this object through the
		// singleton.
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance = this;

        // Gathering all animations in structure
        Animation[] animations = this.GetComponentsInChildren<Animation>();
        foreach (Animation anim in animations)
        {
			// If two child Animations hold the same clip, the indexer overwrites the entry, so the
			// last component visited plays it.
			foreach (AnimationState state in anim)
			{
				m_animation_table[state.clip] = anim; 
			}
        }                

		m_lights_animation = GetComponent<Animation>();

        // Row 0 holds the primary icons' tweens and row 1 the secondary icons', indexed by column;
        // pulse_icon relies on this layout.
        m_icon_tweens = new TweenScale[,] 
        {
            {m_primary_reel_icons[0].GetComponent<TweenScale>(), m_primary_reel_icons[1].GetComponent<TweenScale>(), m_primary_reel_icons[2].GetComponent<TweenScale>()},
            {m_secondary_reel_icons[0].GetComponent<TweenScale>(), m_secondary_reel_icons[1].GetComponent<TweenScale>(), m_secondary_reel_icons[2].GetComponent<TweenScale>()}
        };

		CoinBonusSystem.on_multicoin_bonus_event += on_multicoin_bonus_listener;
		Progression.on_level_change_event += on_level_change_listener;
		Menus.on_after_screen_change_event += on_after_screen_change_listener;
		
		// These handlers are registered under fixed string names, so renaming a string breaks the
		// link to whatever invokes it by that name.
		DefaultCallbackRegistry.Instance.register_callback("on_primary_icon_0_reset_receiver", on_primary_icon_0_reset_receiver);		
		DefaultCallbackRegistry.Instance.register_callback("on_primary_icon_1_reset_receiver", on_primary_icon_1_reset_receiver);		
		DefaultCallbackRegistry.Instance.register_callback("on_primary_icon_2_reset_receiver", on_primary_icon_2_reset_receiver);		
		
		DefaultCallbackRegistry.Instance.register_callback("on_secondary_icon_0_reset_receiver", on_secondary_icon_0_reset_receiver);		
		DefaultCallbackRegistry.Instance.register_callback("on_secondary_icon_1_reset_receiver", on_secondary_icon_1_reset_receiver);		
		DefaultCallbackRegistry.Instance.register_callback("on_secondary_icon_2_reset_receiver", on_secondary_icon_2_reset_receiver);
		
		DefaultCallbackRegistry.Instance.register_callback("on_spin_finished_receiver", on_spin_finished_receiver);
		DefaultCallbackRegistry.Instance.register_callback("on_spin_start_finished_receiver", on_spin_start_finished_receiver);

		DefaultCallbackRegistry.Instance.register_callback("on_spin_double_or_nothing_win_finished_receiver", on_spin_double_or_nothing_win_finished_receiver);
		DefaultCallbackRegistry.Instance.register_callback("on_spin_double_or_nothing_loss_finished_receiver", on_spin_double_or_nothing_loss_finished_receiver);

		DefaultCallbackRegistry.Instance.register_callback("on_reel_1_stopped_receiver", on_reel_1_stopped_receiver);
		DefaultCallbackRegistry.Instance.register_callback("on_reel_2_stopped_receiver", on_reel_2_stopped_receiver);
		DefaultCallbackRegistry.Instance.register_callback("on_reel_3_stopped_receiver", on_reel_3_stopped_receiver);

		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.Idle);
	}	

	public void set_default_icons(JackpotSlotMachineIcon[] primary, JackpotSlotMachineIcon[] secondary)
	{
		for (int i = 0; i < m_primary_reel_icons.Length; i++)
		{
			// Columns beyond the supplied array keep their current sprite instead of throwing.
			if (!primary.is_index_valid(i))
			{
				continue;
			}

			m_primary_reel_icons[i].sprite = primary[i].Sprite;
		}

		for (int i = 0; i < m_secondary_reel_icons.Length; i++)
		{
			if (!secondary.is_index_valid(i))
			{
				continue;
			}

			m_secondary_reel_icons[i].sprite = secondary[i].Sprite;
		}
	}

	public void move_slot_machine_up()
	{
		play_clip(m_slot_machine_up);
	}

	public void move_slot_machine_down()
	{
		play_clip(m_slot_machine_down);
	}

	public void play_dice_launch_animation()
	{
		play_clip(m_dice_launch_animation);
	}
		
	public void display_bonus_letters()
	{
		play_clip(m_display_bonus_letters);
	}

	public void display_jackpot_letters()
	{
		// A negative speed makes play_clip start the clip at its end, so the letters clip runs
		// backwards.
		play_clip(m_display_bonus_letters, -1f);	
	}

	public void transition_in_double_or_nothing()
	{
		// After a loss the two icons trade positions, and each further loss trades them again.
		if (!m_won_last_double_or_nothing)
		{
			Vector3 tmp = m_double_icon.position;

			m_double_icon.position = m_nothing_icon.position;
			m_nothing_icon.position = tmp;
		}

		play_clip(m_transition_in_double_or_nothing);
	}
	
	public void transition_out_double_or_nothing()
	{
		play_clip(m_transition_out_double_or_nothing);
	}
    
    // Duration is how long the effect keeps playing before it is stopped
    public void play_free_spin_icon_effect(float duration)
    {
        m_free_spins_particle_system.Play();
        
        // The particle system stops after duration seconds through a delayed callback on this
        // object.
        GameHelper.wait_to_call(this, () =>
        {
            m_free_spins_particle_system.Stop();
        }, duration);
    }

	public void play_fireworks(float? duration = null)
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotFireworks);

		Array.ForEach(m_fireworks_particle_systems, x => x.Play());

		// With no duration the fireworks keep playing until stop_fireworks is called.
		if (duration != null)
		{
			GameHelper.wait_to_call(this, () =>
			{
				stop_fireworks();
			}, duration.Value);
		}
	}

	public void stop_fireworks()
	{
		Array.ForEach(m_fireworks_particle_systems, x => x.Stop());	
	}
    
    // Duration is how long the icon keeps pulsing before it is stopped
    public void pulse_free_spin_icon(float duration)
    {
        m_free_spins_icon_tween.PlayForward();
         
        GameHelper.wait_to_call(this, () =>
        {
            TweenHelper.Stop(m_free_spins_icon_tween);
        }, duration);
    }

	public void pulse_icon(int index)
	{
		// Pulse both top and bottom icons at once
		m_icon_tweens[0, index].PlayForward();
		m_icon_tweens[1, index].PlayForward();
	}

	public void play_reel_effect(int index)
	{
		// Out-of-range indices are ignored.
		if (!m_reel_particle_system.is_index_valid(index))
		{
			return;
		}

		m_reel_particle_system[index].Play();
	}

	public void stop_reel_effects()
	{
		Array.ForEach(m_reel_particle_system, x => x.Stop());
	}

	public void play_reel_win_effect()
	{
		m_reel_win_effect.Play();
	}

	public void set_free_spins_value(float fill_percent)
	{
		Animation anim = null;
		// The meter is scrubbed rather than played.
		if (!m_animation_table.TryGetValue(m_bonus_meter_fill, out anim))
		{
			return;
		}

		foreach (AnimationState state in anim)
		{
			if (state.clip == m_bonus_meter_fill)
			{
				// Speed 0 freezes the clip, and the time is a fraction of its length. For example,
				// a 2-second clip with fill_percent 0.25 holds at 0.5 s. Mathf.Lerp clamps the
				// fraction to 0..1.
				state.speed = 0f;
				state.time = Mathf.Lerp(0f, m_bonus_meter_fill.length, fill_percent);
			}
		}

		anim.Play(m_bonus_meter_fill.name);
	}

	public void spin(JackpotSlotMachineIcon[,] icons, SlotMachineAnimationEndType end_type)
	{
		// Runs before m_slot_machine_end_type is overwritten, so the swap sees the previous spin's
		// end type.
		if (m_reset_icons_on_spin)
		{
			reset_icon_sprites();
		}

		m_slot_machine_icons = icons;
		m_slot_machine_end_type = end_type;
		
		// The reset callbacks pre-increment, so the first sprite each column receives comes from
		// row 2.
		for (int i = 0; i < m_current_rows.Length; i++)
		{
			m_current_rows[i] = 1;
		}

		set_double_or_nothing_visibility(false);

		// Given a speed, play_clip sets it without rewinding the clip to time 0.
		play_clip(m_slot_spin, SlotSpinSpeed);

		play_spin_sounds();

        if (on_spin_started != null)
        {
			on_spin_started();
        }

		stop_lights();
		play_lights(SlotMachineLightsType.Spinning);
	}

	public void spin_double_or_nothing(bool will_win)
	{
		// Remembered for the next transition_in_double_or_nothing, which reorders the double and
		// nothing icons from it.
		m_won_last_double_or_nothing = will_win;

		set_double_or_nothing_visibility(true);

		play_clip(will_win ? m_slot_spin_double_or_nothing_win : m_slot_spin_double_or_nothing_loss);

		play_spin_sounds();
	}
	
	void play_spin_sounds()
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotSlotStartSFX);
		MonoBehaviourSingleton<Sound>.Instance.play_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop);
	}

	void on_reel_1_stopped_receiver(int index, GameObject button)
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotReelStop1);
	}

	void on_reel_2_stopped_receiver(int index, GameObject button)
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotReelStop2);
	}

	void on_reel_3_stopped_receiver(int index, GameObject button)
	{
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CasinoSlotReelStop3);
	}

	void on_spin_finished_receiver(int index, GameObject button)
	{
		// Marks the reels for a primary/secondary swap at the start of the next spin.
		m_reset_icons_on_spin = true;

		MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop);

		stop_lights();
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.Idle);

		if(on_spin_finished_event != null){ on_spin_finished_event(); }
	}
	void on_spin_start_finished_receiver(int index, GameObject button)
	{
		// No entry for the current end type means no end clip is chained.
		SlotEndAnimationData action = Array.Find(m_slot_end_data, x => x.EndType == m_slot_machine_end_type);
		if (action == null)
		{
			return;
		}

		play_clip(action.Clip, SlotSpinSpeed);
	}

	public void on_primary_icon_0_reset_receiver(int index, GameObject button)
	{
		// Advances this column's row counter, then shows the icon at that row. Once the row leaves
		// the grid, set_slot_icon returns and the sprite stays unchanged.
		set_slot_icon(0, ++m_current_rows[0], m_primary_reel_icons[0]);
	}
	
	public void on_primary_icon_1_reset_receiver(int index, GameObject button)
	{		
		set_slot_icon(1, ++m_current_rows[1], m_primary_reel_icons[1]);
	}
	
	public void on_primary_icon_2_reset_receiver(int index, GameObject button)
	{		
		set_slot_icon(2, ++m_current_rows[2], m_primary_reel_icons[2]);
	}
	
	public void on_secondary_icon_0_reset_receiver(int index, GameObject button)
	{
		set_slot_icon(0, ++m_current_rows[0], m_secondary_reel_icons[0]);
	}
	
	public void on_secondary_icon_1_reset_receiver(int index, GameObject button)
	{
		set_slot_icon(1, ++m_current_rows[1], m_secondary_reel_icons[1]);
	}
	
	public void on_secondary_icon_2_reset_receiver(int index, GameObject button)
	{
		set_slot_icon(2, ++m_current_rows[2], m_secondary_reel_icons[2]);
	}
	
	void on_spin_double_or_nothing_win_finished_receiver(int index, GameObject button)
	{
		// Listeners are told the outcome before the result sound plays and the spinning loop
		// stops.
		if (on_spin_double_or_nothing_finished_event != null)
		{
			on_spin_double_or_nothing_finished_event(true);
		}

		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotDoubleOrNothingWin);
		MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop);
	}

	void on_spin_double_or_nothing_loss_finished_receiver(int index, GameObject button)
	{
		if (on_spin_double_or_nothing_finished_event != null)
		{
			on_spin_double_or_nothing_finished_event(false);
		}

		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.JackpotDoubleOrNothingLoss);
		MonoBehaviourSingleton<Sound>.Instance.stop_sfx_looping(Sound.SoundFX.CasinoSlotSpinningLoop);
	}

	public void play_lights(SlotMachineLightsType lights_type, SlotMachineLightsType queued_lights_type = SlotMachineLightsType.Invalid)
	{
		// Takes the first entry with a matching type, and an unlisted type does nothing.
		MachineLightsAnimationData animation_data = m_machine_lights_data.FirstOrDefault(x => x.LightsType == lights_type);
		if (animation_data == null)
		{
			return;
		}

		foreach (AnimationState state in m_lights_animation)
		{
			if (state.clip == animation_data.Clip)
			{
				state.speed = animation_data.Speed;

				// A negative speed starts the clip at its end so it can run backwards.
				if (animation_data.Speed < 0f)
				{
					state.time = state.length;
				}
			}
		}

		// Blend is used instead of Play, which fades this clip in without stopping other states on
		// the lights Animation.
		m_lights_animation.Blend(animation_data.Clip.name);

		if (animation_data.SoundFX != Sound.SoundFX.None)
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(animation_data.SoundFX);
		}

		if (queued_lights_type != SlotMachineLightsType.Invalid)
		{
			// The queued type starts after Clip.length seconds whatever Speed is, stopping all
			// lights first.
			GameHelper.wait_to_call(this, () =>
			{
				stop_lights();
				play_lights(queued_lights_type);
			}, animation_data.Clip.length);
		}
	}

	public void stop_lights()
	{
		m_lights_animation.Stop();
	}

	void play_lights(AnimationClip clip, float? speed = null)
	{
		if (clip == null)
		{
			return;
		}

		Animation anim = null;
		if (!m_animation_table.TryGetValue(clip, out anim))
		{
			return;
		}

		foreach (AnimationState state in anim)
		{
			if (state.clip == clip)
			{
				if (speed != null)
				{
					state.speed = speed.Value;

					if (speed != null && speed < 0f)
					{
						state.time = state.length;
					}
				}
				else
				{
					state.speed = 1f;
					state.time = 0f;
				}
			}
		}

		anim.Play(clip.name);
	}

	/// <summary>
	/// With no speed the clip restarts from time 0 at normal speed. With a speed, only negative
	/// values move the time, to the clip's end.
	/// </summary>
	void play_clip(AnimationClip clip, float? speed = null)
	{
		if (clip == null)
		{
			return;
		}

		Animation anim = null;
		if (!m_animation_table.TryGetValue(clip, out anim))
		{
			return;
		}

		foreach (AnimationState state in anim)
		{
			if (state.clip == clip)
			{
				if (speed != null)
				{
					state.speed = speed.Value;

					if (speed != null && speed < 0f)
					{
						state.time = state.length;
					}
				}
				else
				{
					state.speed = 1f;
					state.time = 0f;
				}
			}
		}

		anim.Play(clip.name);
	}

	void reset_icon_sprites()
	{
		// Both sprites and world positions are exchanged for each column, using the primary values
		// saved here before they are overwritten.
		Sprite[] temp = new Sprite[SLOT_MACHINE_ICONS_COLUMNS];
		
		Vector3[] temp_positions = new Vector3[SLOT_MACHINE_ICONS_COLUMNS] 
		{
			m_primary_reel_icons[0].transform.position,
			m_primary_reel_icons[1].transform.position,
			m_primary_reel_icons[2].transform.position
		};

		for (int i = 0; i < SLOT_MACHINE_ICONS_COLUMNS; i++)
		{
			temp[i] = m_primary_reel_icons[i].sprite;

			// Don't set for the second icon in bonus, otherwise the Bonus icon incorrectly
			// appears in the third spot.
			if (m_slot_machine_end_type == SlotMachineAnimationEndType.Anticipation02 && i == 1)
			{
				continue;
			}

			m_primary_reel_icons[i].sprite = m_secondary_reel_icons[i].sprite;
			m_secondary_reel_icons[i].sprite = temp[i];

			m_primary_reel_icons[i].transform.position = m_secondary_reel_icons[i].transform.position;
			m_secondary_reel_icons[i].transform.position = temp_positions[i];
		}

		m_reset_icons_on_spin = false;
	}

	void set_slot_icon(int column, int row, SpriteRenderer renderer)
	{
		// Skips rows or columns outside the current grid, which stops a reel from changing once
		// its counter passes the last row.
		if (!m_slot_machine_icons.is_index_valid_multi_dimensional(column, row))
		{
			return;
		}

		if (renderer == null)
		{
			return;
		}

		renderer.sprite = m_slot_machine_icons[column, row].Sprite;
	}

	void set_double_or_nothing_visibility(bool visible)
	{
		// The normal spin objects and the double-or-nothing objects are always shown exclusively
		// of each other.
		Array.ForEach(m_spin_game_objects, x => x.SetActive(!visible));
		Array.ForEach(m_double_or_nothing_spin_game_objects, x => x.SetActive(visible));
	}

	void on_multicoin_bonus_listener(int coins)
	{
		// A lot of coins in one bonus triggers the crazy lights
		if (coins > 3)
		{
			MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationSmall);
		}
	}

	void on_level_change_listener(int new_level, int old_level)
	{
		MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge);
	}

	void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		// Player leaves the loading screen and goes to the main screen
		if (old_screen == ScreenType.Welcome && new_screen == ScreenType.Main)
		{
			MonoBehaviourSingleton<JackpotMachineAnimation>.Instance.play_lights(SlotMachineLightsType.CelebrationLarge);
		}
	}

	/// <summary>
	/// Serialized entry pairing an end type with the clip chained after the spin's start clip.
	/// </summary>
	[Serializable]
	class SlotEndAnimationData
	{
		public AnimationClip Clip;
		public SlotMachineAnimationEndType EndType = SlotMachineAnimationEndType.Default;
	}

	/// <summary>
	/// Serialized entry giving the clip, speed and optional sound for one lights type.
	/// </summary>
	[Serializable]
	class MachineLightsAnimationData
	{
		public SlotMachineLightsType LightsType;
		public AnimationClip Clip;
		public float Speed = 1f;
		public Sound.SoundFX SoundFX = Sound.SoundFX.None;
	}
}
