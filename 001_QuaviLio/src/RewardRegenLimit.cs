/// <summary>
/// Adds a positive amount to the regen limit bonus through LevelBonusManager; zero or less grants
/// nothing. Named "Regen Limit" in both forms.
/// </summary>
public class RewardRegenLimit : RewardBase
{
	public override string NameSingular
	{
		get { return "Regen Limit"; }
	}
	
	public override string NamePlural
	{
		get { return "Regen Limit"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount > 0 )
		{
			LevelBonusManager.Instance.increment_regen_limit_bonus(reward_amount);
		}
	}
}
