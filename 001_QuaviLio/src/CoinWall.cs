/*
 * Moves the wall along m_direction between its lowered and raised local positions at a fixed
 * speed, and keeps it raised while a countdown runs that each raise extends. Awake caches the
 * starting position, and init must run before raise or lower because it computes travel distances,
 * transition times and offset vectors. Update advances a 0-to-1 progress value and steps through
 * the states, lowering the wall when the countdown runs out. A flush-surface mode raises the wall
 * with its own offset and holds it without counting down. save_state and load_state persist state,
 * remaining time and progress under a key prefix.
 */
using UnityEngine;
using System;

public class CoinWall : MonoBehaviour
{
	/// <summary>
	/// The state is saved as its int value, so reordering these members changes what load_state
	/// reads back.
	/// </summary>
	public enum WallState
	{
		Rising = 0,
		Lowering,
		FullyRisen,
		FullyLowered
	}

	/// <summary>
	/// This event is static, so subscribers hear raises from every wall, while the two instance
	/// events are per wall.
	/// </summary>
	public static event Action coin_wall_activated_event;
	public event Action coin_wall_lowering_event;
	public event Action coin_walls_time_boosted_event;

	/// <summary>
	/// Units per second, so a travel distance of 2 gives a transition time of 2 seconds.
	/// </summary>
	private const float WALL_MOVE_SPEED				= 1.0f;
	private const float ACTIVATION_SOUND_DELAY		= 0.5f;

	private const float WARNING_TIME_SECONDS		= 10.0f;

	[SerializeField] private float m_active_position_y = 0.0f;
	[SerializeField] private float m_inactive_position_y = 0.0f;
	[SerializeField] private float m_flush_surface_active_position_y = -0.035f;
	[SerializeField] private GameObject m_flush_surface_collection_collider = null;
	[SerializeField] private Vector3 m_direction = MathHelper.VECTOR3_UP;

	/// <summary>
	/// This is the lowered position from Awake, and every placement is this plus a scaled offset
	/// times progress.
	/// </summary>
	private Vector3 m_starting_position = MathHelper.VECTOR3_ZERO;
	private WallState m_state = WallState.FullyLowered;
	/// <summary>
	/// This holds the Time.time of the last countdown step, and it is reset whenever counting
	/// resumes so paused or inactive time is not subtracted.
	/// </summary>
	private float m_last_frame_time = 0.0f;
	private bool m_paused_timer = false;
	private float m_remaining_time = 0.0f;
	/// <summary>
	/// Progress runs from 0 when fully lowered to 1 when fully raised.
	/// </summary>
	private float m_normalized_time = 0.0f;
	private float m_movement_distance = 1.0f;
	private float m_coin_wall_transition_time = 0.0f;
	private Vector3 m_scaled_direction = MathHelper.VECTOR3_ZERO;
	private NamedValue<float> m_barrier_duration = null;
	private Transform m_cached_transform = null;
	private bool m_is_flush_surface_active = false;
	private bool m_is_flush_surface_lowering = false;
	private float m_flush_surface_movement_distance = 1.0f;
	private float m_flush_surface_transition_time = 0.0f;
	private Vector3 m_flush_surface_scaled_direction = MathHelper.VECTOR3_ZERO;

	public float RemainingTime
	{
		get { return m_remaining_time; }
	}

	public bool PausedTimer
	{
		get { return m_paused_timer; }
	}

	public WallState CoinWallState
	{
		get { return m_state; }
	}

	void Awake()
	{
		m_cached_transform = this.transform;
		m_starting_position = m_cached_transform.localPosition;
	}

	public void init(NamedValue<float> barrier_duration)
	{
		m_barrier_duration = barrier_duration;

		// For example, active 1.5 and inactive -0.5 give a distance of 2, a 2-second transition
		// and an offset of m_direction times 2.
		m_movement_distance = Mathf.Abs(m_active_position_y - m_inactive_position_y);
		m_coin_wall_transition_time = m_movement_distance / WALL_MOVE_SPEED;
		m_normalized_time = 0.0f;
		m_scaled_direction = m_direction * m_movement_distance;

		m_flush_surface_movement_distance = Mathf.Abs(m_flush_surface_active_position_y - m_inactive_position_y);
		m_flush_surface_transition_time = m_flush_surface_movement_distance / WALL_MOVE_SPEED;
		m_flush_surface_scaled_direction = m_direction * m_flush_surface_movement_distance;

		// Start off deactivated and wait to be prompted by the game.
		gameObject.SetActive(false);
	}

	public void shutdown()
	{
		m_barrier_duration = null;
	}

