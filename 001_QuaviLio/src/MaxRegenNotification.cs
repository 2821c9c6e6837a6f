/*
 * Schedules a notification for the moment the player's regeneration is full. The fire time is
 * RegenManager's offline time to max regen plus a five-second pad, and the notification can be
 * scheduled only while coins are still needed to reach max regen. The body text is chosen at
 * random from the designer strings in Awake and again on every application resume, with RegenLimit
 * filled in. CustomData carries the fire time as a round-trip ("o") string.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Notification for when the player reaches their max regeneration
/// </summary>
public class MaxRegenNotification : Notification 
{
	#region Configurable Fields
	
	[SerializeField] private string[] m_random_alert_body_text;
	#endregion

	#region Hardcoded Fields
	
	private const string NOTIFICATION_NAME = "Max Regen";
	private const string NOTIFICATION_ALERT_ACTION_TEXT = "Play!";
	private const string PARAM_FIRE_TIME = "FireTime";
	/// <summary>
	/// Added to the max-regen time so the notification fires a few seconds after regen is full, not
	/// exactly at that moment.
	/// </summary>
	private readonly TimeSpan ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME = TimeSpan.FromSeconds(5);
	private readonly TimeSpan MAX_REGEN_SCHEDULED_COOLDOWN = TimeSpan.FromHours(4);
	#endregion
	
	#region Properties
	
	public override string Name
	{
		get { return MaxRegenNotification.NOTIFICATION_NAME; }
	}

	public override DateTime FireTime
	{
		get 
		{ 
			return MonoBehaviourSingleton<RegenManager>.Instance.time_to_max_regen_offline().Add(this.ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME); 
		}
	}

	public override string AlertActionText
	{
		get { return MaxRegenNotification.NOTIFICATION_ALERT_ACTION_TEXT; }
	}

	public override string AlertBodyText
	{
		get { return this.m_selected_alert_body_text; }
	}

	public override string AlertTitleText
	{
		get { return MonoBehaviourSingleton<Main>.Instance.AppName; }
	}

	public override string TickerText
	{
		get { return this.AlertBodyText; }
	}

	public override Hashtable CustomData
	{
		get 
		{ 
			Hashtable custom_data = new Hashtable();
			
			custom_data.Add(MaxRegenNotification.PARAM_FIRE_TIME, this.FireTime.ToString("o"));
			
			return custom_data;
		}
	}

	public override bool Schedulable
	{
		get 
		{ 
			// A zero or negative CoinsToMaxRegen means nothing is left to regenerate, so no
			// notification is scheduled.
			return MonoBehaviourSingleton<RegenManager>.Instance.CoinsToMaxRegen > 0;	
		}
	}

	public override string MetricId
	{
		get { return "MaxRegen"; }
	}
	#endregion
	
	#region Monobehaviours

	private void Awake()
	{
		this.randomize_alert_variation ();
		// The same method is subscribed to the resume event, which passes a bool, so each resume
		// picks a new text.
		SessionManager.OnApplicationResumeEvent += this.randomize_alert_variation;
	}
	#endregion
	
	#region State

	private string m_selected_alert_body_text = string.Empty;
	#endregion
	
	#region Public Interface

	/// <summary>
	/// The bool parameter only lets the method match the resume event's signature; its value is
	/// never read.
	/// </summary>
	private void randomize_alert_variation(bool unused = false)
	{
		// Each entry may contain a {0} placeholder, which receives RegenLimit.
		this.m_selected_alert_body_text = string.Format(
			GameHelper.get_random_entry(this.m_random_alert_body_text),
			MonoBehaviourSingleton<RegenManager>.Instance.RegenLimit);
	}
	#endregion
}
