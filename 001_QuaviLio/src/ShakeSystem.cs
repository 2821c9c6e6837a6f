using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The shake meter. Shake points build up over time (faster while the shake-points boost runs)
/// and from rewards, up to three levels of 320 points. A shake (HUD button or shaking the device)
/// spends the charged levels and shakes the machine by that level; subclasses add the machine's
/// own shake effect (cannon, dice) on top.
/// </summary>
public class ShakeSystem : MonoBehaviourSingleton<ShakeSystem>
{
	/// <summary>
	/// Strength of a shake: the number of charged meter levels it spends.
	/// </summary>
	public enum ShakeLevel
	{
		None = 0,
		Small = 1,
		Medium = 2,
		Large = 3
	}

	/// <summary>
	/// Why the shake points changed.
	/// </summary>
	public enum ShakePointsTransactionType
	{
		Debug = 0,
		ShakeButtonPress = 1,
		ShakeDevice = 2,
		Regen = 3,
		Reward = 4
	}

	public const int POINTS_PER_SHAKE_LEVEL = 320;
	public const int MAX_SHAKE_POINTS = POINTS_PER_SHAKE_LEVEL * (int)ShakeLevel.Large;
	private const string SAVE_KEY_SHAKE_POINTS = "ShakeSystem.ShakePoints";
	private const string NAMED_VALUE_CURRENT_SHAKE_POINTS = "CurrentShakePoints";
	private const string CALLBACK_SHAKE_BUTTON = "ShakeSystem.OnShakeButtonPressed";

	[SerializeField] private float m_shake_points_per_second = 1f;
	[SerializeField] private float m_accelerometer_threshold = 2f;
	[SerializeField] private float m_shake_impulse_per_level = 1.5f;
	[SerializeField] private float m_shake_duration_per_level = 0.5f;

	private NamedValueInt m_current_shake_points;
	private int m_shake_points = 0;
	private float m_partial_points = 0f;
	private bool m_shake_enabled = true;
	private bool m_shake_via_accelerometer_enabled = true;
	private bool m_is_shaking = false;
	private bool m_is_initialized = false;

	/// <summary>
	/// Raised when a player's shake spends the meter, with its level.
	/// </summary>
	public static event Action<ShakeLevel> on_shake_applied_event;

	/// <summary>
	/// Raised when the points change, with the points before and the reason.
	/// </summary>
	public static event Action<int, ShakePointsTransactionType> on_shake_points_changed_event;

	/// <summary>
	/// Levels the meter has charged now.
	/// </summary>
	public ShakeLevel CurrentShakeLevel
	{
		get { return (ShakeLevel)Mathf.Clamp(m_shake_points / POINTS_PER_SHAKE_LEVEL, 0, (int)ShakeLevel.Large); }
	}

	/// <summary>
	/// True while the machine is being shaken.
	/// </summary>
	public bool IsShaking
	{
		get { return m_is_shaking; }
	}

	/// <summary>
	/// Off while a screen or sequence must not be disturbed; shakes are refused.
	/// </summary>
	public bool ShakeEnabled
	{
		get { return m_shake_enabled; }
		set { m_shake_enabled = value; }
	}

	/// <summary>
	/// Off while the player touches menus, so moving the device does not shake.
	/// </summary>
	public bool ShakeViaAccelerometerEnabled
	{
		get { return m_shake_via_accelerometer_enabled; }
		set { m_shake_via_accelerometer_enabled = value; }
	}

	protected virtual void Awake()
	{
		MonoBehaviourSingleton<ShakeSystem>.Instance = this;
	}

	/// <summary>
	/// Loads the saved points, publishes them as "CurrentShakePoints" and listens to the shake button.
	/// </summary>
	public virtual void init()
	{
		validity_checks();
		m_shake_points = Mathf.Clamp(SaveSystemHelper.get_int(SAVE_KEY_SHAKE_POINTS, 0), 0, MAX_SHAKE_POINTS);
		m_current_shake_points = NamedValueRegistry.Root.set_int(NAMED_VALUE_CURRENT_SHAKE_POINTS, m_shake_points);
		DefaultCallbackRegistry.Instance.register_callback(CALLBACK_SHAKE_BUTTON, on_shake_button_receiver);
		m_is_initialized = true;
	}

