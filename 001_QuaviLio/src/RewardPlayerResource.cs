/*
 * Grants a chosen player resource, with names taken from PlayerResourceManager. For wheel spins
 * and quest tokens, Awake sets the weight and a single amount for all levels from A/B variables.
 */
using UnityEngine;

/// <summary>
/// A reward type for giving quantities of a particular PlayerResource
/// </summary>
public class RewardPlayerResource : RewardBase
{
	[SerializeField]
	PlayerResourceType m_player_resource_type;

	public override string NameSingular
	{
		get { return PlayerResourceManager.Instance.get_name_singular(m_player_resource_type); }
	}
	
	public override string NamePlural
	{
		get { return PlayerResourceManager.Instance.get_name_plural(m_player_resource_type); }
	}

	public PlayerResourceType PlayerResourceType
	{
		get { return m_player_resource_type; }
		set { m_player_resource_type = value; }
	}
	
	/// <summary>
	/// Wheel spin rewards weigh 0 while the spin wheel is locked, and writes are dropped during
	/// that time, so a weight set while locked is lost.
	/// </summary>
	public override float Weight
	{
		get
		{
			if ( m_player_resource_type == PlayerResourceType.SpinWheelSpins )
			{
				if ( !SpinWheelManager.Instance.IsUnlocked)
				{
					return 0f;
				}
			}

			return base.Weight;
		}

		set
		{
			if ( m_player_resource_type == PlayerResourceType.SpinWheelSpins )
			{
				if ( !SpinWheelManager.Instance.IsUnlocked)
				{
					return;
				}
			}

			base.Weight = value;
		}
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
		int reward_amount = get_reward_amount(reward_level);
		if ( reward_amount > 0 )
		{
			PlayerResourceManager.Instance.add_amount(m_player_resource_type, reward_amount, PlayerResourceChangeType.Reward);
		}
	}

	private void Awake()
	{
		if ( m_player_resource_type == PlayerResourceType.SpinWheelSpins ) 
		{
			// Writes the field directly, which bypasses the lock check in the Weight setter.
			m_weight = ABVariables.MYSTERY_BOX_WEIGHTS_WHEEL_SPINS.Value;
			// A one-element array means every reward level gets this same amount after clamping.
			AmountPerLevel = new int[] {ABVariables.MYSTERY_BOX_AMOUNTS_WHEEL_SPINS.Value};
		}
		else if ( m_player_resource_type == PlayerResourceType.QuestTokens ) 
		{
			m_weight = ABVariables.MYSTERY_BOX_WEIGHTS_QUEST_TOKENS.Value;
			AmountPerLevel = new int[] {ABVariables.MYSTERY_BOX_AMOUNTS_QUEST_TOKENS.Value};
		}
	}
}
