/*
 * Describes one chest kind as a scene component: its inspector settings for coin ranges, reward
 * count and first-time reward groups, plus a saved count of how often it was collected. init must
 * run first. It loads that count, gathers the ChestReward children and stamps each with this
 * chest's identifier, which their weights use when first read. The first-time groups are indexed
 * by the collection count, so each collect moves on to the next group until none remain.
 * calculate_reward_odds_list turns the available rewards' weights into whole percentages for
 * display.
 */
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

public class Chest : MonoBehaviour
{
	/// <summary>
	/// Filled with Source and ChestType, so each source/type pair keeps its own saved count; the
	/// TimesCollected setter and init must build it the same way.
	/// </summary>
	private const string TIMES_COLLECTED_SAVE_KEY = "Chest::{0}_{1}::TimesCollected";

	[SerializeField]
	private string m_display_name;
	[SerializeField]
	private RewardedChestSource m_source;
	[SerializeField]
	private string m_chest_type = string.Empty;
	[SerializeField]
	private bool m_allow_back_button;
	[SerializeField]
	private bool m_reward_immediately = true;
	[SerializeField]
	private Texture m_background_texture;
	[SerializeField]
	private GameObject m_chest_prefab;
	[SerializeField]
	[Range(1,5)]
	private int m_num_rewards = 1;
	[SerializeField]
	private int m_coin_reward_amount_min = 1;
	[SerializeField]
	private int m_coin_reward_amount_max = 1;
	[SerializeField]
	private int m_seasonal_coin_reward_amount_min = 1;
	[SerializeField]
	private int m_seasonal_coin_reward_amount_max = 1;
	[SerializeField]
	private float m_time_between_item_spawn = 0.25f;
	[SerializeField]
	private List<FirstTimeChestRewardGroup> m_ftue_reward_group = new List<FirstTimeChestRewardGroup>();
	[SerializeField]
	private string m_rare_chance_text = "Low";

	private ChestReward[] m_rewards;
	private int m_times_collected;
	private bool m_inited;

	public string Identifier { get; private set; }

	public string DisplayName
	{
		get { return m_display_name; }
	}

	public RewardedChestSource Source
	{
		get { return m_source; }
	}

	public string ChestType
	{
		get { return m_chest_type; }
	}

	public ChestReward[] Rewards
	{
		get { return m_rewards; }
	}

	public int NumRewards
	{
		get { return m_num_rewards; }
	}

	public int PrimaryCurrencyRewardMinAmount
	{
		get { return m_coin_reward_amount_min; }
	}

	public int PrimaryCurrencyRewardMaxAmount
	{
		get { return m_coin_reward_amount_max; }
	}

	public int SecondaryCurrencyRewardMinAmount
	{
		get { return m_seasonal_coin_reward_amount_min; }
	}

	public int SecondaryCurrencyRewardMaxAmount
	{
		get { return m_seasonal_coin_reward_amount_max; }
	}

	public int TimesCollected
	{
		get
		{
			return m_times_collected;
		}

		set
		{
			m_times_collected = value;
			// Written to the save on every set, so the count survives a restart without a separate
			// save call.
			SaveSystemHelper.set_int(string.Format(TIMES_COLLECTED_SAVE_KEY, Source, ChestType), m_times_collected);
		}
	}

	public GameObject ChestObject
	{
		get { return m_chest_prefab; }
	}

	public Texture RewardBackground
	{
		get { return m_background_texture; }
	}

	public bool AllowBackButton
	{
		get { return m_allow_back_button; }
	}

	public bool RewardImmediately
	{
		get { return m_reward_immediately; }
	}

	public virtual string RareChanceText
	{
		get { return m_rare_chance_text; }
	}

	public bool HasUnclaimedFTUEChests
	{
		// With two groups, counts 0 and 1 select groups 0 and 1; from count 2 on, no first-time
		// rewards remain.
		get { return TimesCollected < m_ftue_reward_group.Count; }
	}

	public List<FirstTimeChestReward> FTUERewards
	{
		get 
		{ 
			if (!HasUnclaimedFTUEChests)
			{
				return null;
			}

			return m_ftue_reward_group[TimesCollected].FTUERewards;
		}
	}

	public int FTUECoins
	{
		get 
		{
			if (!HasUnclaimedFTUEChests)
			{
				// -1 stands for no first-time group left, not for a coin amount.
				return -1;
			}

			return m_ftue_reward_group[TimesCollected].FTUECoins;
		}
	}

	public int FTUESeasonalCoins
	{
		get
		{
			if (!HasUnclaimedFTUEChests)
			{
				return -1;
			}

			return m_ftue_reward_group[TimesCollected].FTUESeasonalCoins;
		}		
	}

	public float TimeBetweenItemSpawns
	{
		get { return m_time_between_item_spawn; }
	}

	public void init()
	{
		// Reloaded on every call, before the m_inited check, so a repeated init picks up a count
		// changed in the save; the steps below run only once.
		m_times_collected = SaveSystemHelper.get_int(string.Format(TIMES_COLLECTED_SAVE_KEY, Source, ChestType), 0);

		if (m_inited)
		{
			return;
		}

		Identifier = string.Format("{0}_{1}", m_source, m_chest_type);

		m_rewards = GetComponentsInChildren<ChestReward>();

		// Dot-joined, unlike Identifier's underscore. Each reward puts this into its weight lookup
		// key, so it must be set before any reward's Weight is first read, because that value is
		// then cached.
		string reward_identifier = string.Format("{0}.{1}", Source, ChestType);

		for (int i = 0; i < m_rewards.Length; i++)
		{
			m_rewards[i].ChestIdentifier = reward_identifier;
		}

		for (int i = 0; i < m_ftue_reward_group.Count; i++)
		{
			FirstTimeChestRewardGroup reward_group_being_checked = m_ftue_reward_group[i];

			// A group whose reward list is non-empty but differs in length from m_num_rewards is
			// emptied; an already empty list is left alone.
			if(reward_group_being_checked.FTUERewards.Count > 0 && reward_group_being_checked.FTUERewards.Count != m_num_rewards)
			{
				reward_group_being_checked.FTUERewards.Clear();
			}
		}

		m_inited = true;
	}

	public int get_random_coin_amount()
	{
		// Unity's integer Random.Range excludes the max, hence the +1: min 1 and max 3 give 1, 2
		// or 3.
		return Random.Range(m_coin_reward_amount_min, m_coin_reward_amount_max + 1);
	}

	public int get_random_seasonal_coin_amount()
	{
		return Random.Range(m_seasonal_coin_reward_amount_min, m_seasonal_coin_reward_amount_max + 1);
	}

	public List<KeyValuePair<string, int>> calculate_reward_odds_list()
	{
		List<KeyValuePair<string, int>> reward_items = new List<KeyValuePair<string, int>>();

		float total_weight = 0f;

		foreach (ChestReward reward in m_rewards)
		{
			if (reward.IsAvailable)
			{
				total_weight += reward.Weight;
			}
		}

		foreach (ChestReward reward in m_rewards)
		{
			if (reward.IsAvailable)
			{
				// Weights 1 and 3 give a total of 4 and shares of 25 and 75 percent; rounding each
				// share on its own means three equal weights show 33 each, summing to 99.
				int percentage = Mathf.RoundToInt(reward.Weight / total_weight * 100);
				reward_items.Add(new KeyValuePair<string, int>(reward.DisplayName, percentage));
			}
		}

		return reward_items;
	}
}
