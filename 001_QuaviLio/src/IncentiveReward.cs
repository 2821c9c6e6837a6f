using UnityEngine;

// represents the ability to deliver 'something' based upon successful server response from video completion
// attached to the incentive manager gameobect
public abstract class IncentiveReward : MonoBehaviour
{
	/// <summary>
	/// IncentiveManager picks a reward by this value, so each child component needs a distinct
	/// Identifier.
	/// </summary>
	public abstract IncentiveRewardType Identifier { get; }

	public string Reward { get; protected set; }

	// the default reward present of any derived type?
	public virtual string DefaultReward
	{
		get
		{
			return null;
		}
	}

	// a completion callback with actual reward file provided back from server
	public abstract void on_success(string reward);

	// a completion callback as no data but failure
	public abstract void on_failure();
}
