/*
 * Holds two inspector-assigned mini-game reward arrays, one for while the event runs and one for
 * after it ends, and hands both out as-is.
 */
using UnityEngine;

public class SeasonalContentMiniGameRewards: MonoBehaviour
{
	[SerializeField] protected RewardBase[] m_event_active_minigame_rewards;
	[SerializeField] protected RewardBase[] m_event_over_minigame_rewards;

	/// <summary>
	/// Counts only the active-event array.
	/// </summary>
	public int MiniGameRewardCount
	{
		get
		{
			return m_event_active_minigame_rewards.Length;
		}
	}

	public RewardBase[] ActiveEventRewards
	{
		get
		{
			return m_event_active_minigame_rewards;
		}
	}
	
	public RewardBase[] FinishedEventRewards
	{
		get
		{
			return m_event_over_minigame_rewards;
		}
	}
	
	public void Awake()
	{
	}
}
