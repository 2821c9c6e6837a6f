using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Notification that takes into account regen and fires a notification based on the configured A/B test time variant
/// </summary>
public class DayNotification : Notification
{
	#region Configurable Fields

	[SerializeField] private int m_num_days_from_now = 1;
	[System.Serializable]
	private class NotificationVariationData 
	{
		public bool m_does_reward_dozer_dollar = false; // Do we reward the player for a quick re-engagement action?
		public string m_alert_body = string.Empty;
	}
	[SerializeField] private bool m_should_fire_regardless_of_regen = false; // This will cause the notification to fire even if the player has the coins to max out their regen
	[SerializeField] private NotificationVariationData[] m_random_alert_variations;
	[SerializeField] private string m_min_notification_time_weekday = "07:00:00"; // Soonest to fire the notification from midnight
	[SerializeField] private string m_max_notification_time_weekday = "22:00:00"; // Latest to fire the notification from midnight
	[SerializeField] private string m_min_notification_time_weekend = "10:00:00"; // Soonest to fire the notification on a weekend from midnight
	[SerializeField] private string m_max_notification_time_weekend = "23:59:59"; // Latest to fire the notification on a weekend from midnight
	
	#endregion

	#region Hardcoded Fields

	private const string NOTIFICATION_NAME = "Day Notification";
	private const string NOTIFICATION_ALERT_ACTION_TEXT = "Play!";
	private const string PARAM_FIRE_TIME = "FireTime";
	private const string PARAM_REWARDS_DOZER_DOLLAR = "rewards_dozer_dollar";
	private static readonly TimeSpan TIME_WITHIN_WHICH_TO_REWARD_DOZER_DOLLAR = TimeSpan.FromMinutes(60);
	#endregion

	#region Properties

	public override string Name
	{
		get { return DayNotification.NOTIFICATION_NAME; }
	}

	public override DateTime FireTime
	{
		get 
		{ 
			// Based on the session's StartupTime rather than the current time, so the same session
			// yields the same day offset.
			DateTime fire_time = this.clamp_desired_fire_time_to_bounds (StateScript.StartupTime.AddDays (this.m_num_days_from_now)); // We want the notification to fire N days from now
			
			return fire_time;
		}
	}

	public override string AlertActionText
	{
		get { return DayNotification.NOTIFICATION_ALERT_ACTION_TEXT; }
	}

