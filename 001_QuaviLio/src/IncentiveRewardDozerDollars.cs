/// <summary>
/// Video reward that adds dozer dollars to the player (see IncentiveRewardPlayerResource).
/// </summary>
public class IncentiveRewardDozerDollars : IncentiveRewardPlayerResource
{
	/// <summary>
	/// The component on the incentive manager object; set in Awake.
	/// </summary>
	public static IncentiveRewardDozerDollars Instance { get; private set; }

	/// <summary>
	/// IncentiveManager picks this reward for IncentiveRewardType.PremiumCurrency.
	/// </summary>
	public override IncentiveRewardType Identifier { get { return IncentiveRewardType.PremiumCurrency; } }

	/// <summary>
	/// The dozer dollars.
	/// </summary>
	protected override PlayerResourceType ResourceType { get { return PlayerResourceType.PremiumCurrency; } }

	private void Awake()
	{
		Instance = this;
	}
}
