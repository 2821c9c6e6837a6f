public class RewardCoinWallEffect : RewardBase
{
	public override string NameSingular
	{
		get { return "Coin Walls"; }
	}
	
	public override string NamePlural
	{
		get { return "Coin Walls"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0) 
	{
		int amount = get_reward_amount(reward_level);
		// Each unit of amount raises the walls once more.
		for ( int i = 0; i < amount; ++i ) {
			//coin wall effect works differently for boosts, just plow through the insterted walls
			MachineProxy.CurrentMachine.raise_walls();
		}
	}
}
