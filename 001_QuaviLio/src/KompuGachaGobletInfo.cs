/// <summary>
/// Count                      - Contains the item count.
/// TradeInCost                - Contains the trade-in cost.
/// TradeInAffordable          - Contains the trade-in affordable flag.
/// TradeInRewardAmount        - Contains the trade-in in reward amount.
/// </summary>
public class KompuGachaGobletInfo
{
	private const string DOT = ".";
	private const string KOMPU_GACHA = "KompuGacha";
	private const string COUNT_FORMAT       = KOMPU_GACHA + DOT + "{0}Count";
	private const string COST_FORMAT        = KOMPU_GACHA + DOT + "{0}Cost";
	private const string AFFORDABLE_FORMAT  = KOMPU_GACHA + DOT + "{0}Affordable";
	private const string REWARD_AMOUNT_FORMAT = KOMPU_GACHA + DOT + "{0}RewardAmount";

	private NamedValueInt  m_named_value_count;
	private NamedValueInt  m_named_value_trade_in_cost;
	private NamedValueBool m_named_value_trade_in_affordable;
	private NamedValueInt  m_named_value_trade_in_reward_amount;

	/// <summary>
	/// Registers four named values in the root registry, each named from the goblet type. For
	/// example, Rare gives KompuGacha.RareCount, KompuGacha.RareCost, KompuGacha.RareAffordable and
	/// KompuGacha.RareRewardAmount, starting at 0, 0, false and 0.
	/// </summary>
	public KompuGachaGobletInfo(KompuGacha.Treasure goblet_type)
	{
		NamedValueRegistry nvr = NamedValueRegistry.Root;
		m_named_value_count = nvr.set_int(string.Format(COUNT_FORMAT, goblet_type), 0);
		m_named_value_trade_in_cost = nvr.set_int(string.Format(COST_FORMAT, goblet_type), 0);
		m_named_value_trade_in_affordable = nvr.set_bool(string.Format(AFFORDABLE_FORMAT, goblet_type), false);
		m_named_value_trade_in_reward_amount = nvr.set_int(string.Format(REWARD_AMOUNT_FORMAT, goblet_type), 0);
	}

	public PlayerResourceType TradeInResourceType { get; set; }
	/// <summary>
	/// These four properties are plain fields and are not published in the named-value registry.
	/// </summary>
	public int PendingRewardCount { get; set; }
	public string SaveKeyCount { get; set; }
	public string SaveKeyPendingRewardCount { get; set; }

	/// <summary>
	/// Only the Count setter recomputes TradeInAffordable. Setting TradeInCost leaves the flag
	/// stale until Count is set again.
	/// </summary>
	public int Count
	{
		get { return m_named_value_count.get_value(); }
		set
		{
			m_named_value_count.set_value(value);
			// Compares against the current cost. For example, with a cost of 5, a count of 3 gives
			// false and a count of 5 gives true. While the cost is still 0, any count of 0 or more
			// counts as affordable.
			TradeInAffordable = value >= TradeInCost;
		}
	}
	public int TradeInCost
	{
		get { return m_named_value_trade_in_cost.get_value(); }
		set { m_named_value_trade_in_cost.set_value(value); }
	}
	public bool TradeInAffordable
	{
		get { return m_named_value_trade_in_affordable.get_value(); }
		set { m_named_value_trade_in_affordable.set_value(value); }
	}
	public int TradeInRewardAmount
	{
		get { return m_named_value_trade_in_reward_amount.get_value(); }
		set { m_named_value_trade_in_reward_amount.set_value(value); }
	}
}
