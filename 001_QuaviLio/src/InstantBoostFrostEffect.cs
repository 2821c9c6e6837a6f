/*
 * Lowers the dynamic friction of the configured PhysicMaterials while the effect is active, and
 * counts down a per-machine remaining time. That time is saved, so an unfinished effect resumes
 * after a reload or a machine switch. init snapshots the original friction values and registers a
 * named bool flag. on_activate scales friction only while that flag is false, so stacked
 * activations do not compound, and on_deactivate restores the snapshot. The coroutine advances its
 * timer in half-second steps that skip paused time, and plays the activate and deactivate
 * animations only at the two ends of a run of queued boosts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Freezes the machine's current sand.
public class InstantBoostFrostEffect : InstantBoostBase
{
	[SerializeField] private float m_duration_in_seconds = 30f;			// How long does the effect last in REAL TIME.
	[SerializeField] private float m_friction_multiplier = 1f;			// Should be less than 1.0
	[SerializeField] protected PhysicMaterial[] m_physic_materials_to_alter;

	/// <summary>
	/// Remaining seconds for each machine, saved next to the base class's pending counts.
	/// </summary>
	private Dictionary<string, float> m_machine_id_to_time_remaining = new Dictionary<string, float>(2);
	private string m_save_key_machine_id_to_time_remaining;
	private static readonly WaitForSeconds UPDATE_TIMER_WAIT = new WaitForSeconds(0.5f);
	private float[] m_original_friction_values;
	/// <summary>
	/// Identifier of the machine whose activation animation has already played. When it is empty,
	/// the next run plays the animation.
	/// </summary>
	private string m_current_active_effect_machine = string.Empty;

	private NamedValueBool m_frost_effect_active;

	public override void init()
	{
		base.init();
		m_save_key_machine_id_to_time_remaining = Type + DOT + "MachineIDToTimeRemaining";
		m_original_friction_values = new float[m_physic_materials_to_alter.Length];
		// on_deactivate restores exactly these values, so whatever friction the materials have at
		// init becomes the value restored later.
		save_original_friction_values();

		m_frost_effect_active = NamedValueRegistry.Root.set_bool("CraftingEvent.FrostEffect.Active", false);
	}

	#region Data Loading and Saving

	void save_original_friction_values()
	{
		for(int i = 0; i < m_physic_materials_to_alter.Length; i++)
		{
			m_original_friction_values[i] = m_physic_materials_to_alter[i].dynamicFriction;
		}
	}
		
	public override void load()
	{
		base.load();
		InstantBoostBase.load_dict(m_save_key_machine_id_to_time_remaining, m_machine_id_to_time_remaining);
	}

	public override void save()
	{
		base.save();
		InstantBoostBase.save_dict(m_save_key_machine_id_to_time_remaining, m_machine_id_to_time_remaining);
	}

	#endregion

	protected override void on_activate(Machine machine)
	{
		// With friction 1.0 and a multiplier of 0.5, the first activation sets 0.5. A queued
		// reactivation leaves it at 0.5 instead of 0.25.
		if (m_frost_effect_active.get_value() == false)
		{
			m_frost_effect_active.set_value(true);

			for (int i = 0; i < m_physic_materials_to_alter.Length; i++)
			{
				m_physic_materials_to_alter[i].dynamicFriction *= m_friction_multiplier;
			}
		}
	}

	protected override void on_deactivate(Machine machine)
	{
		m_frost_effect_active.set_value(false);

		for(int i = 0; i < m_physic_materials_to_alter.Length; i++)
		{
			m_physic_materials_to_alter[i].dynamicFriction = m_original_friction_values[i];
		}

	}

	protected override IEnumerator on_activate_coroutine(Machine machine)
	{
		float time_remaining = get_time_remaining_for_machine_id(machine.Identifier);
		// Time left over from an interrupted run is resumed. When none is left, a full
		// m_duration_in_seconds starts.
		if(time_remaining <= 0f)
		{
			time_remaining = m_duration_in_seconds;
			m_machine_id_to_time_remaining[machine.Identifier] = time_remaining;
		}

		if(machine.Identifier != m_current_active_effect_machine)	// Only play animation once and not per boost effect.
		{
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.FrostEffect);
			MachineProxy.CurrentMachine.play_machine_animation("FrostEffectActivate");
		}
		m_current_active_effect_machine = machine.Identifier;

		while(time_remaining > 0f)
		{
			float time_before = Time.time;
			yield return UPDATE_TIMER_WAIT;
			// While paused, the elapsed wait is not subtracted, so paused time does not count down
			// the effect.
			if(machine.IsPaused) { continue; }
			// The drop in Time.time across each wait is subtracted. A 30 second duration takes
			// about 60 unpaused steps.
			time_remaining -= (Time.time - time_before);
			m_machine_id_to_time_remaining[machine.Identifier] = time_remaining;
		}
		// The last step can overshoot below zero. Setting 0 makes the next activation start a full
		// duration.
		m_machine_id_to_time_remaining[machine.Identifier] = 0f;

		int pending_boosts;
		m_machine_id_to_pending_boosts.TryGetValue(machine.Identifier, out pending_boosts);
		// This count is read before try_start_pending_boost takes one off it, so a non-zero value
		// means another run follows and the frost stays visible.
		if(pending_boosts == 0)		// Animate only when there are no more pending boosts or when there are no pending boosts and the timer completes.
		{
			m_current_active_effect_machine = string.Empty;
			MachineProxy.CurrentMachine.play_machine_animation("FrostEffectDeactivate");
		}
	}
		
	/// Because the frost effect has different behaviour.
	protected override void on_post_machine_set_listener(Machine machine, string load_type)
	{
		StopAllCoroutines();
		// Cleared so the activation animation plays again on the new machine.
		m_current_active_effect_machine = string.Empty;		// Reset

		if(get_time_remaining_for_machine_id(machine.Identifier) > 0f)
		{
			// Resumes the saved timer through activate without using up a pending entry.
			GameHelper.wait_to_call(this, () => { activate(machine); });
		}
		else
		{
			GameHelper.wait_to_call(this, () => { try_start_pending_boost(machine); });
		}
	}

	public float get_time_remaining_for_machine_id(string machine_id)
	{
		float time_remaining;
		// A missing machine id returns 0, which callers treat as no effect running.
		m_machine_id_to_time_remaining.TryGetValue(machine_id, out time_remaining);
		return time_remaining;
	}
}
