using System;

/// <summary>
/// Older front of the premium currency (dozer dollars). The balance lives in PlayerResourceManager;
/// this adds, spends and names it for the older screens, and announces what was earned.
/// </summary>
public class DozerDollarManager : MonoBehaviourSingleton<DozerDollarManager>
{
	/// <summary>
	/// Earn reasons of the older reward triggers.
	/// </summary>
	public enum EarnType
	{
		DebugCheat = 0
	}

	/// <summary>
	/// What dozer dollars were spent on.
	/// </summary>
	public enum SpendType
	{
		MiniGameConsumable = 0,
		SpawnPuzzlePiece = 1
	}

	/// <summary>
	/// Raised after dollars are added, with the amount, the reason and the source id.
	/// </summary>
	public static event Action<int, DozerDollarEarnType, string> on_dozer_dollar_earned_event;

	private static PlayerResourceManager PremiumResources
	{
		get { return MonoBehaviourSingleton<PlayerResourceManager>.Instance; }
	}

	/// <summary>
	/// The player's dozer dollars.
	/// </summary>
	public int PlayerDozerDollars
	{
		get { return PremiumResources.get_amount(PlayerResourceType.PremiumCurrency); }
	}

	/// <summary>
	/// The player's dozer dollars (same as PlayerDozerDollars).
	/// </summary>
	public int Balance
	{
		get { return PlayerDozerDollars; }
	}

	/// <summary>
	/// Name of one unit of the premium currency.
	/// </summary>
	public string PremiumCurrencyNameSingular
	{
		get { return PremiumResources.get_name_singular(PlayerResourceType.PremiumCurrency); }
	}

	/// <summary>
	/// Name of several units of the premium currency.
	/// </summary>
	public string PremiumCurrencyNamePlural
	{
		get { return PremiumResources.get_name_plural(PlayerResourceType.PremiumCurrency); }
	}

	private void Awake()
	{
		MonoBehaviourSingleton<DozerDollarManager>.Instance = this;
	}

	/// <summary>
	/// Adds dollars and announces them. Zero or negative amounts are ignored.
	/// </summary>
	public void add_dozer_dollars(int amount, DozerDollarEarnType earn_type, string id = null)
	{
		if (amount <= 0)
		{
			return;
		}

		PremiumResources.add_amount(PlayerResourceType.PremiumCurrency, amount, to_change_type(earn_type), earn_type.ToString(), id);
		if (on_dozer_dollar_earned_event != null)
		{
			on_dozer_dollar_earned_event(amount, earn_type, id);
		}
	}

	/// <summary>
	/// Adds dollars for an older reward trigger (a debug cheat).
	/// </summary>
	public void add_dozer_dollars(int amount, EarnType earn_type, string id)
	{
		add_dozer_dollars(amount, DozerDollarEarnType.Debug, id);
	}

	/// <summary>
	/// True when the balance covers the cost (a cost of 0 or less always can).
	/// </summary>
	public bool can_spend_dozer_dollars(int cost)
	{
		return cost <= 0 || PremiumResources.has_amount(PlayerResourceType.PremiumCurrency, cost);
	}

	/// <summary>
	/// Spends the cost; false, spending nothing, when the balance is short.
	/// </summary>
	public bool spend_dozer_dollars(int cost, SpendType spend_type, string sub_type)
	{
		if (cost <= 0)
		{
			return true;
		}

		PlayerResourceChangeType change_type = spend_type == SpendType.MiniGameConsumable ? PlayerResourceChangeType.MiniGameConsumable : PlayerResourceChangeType.SpawnPuzzlePiece;
		return PremiumResources.remove_amount(PlayerResourceType.PremiumCurrency, cost, change_type, spend_type.ToString(), sub_type);
	}

	private static PlayerResourceChangeType to_change_type(DozerDollarEarnType earn_type)
	{
		switch (earn_type)
		{
			case DozerDollarEarnType.GenericAd: return PlayerResourceChangeType.IncentiveAd;
			case DozerDollarEarnType.MysteryBox: return PlayerResourceChangeType.MysteryBox;
			case DozerDollarEarnType.Notification: return PlayerResourceChangeType.Notification;
			case DozerDollarEarnType.DailyGift: return PlayerResourceChangeType.Reward;
			default: return PlayerResourceChangeType.Debug;
		}
	}
}