	public override string AlertBodyText
	{
		get 
		{ 
			// Throws if the variations array is empty, because the selected index then points at
			// nothing.
			NotificationVariationData notification_data = this.m_random_alert_variations[this.m_selected_alert_variation_index];
			// Reward variants fill the placeholder with the premium currency name; other variants
			// fill it with the app name.
			return notification_data.m_does_reward_dozer_dollar ? 
				string.Format(
					notification_data.m_alert_body,
					MonoBehaviourSingleton<DozerDollarManager>.Instance.PremiumCurrencyNameSingular) : 
				string.Format(
					notification_data.m_alert_body,
					MonoBehaviourSingleton<Main>.Instance.AppName);
		}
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
			
			// Round-trip "o" format, so process_notification can parse the time back exactly.
			custom_data.Add(DayNotification.PARAM_FIRE_TIME, this.FireTime.ToString("o"));
			NotificationVariationData notification_data = this.m_random_alert_variations[this.m_selected_alert_variation_index];
			custom_data.Add(DayNotification.PARAM_REWARDS_DOZER_DOLLAR, notification_data.m_does_reward_dozer_dollar);
			
			return custom_data;
		}
	}

	public override bool Schedulable
	{
		get 
		{ 
			// Fires only when regen is already full, unless configured to fire regardless;
			// MaxRegenNotification covers the opposite case.
			if (this.m_should_fire_regardless_of_regen ||
				MonoBehaviourSingleton<RegenManager>.Instance.CoinsToMaxRegen <= 0)
			{
				return true;	
			}
			
			return false;
		}
	}

	public override string MetricId
	{
		get { return "Day"; }
	}
	#endregion
	
	#region Monobehaviours

	private void Awake()
	{
		this.randomize_alert_variation ();
		// A new variation is picked on every resume, so text can change between schedulings.
		SessionManager.OnApplicationResumeEvent += this.on_application_resume_listener;
	}
	#endregion
	
	#region Event Handling

	private void on_application_resume_listener (bool new_session)
	{
		this.randomize_alert_variation ();
	}
	#endregion

	#region State

	private int m_selected_alert_variation_index = 0;
	#endregion
	
	#region Public Interface

	private void randomize_alert_variation()
	{
		this.m_selected_alert_variation_index = GameHelper.get_random_index<NotificationVariationData> (this.m_random_alert_variations);
	}
	#endregion

	#region Private Interface

	/// <summary>
	/// Given a date, we can adjust the fire time of the notification based on the designer configured bounds
	/// </summary>
	private DateTime clamp_desired_fire_time_to_bounds(DateTime desired_fire_time)
	{
		try
		{
			// Bounds are built on the desired day's date, so clamping never moves the notification
			// to another day.
			DateTime current_day = desired_fire_time.Date;
			DateTime earliest_weekday_notification_time = current_day.Add (TimeSpan.Parse (this.m_min_notification_time_weekday));
			DateTime latest_weekday_notification_time = current_day.Add (TimeSpan.Parse (this.m_max_notification_time_weekday));
			DateTime earliest_weekend_notification_time = current_day.Add (TimeSpan.Parse (this.m_min_notification_time_weekend));
			DateTime latest_weekend_notification_time = current_day.Add (TimeSpan.Parse (this.m_max_notification_time_weekend));
			
			// If the desired_fire_time is on a weekday and before the earliest weekday time...
			if ((desired_fire_time.DayOfWeek != DayOfWeek.Saturday && 
			 	 desired_fire_time.DayOfWeek != DayOfWeek.Sunday) && 
				 desired_fire_time < earliest_weekday_notification_time)
			{
				desired_fire_time = earliest_weekday_notification_time;
			} 
			// If the desired_fire_time is on a night before a weekday and after the latest weekday time...
			else if ((desired_fire_time.DayOfWeek != DayOfWeek.Friday && 
				      desired_fire_time.DayOfWeek != DayOfWeek.Saturday) && 
				      desired_fire_time > latest_weekday_notification_time)
			{
				desired_fire_time = latest_weekday_notification_time;
			}
			// If the desired_fire_time is on a weekend and before the earliest weekend time...
			else if ((desired_fire_time.DayOfWeek == DayOfWeek.Saturday || 
			  	      desired_fire_time.DayOfWeek == DayOfWeek.Sunday) && 
				      desired_fire_time < earliest_weekend_notification_time)
			{
				desired_fire_time = earliest_weekend_notification_time;
			}
			// If the desired_fire_time is on a night before a weekend day and after the latest weekend time...
			else if ((desired_fire_time.DayOfWeek == DayOfWeek.Friday || 
				      desired_fire_time.DayOfWeek == DayOfWeek.Saturday) && 
				      desired_fire_time > latest_weekend_notification_time)
			{
				desired_fire_time = latest_weekend_notification_time;
			}
		}
		catch (Exception)
		{
			// Failed to parse the times, so just return the desired_fire_time itself
		}
		
		return desired_fire_time;
	}

	public override void  process_notification (Hashtable custom_data)
	{
		if (custom_data == null)
		{
			return;
		}
		
		bool reward_dozer_dollars = false;
		// A missing or non-bool value leaves the reward off.
		if (custom_data[DayNotification.PARAM_REWARDS_DOZER_DOLLAR] is bool)
		{
			reward_dozer_dollars = (bool)custom_data[DayNotification.PARAM_REWARDS_DOZER_DOLLAR];
		}
		
		string fire_time_str = custom_data[DayNotification.PARAM_FIRE_TIME] as string;
		if (string.IsNullOrEmpty(fire_time_str))
		{
			return;	
		}
		
		DateTime fire_time;
		if (!DateTime.TryParse(fire_time_str, out fire_time))
		{
			return;	
		}
		
		// The reward is granted only when the notification is opened within 60 minutes after its
		// fire time. A negative difference, from opening before the fire time, also passes this
		// check.
		TimeSpan diff = DateTime.Now - fire_time;
		if (diff <= DayNotification.TIME_WITHIN_WHICH_TO_REWARD_DOZER_DOLLAR &&
			reward_dozer_dollars)
		{
			MonoBehaviourSingleton<DozerDollarManager>.Instance.add_dozer_dollars(
				ABVariables.DOZER_DOLLAR_EARN_NOTIFICATIONS.Value,
				DozerDollarEarnType.Notification);
		}
		
		base.process_notification (custom_data);
	}
	#endregion
}
