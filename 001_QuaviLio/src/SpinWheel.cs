/*
 * Drives a spin wheel. spin stores a reward and plays the spin animation, sounds and particles,
 * while a parallel coroutine eases a transform's z rotation to the reward's target angle; the
 * reward is given once the animation clip has run. Awake subscribes to the static reward and
 * player-resource events, and on_give_reward_listener sends a resource flyoff toward the matching
 * currency widget, with optional fireworks. IsBusy is set when the spin coroutine starts and
 * cleared by finish_spin after the flyoff time, which returns the wheel to idle and raises
 * on_spin_finished_event. OnEnable resumes a spin cut off by deactivation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SpinWheel : MonoBehaviour
{
	/// <summary>
	/// True from the start of spin_coroutine until finish_spin runs, and spin ignores calls while
	/// it is set.
	/// </summary>
	public bool IsBusy { get; private set; }
	/// <summary>
	/// Shared by set_starting_rotation and spin_rotation_adjustment_coroutine; each overwrites it
	/// with the transform's current Euler angles before using it.
	/// </summary>
	private Vector3 m_starting_rotation = MathHelper.VECTOR3_ZERO;
	[SerializeField] private float m_rotation_adjustment_duration = 2.0f;
	[SerializeField] private Animation m_spin_animation = null;
	[SerializeField] private Transform m_rotation_adjustment_transform = null;
	[SerializeField] private AnimationCurve m_rotation_adjustment_curve = null;
	[SerializeField] private Transform m_flyoff_start_position = null;
	[SerializeField] private ParticleSystem m_spin_start_particle_system = null;
	[SerializeField] private TweenRotation m_spin_start_tween = null;
	[SerializeField] private ParticleSystem m_spin_button_idle_particle_system = null;
	[SerializeField] private ParticleSystem m_stars_particle_system = null;
	[SerializeField] private ParticleSystem m_fireworks_particle_system = null;
	/// <summary>
	/// Multiplies the flyoff duration to time when firework emission is switched off: with the
	/// default 2.5 and a 1.2 second flyoff, emission stops after 3 seconds.
	/// </summary>
	[SerializeField] private float m_fireworks_duration_factor = 2.5f;
	[SerializeField] private WidgetPlayerResource m_widget_primary_currency = null;
	[SerializeField] private WidgetPlayerResource m_widget_premium_currency = null;
	[SerializeField] private WidgetPlayerResource m_widget_spin_wheel_spins_currency = null;
	[SerializeField] private WidgetPlayerResource m_widget_quest_token_currency = null;
	[SerializeField] private WidgetPlayerResource m_widget_seasonal_points = null;
	[SerializeField] private ResourceID m_flyoff_primary_currency_reward = null;
	[SerializeField] private ResourceID m_flyoff_premium_currency_reward = null;
	[SerializeField] private ResourceID m_flyoff_prize_reward = null;
	[SerializeField] private ResourceID m_flyoff_quest_token_reward = null;
    [SerializeField] private ResourceID m_flyoff_out_of_spins = null;
    [SerializeField] private ResourceID m_flyoff_seasonal_points_reward = null;
    [SerializeField] private TweenScale[] m_out_of_spins_tweens = null;
	[SerializeField] private GameObject[] m_out_of_spins_objects = null;
    /// <summary>
    /// Set by spin and cleared right after give_reward, so a non-null value means the reward has
    /// not been given yet.
    /// </summary>
    private SpinWheelReward m_current_reward = null;

	/// <summary>
	/// Static, so subscribers hear every wheel instance finish; it is raised only from finish_spin.
	/// </summary>
	public static event System.Action on_spin_finished_event;

	private void OnEnable()
	{
		// Unity stops a behaviour's coroutines when its GameObject is deactivated, so a spin cut
		// off that way is picked up here. IsBusy starts false, so the first enable after Awake
		// does nothing.
		if (IsBusy)
		{
			resume_spin();
		}
	}

	public void set_starting_rotation(float rotation)
	{
		// Keeps the current x and y angles and replaces only z.
		m_starting_rotation = m_rotation_adjustment_transform.localRotation.eulerAngles;
		m_rotation_adjustment_transform.localRotation = Quaternion.Euler(new Vector3(m_starting_rotation.x, m_starting_rotation.y, rotation));
	}

    public void spin(SpinWheelReward reward)
    {
		if (IsBusy)
		{
			return;
		}

		m_current_reward = reward;
        StartCoroutine(spin_coroutine());
    }

	private void resume_spin()
	{
		// A null reward means it was already given before the interruption, so the wheel is just
		// finished rather than paying out again; otherwise the whole spin is replayed from its
		// beginning.
		if (m_current_reward == null)
		{
			finish_spin();
			return;
		}

		StartCoroutine(spin_coroutine());
	}

	private void finish_spin()
	{
		IsBusy = false;
		play_idle();

		if (on_spin_finished_event != null)
		{
			on_spin_finished_event();
		}
	}

	public void not_enough_spins()
	{
		// Feedback only: it neither changes IsBusy nor starts a spin.
		FlyoffManager.Instance.show_flyoff(m_flyoff_out_of_spins);

		m_widget_spin_wheel_spins_currency.tween_text_color();
		Sound.Instance.play_sfx(Sound.SoundFX.CannotSell);
	}

	private void play_idle()
	{
		m_spin_button_idle_particle_system.Play();
		m_stars_particle_system.Stop();

		// Refreshes the out-of-spins effects, so a spin that used up the last one shows them as
		// soon as the wheel goes idle.
		update_out_of_spins();
	}
	
	private void update_out_of_spins()
	{
		// Enable special effects if no spins are available
		if (PlayerResourceManager.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1))
		{
			// At least one spin is left, so the tweens are stopped and the out-of-spins objects
			// hidden.
			Array.ForEach(m_out_of_spins_tweens, x => {
				TweenHelper.Stop(x);
			});

			Array.ForEach(m_out_of_spins_objects, x => {
				x.SetActive(false);
			});
		}
		else
		{
			Array.ForEach(m_out_of_spins_tweens, x => {
				x.PlayForward();
			});

			Array.ForEach(m_out_of_spins_objects, x => {
				x.SetActive(true);
			});
		}
	}

    private IEnumerator spin_coroutine()
    {
		// A spin started with a null reward exits before IsBusy is set, leaving the wheel idle.
		if(m_current_reward == null)
		{
			yield break;
		}

		IsBusy = true;
        m_spin_button_idle_particle_system.Stop();
        m_spin_animation.Play();
        m_spin_start_particle_system.Play();
        m_spin_start_tween.ResetToBeginning();
        m_spin_start_tween.PlayForward();
        m_stars_particle_system.Play();

        Sound.Instance.play_sfx(Sound.SoundFX.SpinWheelSpin, 0.0f, 1.0f, false, true);

        // Runs alongside the animation for m_rotation_adjustment_duration, independent of the clip
        // length waited on below.
        StartCoroutine(spin_rotation_adjustment_coroutine(m_current_reward));

        // Wait for the animation to finish before giving the reward
        yield return new WaitForSeconds(m_spin_animation.clip.length);
		m_current_reward.give_reward();

		// Marks the reward as given, which resume_spin relies on; IsBusy stays set until
		// finish_spin.
		m_current_reward = null;
    }

	private IEnumerator spin_rotation_adjustment_coroutine(SpinWheelReward reward)
	{
		m_starting_rotation = m_rotation_adjustment_transform.localRotation.eulerAngles;
		// The target is the start angle plus the difference from
		// MathHelper.get_difference_between_angles, so the wheel turns by that difference rather
		// than jumping to the raw target value.
		float target_rotation = m_starting_rotation.z + (MathHelper.get_difference_between_angles(m_starting_rotation.z, reward.RotationAdjustmentTarget));
		float start_time = Time.time;
		float t = 0.0f;

		while (t < 1.0f)
		{
			yield return new WaitForEndOfFrame();
			
			// Progress runs from 0 to 1: with the default 2 second duration, 0.5 seconds in gives
			// t = 0.25, which the curve reshapes and Lerp clamps to 0..1.
			t = Mathf.Clamp01((Time.time - start_time) / m_rotation_adjustment_duration);
			m_rotation_adjustment_transform.localRotation = Quaternion.Euler(m_starting_rotation.x, m_starting_rotation.y, Mathf.Lerp(m_starting_rotation.z, target_rotation, m_rotation_adjustment_curve.Evaluate(t)));
		}

		// Snaps to the exact target, since the curve's value at t = 1 need not be 1.
		m_rotation_adjustment_transform.localRotation = Quaternion.Euler(new Vector3(m_starting_rotation.x, m_starting_rotation.y, target_rotation));
	}
	
	private void on_give_reward_listener(SpinWheelReward spin_wheel_reward)
	{
		ResourceID flyoff_resource = null;
		WidgetPlayerResource flyoff_destination = null;

		// Maps the reward type to a flyoff prefab and the widget it flies toward; tests run in
		// order, so the first match wins.
		if(spin_wheel_reward.Reward is RewardCoin)
		{
			flyoff_resource = m_flyoff_primary_currency_reward;
			flyoff_destination = m_widget_primary_currency;
		}
		else if(spin_wheel_reward.Reward is RewardDozerDollar)
		{
			flyoff_resource = m_flyoff_premium_currency_reward;
			flyoff_destination = m_widget_premium_currency;
		}
		else if(spin_wheel_reward.Reward is RewardPlayerResource && (spin_wheel_reward.Reward as RewardPlayerResource).PlayerResourceType == PlayerResourceType.SpinWheelSpins)
		{
			flyoff_resource = m_flyoff_prize_reward;
			flyoff_destination = m_widget_spin_wheel_spins_currency;
		}
		else if(spin_wheel_reward.Reward is RewardPlayerResource && (spin_wheel_reward.Reward as RewardPlayerResource).PlayerResourceType == PlayerResourceType.QuestTokens)
		{
			flyoff_resource = m_flyoff_quest_token_reward;
			flyoff_destination = m_widget_quest_token_currency;
		}
		else if (spin_wheel_reward.Reward is RewardPlayerResource && (spin_wheel_reward.Reward as RewardPlayerResource).PlayerResourceType == PlayerResourceType.CraftingItemCommon)
		{
			flyoff_resource = m_flyoff_quest_token_reward;
			flyoff_destination = m_widget_quest_token_currency;
		}
		else
		{
			// Any other reward type returns here, so this listener schedules no flyoff and no
			// finish_spin call.
			return;
		}

		int reward_amount = spin_wheel_reward.Reward.get_reward_amount();
		// The returned flyoff length times the rest of the sequence: when fireworks emission stops
		// and when finish_spin runs.
		float flyoff_duration = (float)FlyoffManager.Instance.show_resource_flyoffs(flyoff_resource, reward_amount, flyoff_destination, 0.0f, m_flyoff_start_position, true, spin_wheel_reward.Reward is RewardDozerDollar);

        if (SeasonalContentManager.Instance.IsPhaseActive)
        {
            // Seasonal points reuse the same reward amount; this flyoff's duration plays no part
            // in timing.
            FlyoffManager.Instance.show_resource_flyoffs(m_flyoff_seasonal_points_reward, reward_amount, m_widget_seasonal_points, 0.0f, m_flyoff_start_position, true, false);
        }

		if (spin_wheel_reward.ShouldShowFireworks)
		{
			// Emission is enabled on the parent and every child system before Play, then disabled
			// later so particles already emitted can live out instead of being cleared.
			ParticleSystem[] firework_particle_systems = m_fireworks_particle_system.GetComponentsInChildren<ParticleSystem>();
			
			foreach (ParticleSystem particle_system in firework_particle_systems)
			{
				ParticleSystem.EmissionModule module = particle_system.emission;
				module.enabled = true;
			}

			m_fireworks_particle_system.Play();

			GameHelper.wait_to_call(this, () => {
				if (firework_particle_systems != null)
				{
					foreach (ParticleSystem particle_system in firework_particle_systems)
					{
						ParticleSystem.EmissionModule module = particle_system.emission;
						module.enabled = false;
					}
				}
            }, flyoff_duration * m_fireworks_duration_factor);
		}
		
		// IsBusy is cleared here only after the flyoff, so a new spin cannot start
		// while the prize is still in flight.
		GameHelper.wait_to_call(this, finish_spin, flyoff_duration);
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// Only gains in spins trigger a refresh here; a drop in spins shows up the next time
		// play_idle runs.
		if(resource_type == PlayerResourceType.SpinWheelSpins && delta > 0)
		{
			update_out_of_spins();
		}
	}


	private void OnDestroy()
	{
		// Static events keep references to their subscribers, so both handlers are removed here to
		// stop a destroyed wheel from being called.
		SpinWheelReward.on_give_reward_event -= on_give_reward_listener;
		PlayerResource.on_player_resource_changed_event -= on_player_resource_changed_listener;
	}

    private void Awake()
    {
        // Subscribing in Awake rather than OnEnable keeps the handlers attached across disable and
        // enable until OnDestroy.
        SpinWheelReward.on_give_reward_event += on_give_reward_listener;
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;

		play_idle();
    }
}
