/// <summary>
/// Named "Full Moon" in both forms; its give_reward_internal does nothing when given.
/// </summary>
public class RewardFullMoonEffect : RewardBase
{
	public override string NameSingular
	{
		get { return "Full Moon"; }
	}
	
	public override string NamePlural
	{
		get { return "Full Moon"; }
	}	
	
	protected override void give_reward_internal(int reward_level = 0)
	{
	}
}
