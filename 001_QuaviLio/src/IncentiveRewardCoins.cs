/// <summary>
/// Video reward that adds coins to the player (see IncentiveRewardPlayerResource).
/// </summary>
public class IncentiveRewardCoins : IncentiveRewardPlayerResource
{
	/// <summary>
	/// The component on the incentive manager object; set in Awake.
	/// </summary>
	public static IncentiveRewardCoins Instance { get; private set; }

	/// <summary>
	/// IncentiveManager picks this reward for IncentiveRewardType.PrimaryCurrency.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.PrimaryCurrency; } }

	/// <summary>
	/// The coins.
	/// </summary>
	protected override PlayerResourceType ResourceType { get { return PlayerResourceType.PrimaryCurrency; } }

	private void Awake()
	{
		Instance = this;
	}
}
