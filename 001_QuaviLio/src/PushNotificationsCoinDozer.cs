/*
 * Grants a currency reward carried by a push notification, once at initialize and again on every
 * application resume. The reward string is taken from GCPushNotifications and cleared, split at
 * its colon into a type name and an amount, and the name is matched case-insensitively against
 * PushNotificationType. Only the two churn-incentive types map to a resource; for them a positive
 * amount shows a flyoff, adds the currency and shows a status message.
 */
using System;

public static class PushNotificationsCoinDozer
{
	public static void initialize()
	{
		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
		process_rewards();
	}
	public static void process_rewards()
	{
		string reward_string = GCPushNotifications.push_notification_reward_information;
		if(string.IsNullOrEmpty(reward_string)) return;

		// Cleared before parsing, so a string that fails to parse is dropped, not retried on the
		// next resume.
		GCPushNotifications.clear_reward_information();
		
		int reward = 0;
		// IndexOf finds the first colon, and a colon at index 0 is ignored; e.g.
		// "ChurnIncentivizedPrimary:25" gives the type name "ChurnIncentivizedPrimary" and reward
		// 25, while a string with no colon keeps reward 0 and so grants nothing.
		int last_index_of_colon = reward_string.IndexOf(':');
		if(last_index_of_colon > 0){
			string reward_string_segment = reward_string.Substring(last_index_of_colon+1).Trim();
			reward_string = reward_string.Substring(0, last_index_of_colon);
			int.TryParse(reward_string_segment, out reward);
		}
		
		PushNotificationType notification_type;
		try{
			notification_type = (PushNotificationType) Enum.Parse(typeof(PushNotificationType), reward_string, true);
		}catch(Exception){
			return;
		}

		PlayerResourceType player_resource_type = PlayerResourceType.Invalid;
		switch(notification_type){
		case PushNotificationType.ChurnIncentivizedPremium:
			player_resource_type = PlayerResourceType.PremiumCurrency;
			if(reward > 0){
				MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_premium_flyoff(reward, StatusMessage.Position);
			}
			break;
		case PushNotificationType.ChurnIncentivizedPrimary:
			player_resource_type = PlayerResourceType.PrimaryCurrency;
			if(reward > 0){
				MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_primary_flyoff(reward, StatusMessage.Position);
			}
			break;	
		}
		
		if(player_resource_type != PlayerResourceType.Invalid && reward > 0){
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(player_resource_type, reward, PlayerResourceChangeType.Notification);
			StatusMessage.show_message("+"+MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_name(player_resource_type, reward));
		}
	}
	
	static void on_application_resume_listener(bool should_start_new_session)
	{
		process_rewards();
	}
}
