/// <summary>
/// Churn push notifications offering primary or premium currency; Invalid is -1.
/// </summary>
public enum PushNotificationType {
		Invalid = -1,
		ChurnIncentivizedPrimary = 0,
		ChurnIncentivizedPremium = 1
	}
