/// <summary>
/// Spawns the next puzzle item once per give, ignoring amount and level.
/// </summary>
public class RewardPuzzlePieceSpawn : RewardBase
{
	protected override void give_reward_internal(int reward_level = 0)
	{
		PuzzleManager.Instance.spawn_next_puzzle_item(PuzzleManager.PuzzleSpawnType.Reward);
	}
}
