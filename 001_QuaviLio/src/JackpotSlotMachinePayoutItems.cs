using UnityEngine;

/// <summary>
/// For storing data about the various result payouts in the jackpot slot machine.
/// </summary>
public class JackpotSlotMachinePayoutItems : JackpotSlotMachinePayout
{
	/// <summary>
	/// Items granted alongside the base payout's currency rewards.
	/// </summary>
	public ItemCollectable[] RewardObjects
	{
		get
		{
			return m_reward_objects;
		}
	}

	#region Serialized private member variables

	[SerializeField] private ItemCollectable[] m_reward_objects = null;

	#endregion
}
