/*
 * Adds the level's amount of shake points through ShakeSystem, forwarded as is with no check for
 * zero, tagged with a transaction type that defaults to Debug.
 */
using UnityEngine;

public class RewardShakePoints : RewardBase
{
	[SerializeField]
	ShakeSystem.ShakePointsTransactionType m_shake_points_type = ShakeSystem.ShakePointsTransactionType.Debug;

	public override string NameSingular
	{
		get { return "ShakePoint"; }
	}
	
	public override string NamePlural
	{
		get { return "ShakePoints"; }
	}
	
	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		MonoBehaviourSingleton<ShakeSystem>.Instance.add_shake_points(reward_amount, m_shake_points_type);
	}
}
