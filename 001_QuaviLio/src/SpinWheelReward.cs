/*
 * Describes one slice of the wheel. init reads the slice's type, amount and weight from A/B
 * variables keyed by m_leanplum_id, adds the matching reward component and publishes its named
 * values under m_named_value_key for the UI. give_reward pays the reward, adds an equal number of
 * seasonal points while a seasonal phase is active, and raises the event that the manager uses to
 * advance the FTUE index and clear its pending reward.
 */
using System;
using UnityEngine;

public class SpinWheelReward : MonoBehaviour, IWeightedObject
{
	public enum RewardType
	{
		Invalid,
		PrimaryCurrency,
		PremiumCurrency,
		WheelToken,
		QuestToken,
		CraftingKey,
	}

	[SerializeField]
	private float m_weight = 1;

	[SerializeField]
	private float m_rotation_adjustment_target = 0;

	[SerializeField]
	private string m_named_value_key = null;

	/// <summary>
	/// Key for this slice's A/B variables, and the id the manager saves for a pending reward.
	/// </summary>
	[SerializeField]
	private string m_leanplum_id = null;

	[SerializeField]
	private bool m_should_show_fireworks = true;

	private RewardBase m_reward = null;
	private RewardType m_reward_type = RewardType.Invalid;

	public static event System.Action<SpinWheelReward> on_give_reward_event;

	public float Weight { get { return m_weight; } }
	public float RotationAdjustmentTarget { get { return m_rotation_adjustment_target; } }
	/// <summary>
	/// Shows "Invalid" when init found no usable type.
	/// </summary>
	public string RewardName { get { return m_reward != null ? m_reward.get_reward_text() : "Invalid"; } }
	public string LeanplumID { get { return m_leanplum_id; } }
	public bool ShouldShowFireworks { get { return m_should_show_fireworks; } }
	public RewardBase Reward { get { return m_reward; } }

	private const string VALUE_NAMED_VALUE = "{0}.Value";
	private const string IS_PRIMARY_CURRENCY_NAMED_VALUE = "{0}.IsPrimaryCurrency";
	private const string IS_PREMIUM_CURRENCY_NAMED_VALUE = "{0}.IsPremiumCurrency";
	private const string IS_SPIN_WHEEL_SPIN_NAMED_VALUE = "{0}.IsWheelToken";
	private const string IS_SPIN_WHEEL_QUEST_NAMED_VALUE = "{0}.IsQuestToken";
	private const string IS_SPIN_WHEEL_CRAFT_KEY_NAMED_VALUE = "{0}.IsCraftingKey";

	public void init()
	{
		// An unknown or missing type gives Invalid, which logs an error and leaves m_reward null,
		// so init returns before the lines after the type checks, with a weight of 0 so that the
		// slice is never drawn.
		m_reward_type = convert_to_reward_type(ABVariables.get_string(string.Format("FortuneWheel.Rewards.{0}.Type", m_leanplum_id), null));

		if (m_reward_type == RewardType.PrimaryCurrency)
		{
			RewardCoin reward = gameObject.AddComponent<RewardCoin>();
			reward.ChangeType = PlayerResourceChangeType.SpinWheel;
			m_reward = reward;
		}
		else if (m_reward_type == RewardType.PremiumCurrency)
		{
			RewardDozerDollar reward = gameObject.AddComponent<RewardDozerDollar>();
			reward.PlayerResourceChangeType = PlayerResourceChangeType.SpinWheel;
			m_reward = reward;
		}
		else if (m_reward_type == RewardType.WheelToken)
		{
			RewardPlayerResource reward = gameObject.AddComponent<RewardPlayerResource>();
			reward.PlayerResourceType = PlayerResourceType.SpinWheelSpins;
			m_reward = reward;
		}
		else if (m_reward_type == RewardType.QuestToken)
		{
			RewardPlayerResource reward = gameObject.AddComponent<RewardPlayerResource>();
			reward.PlayerResourceType = PlayerResourceType.QuestTokens;
			m_reward = reward;
		}
		else if (m_reward_type == RewardType.CraftingKey)
		{
			RewardPlayerResource reward = gameObject.AddComponent<RewardPlayerResource>();
			reward.PlayerResourceType = PlayerResourceType.CraftingItemCommon;
			m_reward = reward;
		}
		else
		{
			Zenmetor.DebugHelper.LogError(string.Format("Could not read reward type for reward {0}", m_reward_type));
			m_weight = 0f;
			return;
		}

		// The A/B amount is wrapped in a one-element array.
		m_reward.AmountPerLevel = new int[] { ABVariables.get_int(string.Format("FortuneWheel.Rewards.{0}.Value", m_leanplum_id)) };
		m_weight = ABVariables.get_float(string.Format("FortuneWheel.Rewards.{0}.Weight", m_leanplum_id));

		NamedValueRegistry.Root.set_int(string.Format(VALUE_NAMED_VALUE, m_named_value_key), m_reward.get_reward_amount());
		// Exactly one of these five flags is true for a valid slice, so the UI can choose its
		// icon.
		NamedValueRegistry.Root.set_bool(string.Format(IS_PRIMARY_CURRENCY_NAMED_VALUE, m_named_value_key), m_reward_type == RewardType.PrimaryCurrency);
		NamedValueRegistry.Root.set_bool(string.Format(IS_PREMIUM_CURRENCY_NAMED_VALUE, m_named_value_key), m_reward_type == RewardType.PremiumCurrency);
		NamedValueRegistry.Root.set_bool(string.Format(IS_SPIN_WHEEL_SPIN_NAMED_VALUE, m_named_value_key), m_reward_type == RewardType.WheelToken);
		NamedValueRegistry.Root.set_bool(string.Format(IS_SPIN_WHEEL_QUEST_NAMED_VALUE, m_named_value_key), m_reward_type == RewardType.QuestToken);
		NamedValueRegistry.Root.set_bool(string.Format(IS_SPIN_WHEEL_CRAFT_KEY_NAMED_VALUE, m_named_value_key), m_reward_type == RewardType.CraftingKey);
	}

	public void give_reward()
	{
		m_reward.give_reward();

		// Seasonal points equal the reward amount; for example, a slice worth 500 coins also gives
		// 500 points.
		if (SeasonalContentManager.Instance.IsPhaseActive)
			PlayerResourceManager.Instance.add_amount(PlayerResourceType.SeasonalPoints, m_reward.get_reward_amount(), PlayerResourceChangeType.SpinWheel);

		if (on_give_reward_event != null)
			on_give_reward_event(this);
	}

	/// <summary>
	/// Matches the enum names case-insensitively; null or unknown text gives Invalid.
	/// </summary>
	private RewardType convert_to_reward_type(string s)
	{
		if (string.Equals(s, RewardType.PrimaryCurrency.ToString(), StringComparison.OrdinalIgnoreCase))
			return RewardType.PrimaryCurrency;
		else if (string.Equals(s, RewardType.PremiumCurrency.ToString(), StringComparison.OrdinalIgnoreCase))
			return RewardType.PremiumCurrency;
		else if (string.Equals(s, RewardType.WheelToken.ToString(), StringComparison.OrdinalIgnoreCase))
			return RewardType.WheelToken;
		else if (string.Equals(s, RewardType.QuestToken.ToString(), StringComparison.OrdinalIgnoreCase))
			return RewardType.QuestToken;
		else if (string.Equals(s, RewardType.CraftingKey.ToString(), StringComparison.OrdinalIgnoreCase))
			return RewardType.CraftingKey;
		else
			return RewardType.Invalid;
	}
}
