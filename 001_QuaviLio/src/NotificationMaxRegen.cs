/*
 * Reminds the player when offline regen will reach its limit. FireTime is RegenManager's projected
 * time to max regen plus five seconds. The notification is schedulable only while the A/B flag is
 * on and coins are still needed to reach max. The body is picked at random and formatted with
 * RegenLimit on Awake and again on each resume, so it shows the limit at that moment.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationMaxRegen : Notification
{
	private const string NOTIFICATION_NAME = "Max Regen";

	private const string NOTIFICATION_ALERT_ACTION_TEXT = "Play!";

	private const string PARAM_FIRE_TIME = "FireTime";

	/// <summary>
	/// The extra five seconds place the fire time just after regen is projected to be full.
	/// </summary>
	private readonly TimeSpan ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME = TimeSpan.FromSeconds(5.0);

	[SerializeField]
	private string[] m_random_alert_body_text;

	private string m_selected_alert_body_text = string.Empty;

	public override string Name => NOTIFICATION_NAME;

	public override DateTime FireTime => MonoBehaviourSingleton<RegenManager>.Instance.time_to_max_regen_offline().Add(ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME);

	public override string AlertTypeId => Name;

	public override string AlertActionText => NOTIFICATION_ALERT_ACTION_TEXT;

	public override string AlertBodyText => m_selected_alert_body_text;

	public override string AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override string TickerText => AlertBodyText;

	public override string IconName => (!Platforms.IsHaunted) ? ((!Platforms.IsJackpot) ? "default_notification_icon" : "cdc_status_bar_icon") : "cdh_status_bar_icon";

	public override Hashtable CustomData
	{
		get
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add(PARAM_FIRE_TIME, FireTime.ToString("o"));
			return hashtable;
		}
	}

	public override bool Schedulable
	{
		get
		{
			if (ABVariables.NOTIFICATION_REGEN_ENABLED.Value && MonoBehaviourSingleton<RegenManager>.Instance.CoinsToMaxRegen > 0)
			{
				return true;
			}
			return false;
		}
	}

	public override string ChannelId => "Game Notifications";

	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "MaxRegen";

	private void Awake()
	{
		randomize_alert_variation();
		SessionManager.OnApplicationResumeEvent += randomize_alert_variation;
	}

	/// <summary>
	/// The optional bool lets this method subscribe directly to OnApplicationResumeEvent. Each
	/// entry of m_random_alert_body_text is a format string that takes RegenLimit as {0}.
	/// </summary>
	private void randomize_alert_variation(bool unused = false)
	{
		m_selected_alert_body_text = string.Format(m_random_alert_body_text.get_random_entry(), MonoBehaviourSingleton<RegenManager>.Instance.RegenLimit);
	}
}
