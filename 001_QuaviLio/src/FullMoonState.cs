/*
 * Defines the Full Moon state objects that FullMoonMode drives each frame. The base update counts
 * down the shared timer on the singleton and toggles the low-time badge. Starting runs the
 * conversion scan and coroutines and moves to Active when both finish. Active tries the near miss
 * once and moves to Ending when time runs out. All shared data lives on the FullMoonMode
 * singleton.
 */
using UnityEngine;

public class FullMoonState
{
	/// <summary>
	/// Active compares the remaining time against this value through NearMissTriggerTime.
	/// </summary>
	private float m_near_miss_trigger_time = -1f;

	public float NearMissTriggerTime
	{
		get
		{
			return m_near_miss_trigger_time;
		}

	}
	public virtual void begin_state()
	{

	}

	public virtual void update(float delta_time)
	{
		// Once time is at or below zero the countdown stops, but a single step can still
		// overshoot: 0.01 left minus 0.016 gives -0.006.
		if (MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining <= 0)
		{
			return;
		}

		MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining -= delta_time;

		// With the default threshold of 5, the badge shows from 5.0 seconds remaining downward.
		if (MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining <= MonoBehaviourSingleton<FullMoonMode>.Instance.m_low_time_warning_hud)
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_badge_is_active.set_value(true);
		}
		else
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_badge_is_active.set_value(false);
		}
	}

	public virtual void end_state()
	{

	}

	/// <summary>
	/// Invalid is not a key in STATE_CONTAINER.
	/// </summary>
	public virtual FullMoonStateIDs get_state_name()
	{
		return FullMoonStateIDs.Invalid;
	}
}

public class FullMoonStateStarting : FullMoonState
{
	public override void begin_state()
	{
		MonoBehaviourSingleton<FullMoonMode>.Instance.get_items_to_convert();
		MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_is_active.set_value(true);

		MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissTriggeredThisSession = false;
		MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissSpawnedSomething = false;

		CoroutineManager.Instance.start_coroutine(this,
			"full_moon_coin_transform",
			MonoBehaviourSingleton<FullMoonMode>.Instance.full_moon_coin_transform_coroutine());
		CoroutineManager.Instance.start_coroutine(this,
			"full_moon_prize_transform",
			MonoBehaviourSingleton<FullMoonMode>.Instance.full_moon_prize_transform_coroutine());

		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.HauntedFullMoonTransitionIn);

		MonoBehaviourSingleton<HauntedMachineAnimation>.Instance.play_effects(HauntedMachineEffectsType.FullMoonLighting);
	}

	public override void update(float delta_time)
	{
		base.update(delta_time);

		// Checked after the countdown each frame, so Active begins once both transform coroutines
		// have cleared their flags.
		if (!MonoBehaviourSingleton<FullMoonMode>.Instance.IsConversionInProgress)
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.transition_to_state(FullMoonStateIDs.Active);
		}
	}

	public override FullMoonStateIDs get_state_name()
	{
		return FullMoonStateIDs.Starting;
	}
}

public class FullMoonStateActive : FullMoonState
{
	public override void begin_state()
	{
		MonoBehaviourSingleton<FullMoonMode>.Instance.m_full_moon_mode_is_active.set_value(true);
		MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissSpawnedSomething = false;

		MonoBehaviourSingleton<FullMoonMode>.Instance.ShouldAttemptMoreTimeTutorial = true;

		MonoBehaviourSingleton<HauntedMachineAnimation>.Instance.play_effects(HauntedMachineEffectsType.FullMoonLighting);
	}

	public override void update(float delta_time)
	{
		base.update(delta_time);

		//only try once after entering new state
		if (!MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissTriggeredThisSession
			&& MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining <= NearMissTriggerTime)
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.NearMissTriggeredThisSession = true;

			MonoBehaviourSingleton<FullMoonMode>.Instance.near_miss_prize_spawn();
		}

		// At zero or below, hands off to Ending.
		if (MonoBehaviourSingleton<FullMoonMode>.Instance.FullMoonModeTimeRemaining <= 0)
		{
			MonoBehaviourSingleton<FullMoonMode>.Instance.transition_to_state(FullMoonStateIDs.Ending);
		}
	}

	public override FullMoonStateIDs get_state_name()
	{
		return FullMoonStateIDs.Active;
	}
}
