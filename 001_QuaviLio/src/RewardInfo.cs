/// <summary>
/// What an ad network reports for a granted or refused reward: who paid it, for which placement,
/// whether it came from an offer wall, and how much. AdSystem hands it to its reward listeners by
/// reference.
/// </summary>
public struct RewardInfo
{
	/// <summary>
	/// Name of the ad network, for example "Tapjoy".
	/// </summary>
	public string m_provider_name;

	/// <summary>
	/// The game's name for the placement, an IncentVideoPlacement name for rewarded videos.
	/// </summary>
	public string m_placement_alias;

	/// <summary>
	/// The network's own id for the placement.
	/// </summary>
	public string m_placement_id;

	/// <summary>
	/// True for offer-wall points, false for a rewarded video.
	/// </summary>
	public bool m_is_offerwall;

	/// <summary>
	/// Amount granted; zero or less means nothing is rewardable.
	/// </summary>
	public int m_reward_amount;

	/// <summary>
	/// Why a reward was refused; empty for a granted one.
	/// </summary>
	public string m_error_message;

	/// <summary>
	/// Currency name the network reports with the amount; may be empty.
	/// </summary>
	public string m_reward_currency;

	/// <summary>
	/// All seven values in the order of the fields.
	/// </summary>
	public RewardInfo(string provider_name, string placement_alias, string placement_id, bool is_offerwall, int reward_amount, string error_message, string reward_currency)
	{
		m_provider_name = provider_name;
		m_placement_alias = placement_alias;
		m_placement_id = placement_id;
		m_is_offerwall = is_offerwall;
		m_reward_amount = reward_amount;
		m_error_message = error_message;
		m_reward_currency = reward_currency;
	}
}
