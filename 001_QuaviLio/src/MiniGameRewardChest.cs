/*
 * A reward that rolls and tracks chest contents. calculate_rewards builds the current list from
 * the ChestReward children: an optional first-time list, then every available guaranteed spawn,
 * then weighted draws until NumRewards entries exist, sorted by display priority. Granting the
 * chest increments TimesCollected and saves it under the prefix, "::TimesAwarded_" and Identifier,
 * which Awake reads back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class MiniGameRewardChest : RewardBase
{
	public int TimesCollected { get; private set; }

	[SerializeField] private string m_save_key_prefix;
	public string SaveKeyPrefix { get { return m_save_key_prefix; } }

	[SerializeField] private int m_coin_reward_amount_min = 1;
	public virtual int CoinRewardMinAmount { get { return m_coin_reward_amount_min; } }

	[SerializeField] private int m_coin_reward_amount_max = 1;
	public virtual int CoinRewardMaxAmount { get { return m_coin_reward_amount_max; } }
	
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so the +1 makes m_coin_reward_amount_max
	/// reachable; a min of 5 and max of 10 yields 5 to 10.
	/// </summary>
	public virtual int CoinRewardAmount { get { return UnityEngine.Random.Range(m_coin_reward_amount_min, m_coin_reward_amount_max + 1); } }

	[SerializeField] private string m_rare_chance_text = "Low";
	public virtual string RareChanceText { get { return m_rare_chance_text; } }

	[SerializeField] protected int m_num_rewards = 1;
	public virtual int NumRewards { get { return m_num_rewards; } }

	protected ChestReward[] m_possible_rewards;
	/// <summary>
	/// calculate_rewards clears and returns this same list, so each call replaces the contents of
	/// the list returned by the previous one.
	/// </summary>
	protected List<SaveableRewardInfo> m_current_rewards = new List<SaveableRewardInfo>();
	
	private const string TIMES_AWARDED = "::TimesAwarded_";
	
	private void Awake()
	{
		m_possible_rewards = GetComponentsInChildren<ChestReward>();

		TimesCollected = SaveSystemHelper.get_int(m_save_key_prefix + TIMES_AWARDED + Identifier);
	}

	public virtual void initialize()
	{

	}
	
	public virtual List<SaveableRewardInfo> calculate_rewards()
	{
		// Only tried before the first collection; the base hook returns null, so the normal roll
		// follows.
		if (TimesCollected == 0)
		{
			List<SaveableRewardInfo> ftue_reward = generate_first_time_experience_reward();
			if (ftue_reward != null)
			{
				return ftue_reward;
			}
		}

		m_current_rewards.Clear();
		
		List<ChestReward> possible_spawns = new List<ChestReward>();

		foreach (ChestReward reward in m_possible_rewards)
		{
			if (reward.IsAvailable)
			{
				if (reward.GuaranteedSpawn)
				{
					m_current_rewards.Add(new SaveableRewardInfo(reward.Reward, reward.NumToSpawn, reward.DisplayOrderPriority, m_save_key_prefix));
				}
				else
				{
					possible_spawns.Add(reward);
				}
			}
		}

		// Draws fill only the slots left after guaranteed spawns: with m_num_rewards 3 and one
		// guaranteed, two draws happen. Guaranteed spawns beyond m_num_rewards are all kept.
		for (int i = m_current_rewards.Count; i < m_num_rewards; i++)
		{
			if (possible_spawns.Count == 0)
			{
				break;
			}

			ChestReward possible_spawn = WeightedObjectHelper.get_random_weighted_entry(possible_spawns);
			// Regenerated before Reward and NumToSpawn are read, so the saved info reflects this
			// draw; a non-exclusive entry can be drawn again.
			possible_spawn.generate_new_reward();

			m_current_rewards.Add(new SaveableRewardInfo(possible_spawn.Reward, possible_spawn.NumToSpawn, possible_spawn.DisplayOrderPriority, m_save_key_prefix));

			if (possible_spawn.ExclusiveSpawn)
			{
				// Exclusive entries are removed once drawn, so they cannot repeat. If exclusives
				// exhaust the pool before the count is met, the loop stops early.
				possible_spawns.Remove(possible_spawn);
			}
		}

		//Sort the rewards by priority
		m_current_rewards.Sort(delegate (SaveableRewardInfo x, SaveableRewardInfo y)
		{
			// Ascending order, so a lower DisplayOrderPriority comes first.
			return x.DisplayOrderPriority.CompareTo(y.DisplayOrderPriority);
		});

		return m_current_rewards;
	}
	
	protected virtual List<SaveableRewardInfo> generate_first_time_experience_reward()
	{
		return null;		
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
		// Persisting the count at once means the first-time reward is offered only until the first
		// collection.
		TimesCollected++;
		SaveSystemHelper.set_int(m_save_key_prefix + TIMES_AWARDED + Identifier, TimesCollected);
	}

	/// <summary>
	/// With both attributes, calls remain in builds defining either DEBUG or UNITY_EDITOR.
	/// </summary>
	[Conditional("DEBUG")]
	[Conditional("UNITY_EDITOR")]
	public virtual void debug_skip_ftue_chest_reward()
	{
		TimesCollected++;
		SaveSystemHelper.set_int(m_save_key_prefix + TIMES_AWARDED + Identifier, TimesCollected);
	}
}