	public void save_state(string save_string_prefix)
	{
		SaveSystemHelper.set_int(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallState), (int)m_state);
		SaveSystemHelper.set_float(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallRemainingTime), m_remaining_time);
		SaveSystemHelper.set_float(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallNormalizedTime), m_normalized_time);
	}

	public void load_state(string save_string_prefix)
	{
		// The current field values act as defaults when a key is absent.
		m_state = (WallState)SaveSystemHelper.get_int(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallState), (int)m_state);
		m_remaining_time = SaveSystemHelper.get_float(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallRemainingTime), m_remaining_time);
		m_normalized_time = SaveSystemHelper.get_float(save_string_prefix + '.' + GameSaveKeys.get_save_key(GameSaveKeys.Ids.CoinWallNormalizedTime), m_normalized_time);

		// Placement uses the coin wall offset, even if the saved progress came from flush-surface
		// movement.
		m_cached_transform.localPosition = m_starting_position + m_scaled_direction * m_normalized_time;
		gameObject.SetActive(!(m_state == WallState.FullyLowered));
		m_last_frame_time = Time.time;
	}

	public void raise()
	{
		WallState previous_state = m_state;
		start_raise();
		if (null != coin_wall_activated_event)
		{
			coin_wall_activated_event();
		}

		// previous_state is captured before start_raise changes it, so the boost event fires only
		// when the raise extends a wall that is already rising or fully risen.
		if (previous_state != WallState.FullyLowered
			&& previous_state != WallState.Lowering
			&& null != coin_walls_time_boosted_event)
		{
			coin_walls_time_boosted_event();
		}
	}

	void start_raise(bool silent=false)
	{
		// A raise of an already rising or risen wall changes neither the state nor the sound, and
		// only adds time.
		if ((m_state == WallState.FullyLowered) || (m_state == WallState.Lowering))
		{
			m_state = WallState.Rising;
			if (!silent)
			{
				MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Barriers, ACTIVATION_SOUND_DELAY, 1.0f, false, false, 1.0f);
			}
		}

		gameObject.SetActive(true);
		m_last_frame_time = Time.time;

		if (!m_is_flush_surface_active)
		{
			// Time accumulates, so 3 seconds left plus a duration of 10 gives 13, but flush mode
			// adds none.
			m_remaining_time += m_barrier_duration.Value;
		}
	}

	public void lower(bool silent=false)
	{
		if (m_state != WallState.FullyLowered)
		{
			m_state = WallState.Lowering;
			if (!silent)
			{
				MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.BarriersDown, 0.0f, 1.0f, false, false, 1.0f);
			}
		}
		// The remaining time is cleared even when the wall was already fully lowered.
		m_remaining_time = 0.0f;

		if (null != coin_wall_lowering_event)
		{
			coin_wall_lowering_event();
		}
	}

	public void activate_flush_surface(bool is_active)
	{
		m_is_flush_surface_active = is_active;
		m_is_flush_surface_lowering = !is_active && (m_remaining_time <= 0.0f);  // Means the wall came up for regular was interrupted
		// Pausing here does not stop Update while flush mode is on, because its early return needs
		// flush mode off.
		pause_timer(is_active);
		if (is_active)
		{
			start_raise(silent: true);
		}

		if (null != m_flush_surface_collection_collider)
		{
			m_flush_surface_collection_collider.SetActive(m_is_flush_surface_active);
			if (!m_is_flush_surface_active)
			{
				MonoBehaviourSingleton<ItemStorage>.Instance.wake_all_items();
			}
		}
	}

	public void pause_timer(bool on_off)
	{
		m_paused_timer = on_off;
		if (!m_paused_timer)
		{
			m_last_frame_time = Time.time;
		}
	}

	void Update()
	{
		// A paused timer freezes motion only outside flush mode.
		if (WallState.FullyLowered == m_state
			|| (m_paused_timer && !m_is_flush_surface_active))
		{
			return;
		}

		float normalized_speed;
		Vector3 scaled_direction;
		// Pending barrier time selects the coin wall offset even in flush mode, and the flush
		// offset is used only when no time remains.
		if (m_remaining_time > 0.0f)
		{
			normalized_speed = Time.deltaTime / m_coin_wall_transition_time;
			scaled_direction = m_scaled_direction;
		}
		else if (m_is_flush_surface_active || m_is_flush_surface_lowering)
		{
			normalized_speed = Time.deltaTime / m_flush_surface_transition_time;
			scaled_direction = m_flush_surface_scaled_direction;
		}
		else
		{
			normalized_speed = Time.deltaTime / m_coin_wall_transition_time;
			scaled_direction = m_scaled_direction;
		}

		switch (m_state)
		{
			case WallState.Rising:
			{
				if (!m_is_flush_surface_active)
				{
					// The countdown already runs while the wall is still rising.
					m_remaining_time -= (Time.time - m_last_frame_time);
				}
				m_normalized_time = Mathf.Clamp01(m_normalized_time + normalized_speed);
				// Reaching 1 after clamping switches the wall to the countdown state.
				if (Mathf.Approximately(m_normalized_time, 1.0f))
				{
					m_state = WallState.FullyRisen;
				}
				m_cached_transform.localPosition = m_starting_position + scaled_direction * m_normalized_time;
				m_is_flush_surface_lowering = false;
				break;
			}
			case WallState.Lowering:
			{
				m_normalized_time = Mathf.Clamp01(m_normalized_time - normalized_speed);
				if (Mathf.Approximately(m_normalized_time, 0.0f))
				{
					m_state = WallState.FullyLowered;
					// Snapping to the start removes any leftover offset from the final clamped
					// step.
					m_cached_transform.localPosition = m_starting_position;
					if (null != m_flush_surface_collection_collider)
					{
						m_flush_surface_collection_collider.SetActive(false);
						MonoBehaviourSingleton<ItemStorage>.Instance.wake_all_items();
					}
					// Deactivating stops Update until start_raise or load_state reactivates the
					// object.
					gameObject.SetActive(false);
				}
				else
				{
					m_cached_transform.localPosition = m_starting_position + scaled_direction * m_normalized_time;
				}
				break;
			}
			case WallState.FullyRisen:
			{
				if (!m_is_flush_surface_active)
				{
					// start counting down
					m_remaining_time -= (Time.time - m_last_frame_time);
					if ((null == m_barrier_duration) || m_remaining_time <= 0.0f)
					{
						// A wall dropping after flush mode without pending time lowers silently.
						lower(m_is_flush_surface_lowering);
					}
				}
				break;
			}
			case WallState.FullyLowered:
			{
				m_is_flush_surface_lowering = false;
				break;
			}
		}
		// This is updated every frame so the next subtraction covers exactly one frame of elapsed
		// time.
		m_last_frame_time = Time.time;
	}
}
