using UnityEngine;

/// <summary>
/// Video reward that adds a player resource to the player. The reward string holds the amount; an empty or
/// unreadable one gives the serialized default amount.
/// </summary>
public abstract class IncentiveRewardPlayerResource : IncentiveReward
{
	[SerializeField] private int m_default_amount = 0;

	/// <summary>
	/// The resource the amount is added to.
	/// </summary>
	protected abstract PlayerResourceType ResourceType { get; }

	/// <summary>
	/// The serialized default amount, as text.
	/// </summary>
	public override string DefaultReward { get { return m_default_amount.ToString(); } }

	/// <summary>
	/// Adds the amount named by the reward string; nothing is added for an amount of zero or less.
	/// </summary>
	public override void on_success(string reward)
	{
		int amount;
		if (!int.TryParse(reward, out amount))
		{
			amount = m_default_amount;
		}
		Reward = reward;
		if (amount <= 0)
		{
			return;
		}
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(ResourceType, amount, PlayerResourceChangeType.IncentiveAd);
	}

	/// <summary>
	/// Nothing was given, so nothing is undone.
	/// </summary>
	public override void on_failure()
	{
	}
}
