/*
 * Decides when a rewarded video placement may be offered and records each showing. init loads the
 * limits from Inspector fields, or, when an A/B variable name is set, from ABVariables with those
 * fields as defaults. It then restores the shown count, window end and last-shown time from save
 * data keyed by placement type. can_show_incentivized checks enabled state, the global and
 * per-placement frequency caps, the cooldown and the global cooldown, and shown updates and saves
 * the counters. Enabled stays false until init runs, so nothing can be shown before then.
 */
using UnityEngine;
using System;

public class Incentivized : MonoBehaviour
{	
	// Save Keys
	private const string FREQUENCY_CAP_RESET_DATE_SAVE_KEY_FORMAT = "Incentivized::{0}::FrequencyCapResetDate";
	/// <summary>
	/// Keys are formatted with PlacementType, so two components with the same placement share one
	/// set of saved counters.
	/// </summary>
	private const string FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY_FORMAT = "Incentivized::{0}::FrequencyCapTimesShown";
	private const string FREQUENCY_CAP_LAST_SHOWN_SAVE_KEY_FORMAT = "Incentivized::{0}::LastShownDate";

    // Inspector Variables
	[SerializeField] protected int m_cooldown = 0;
    [SerializeField] protected bool m_global_cooldown_enabled = false;
	[SerializeField] protected IncentVideoPlacement m_placement_type = IncentVideoPlacement.Invalid;
	[SerializeField] protected string m_placement_alias = string.Empty;
	[SerializeField] protected string m_ab_variable_name = string.Empty;
	/// <summary>
	/// -1 turns the per-placement cap off; init sets FrequencyCapEnabled only for values above -1.
	/// </summary>
	[SerializeField] protected int m_frequency_cap = -1;
	/// <summary>
	/// Length of the cap window in seconds; 86400 is one day.
	/// </summary>
	[SerializeField] protected int m_frequency_cap_reset_time = 86400;
    [SerializeField] protected bool m_global_frequency_cap_enabled = true;
	[SerializeField] protected bool m_enabled = true;
	
	// Properties
	public bool Enabled { get; private set; }
	public string Status { get; private set; }
	public bool GlobalFrequencyCapEnabled { get; private set; }
    public bool FrequencyCapEnabled { get; private set; }
	public int FrequencyCap { get; private set; }
	public int FrequencyCapTimesShown { get; private set; }
	public TimeSpan FrequencyCapTimeBlock { get; private set; }
	public DateTime FrequencyCapResetDate { get; private set; }
    public bool GlobalCooldownEnabled { get; private set; }
    public DateTime LastShownDate { get; private set; }
    public TimeSpan Cooldown { get; private set; }

    public IncentVideoPlacement PlacementType
    {
        get { return m_placement_type; }
    }
	public string PlacementAlias
	{
		get { return m_placement_alias; }
	}
	public string VariableID
	{
		get { return m_ab_variable_name; }
	}
	public float CooldownTimeRemaining
    {
        get
        {
            // Returns 0 when no cooldown is configured. Otherwise it is the cooldown minus the
            // time since the last showing, floored at 0: a 300 s cooldown last shown 120 s ago
            // gives 180.
            if (Cooldown.TotalSeconds <= 0)
                return 0;

            double timeSinceLastShownInSeconds = ((TimeSpan)(DateTime.Now - LastShownDate)).TotalSeconds;
            double timeRemainingInSeconds = ((TimeSpan)Cooldown).TotalSeconds - timeSinceLastShownInSeconds;
            double returnVal = Math.Max(timeRemainingInSeconds, 0);
            return (float)returnVal;
        }
    }

    /// <summary>
    /// Compiled out unless DEBUG or UNITY_EDITOR is defined, so outside those builds Status changes
    /// only through init, which writes Waiting.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG"),System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void set_status(string s)
	{
		if (Status != null && Status.Equals(s))
		{
			return;
		}

		Status = s;
	}

