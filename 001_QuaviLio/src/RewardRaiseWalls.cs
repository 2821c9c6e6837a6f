/// <summary>
/// Raises the machine's walls once per give, regardless of the amount; named "Raise Wall".
/// </summary>
public class RewardRaiseWalls : RewardBase
{
	public override string NameSingular
	{
		get { return "Raise Wall"; }
	}
	
	public override string NamePlural
	{
		get { return "Raise Wall"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		MachineProxy.CurrentMachine.raise_walls();
	}
}
