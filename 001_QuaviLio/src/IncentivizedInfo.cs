/*
 * Tracks rewarded-video placements and the global cooldown and frequency-cap state they share.
 * init reads the limits from AB variables and saved values, subscribes to the reward-granted
 * event, and collects every Incentivized child component into a dictionary keyed by placement
 * type. Callers mark a placement with incentivized_shown before the ad plays. When a reward is
 * granted, the listener stamps and saves the global last-shown date, advances or restarts the
 * frequency-cap window, forwards shown() to the marked placement and clears the marker. The marker
 * is a single static field, so only the most recent mark is remembered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class IncentivizedInfo : MonoBehaviourSingleton<IncentivizedInfo>
{
	private Dictionary<IncentVideoPlacement, Incentivized> m_incentivized_placements = new Dictionary<IncentVideoPlacement, Incentivized>();

	public TimeSpan GlobalCooldown { get; private set; }
	public DateTime LastShownDate { get; private set; }
	public int	GlobalFrequencyCapTimesShown { get; private set; }
	public TimeSpan GlobalFrequencyCapTimeBlock { get; private set; }
	public int GlobalFrequencyCap { get; private set; }
	public DateTime GlobalFrequencyCapResetDate { get; private set; }


	public Dictionary<IncentVideoPlacement, Incentivized> IncentivizedPlacements => this.m_incentivized_placements;

	public bool GlobalCooldownActive => this.GlobalCooldownTimeRemaining > 0;

	/// <summary>
	/// Seconds left are the cooldown minus the time since the last reward, floored at zero: with a
	/// 300 s cooldown, a reward 120 s ago leaves 180 and one 400 s ago leaves 0. A cooldown of zero
	/// or less turns the check off.
	/// </summary>
	public float GlobalCooldownTimeRemaining {
		get {
			if (GlobalCooldown.TotalSeconds <= 0)
				return 0;

			return Math.Max((float)((GlobalCooldown - System.DateTime.Now.Subtract(this.LastShownDate))).TotalSeconds, 0);
		}
	}

	void Awake()
	{
		MonoBehaviourSingleton<IncentivizedInfo>.Instance = this;	
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		this.GlobalCooldown = TimeSpan.FromSeconds(ABVariables.INCENT_VIDEO_GLOBAL_COOLDOWN.Value);
		this.LastShownDate = SaveSystemHelper.get_date(GLOBAL_LAST_SHOWN_SAVE_KEY);
		this.GlobalFrequencyCap = ABVariables.INCENT_VIDEO_GLOBAL_FREQUENCY_CAP.Value;
		this.GlobalFrequencyCapTimeBlock = TimeSpan.FromSeconds(ABVariables.INCENT_VIDEO_GLOBAL_FREQUENCY_CAP_RESET.Value);
		this.GlobalFrequencyCapTimesShown = SaveSystemHelper.get_int(GLOBAL_FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY);
		// With no saved reset date the value is DateTime.MinValue, so the first granted reward
		// always opens a new window.
		this.GlobalFrequencyCapResetDate = SaveSystemHelper.get_date(GLOBAL_FREQUENCY_CAP_RESET_DATE_SAVE_KEY, DateTime.MinValue);

		AdSystem.OnRewardGrantedEvent += this.on_reward_granted_listener;


		// Initialize the incentivized placements that are a child of this game object.
		Incentivized[] incentivized_placements = this.GetComponentsInChildren<Incentivized>(true);

		for (int i = 0; i < incentivized_placements.Length; ++i)
		{
			incentivized_placements[i].init();

			// The indexer overwrites, so if two children share a PlacementType the later one in
			// the array wins.
			this.m_incentivized_placements[incentivized_placements[i].PlacementType] = incentivized_placements[i];
		}

		StopwatchHelper.Stop(string.Empty);
	}

	public Incentivized get_placement(IncentVideoPlacement placement_type)
	{
		// TryGetValue leaves placement null for an unknown type, so callers get null instead of an
		// exception.
		this.m_incentivized_placements.TryGetValue(placement_type, out Incentivized placement);
		return placement;
	}

	public string get_placement_alias(IncentVideoPlacement placement_type)
	{
		if (!this.m_incentivized_placements.TryGetValue(placement_type, out Incentivized placement))
		{
			return string.Empty; // Invalid placement.
		}


		return placement.PlacementAlias;
	}

	// Returns true if the specified incentivized placement is enabled.
	public bool placement_available(IncentVideoPlacement placement_type)
	{
		if (!this.m_incentivized_placements.TryGetValue(placement_type, out Incentivized placement))
		{
			return false; // Invalid placement.
		}

		return placement.can_show_incentivized();
	}

	public void incentivized_shown(IncentVideoPlacement placement_type)
	{
		// Only registered types are remembered, so the reward listener can index the dictionary
		// with the marker.
		if (!this.m_incentivized_placements.ContainsKey(placement_type))
			return;

		IncentivizedInfo.s_last_placement_shown = placement_type;
	}

	void on_reward_granted_listener(ref RewardInfo info)
	{
		// Rewards that arrive with no placement marked by incentivized_shown are not counted.
		if (IncentivizedInfo.s_last_placement_shown == IncentVideoPlacement.Invalid)
			return;

		this.LastShownDate = System.DateTime.Now;
		SaveSystemHelper.set_date(GLOBAL_LAST_SHOWN_SAVE_KEY, this.LastShownDate);

		// A reward inside the current window adds one; otherwise a new window starts now and lasts
		// GlobalFrequencyCapTimeBlock, with the count at 1. With a 3600 s block, a reward 20
		// minutes after the window opened raises the count to 2, while one 70 minutes after opens
		// a new window at 1.
		if (System.DateTime.Now <= this.GlobalFrequencyCapResetDate)
		{
			this.GlobalFrequencyCapTimesShown++;
		}
		else
		{
			this.GlobalFrequencyCapResetDate = System.DateTime.Now + this.GlobalFrequencyCapTimeBlock;
			SaveSystemHelper.set_date(GLOBAL_FREQUENCY_CAP_RESET_DATE_SAVE_KEY, GlobalFrequencyCapResetDate);
			this.GlobalFrequencyCapTimesShown = 1;
		}

		SaveSystemHelper.set_int(GLOBAL_FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY, this.GlobalFrequencyCapTimesShown);

		this.m_incentivized_placements[IncentivizedInfo.s_last_placement_shown].shown();

		// Clearing the marker means a second reward event without a new incentivized_shown is
		// ignored.
		IncentivizedInfo.s_last_placement_shown = IncentVideoPlacement.Invalid;
	}

	[Conditional("DEBUG")]
	public void debug_reset_frequency_cap(IncentVideoPlacement placement = IncentVideoPlacement.Invalid)
	{
		// The default Invalid argument targets the global state; a reset date of MinValue makes
		// the next reward open a fresh window.
		if (placement == IncentVideoPlacement.Invalid)
		{
			this.GlobalFrequencyCapTimesShown = 0;
			this.GlobalFrequencyCapResetDate = DateTime.MinValue;
			SaveSystemHelper.set_date(GLOBAL_FREQUENCY_CAP_RESET_DATE_SAVE_KEY, this.GlobalFrequencyCapResetDate);
		}
		else
		{
			Incentivized incentivized = this.get_placement(placement);
		}
	}

	[Conditional("DEBUG")]
	public void debug_reset_cooldown(IncentVideoPlacement placement = IncentVideoPlacement.Invalid)
	{
		if (placement == IncentVideoPlacement.Invalid)
		{
			// MinValue makes the time since last shown huge, so GlobalCooldownTimeRemaining drops
			// to 0 at once.
			this.LastShownDate = DateTime.MinValue;
			SaveSystemHelper.set_date(GLOBAL_LAST_SHOWN_SAVE_KEY, this.LastShownDate);
		}
		else
		{
			Incentivized incentivized = this.get_placement(placement);
		}
	}

	[Conditional("DEBUG")]
	public void debug_increment_views(int num_views, IncentVideoPlacement placement = IncentVideoPlacement.Invalid)
	{
		if (placement == IncentVideoPlacement.Invalid)
		{
			this.GlobalFrequencyCapTimesShown += num_views;
			// Clamped, so debug views never push the count past GlobalFrequencyCap.
			if (this.GlobalFrequencyCapTimesShown > this.GlobalFrequencyCap)
			{
				this.GlobalFrequencyCapTimesShown = this.GlobalFrequencyCap;
			}
		}
		else
		{
			Incentivized incentivized = this.get_placement(placement);
		}
	}

	const string GLOBAL_FREQUENCY_CAP_RESET_DATE_SAVE_KEY = "Incentivized::GlobalFrequencyCapResetDate";
	const string GLOBAL_FREQUENCY_CAP_TIMES_SHOWN_SAVE_KEY = "Incentivized::GlobalFrequencyCapTimesShown";
	const string GLOBAL_LAST_SHOWN_SAVE_KEY = "Incentivized::GlobalLastShownDate";

	/// <summary>
	/// Invalid means no placement is waiting for a reward.
	/// </summary>
	static IncentVideoPlacement s_last_placement_shown = IncentVideoPlacement.Invalid;
}