	public virtual void init()
	{
		// Setup outta Inspector first.
		if (string.IsNullOrEmpty(VariableID))
		{
			GlobalFrequencyCapEnabled = m_global_frequency_cap_enabled;
			GlobalCooldownEnabled = m_global_cooldown_enabled;
			FrequencyCap = m_frequency_cap;
			FrequencyCapTimeBlock = TimeSpan.FromSeconds(m_frequency_cap_reset_time);
			Cooldown = TimeSpan.FromSeconds(m_cooldown);
		}
		else
		{
			// Each A/B lookup falls back to the matching Inspector field, so a missing variable
			// behaves like the branch without a VariableID.
			GlobalFrequencyCapEnabled = ABVariables.get_bool("IncentivizedValues." + VariableID + ".GlobalFrequencyCapEnabled", m_global_frequency_cap_enabled);
			GlobalCooldownEnabled = ABVariables.get_bool("IncentivizedValues." + VariableID + ".GlobalCoolDownEnabled", m_global_cooldown_enabled);
			FrequencyCap = ABVariables.get_int("IncentivizedValues." + VariableID + ".FrequencyCap", m_frequency_cap);
			FrequencyCapTimeBlock = TimeSpan.FromSeconds(ABVariables.get_int("IncentivizedValues." + VariableID + ".FrequencyCapResetTime", m_frequency_cap_reset_time));
			Cooldown = TimeSpan.FromSeconds(ABVariables.get_int("IncentivizedValues." + VariableID + ".Cooldown", m_cooldown));
		}
		
		FrequencyCapEnabled = FrequencyCap > -1;

		FrequencyCapTimesShown = SaveSystemHelper.get_int(string.Format(FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY_FORMAT, PlacementType), 0);
		// On a fresh install the reset date is MinValue and the last-shown time is default
		// DateTime, far in the past, so neither the cap nor the cooldown blocks the first showing.
		FrequencyCapResetDate = SaveSystemHelper.get_date(string.Format(FREQUENCY_CAP_RESET_DATE_SAVE_KEY_FORMAT, PlacementType), DateTime.MinValue);
		LastShownDate = SaveSystemHelper.get_date(string.Format(FREQUENCY_CAP_LAST_SHOWN_SAVE_KEY_FORMAT, PlacementType), default(DateTime));
		
		// Now set whether it's enabled by the above Inspector/cloud values.
		if (string.IsNullOrEmpty(VariableID))
		{
			Enabled = m_enabled;
		}
		else
		{
			Enabled = ABVariables.get_bool("IncentivizedValues." + VariableID + ".Enabled", m_enabled);
		}		

		Status = "Waiting";
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	protected virtual void validity_checks()
	{
		if (m_placement_type == IncentVideoPlacement.Invalid)
		{

		}
		if (string.IsNullOrEmpty(m_placement_alias))
		{

		}
	}

	public virtual bool can_show_incentivized() 
	{
		if (!Enabled)
			return false;

		// The global cap comes from IncentivizedInfo and blocks only while its window is open and
		// the times shown have reached a non-negative cap.
		if (GlobalFrequencyCapEnabled && DateTime.Now < IncentivizedInfo.Instance.GlobalFrequencyCapResetDate
					&& IncentivizedInfo.Instance.GlobalFrequencyCap >= 0 && IncentivizedInfo.Instance.GlobalFrequencyCapTimesShown >= IncentivizedInfo.Instance.GlobalFrequencyCap)
		{
			return false;
		}
		
		// The per-placement cap blocks only inside the window set by shown. For example, cap 3
		// with three showings and a reset date still ahead returns false; once the reset date
		// passes, showing is allowed again even before the count is cleared.
		if (FrequencyCapEnabled && DateTime.Now < FrequencyCapResetDate && FrequencyCap >= 0 && FrequencyCapTimesShown >= FrequencyCap)
		{
			return false;
		}
		
		// Because the comparison is <=, a showing exactly at the cooldown boundary is still
		// refused.
		if (((TimeSpan)(DateTime.Now - LastShownDate)) <= Cooldown)
			return false;
		
		if (GlobalCooldownEnabled && IncentivizedInfo.Instance.GlobalCooldownActive)
			return false;

		return true;
	}
	
	public void shown()
	{
		if (FrequencyCapEnabled)
		{
			// Inside an open window the count grows. Otherwise a new window starts now and lasts
			// FrequencyCapTimeBlock, with this showing counted as the first. With 86400 s, a first
			// showing at noon opens a window until noon the next day with count 1.
			if (DateTime.Now <= FrequencyCapResetDate)
			{
				// we're still in the timeblock window
				FrequencyCapTimesShown += 1;
			}
			else
			{
				// exceeded our timeblock
				FrequencyCapResetDate = DateTime.Now + FrequencyCapTimeBlock;
				SaveSystemHelper.set_date(string.Format(FREQUENCY_CAP_RESET_DATE_SAVE_KEY_FORMAT, PlacementType), FrequencyCapResetDate);
				FrequencyCapTimesShown = 1;		
			}
			// The count is saved in both branches, but the reset date only when a new window
			// starts.
			SaveSystemHelper.set_int(string.Format(FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY_FORMAT, PlacementType), FrequencyCapTimesShown);
		}
		// The last-shown time is recorded even with the cap disabled, because the cooldown check
		// depends on it.
		LastShownDate = DateTime.Now;
		SaveSystemHelper.set_date(string.Format(FREQUENCY_CAP_LAST_SHOWN_SAVE_KEY_FORMAT, PlacementType), LastShownDate);
	}

    public virtual void enable()
    {
        Enabled = true;
    }

    public virtual void disable()
    {
        Enabled = false;
    }
	
	#region Debug
	[System.Diagnostics.Conditional("DEBUG")]
	public void debug_reset_frequency_cap() {
		// Clears the window so the next call to shown starts a fresh one; only the reset date is
		// saved here.
		FrequencyCapTimesShown = 0;
		FrequencyCapResetDate = DateTime.MinValue;
		SaveSystemHelper.set_date(string.Format(FREQUENCY_CAP_RESET_DATE_SAVE_KEY_FORMAT, PlacementType), FrequencyCapResetDate);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public void debug_reset_cooldown() {
		LastShownDate = DateTime.MinValue;
		SaveSystemHelper.set_date(string.Format(FREQUENCY_CAP_LAST_SHOWN_SAVE_KEY_FORMAT, PlacementType), LastShownDate);
	}
	
	[System.Diagnostics.Conditional("DEBUG")]
	public void debug_increment_views(int num_views) {
		FrequencyCapTimesShown += num_views;
		// The count is clamped to FrequencyCap and kept in memory only, not saved.
		if(FrequencyCapTimesShown > FrequencyCap) {
			FrequencyCapTimesShown = FrequencyCap;
		}
	}
	#endregion
}
