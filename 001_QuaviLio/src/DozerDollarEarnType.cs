/// <summary>
/// How the player earned dozer dollars (the premium currency); shown in the earn message.
/// </summary>
public enum DozerDollarEarnType
{
	Debug = 0,
	DailyGift = 1,
	GenericAd = 2,
	MysteryBox = 3,
	Notification = 4
}
