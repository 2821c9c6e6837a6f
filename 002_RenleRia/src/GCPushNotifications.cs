/// <summary>
/// Push notifications. A push that carries a reward leaves its reward text ("Type:Amount", e.g.
/// "ChurnIncentivizedPrimary:50") here for the game to read once and clear. The push service is not part of this
/// build, so no push arrives and the text stays empty.
/// </summary>
public static class GCPushNotifications
{
	/// <summary>
	/// The reward text of the last push the player opened; empty when there is none to grant.
	/// </summary>
	public static string push_notification_reward_information = string.Empty;

	/// <summary>
	/// Forgets the reward text, so the reward is granted only once.
	/// </summary>
	public static void clear_reward_information()
	{
		push_notification_reward_information = string.Empty;
	}
}
