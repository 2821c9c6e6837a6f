/*
 * Animates an on-screen coin count toward the player's real primary-currency amount instead of
 * jumping to it. init subscribes to resource change events and seeds DisplayCoins; each change
 * sets the target on one shared IncrementCoroutineInfo and starts property_increment_coroutine if
 * it isn't already running. The coroutine moves the shown value one coin per step for small gaps,
 * or lerps it over a fixed time for large ones, and calls pulse_coin_counter periodically. The
 * shown value and the pulse flag are named values registered in Awake and reached through the
 * static properties.
 */
using UnityEngine;
using System.Collections;
using System;

public class DisplayValueManager : MonoBehaviourSingleton<DisplayValueManager>
{
	/// <summary>
	/// Holds one animated value: its target, getter and setter delegates, an optional periodic
	/// callback and timing constants, plus the running and mode flags that the coroutine updates.
	/// </summary>
	private class IncrementCoroutineInfo
	{
		public float m_time_steps = .25f;
		public float m_total_time = 3f;
		/// <summary>
		/// Cached 1 / m_total_time; set_constants recomputes it, so this default only approximates
		/// 1/3.
		/// </summary>
		public float m_inverse_total_time = 0.33f;
		public float m_time_between_periodic_action = 0.75f;
		public int m_difference_before_time_based_mode = 10;

		public bool m_coroutine_running;
		public bool m_duration_fixed;
		public int m_target_value;
		public Action<int> m_set_display_value;
		public Func<int> m_get_display_value;
		public Action m_periodic_function_call;

		public IncrementCoroutineInfo(int base_value, Action<int> value_setter, Func<int> value_getter, Action periodic_function_call = null)
		{
			m_target_value = base_value;
			m_set_display_value = value_setter;
			m_get_display_value = value_getter;
			m_periodic_function_call = periodic_function_call;
		}

		public void set_constants(float time_step, float total_time, float time_between_action, int difference_before_switch)
		{
			m_time_steps = time_step;
			m_total_time = total_time;
			m_time_between_periodic_action = time_between_action;
			m_difference_before_time_based_mode = difference_before_switch;
			m_inverse_total_time = 1f / m_total_time;
		}
	}

	[SerializeField] private float m_time_step_coin_display = .25f;
	// The total time is for the value displayed to match the actual value.
	[SerializeField] private float m_total_time_coin_display = 3f;
	[SerializeField] private float m_time_between_pulses_coin_display = .75f;
	// Differences larger than this switch to "Lerp" mode.
	[SerializeField] private int m_coins_before_time_based_mode = 10;
	private static NamedValueInt s_display_coins = null;
	private static NamedValueBool s_player_coins_scaling_active;
	/// <summary>
	/// Both handles stay null until Awake registers them.
	/// </summary>
	public static int DisplayCoins { get => s_display_coins.get_value(); set => s_display_coins.set_value(value); }
	public static bool PlayerCoinsScalingActive { get => s_player_coins_scaling_active.get_value(); set => s_player_coins_scaling_active.set_value(value); }

	IncrementCoroutineInfo m_display_coin_coroutine_info;
	
	void Awake()
	{
		Instance = this;
		s_display_coins = NamedValueRegistry.Root.set_int("DisplayValueManager.DisplayCoins", 0);
		s_player_coins_scaling_active = NamedValueRegistry.Root.set_bool("DisplayValueManager.PlayerCoinsScalingActive", true);
	}

	/// <summary>
	/// Must run after Awake, because it writes DisplayCoins, and before any coin change arrives,
	/// because the listener uses m_display_coin_coroutine_info.
	/// </summary>
	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;

		DisplayCoins = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
		m_display_coin_coroutine_info = new IncrementCoroutineInfo(DisplayCoins, set_coin_display_value, get_coin_display_value, pulse_coin_counter);
		m_display_coin_coroutine_info.set_constants(m_time_step_coin_display, m_total_time_coin_display, m_time_between_pulses_coin_display, m_coins_before_time_based_mode);
		
