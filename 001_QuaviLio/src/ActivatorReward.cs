/*
 * Gives each configured reward in array order when activated; in the editor, validity_checks logs
 * every null slot with its index.
 */
using UnityEngine;

public class ActivatorReward : Activator
{
	[SerializeField]private RewardBase[] m_rewards;

	protected override void validity_checks()
	{
		for (int i = 0; i < m_rewards.Length; i++)
		{
			if (m_rewards[i] == null)
			{
				Debug.LogError(string.Format("{0}: m_rewards[{1}] is null!", this.name, i), this);
			}
		}
	}

	protected override void activate()
	{
		foreach (RewardBase reward in m_rewards)
		{
			reward.give_reward();
		}
	}
}
