/// <summary>
/// Adds a positive amount to SeasonalContentManager's offline coin regen seconds; zero or less
/// changes nothing.
/// </summary>
public class RewardSeasonalContentOfflineRegen : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount > 0 )
		{
			SeasonalContentManager.CoinRegenRateOfflineSeconds += reward_amount;
		}
	}
}
