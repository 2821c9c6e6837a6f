using System.Collections;
using UnityEngine;

/// <summary>
/// Instant boost: a wave of coins lands on the field, then the plow pushes faster and further for
/// a while (the plow reads PlowSpeedMultiplier and PlowMaxZ while the state is Active).
/// </summary>
public class InstantBoostMegaPushWithCoinWave : InstantBoostBase
{
	/// <summary>
	/// Stage of the boost.
	/// </summary>
	public enum MegaPushState
	{
		Inactive = 0,
		CoinWave = 1,
		Active = 2
	}

	[SerializeField] private float m_duration_in_seconds = 10f;
	[SerializeField] private float m_plow_speed_multiplier = 2f;
	[SerializeField] private float m_plow_max_z = -1.5f;

	private static readonly WaitForSeconds UPDATE_TIMER_WAIT = new WaitForSeconds(0.5f);
	private MegaPushState m_current_mega_push_state = MegaPushState.Inactive;

	/// <summary>
	/// Stage the boost is in now.
	/// </summary>
	public MegaPushState CurrentMegaPushState
	{
		get { return m_current_mega_push_state; }
	}

	/// <summary>
	/// Plow speed factor during the push (times the trigger's multiplier).
	/// </summary>
	public float PlowSpeedMultiplier
	{
		get { return m_plow_speed_multiplier * m_current_factor_multiplier; }
	}

	/// <summary>
	/// How far forward the plow goes during the push.
	/// </summary>
	public float PlowMaxZ
	{
		get { return m_plow_max_z; }
	}

	protected override IEnumerator on_activate_coroutine(Machine machine)
	{
		m_current_mega_push_state = MegaPushState.CoinWave;
		CoinEffectWave coin_wave = MonoBehaviourSingleton<CoinEffectWave>.Instance;
		if (coin_wave != null)
		{
			yield return coin_wave.activate_coroutine();
		}

		m_current_mega_push_state = MegaPushState.Active;
		float time_remaining = m_duration_in_seconds;
		while (time_remaining > 0f)
		{
			float time_before = Time.time;
			yield return UPDATE_TIMER_WAIT;
			// A paused machine does not use up the push.
			if (machine.IsPaused) { continue; }
			time_remaining -= Time.time - time_before;
		}

		m_current_mega_push_state = MegaPushState.Inactive;
	}

	protected override void on_deactivate(Machine machine)
	{
		m_current_mega_push_state = MegaPushState.Inactive;
	}

	protected override void on_post_machine_set_listener(Machine machine, string load_type)
	{
		// Leaving the machine ends a push in progress; pending pushes start on the next machine.
		m_current_mega_push_state = MegaPushState.Inactive;
		base.on_post_machine_set_listener(machine, load_type);
	}
}