	/// <summary>
	/// Checks the serialized settings (editor aid).
	/// </summary>
	protected virtual void validity_checks()
	{
		if (m_shake_points_per_second < 0f)
		{
			Debug.LogError("ShakeSystem: shake points per second must not be negative.", this);
		}
	}

	/// <summary>
	/// Adds (or with a negative amount removes) points, kept within 0 and the full meter.
	/// </summary>
	public void add_shake_points(int amount, ShakePointsTransactionType transaction_type)
	{
		set_shake_points(m_shake_points + amount, transaction_type);
	}

	/// <summary>
	/// Spends the charged levels and shakes the machine by them. Refused (false) while shaking is
	/// disabled or nothing is charged.
	/// </summary>
	protected virtual bool try_consume_shake_meter(ShakePointsTransactionType shake_type)
	{
		ShakeLevel level = CurrentShakeLevel;
		if (!m_shake_enabled || level == ShakeLevel.None)
		{
			return false;
		}

		set_shake_points(m_shake_points - ((int)level * POINTS_PER_SHAKE_LEVEL), shake_type);
		apply_shake(level);

		if (on_shake_applied_event != null)
		{
			on_shake_applied_event(level);
		}
		return true;
	}

	/// <summary>
	/// Shakes the machine: every loose body gets an upward, sideways kick that grows with the level,
	/// the device vibrates, and IsShaking stays on for the shake's duration.
	/// </summary>
	public void apply_shake(ShakeLevel level)
	{
		if (level == ShakeLevel.None)
		{
			return;
		}

		StartCoroutine(shake_coroutine(level));
	}

	private IEnumerator shake_coroutine(ShakeLevel level)
	{
		m_is_shaking = true;
		float impulse = m_shake_impulse_per_level * (int)level;
		Rigidbody[] bodies = FindObjectsOfType<Rigidbody>();
		for (int i = 0; i < bodies.Length; i++)
		{
			if (bodies[i] == null || bodies[i].isKinematic)
			{
				continue;
			}
			Vector3 kick = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 1f, UnityEngine.Random.Range(-0.5f, 0.5f)) * impulse;
			bodies[i].AddForce(kick, ForceMode.Impulse);
		}
		Utility.vibrate();

		yield return new WaitForSeconds(m_shake_duration_per_level * (int)level);
		m_is_shaking = false;
	}

	private void set_shake_points(int shake_points, ShakePointsTransactionType transaction_type)
	{
		int old_shake_points = m_shake_points;
		m_shake_points = Mathf.Clamp(shake_points, 0, MAX_SHAKE_POINTS);
		if (m_shake_points == old_shake_points)
		{
			return;
		}

		SaveSystemHelper.set_int(SAVE_KEY_SHAKE_POINTS, m_shake_points);
		if (m_current_shake_points != null)
		{
			m_current_shake_points.set_value(m_shake_points);
		}

		if (on_shake_points_changed_event != null)
		{
			on_shake_points_changed_event(old_shake_points, transaction_type);
		}
	}

	private void on_shake_button_receiver(int index, GameObject button)
	{
		try_consume_shake_meter(ShakePointsTransactionType.ShakeButtonPress);
	}

	/// <summary>
	/// Fills the meter over frame time (times the shake-points boost) and watches the accelerometer.
	/// </summary>
	protected virtual void Update()
	{
		if (!m_is_initialized)
		{
			return;
		}

		if (m_shake_points < MAX_SHAKE_POINTS)
		{
			TimedBoostMultiplier boost = BoostManager.get_timed_boost(BoostType.TimedBoostMultiplierShakePoints) as TimedBoostMultiplier;
			float factor = boost == null ? 1f : boost.ActiveFactor;
			m_partial_points += m_shake_points_per_second * factor * Time.deltaTime;
			int whole_points = Mathf.FloorToInt(m_partial_points);
			if (whole_points > 0)
			{
				m_partial_points -= whole_points;
				add_shake_points(whole_points, ShakePointsTransactionType.Regen);
			}
		}
		else
		{
			m_partial_points = 0f;
		}

		if (m_shake_via_accelerometer_enabled && !m_is_shaking
			&& Input.acceleration.sqrMagnitude > m_accelerometer_threshold * m_accelerometer_threshold)
		{
			try_consume_shake_meter(ShakePointsTransactionType.ShakeDevice);
		}
	}
}
