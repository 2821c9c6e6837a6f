/// <summary>
/// Named "Speed Up Plow" in both forms; its give_reward_internal does nothing when given.
/// </summary>
public class RewardPlowSpeed: RewardBase
{
	public override string NameSingular
	{
		get { return "Speed Up Plow"; }
	}

	public override string NamePlural
	{
		get { return "Speed Up Plow"; }
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
	}
}
