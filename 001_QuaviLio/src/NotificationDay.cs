/*
 * Schedules a reminder a set number of days after app startup, with body text picked at random
 * from serialized variations. The pick is made on Awake and again on each application resume.
 * CustomData stores the fire time in round-trip "o" format and whether the chosen variation grants
 * premium currency. process_notification reads those values back: opening the notification within
 * 60 minutes of its fire time adds the A/B-configured premium currency amount, then control passes
 * to the base handler. Scheduling depends on a per-day A/B flag for days 1 to 3 and, unless
 * overridden, on no coins remaining before max regen.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationDay : Notification
{
	/// <summary>
	/// One serialized variation. m_alert_body is a format string whose {0} receives the premium
	/// currency's singular name when m_does_reward_dozer_dollar is set, and the app name otherwise.
	/// </summary>
	[Serializable]
	private class NotificationVariationData
	{
		public bool m_does_reward_dozer_dollar;

		public string m_alert_body = string.Empty;
	}

	private const string PARAM_FIRE_TIME = "FireTime";

	private const string PARAM_REWARDS_DOZER_DOLLAR = "rewards_dozer_dollar";

	[SerializeField]
	private bool m_should_fire_regardless_of_regen;

	[SerializeField]
	private int m_num_days_from_now = 1;

	[SerializeField]
	private NotificationVariationData[] m_random_alert_variations;

	/// <summary>
	/// Index chosen by randomize_alert_variation. AlertBodyText and CustomData both read it, so the
	/// body and the reward flag come from the same variation until the next re-roll.
	/// </summary>
	private int m_selected_alert_variation_index;

	[SerializeField]
	private string m_metric_id = "Day";

	/// <summary>
	/// Example: fired at 09:00 and opened at 09:45 gives 45 minutes, which pays out; opened at
	/// 10:30 it does not.
	/// </summary>
	private static readonly TimeSpan TIME_WITHIN_WHICH_TO_REWARD_DOZER_DOLLAR = TimeSpan.FromMinutes(60.0);

	public override string Name => "Day Notification";

	/// <summary>
	/// Anchored to StartupTime, not the current time. With m_num_days_from_now = 2, a session
	/// started at 08:00 fires at 08:00 two days later.
	/// </summary>
	public override DateTime FireTime => StateScript.StartupTime.AddDays(m_num_days_from_now);

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			NotificationVariationData notificationVariationData = m_random_alert_variations[m_selected_alert_variation_index];
			string result;
			if (notificationVariationData.m_does_reward_dozer_dollar)
			{
				result = string.Format(notificationVariationData.m_alert_body, MonoBehaviourSingleton<PremiumCurrencyUI>.Instance.PremiumCurrencyNameSingular);
			}
			else
			{
				string format = notificationVariationData.m_alert_body;
				result = string.Format(format, MonoBehaviourSingleton<Main>.Instance.AppName);
			}
			return result;
		}
	}

	public override string AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override string TickerText => AlertBodyText;

	public override string IconName => (!Platforms.IsHaunted) ? ((!Platforms.IsJackpot) ? "default_notification_icon" : "cdc_status_bar_icon") : "cdh_status_bar_icon";

	public override Hashtable CustomData
	{
		get
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add(PARAM_FIRE_TIME, FireTime.ToString("o"));
			hashtable.Add(PARAM_REWARDS_DOZER_DOLLAR, m_random_alert_variations[m_selected_alert_variation_index].m_does_reward_dozer_dollar);
			return hashtable;
		}
	}

	public override bool Schedulable
	{
		get
		{
			bool value = true;
			// Only 1, 2 and 3 have A/B switches; any other day count leaves value true.
			switch (m_num_days_from_now)
			{
			case 1:
				value = ABVariables.NOTIFICATION_DAY1_ENABLED.Value;
				break;
			case 2:
				value = ABVariables.NOTIFICATION_DAY2_ENABLED.Value;
				break;
			case 3:
				value = ABVariables.NOTIFICATION_DAY3_ENABLED.Value;
				break;
			}
			// Unless m_should_fire_regardless_of_regen is set, scheduling also needs
			// CoinsToMaxRegen to be zero or less.
			return value && (m_should_fire_regardless_of_regen || MonoBehaviourSingleton<RegenManager>.Instance.CoinsToMaxRegen <= 0);
		}
	}

	public override string ChannelId => "Reminders";

	public override string ChannelTitle => "Reminders";

	public override string MetricId => m_metric_id;

	private void Awake()
	{
		randomize_alert_variation();
		// The bool argument of the resume event is ignored; each resume re-rolls the variation.
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	private void on_application_resume_listener(bool new_session)
	{
		randomize_alert_variation();
	}

	private void randomize_alert_variation()
	{
		m_selected_alert_variation_index = m_random_alert_variations.get_random_index();
	}

	public override void process_notification(Hashtable custom_data)
	{
		// This early return and the two below skip base.process_notification as well as the
		// reward.
		if (custom_data == null)
		{
			return;
		}
		bool rewards_dozer_dollar = false;
		if (custom_data[PARAM_REWARDS_DOZER_DOLLAR] is bool)
		{
			rewards_dozer_dollar = (bool)custom_data[PARAM_REWARDS_DOZER_DOLLAR];
		}
		string fire_time_text = custom_data[PARAM_FIRE_TIME] as string;
		if (string.IsNullOrEmpty(fire_time_text))
		{
			return;
		}
		DateTime fire_time;
		// Parses the "o" text written by CustomData; on failure neither the reward nor the base
		// handler runs.
		if (!DateTime.TryParse(fire_time_text, out fire_time))
		{
			return;
		}
		TimeSpan time_since_fire = DateTime.Now - fire_time;
		// Both conditions are required. A notification opened before its fire time gives a
		// negative span, which also passes the time check.
		if (time_since_fire <= TIME_WITHIN_WHICH_TO_REWARD_DOZER_DOLLAR && rewards_dozer_dollar)
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, ABVariables.DOZER_DOLLAR_EARN_NOTIFICATIONS.Value, PlayerResourceChangeType.Notification, Name, MetricId);
		}
		base.process_notification(custom_data);
	}
}