		StopwatchHelper.Stop(string.Empty);
	}

	private void set_coin_display_value(int display_value)
	{
		DisplayCoins = display_value;
	}

	private int get_coin_display_value()
	{
		return DisplayCoins;
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		switch (resource_type)
		{
			case PlayerResourceType.PrimaryCurrency:
				// A gap of one coin or less is shown at once without animation, e.g. 100 to 101.
				if (Mathf.Abs(DisplayCoins - amount) <= 1)
				{
					DisplayCoins = amount;
					break;
				}
				// A coroutine that is already running picks up the new target on its next frame.
				m_display_coin_coroutine_info.m_target_value = amount;
				if (!m_display_coin_coroutine_info.m_coroutine_running)
				{
					// The coroutine sets m_coroutine_running while it runs, so this check blocks a
					// second start.
					StartCoroutine(property_increment_coroutine(m_display_coin_coroutine_info));
				}
				break;
		}
	}

	private IEnumerator property_increment_coroutine(IncrementCoroutineInfo increment_info)
	{
		increment_info.m_coroutine_running = true;
		// The mode is picked at the start: gaps larger than m_difference_before_time_based_mode
		// lerp over m_total_time, and smaller ones step one coin at a time.
		check_set_duration_fixed(increment_info);
		float t = 0;
		// Starting the periodic timer full makes the first pulse fire on the first frame.
		float periodic_t = increment_info.m_time_between_periodic_action;
		// start_value is taken once, so fixed-time mode always lerps from where this run began.
		float start_value = increment_info.m_get_display_value();
		while (increment_info.m_get_display_value() != increment_info.m_target_value)
		{
			// In step mode the gap is rechecked each frame, so a larger new target switches to
			// fixed-time mode and resets t; once fixed, the mode stays for the rest of the run.
			if (!increment_info.m_duration_fixed && check_set_duration_fixed(increment_info))
			{
				t = 0;
			}

			if (increment_info.m_duration_fixed)
			{
				// With the defaults, 100 to 150 takes 3 seconds and shows 125 after 1.5; Lerp
				// clamps t at 1, so the value lands exactly on the target and the loop ends.
				t += Time.deltaTime * increment_info.m_inverse_total_time;
				float lerp_value = (Mathf.Lerp(start_value, increment_info.m_target_value, t));
				increment_info.m_set_display_value(Mathf.RoundToInt(lerp_value));
			}
			else
			{
				t += Time.deltaTime;
				// Step mode adds or subtracts one coin every m_time_steps seconds: 100 to 105 at
				// 0.25 s takes about 1.25 s.
				if (t >= increment_info.m_time_steps)
				{
					t -= increment_info.m_time_steps;
					increment_info.m_set_display_value(increment_info.m_get_display_value() +
					                                   (int) Mathf.Sign(increment_info.m_target_value - increment_info.m_get_display_value()));
				}
			}

			if (increment_info.m_periodic_function_call != null)
			{
				periodic_t += Time.deltaTime;
				if (periodic_t >= increment_info.m_time_between_periodic_action)
				{
					periodic_t -= increment_info.m_time_between_periodic_action;
					increment_info.m_periodic_function_call();
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// Cleared only once the value reaches the target, which lets the listener start a new run.
		increment_info.m_coroutine_running = false;
	}

	private bool check_set_duration_fixed(IncrementCoroutineInfo increment_info)
	{
		// Sets and returns the mode flag by comparing the current gap with the threshold.
		increment_info.m_duration_fixed =
			Mathf.Abs(increment_info.m_get_display_value() - increment_info.m_target_value) >
			increment_info.m_difference_before_time_based_mode;
		return increment_info.m_duration_fixed;
	}

	public static void pulse_coin_counter()
	{
		// Raises the shared scaling flag; this class never clears it.
		PlayerCoinsScalingActive = true;
	}
}
