/*
 * Abstract base for the mini games, whose rewards are the MiniGameReward components among its
 * children. Awake registers a per-game consumable counter as a named value and collects the
 * rewards; init, enable_game and determine_reward refresh AvailableRewards by filtering them
 * through feature prerequisites. determine_reward makes a weighted random choice among those and
 * returns the reward identifier, which activate_reward turns back into a granted reward.
 * Subclasses supply persistence, display and the game lifecycle through the abstract methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public abstract class MiniGame : MonoBehaviour
{
	public MiniGameReward[] Rewards { get; private set; }
	public List<MiniGameReward> AvailableRewards { get; protected set; }
	public bool IsGameShowing { get; protected set; }

	[SerializeField] private bool m_start_game_on_consumable_award;

	[SerializeField] protected string m_hud_loader_name;

	[SerializeField] private string m_game_name;
	[SerializeField] private string m_metrics_identifier;

	/// <summary>
	/// Holds "&lt;Name&gt;.ConsumableCount"; ConsumableCount reads and writes through it.
	/// </summary>
	public NamedValueInt m_consumable_count;

	/// <summary>
	/// Each entry is a reward identifier; enqueue_forced_reward adds to it and saves.
	/// </summary>
	protected Queue<string> m_forced_reward_result_queue = new Queue<string>();

	public static event Action<int> on_consumables_gained_event;

	public virtual bool HasPendingReward
	{
		get
		{
			return false;
		}
	}

	public string Name
	{
		get { return m_game_name; }
	}

	public string MetricsIdentifier
	{
		get { return m_metrics_identifier; }
	}

	public int ConsumableCount
	{
		protected set { m_consumable_count.set_value(value); }
		get { return m_consumable_count.get_value(); }
	}

	protected virtual void Awake()
	{
		// The key comes from the serialized game name, e.g. "SlotMachine" gives
		// "SlotMachine.ConsumableCount".
		m_consumable_count = NamedValueRegistry.Root.set_int(Name + ".ConsumableCount", 0);
		Rewards = GetComponentsInChildren<MiniGameReward>();
		validity_checks();
	}

	public virtual void validity_checks()
	{
		if (Rewards.Length == 0)
		{
			Debug.LogError("Rewards is empty!", this);
		}

		for (int i = 0; i < Rewards.Length; i++)
		{
			if (Rewards[i] == null)
			{
				Debug.LogError("Rewards[" + i + "] is null!", this);
			}
		}
	}

	public virtual void init()
	{
		update_available_rewards();
	}

	public virtual void enable_game()
	{
		update_available_rewards();
	}

	public virtual void resume_game()
	{

	}

	public virtual void hide_game()
	{

	}

	public abstract void shutdown();

	/// <summary>
	/// Adds to the count, saves, raises the static event with the amount just added, then enables
	/// the game if configured to.
	/// </summary>
	public virtual void award_consumable(int num_awarded)
	{
		ConsumableCount += num_awarded;

		save_data();

		if (on_consumables_gained_event != null)
		{
			on_consumables_gained_event(num_awarded);
		}

		if (m_start_game_on_consumable_award)
		{
			enable_game();
		}
	}

	public virtual void enqueue_forced_reward(int num_to_enqueue, string winning_reward)
	{
		// A null or empty identifier adds nothing and skips the save; otherwise, for example, (3,
		// "X") enqueues "X" three times.
		if (!string.IsNullOrEmpty(winning_reward))
		{
			for (int i = 0; i < num_to_enqueue; i++)
				m_forced_reward_result_queue.Enqueue(winning_reward);
			
			save_data();
		}
	}

	public MiniGameReward get_reward_by_name(string reward_name)
	{
		// Looks only in AvailableRewards, so a reward whose prerequisites were unmet at the last
		// refresh returns null.
		foreach(MiniGameReward available_reward in AvailableRewards)
		{
			if (available_reward.Reward.Identifier == reward_name)
			{
				return available_reward;
			}
		}
		return null;
	}

	protected abstract void load_data();
	protected abstract void save_data();

	protected abstract void display_game();

	protected abstract void initiate_game();
	protected abstract void end_game();
	protected abstract void hide_game_internal();

	/// <summary>
	/// Returns 0 when no reward has the given identifier.
	/// </summary>
	protected int get_reward_index(string reward_name)
	{
		for (int i = 0; i < Rewards.Length; i++)
		{
			if (Rewards[i].Reward.Identifier == reward_name)
			{
				return i;
			}
		}
		return 0;
	}

	protected int get_available_reward_index(string reward_name)
	{
		for (int i = 0; i < AvailableRewards.Count; i++)
		{
			if (AvailableRewards[i].Reward.Identifier == reward_name)
			{
				return i;
			}
		}
		return 0;
	}

	protected virtual void update_available_rewards()
	{
		List<MiniGameReward> available_rewards = new List<MiniGameReward>();

		foreach(MiniGameReward reward in Rewards)
		{
			if(FeaturePrerequisite.are_feature_prerequisites_met(reward.gameObject))
			{
				available_rewards.Add(reward);
			}
			else
			{
				Debug.Log(reward.name + " prereqs not met", this);
			}
		}

		AvailableRewards = available_rewards;
	}

	/// <summary>
	/// Refreshes availability, sums the weights, then walks the list subtracting each weight until
	/// the roll falls inside one. With weights 1 and 3 the total is 4; a roll of 2.5 passes the
	/// first (2.5 ≥ 1, leaving 1.5) and picks the second. With no available rewards the loop does
	/// not run and the empty string is returned.
	/// </summary>
	protected string determine_reward()
	{
		update_available_rewards();

		float cumulative_weight = 0f;
		foreach (MiniGameReward minigame_reward in AvailableRewards)
		{
			cumulative_weight += minigame_reward.WeightedChance;
		}

		float random_weight = UnityEngine.Random.Range(0f, cumulative_weight);
		foreach (MiniGameReward minigame_reward in AvailableRewards)
		{
			if (random_weight < minigame_reward.WeightedChance)
			{
				return minigame_reward.Reward.Identifier;
			}
			random_weight -= minigame_reward.WeightedChance;
		}
		return string.Empty;
	}

	protected void activate_reward(string reward_type)
	{
		// Empty names, such as determine_reward's fallback, and names not in AvailableRewards
		// grant nothing.
		if (!string.IsNullOrEmpty(reward_type))
		{
			MiniGameReward reward = get_reward_by_name(reward_type);
			if (reward != null)
			{
				reward.Reward.give_reward();
			}
		}
	}

	/// <summary>
	/// Calls to this method remain only in builds that define DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	public void force_set_consumable_count(int num_consumables)
	{
		ConsumableCount = num_consumables;
		save_data();
	}
}
