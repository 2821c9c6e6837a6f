/*
 * Base class for an interstitial placement: it decides whether the ad may show now and records
 * when it did. init reads per-placement settings from AB variables under
 * InterstitialValues.{variable}.{name}, restores the last display time and two coin-gate flags
 * from saves, and sets those flags for a new player or a new game version. can_show_interstitial
 * runs a chain of gates and returns false at the first one that fails: allow and enable flags,
 * install and update grace periods, coin thresholds, the per-placement and global cooldowns, the
 * global frequency cap, and a list of screens and dialogs. shown() stamps and saves the display
 * time and clears both coin-gate flags, so each coin gate lasts only until the next display.
 * Subclasses extend init and choose when to run the check.
 */
using System;
using System.Diagnostics;
using UnityEngine;

using Object = System.Object;
using String = System.String;

public class Interstitial : MonoBehaviour
{
	/// <summary>
	/// {0} is filled with the AB variable name, so each placement saves its own flags.
	/// </summary>
	const string SHOULD_CHECK_NEW_PLAYER_COIN_COOLDOWN_SAVE_KEY = "Interstitial::{0}::ShouldCheckNewPlayerCoinCooldown";
	const string SHOULD_CHECK_UPDATING_PLAYER_COIN_COOLDOWN_SAVE_KEY = "Interstitial::{0}::ShouldCheckUpdatingPlayerCoinCooldown";

	[SerializeField] protected string m_placement_name = string.Empty;
	[SerializeField] protected string m_placement_alias = string.Empty;
	[SerializeField] protected string m_ab_variable_name = string.Empty;
	
	public bool Allowed { get; set; }
	public bool Enabled { get; set; }
	public bool GlobalCooldownEnabled { get; set; }
	public bool GlobalFrequencyCapEnabled { get; set; }
	public DateTime LastShownDate { get; private set; }
	public TimeSpan CooldownTimeSpan { get; private set; }
	public TimeSpan NewUserCooldownTimeSpan { get; private set; }
	public TimeSpan UpdatingUserCooldownTimeSpan { get; private set; }
	public int NewUserCooldownCoins { get; private set; }
	public int UpdatingUserCooldownCoins { get; private set; }
	public string Status { get; private set; }
	public bool ShouldCheckNewPlayerCoinCooldown { get; private set; }
	public bool ShouldCheckUpdatingPlayerCoinCooldown { get; private set; }
	

	public String Name => m_placement_name;
	public String PlacementID => m_placement_alias;
	public String VariableID => m_ab_variable_name;


	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public void set_status(String s)
	{
		if (this.Status != null && this.Status.Equals(s))
		{
			return;
		}

		this.Status = s;
	}

	virtual public void init()
	{
		float cooldown_time = get_interstitial_value(this.VariableID, "Cooldown");
		// A negative cooldown setting turns the placement off entirely; zero allows it with no
		// wait between displays.
		this.Allowed = cooldown_time >= 0;
		this.CooldownTimeSpan = TimeSpan.FromMinutes(cooldown_time);

		this.NewUserCooldownTimeSpan = TimeSpan.FromMinutes(get_interstitial_value(this.VariableID, "NewUserCooldown"));
		this.UpdatingUserCooldownTimeSpan = TimeSpan.FromMinutes(get_interstitial_value(this.VariableID, "UpdatingUserCooldown"));
		this.NewUserCooldownCoins = (int)get_interstitial_value(this.VariableID, "NewUserCooldownCoins");
		this.UpdatingUserCooldownCoins = (int)get_interstitial_value(this.VariableID, "UpdatingUserCooldownCoins");

		this.GlobalCooldownEnabled = get_interstitial_value(this.VariableID, "GlobalCoolDownEnabled") > 0;
		this.GlobalFrequencyCapEnabled = get_interstitial_value(this.VariableID, "GlobalFrequencyCapEnabled") > 0;

		this.Enabled = true;
		this.Status = "Waiting";

		// With no saved time, the default is now minus the cooldown, so a placement that has never
		// been shown counts as already at the end of its cooldown.
		this.LastShownDate = TimeUtility.get_date_from_key("AdSystem::" + m_ab_variable_name + "LastDisplayTime", GCDateTime.Now.Subtract(this.CooldownTimeSpan));

		this.ShouldCheckNewPlayerCoinCooldown = SaveSystemHelper.load_bool(string.Format(SHOULD_CHECK_NEW_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name));
		this.ShouldCheckUpdatingPlayerCoinCooldown = SaveSystemHelper.load_bool(string.Format(SHOULD_CHECK_UPDATING_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name));

		// Flags set here are saved as true and cleared only by shown(), so they last across
		// sessions until the placement next displays.
		if (StateScript.IsNewPlayer)
		{
			this.ShouldCheckNewPlayerCoinCooldown = true;
			SaveSystemHelper.save_bool(string.Format(SHOULD_CHECK_NEW_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name), true);
		}

		if (sGame.IsNewVersion)
		{
			this.ShouldCheckUpdatingPlayerCoinCooldown = true;
			SaveSystemHelper.save_bool(string.Format(SHOULD_CHECK_UPDATING_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name), true);
		}		
	}

	public static float get_interstitial_value(string variable_id, string variable)
	{
		// For variable_id X and variable Cooldown, this reads the AB float
		// InterstitialValues.X.Cooldown.
		return  ABVariables.get_float(string.Format("InterstitialValues.{0}.{1}", variable_id, variable));
	}

