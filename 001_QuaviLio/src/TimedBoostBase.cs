using System;
using UnityEngine;

/// <summary>
/// A boost that stays active while it has seconds left. Each trigger adds the default duration, so
/// buying the boost again extends it. The countdown runs in game time (frame time), so a boost does
/// not run down while the game is paused or closed; the seconds left are saved under SaveKeyPrefix.
/// </summary>
public abstract class TimedBoostBase : BoostBase
{
	private const string SAVE_KEY_SECONDS_REMAINING = "SecondsRemaining";
	private const string SAVE_KEY_FACTOR_MULTIPLIER = "FactorMultiplier";

	[SerializeField] protected float m_default_seconds_to_add = 600f;
	[SerializeField] protected bool m_user_extendable = true;
	[SerializeField] protected int m_sort_weight = 0;

	private float m_seconds_remaining = 0f;
	private int m_last_saved_whole_seconds = -1;

	/// <summary>
	/// The largest multiplier of the triggers since the boost last started; back to 1 when it ends.
	/// </summary>
	protected float m_current_factor_multiplier = 1f;

	/// <summary>
	/// Raised with true when the boost starts and with false when it runs out or is deactivated.
	/// </summary>
	public event Action<bool> on_boost_active_changed_event;

	/// <summary>
	/// Prefix of this boost's save keys; the boost type unless a subclass names its own.
	/// </summary>
	public virtual string SaveKeyPrefix
	{
		get { return Type.ToString(); }
	}

	/// <summary>
	/// Seconds one trigger adds.
	/// </summary>
	public float DefaultSecondsToAdd
	{
		get { return m_default_seconds_to_add; }
	}

	/// <summary>
	/// One trigger's duration as hours:minutes:seconds, for shop and boost lists.
	/// </summary>
	public string DisplayDefaultDuration
	{
		get { return DateTimeUtilities.get_formatted_time_span(m_default_seconds_to_add); }
	}

	/// <summary>
	/// Whether the player may buy more time for this boost from the active boosts list.
	/// </summary>
	public bool UserExtendable
	{
		get { return m_user_extendable; }
	}

	/// <summary>
	/// Order among inactive boosts in the active boosts list (active ones sort by time left).
	/// </summary>
	public int SortWeight
	{
		get { return m_sort_weight; }
	}

	/// <summary>
	/// Seconds left; 0 when the boost is not active.
	/// </summary>
	public float SecondsRemaining
	{
		get { return m_seconds_remaining; }
	}

	/// <summary>
	/// True while seconds remain.
	/// </summary>
	public bool IsActive
	{
		get { return m_seconds_remaining > 0f; }
	}

	/// <summary>
	/// Adds one default duration. While active, the strongest multiplier given so far is kept.
	/// </summary>
	public override void trigger(float factor_multiplier)
	{
		m_current_factor_multiplier = IsActive ? Mathf.Max(m_current_factor_multiplier, factor_multiplier) : factor_multiplier;
		add_seconds(m_default_seconds_to_add);
	}

	/// <summary>
	/// Adds time; starts the boost when it was not active. Zero or negative seconds change nothing.
	/// </summary>
	public void add_seconds(float seconds)
	{
		if (seconds <= 0f)
		{
			return;
		}

		bool was_active = IsActive;
		m_seconds_remaining += seconds;
		save();

		if (!was_active)
		{
			on_active_changed(true);
		}
	}

	/// <summary>
	/// Ends the boost at once.
	/// </summary>
	public void deactivate()
	{
		if (!IsActive)
		{
			return;
		}

		m_seconds_remaining = 0f;
		m_current_factor_multiplier = 1f;
		save();
		on_active_changed(false);
	}

	public override void init()
	{
	}

	public override void load()
	{
		m_seconds_remaining = Mathf.Max(0f, SaveSystemHelper.get_float(SaveKeyPrefix + DOT + SAVE_KEY_SECONDS_REMAINING, 0f));
		m_current_factor_multiplier = SaveSystemHelper.get_float(SaveKeyPrefix + DOT + SAVE_KEY_FACTOR_MULTIPLIER, 1f);

		if (IsActive)
		{
			on_active_changed(true);
		}
	}

	public override void save()
	{
		m_last_saved_whole_seconds = Mathf.CeilToInt(m_seconds_remaining);
		SaveSystemHelper.set_float(SaveKeyPrefix + DOT + SAVE_KEY_SECONDS_REMAINING, m_seconds_remaining);
		SaveSystemHelper.set_float(SaveKeyPrefix + DOT + SAVE_KEY_FACTOR_MULTIPLIER, m_current_factor_multiplier);
	}

	/// <summary>
	/// Subclasses refresh their active factors here before listeners hear of the change.
	/// </summary>
	protected virtual void on_active_changed(bool active)
	{
		if (!active)
		{
			m_current_factor_multiplier = 1f;
		}

		if (on_boost_active_changed_event != null)
		{
			on_boost_active_changed_event(active);
		}
	}

	/// <summary>
	/// Counts down in frame time; the time left is written to the save once per whole second.
	/// </summary>
	protected virtual void Update()
	{
		if (!IsActive)
		{
			return;
		}

		m_seconds_remaining -= Time.deltaTime;
		if (m_seconds_remaining <= 0f)
		{
			m_seconds_remaining = 0f;
			save();
			on_active_changed(false);
			return;
		}

		if (Mathf.CeilToInt(m_seconds_remaining) != m_last_saved_whole_seconds)
		{
			save();
		}
	}
}
