/*
 * Registry of interstitial placements and owner of the global interstitial cooldown and
 * frequency-cap figures that Interstitial.can_show_interstitial reads through static properties.
 * init loads those figures, subscribes to the ad system's display event, and initializes every
 * Interstitial child, keying each by Name. interstitial_shown remembers which placement is about
 * to display. When the display event arrives, the listener saves the global display time, updates
 * the frequency-cap count for the current time block, tells the remembered placement it was shown
 * and clears the marker.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Object = UnityEngine.Object;

public class InterstitialInfo : MonoBehaviourSingleton<InterstitialInfo>
{
	private Dictionary<string, Interstitial> m_interstitial_placements = new Dictionary<string, Interstitial>();

	/// <summary>
	/// Static so Interstitial instances can read them without the singleton; they are set only in
	/// init and in the display listener.
	/// </summary>
	public static TimeSpan GlobalCooldown { get; private set; }
	public static int GlobalFrequencyCapTimesShown { get; private set; }
	public static TimeSpan GlobalFrequencyCapTimeBlock { get; private set; }
	public static int GlobalFrequencyCap { get; private set; }

	public bool DebugDisable { get; set; }
	public Dictionary<string, Interstitial> InterstitialPlacements => this.m_interstitial_placements;

	void Awake()
	{
		MonoBehaviourSingleton<InterstitialInfo>.Instance = this;	
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);

		InterstitialInfo.GlobalCooldown = TimeSpan.FromMinutes(ABVariables.GLOBAL_INTERSTITIAL_COOLDOWN.Value);
		InterstitialInfo.GlobalFrequencyCap = ABVariables.GLOBAL_FREQUENCY_CAP_LIMIT.Value;
		InterstitialInfo.GlobalFrequencyCapTimeBlock = TimeSpan.FromMinutes(ABVariables.GLOBAL_FREQUENCY_CAP_TIME.Value);
		InterstitialInfo.GlobalFrequencyCapTimesShown = SaveSystemHelper.get_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.FrequencyCapTimesShown));

		AdSystem.OnInterstitialDisplayedEvent += this.on_interstitial_displayed_listener;

		// Initialize the interstitial placements that are a child of this game object.
		Interstitial[] interstitial_placements = this.GetComponentsInChildren<Interstitial>(true);

		for (int i = 0; i < interstitial_placements.Length; ++i)
		{
			interstitial_placements[i].init();

			// Dictionary.Add throws on a duplicate key, so two children with the same Name stop
			// init at the second one.
			this.m_interstitial_placements.Add(interstitial_placements[i].Name, interstitial_placements[i]);
		}

		StopwatchHelper.Stop(string.Empty);
	}

	public Dictionary<string, Interstitial> get_all_placements()
	{
		return this.m_interstitial_placements;
	}

	public Interstitial get_placement(string placement_name)
	{
		this.m_interstitial_placements.TryGetValue(placement_name, out Interstitial placement);
		return placement;
	}

	public string get_placement_alias(string placement_name)
	{
		if (!this.m_interstitial_placements.TryGetValue(placement_name, out Interstitial placement))
		{
			return string.Empty; // Invalid placement.
		}

		return placement.PlacementID;
	}

	// Returns true if the specified interstitial placement is enabled.
	public bool placement_available(string placement_name)
	{
		if (!this.m_interstitial_placements.TryGetValue(placement_name, out Interstitial placement))
		{
			return false; // Invalid placement.
		}

		return placement.can_show_interstitial();
	}

	public void interstitial_shown(string placement_name)
	{
		if (!this.m_interstitial_placements.ContainsKey(placement_name))
			return;

		InterstitialInfo.s_last_placement_shown = placement_name;
	}

	void on_interstitial_displayed_listener(String provider, String placement)
	{
		// Display events with no placement marked by interstitial_shown change no counters.
		if (string.IsNullOrEmpty(InterstitialInfo.s_last_placement_shown))
			return;

		TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.GlobalLastDisplayTime), GCDateTime.Now);

		DateTime frequency_cap_block_date = TimeUtility.get_date_from_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.FrequencyCapDisplayTime), GCDateTime.Now.Subtract(GlobalFrequencyCapTimeBlock));

		// Within the block since the saved window start, the count grows; otherwise the window
		// restarts now at 1. With a 60-minute block, a window that started 30 minutes ago raises 2
		// to 3, and one that started 90 minutes ago resets the count to 1.
		if (GCDateTime.Now.Subtract(frequency_cap_block_date) <= GlobalFrequencyCapTimeBlock)
		{
			GlobalFrequencyCapTimesShown++;
		}
		else
		{
			TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.FrequencyCapDisplayTime), GCDateTime.Now);
			GlobalFrequencyCapTimesShown = 1;
		}

		SaveSystemHelper.set_int(GameSaveKeys.get_save_key(GameSaveKeys.Ids.FrequencyCapTimesShown), GlobalFrequencyCapTimesShown);

		// interstitial_shown stores only names that are keys of the dictionary, so this lookup
		// finds an entry.
		this.m_interstitial_placements[InterstitialInfo.s_last_placement_shown].shown();

		InterstitialInfo.s_last_placement_shown = string.Empty;
	}

	static private String s_last_placement_shown = string.Empty;
}