	[Conditional("UNITY_EDITOR")]
	virtual protected void validity_checks()
	{
		if (String.IsNullOrEmpty(this.m_placement_name))
		{
		}

		if (String.IsNullOrEmpty(this.m_placement_alias))
		{
		}

		if (String.IsNullOrEmpty(this.VariableID))
		{
		}
	}

	virtual public bool can_show_interstitial()
	{
		if (!this.Allowed)
			return false;
		
		if (!this.Enabled)
			return false;

		if (AdSystemCoinDozer.InternalInterstitialsEnabled == false && AdSystemCoinDozer.ExternalInterstitialsEnabled == false)
			return false;

		DateTime install_date = TimeManager.InstallDate;

        // The new-user grace applies only when its span is positive; a 60-minute span blocks this
        // placement for the first hour after install.
        if (this.NewUserCooldownTimeSpan.TotalMilliseconds > 0)
        {
            DateTime new_cooldown_date = install_date;
            if (GCDateTime.Now.Subtract(new_cooldown_date) < this.NewUserCooldownTimeSpan)
                return false;
        }

		// If no update time is saved, the install date is used, so the update grace then runs from
		// install.
		DateTime update_cooldown_date = TimeUtility.get_date_from_key("Game::UpdateTime", install_date);
		if (GCDateTime.Now.Subtract(update_cooldown_date) <= this.UpdatingUserCooldownTimeSpan)
			return false;

        // While a flag is set, the player must have dropped strictly more coins than the
        // threshold; a threshold of 50 needs 51.
        if (this.ShouldCheckNewPlayerCoinCooldown && Statistics.CoinsDroppedLifetime <= this.NewUserCooldownCoins)
            return false;

        if (this.ShouldCheckUpdatingPlayerCoinCooldown && Statistics.CoinsDroppedThisVersion <= this.UpdatingUserCooldownCoins)
            return false;

        // The wait must be strictly longer than the cooldown: with 5 minutes, a display exactly 5
        // minutes ago still blocks.
        if (GCDateTime.Now.Subtract(this.LastShownDate) <= this.CooldownTimeSpan)
            return false;

		if (this.GlobalCooldownEnabled)
		{
			// If no global display time is saved, the default is now minus the global cooldown,
			// matching the per-placement default.
			DateTime last_display_date = TimeUtility.get_date_from_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.GlobalLastDisplayTime), GCDateTime.Now.Subtract(InterstitialInfo.GlobalCooldown));
			if (GCDateTime.Now.Subtract(last_display_date) <= InterstitialInfo.GlobalCooldown)
			{
				return false;
			}
		}

		// A negative global cap turns this gate off; otherwise it blocks once the shared count is
		// greater than the cap.
		if (this.GlobalFrequencyCapEnabled &&
			InterstitialInfo.GlobalFrequencyCap >= 0)
		{
			if (InterstitialInfo.GlobalFrequencyCapTimesShown > InterstitialInfo.GlobalFrequencyCap)
			{
				return false;
			}
		}

		// The remaining gates block while the shop, a scratch-off or mini game, an ads-off
		// tutorial, screen feedback or any of the listed dialogs is showing.
		if (DialogShop.IsVisible)
		{
			return false;
		}

		if (ScratchOffManager.IsGameShowing ||  	// No scratch off game
			MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing)		// No mini game
		{
			return false;
		}

		if (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing && // No tutorial
			MonoBehaviourSingleton<TutorialManager>.Instance.CurrentTutorial.TurnOffAdsWhileShown)
		{
			return false;
		}

		if (ScreenFeedback.IsShowing)
		{
			return false;
		}

		if (DialogSubmitName.IsDisplayed)
			return false;
		if (DialogScreenRewardMachine.IsDisplayed)
			return false;
		if (DialogSweepstakesResults.IsDisplayed)
			return false;
		if (DialogClaimEntries.IsDisplayed)
			return false;
		if (DialogSweepstakesHowitWorks.IsDisplayed)
			return false;
		if (DialogSweepstakesRewardEndCap.IsDisplayed)
			return false;
		
		return true;
	}

	/// <summary>
	/// Reached through InterstitialInfo after the ad system reports a display for this placement.
	/// </summary>
	public void shown()
	{
		this.LastShownDate = GCDateTime.Now;
		TimeUtility.save_date_with_key("AdSystem::" + m_ab_variable_name + "LastDisplayTime", this.LastShownDate);

        if (this.ShouldCheckNewPlayerCoinCooldown)
        {
            this.ShouldCheckNewPlayerCoinCooldown = false;
            SaveSystemHelper.save_bool(string.Format(SHOULD_CHECK_NEW_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name), false);
        }

        if (this.ShouldCheckUpdatingPlayerCoinCooldown)
        {
            this.ShouldCheckUpdatingPlayerCoinCooldown = false;
            SaveSystemHelper.save_bool(string.Format(SHOULD_CHECK_UPDATING_PLAYER_COIN_COOLDOWN_SAVE_KEY, this.m_ab_variable_name), false);
        }
	}

	/// <summary>
	/// enable and disable only toggle Enabled; the subclasses use them to arm a placement until its
	/// trigger fires.
	/// </summary>
	virtual public void enable()
	{
		this.Enabled = true;
	}

	virtual public void disable()
	{
		this.Enabled = false;
	}
}
