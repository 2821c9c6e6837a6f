using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/**
Used for giving the player rewards from a chest, that are saved and can persist across sessions.
**/
public class RewardedChestManager : MonoBehaviourSingleton<RewardedChestManager> 
{
	private const string SAVE_KEY_PREFIX = "RewardedChestManager";
	private const string TIMES_AWARDED_SAVE_KEY = "::TimesAwarded";

	// The save keys appended to the generated reward save or the pending reward save
	private const string SAVED_REWARD_SETS_KEY = "::CurrentlySavedChests";
	private const string GENERATED_COIN_REWARD_SAVE_KEY = "::CoinReward";
	private const string GENERATED_SEASONAL_COIN_REWARD_SAVE_KEY = "::SeasonalCoinReward";
	private const string GENERATED_REWARDS_AMOUNT_SAVE_KEY = "::RewardsAmount";
	private const string PENDING_COIN_REWARD_SAVE_KEY = "::PendingCoinReward";
	private const string PENDING_SEASONAL_COIN_REWARD_SAVE_KEY = "::PendingSeasonalCoinReward";
	private const string PENDING_REWARDS_AMOUNT_SAVE_KEY = "::PendingRewardsAmount";

	// The identifier appended to PENDING_REWARDS_SAVE_KEY. Appending this and the load index creates the key that the chest reward is saved under for the load index
	private const string PENDING_REWARD_SAVE_IDENTIFIER_PREFIX = "::PendingReward";
	private const string PENDING_SPAWN_TIME_SAVE_IDENTIFIER_PREFIX = "::PendingSpawnTimeBetweenItems";
	
	// The maximum number of rewards that can be given
	public const int MAX_NUM_POSSIBLE_REWARDS = 5;

	// The chest type for these pending rewards (used in metrics to know what chest type to spwan)
	public const string SPAWN_ALL_PENDING_REWARDS_TYPE = "PendingRewards";

	// Event that occurs when the claim back button is clicked from the claim reward dialog
	public static event Action<RewardedChestSource, string> on_claim_reward_back_button_clicked_event;

	// Event that occurs when the open chest button is clicked from the claim reward dialog
	public static event Action<RewardedChestSource, string> on_open_chest_clicked_event;

	// Event that occurs when the claim button is clicked from the claim reward dialog
	public static event Action<RewardedChestSource, string> on_claim_rewards_clicked_event;

	// Event that occurs when all rewards from a chest finish spawning. Metrics get sent with the event on what was given as a reward to the chest
	public static event System.Action<RewardedChestSource, string, string> on_spawn_rewards_finished_event;

	// Event that occurs when the rewarded chests for a machine get loaded. Mainly used to know when the chests for a previously cleaned up machine are loaded back in.
	public static event System.Action<Machine> on_rewarded_chests_loaded_event;

	// Wait time between each coin being spawned
	[SerializeField] private float m_time_between_coin_spawn = 0.05f;

	// Seconds to wait before lowering the walls after all rewards are spawned
	[SerializeField] private float m_lower_walls_delay = 0.5f;

	// The amount of seconds that pass between each item spawning
	[SerializeField] private float m_default_time_between_item_spawn = 0.25f;

	// The amount of force to apply to each item after it spawns in
	[SerializeField] private Vector3 m_item_spawn_force = new Vector3(0f, 0f, 0f);

	// The id of the dialog to spawn when rewards are going to be given
	[SerializeField] private ResourceID m_reward_screen_id;

	// The chests that should be displayed on each machine
	[SerializeField] private DictionaryMachineRewards m_machine_reward_sets;

	// Yield instruction for waiting a second between each coin being spawned
	private YieldInstruction m_yield_between_coin_spawns;

	// Yield instruction for waiting before lowering the walls once the rewards are spawned
	private YieldInstruction m_yield_before_wall_lower;

	// The current amount of time to wait between spawning each item
	private float m_current_delay_between_item_spawns;

	// Structure that holds the rewards we've generated for currently active chests
	private Dictionary<string, RewardInfo> m_current_rewards = new Dictionary<string, RewardInfo>();

	// List of chests for the current machine (none before a machine's are loaded)
	private List<Chest> m_rewarded_chests = new List<Chest>();

	// Cached reference to the claim rewarded dialog
	private RewardedChestDialogUI m_reward_dialog;

	// Pending basic coin reward
	private int m_pending_basic_coin_reward_amount;

	// Pending seasonal coin reward
	private int m_pending_seasonal_coin_reward_amount;

	// Pending rewards
	private List<SaveableRewardInfo> m_pending_rewards = new List<SaveableRewardInfo>();

	// The dictionary of available chest rewards from each chest source
	private Dictionary<RewardedChestSource, Dictionary<string, List<ChestReward>>> m_all_available_reward_types = new Dictionary<RewardedChestSource, Dictionary<string, List<ChestReward>>>();

	// A queue of chest types of a chest source to open after the first one is complete
	private Queue<ChestIdentifierInfo> m_queued_chests = new Queue<ChestIdentifierInfo>();

	// Is reward in progress
	private bool m_reward_in_progress;

	// Should the HUD be turned off (set to true when the first rewarded chest is given)
	private bool m_turned_off_hud;

	// Are rewards currently being spawned
	public bool RewardsAreSpawning
	{
		get; private set;
	}

	// Does the player have pending rewards to claim
	public bool HasPendingRewards
	{
		get { return m_pending_rewards.Count > 0 || m_pending_basic_coin_reward_amount > 0 || m_pending_seasonal_coin_reward_amount > 0; }
	}

	// The amount of pending rewards to claim
	public int TotalPendingRewards
	{
		get { return m_pending_rewards.Count + m_pending_basic_coin_reward_amount + m_pending_seasonal_coin_reward_amount; }
	}

	// Has the pending data for the current machine loaded in
	private bool m_pending_data_loaded;	

	// Groups all of the structures for rewards together
	private struct RewardInfo
	{
		// How many coins are in this chest
		public int NumCoins;

		// How many seasonal coins are in this chest
		public int NumSeasonalCoins;

		// Collection of all rewards in this chest
		public List<SaveableRewardInfo> Rewards;

		/**
		Constructor for the RewardInfo structure.

		@param num_coins: How many coins this reward object has
		@param num_seasonal_coins: How many seasonal coins this rewards object has
		@param rewards: What rewards were generated for this chest
		**/
		public RewardInfo(int num_coins, int num_seasonal_coins, List<SaveableRewardInfo> rewards)
		{
			NumCoins = num_coins;
			NumSeasonalCoins = num_seasonal_coins;
			Rewards = rewards;
		}
	}

	// Chest source and identifier used for the queued chest types
	private struct ChestIdentifierInfo
	{
		// The source for the chest
		public RewardedChestSource Source;

		// The identifier for the chest
		public string ChestType;

		/**
		Constructor for the ChestIdentifierInfo structure

		@param source: Source for the chest
		@param chest_type: Identifier for the chest
		**/
		public ChestIdentifierInfo(RewardedChestSource source, string chest_type)
		{
			Source = source;
			ChestType = chest_type;
		}
	}

	// Set the instance
	private void Awake()
	{
		MonoBehaviourSingleton<RewardedChestManager>.Instance = this;
	}

	/**
	 Abstraction layer for adding to the list of possible chests because the list of rewarded chests
	 is protected and thus we can't access it directly from where this manager gets intitalized
	 **/
	public void add_chests(List<Chest> chests_to_add)
	{
		if (m_rewarded_chests != null)
		{
			m_rewarded_chests.AddRange(chests_to_add);
		}
	}

	/**
	 Abstraction layer for removing specific source chests from the possible spawned chests
	 list because the list of rewarded chests
	 is protected and thus we can't access it directly from where this manager gets intitalized
	 **/
	public void remove_chests(RewardedChestSource source)
	{
		if (m_rewarded_chests != null)
		{
			m_rewarded_chests.RemoveAll(x => x.Source == source);
		}
	}

	/**
	 Performs all non-chest data related initializations.
	 **/
	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		// Cache off repeatded yields
		m_yield_between_coin_spawns = new WaitForSeconds(m_time_between_coin_spawn);
		m_yield_before_wall_lower = new WaitForSeconds(m_lower_walls_delay);

		RewardedChestDialogUI.on_claim_reward_back_button_clicked_event += on_claim_reward_back_button_clicked_listener;
		RewardedChestDialogUI.on_open_chest_clicked_event += on_open_chest_clicked_listener;
		RewardedChestDialogUI.on_claim_rewards_clicked_event += on_claim_rewards_clicked_listener;

		Menus.on_after_screen_change_event += on_after_screen_change_listener;

		Main.on_before_save_event += on_before_save_listener;
		MachineProxy.on_machine_close_event += on_machine_close_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	/**
	 Loads the rewarded chests for the current machine
	 **/
	public void load_rewarded_chests(Machine machine)
	{
		GameObject current_chest_set;
		if (!m_machine_reward_sets.TryGetValue(machine.MachineNameEnum, out current_chest_set))
		{
			m_rewarded_chests = new List<Chest>();
			return;
		}

		m_rewarded_chests = current_chest_set.GetComponentsInChildren<Chest>().ToList();
		for (int i = 0; i < m_rewarded_chests.Count; i++)
		{
			m_rewarded_chests[i].init();
		}

		if (RewardedChestManager.on_rewarded_chests_loaded_event != null)
		{
			RewardedChestManager.on_rewarded_chests_loaded_event(machine);
		}
	}

	/**
	 Proiec checks on if this object is valid for without problems from chests
	 not being unique enough, or not being initialized properly.
	 **/
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (m_rewarded_chests == null || m_rewarded_chests.Count == 0)
		{
			Debug.LogError("RewardedChestManager: validity_checks: manager has no chests in place!", this);
		}

		// Counts distinct identifiers against the total chest count to find duplicate identifiers.
		if (m_rewarded_chests.GroupBy(x => x.Identifier).Select(x => x.First()).Count() != m_rewarded_chests.Count())
		{
			Debug.LogError("RewardedChestManager: validity_checks: chests has duplicated identifier entries!", this);
		}
	}

	/**
	 Loads the data for both the current rewards, and pending rewards that have been saved.
	 **/
	public void load_data()
	{
		// With no chests for this machine nothing is loaded, m_pending_data_loaded stays false,
		// and pending saves are skipped.
		if (m_rewarded_chests.is_null_or_empty())
		{
			return;
		}
		
		// Pending rewards kept from an earlier session spawn with the delay that was saved
		// together with them.
		m_current_delay_between_item_spawns = SaveSystem.get_float(build_base_save_key() + PENDING_SPAWN_TIME_SAVE_IDENTIFIER_PREFIX, m_default_time_between_item_spawn);
		load_current_reward_data();
		load_pending_reward_data();
	}

	/**
	 Loads the data for the currently generated rewards
	 **/
	private void load_current_reward_data()
	{
		m_current_rewards.Clear();
		
		List<object> saved_reward_sets_unspecialized_list = MiniJsonExtensions.list_from_json(SaveSystemHelper.get_string(build_base_save_key() + SAVED_REWARD_SETS_KEY, string.Empty));
		if (saved_reward_sets_unspecialized_list == null || saved_reward_sets_unspecialized_list.Count == 0)
		{
			return;
		}

		for (int i = 0; i < saved_reward_sets_unspecialized_list.Count; i++)
		{
			string chest_identifier = saved_reward_sets_unspecialized_list[i].ToString();
			string saved_data_header = build_base_save_key() + "::" + chest_identifier;
			int num_rewards = SaveSystemHelper.get_int(saved_data_header + GENERATED_REWARDS_AMOUNT_SAVE_KEY, 0);
			int num_coins = SaveSystemHelper.get_int(saved_data_header + GENERATED_COIN_REWARD_SAVE_KEY, 0);
			int num_seasonal_coins = SaveSystemHelper.get_int(saved_data_header + GENERATED_SEASONAL_COIN_REWARD_SAVE_KEY, 0);

			List<SaveableRewardInfo> rewards = new List<SaveableRewardInfo>();
			for (int j = 0; j < num_rewards; j++)
			{
				// Entries that fail to load are skipped, so a chest can come back with fewer
				// rewards than its saved count.
				SaveableRewardInfo load_reward = SaveableRewardInfo.load_from_save_data(j, saved_data_header);
				if (load_reward == null)
				{
					continue;
				}

				rewards.Add(load_reward);
			}

			m_current_rewards[chest_identifier] = new RewardInfo(num_coins, num_seasonal_coins, rewards);
		}
	}

	/**
	 Loads the data for the pending rewards
	 **/
	private void load_pending_reward_data()
	{
		m_pending_rewards.Clear();
		m_pending_basic_coin_reward_amount = SaveSystemHelper.get_int(build_base_save_key() + PENDING_COIN_REWARD_SAVE_KEY, 0);

		// Seasonal pending coins load only during an active phase; save writes zero outside a
		// phase, so old seasonal coins are dropped.
		if (SeasonalContentManager.Instance.IsPhaseActive)
		{
			m_pending_seasonal_coin_reward_amount = SaveSystemHelper.get_int(build_base_save_key() + PENDING_SEASONAL_COIN_REWARD_SAVE_KEY, 0);
		}

		int num_pending_rewards = SaveSystemHelper.get_int(build_base_save_key() + PENDING_REWARDS_AMOUNT_SAVE_KEY, 0);
		string saved_data_header = build_base_save_key() + PENDING_REWARD_SAVE_IDENTIFIER_PREFIX;
		for (int i = 0; i < num_pending_rewards; i++)
		{
			SaveableRewardInfo load_reward = SaveableRewardInfo.load_from_save_data(i, saved_data_header);
			if (load_reward == null)
			{
				continue;
			}

			m_pending_rewards.Add(load_reward);
		}

		m_pending_data_loaded = true;
	}

	/**
	 Returns the base save key for the current machine
	 **/
	private string build_base_save_key()
	{
		// Every key is scoped to the current machine, so CurrentMachine has to be set before any
		// load or save.
		return string.Format("{0}::{1}", SAVE_KEY_PREFIX, MachineProxy.CurrentMachine.MachineNameEnum);
	}

	/**
	 Save the reward sets to their specific save key.
	 **/
	private void save_reward_data()
	{
		string[] current_reward_set_keys = m_current_rewards.Keys.ToArray();
		SaveSystemHelper.set_string(build_base_save_key() + SAVED_REWARD_SETS_KEY, current_reward_set_keys.to_json());
		for (int i = 0; i < current_reward_set_keys.Length; i++)
		{
			string chest_identifier = current_reward_set_keys[i];
			string saved_data_header = build_base_save_key() + "::" + chest_identifier;
			RewardInfo reward_info = m_current_rewards[chest_identifier];
			SaveSystemHelper.set_int(saved_data_header + GENERATED_REWARDS_AMOUNT_SAVE_KEY, reward_info.Rewards.Count);
			SaveSystemHelper.set_int(saved_data_header + GENERATED_COIN_REWARD_SAVE_KEY, reward_info.NumCoins);
			SaveSystemHelper.set_int(saved_data_header + GENERATED_SEASONAL_COIN_REWARD_SAVE_KEY, reward_info.NumSeasonalCoins);

			List<SaveableRewardInfo> current_reward_sets = reward_info.Rewards;
			for (int j = 0; j < current_reward_sets.Count; j++)
			{
				current_reward_sets[j].save_reward_data(j);
			}
		}
	}

	/**
	 Saves the data for the current pending rewards
	 **/
	private void save_pending_rewards_data()
	{
		// Saving before load_pending_reward_data would overwrite the saved pending rewards with
		// empty values.
		if (!m_pending_data_loaded)
		{
			return;
		}

		SaveSystemHelper.set_int(build_base_save_key() + PENDING_COIN_REWARD_SAVE_KEY, m_pending_basic_coin_reward_amount);
		SaveSystemHelper.set_int(build_base_save_key() + PENDING_REWARDS_AMOUNT_SAVE_KEY, m_pending_rewards.Count);

		if (SeasonalContentManager.Instance.IsPhaseActive)
		{
			SaveSystemHelper.set_int(build_base_save_key() + PENDING_SEASONAL_COIN_REWARD_SAVE_KEY, m_pending_seasonal_coin_reward_amount);
		}
		else
		{
			SaveSystemHelper.set_int(build_base_save_key() + PENDING_SEASONAL_COIN_REWARD_SAVE_KEY, 0);
		}
		
		for (int i = 0; i < m_pending_rewards.Count; i++)
		{
			m_pending_rewards[i].save_reward_data(i);
		}
	}

	/**
	 Returns the chests with a specific source on the currently displayed machine

	 @param source: Source of the chest
	 **/
	public List<Chest> get_chests(RewardedChestSource source)
	{
		return m_rewarded_chests.FindAll(x => x.Source == source);
	}

	/**
	 Returns a chest with a specific source and identifier on the currently displayed machine
	 Returns null if none can be found with the specified source and identifier

	 @param source: Source of the chest
	 @param chest_type: Identifier for the chest
	 **/
	public Chest get_chest(RewardedChestSource source, string chest_type)
	{
		Chest found_chest = m_rewarded_chests.FirstOrDefault(x => x.Source == source && x.ChestType == chest_type);

		return found_chest;
	}

	/**
	 Generate the rewards for a specific source and chest identifier

	 @param source: Source of the chest
	 @param chest_type: Identifier for the chest
	 @param force_generate: Force a complete regeneration of the rewards for the chest.
	 **/
	public void generate_rewards(RewardedChestSource source, string chest_type, bool force_generate = false)
	{
		// The identifier combines machine, source and chest type, so the same chest type on two
		// machines or from two sources never shares saved rewards.
		string chest_identifier = string.Format("{0}_{1}_{2}", MachineProxy.CurrentMachineIdentifier, source, chest_type);
		string saved_data_header = build_base_save_key() + "::" + chest_identifier;

		// If we already have rewards and a force regen wasn't required, return
		RewardInfo reward_info;
		// Rewards already generated for this chest are kept unless forced, so reopening the dialog
		// shows the same contents that were saved earlier.
		if (!force_generate && m_current_rewards.TryGetValue(chest_identifier, out reward_info) && reward_info.Rewards != null && reward_info.Rewards.Count > 0)
		{
			return;
		}

		// Get the chest, if no chest was found then our rewards cant be generated
		Chest current_chest = get_chest(source, chest_type);
		if (current_chest == null)
		{
			return;
		}

		if (current_chest.HasUnclaimedFTUEChests)
		{
			reward_info = generate_first_time_experience_reward(chest_identifier, current_chest);
			// If the chest has no FTUE rewards configured, the returned RewardInfo has null
			// Rewards, so generation falls through to the normal weighted path below.
			if (reward_info.Rewards != null && reward_info.Rewards.Count > 0)
			{
				m_current_rewards[chest_identifier] = reward_info;
				save_reward_data();
				return;
			}
		}

		ChestReward[] potential_rewards = current_chest.Rewards;

		List<ChestReward> remaining_rewards = new List<ChestReward>();
		List<SaveableRewardInfo> temp_reward_list = new List<SaveableRewardInfo>();
		for (int i = 0; i < potential_rewards.Length; i++)
		{
			var current_reward = potential_rewards[i];
			if (!current_reward.IsAvailable)
			{
				continue;
			}

			if (current_reward.GuaranteedSpawn)
			{
				current_reward.generate_new_reward();

				// Guaranteed rewards stop being added once the chest's NumRewards is reached, even
				// if more guaranteed entries follow in the array.
				if (temp_reward_list.Count == current_chest.NumRewards)
				{
					break;
				}

				temp_reward_list.Add(new SaveableRewardInfo(current_reward.Reward, current_reward.NumToSpawn, current_reward.DisplayOrderPriority, saved_data_header));
				// A non-exclusive guaranteed reward stays in the weighted pool and can be rolled
				// again; an exclusive one is given at most once.
				if (!current_reward.ExclusiveSpawn)
				{
					remaining_rewards.Add(current_reward);
				}
			}
			else
			{
				remaining_rewards.Add(current_reward);
			}
		}

		// The weighted rolls only fill the slots left after guaranteed rewards. With NumRewards 3
		// and one guaranteed entry, two rolls are made here.
		for (int i = temp_reward_list.Count; i < current_chest.NumRewards; i++)
		{
			// If every available reward was exclusive and has been used up, the loop stops early.
			if (remaining_rewards.Count == 0)
			{
				break;
			}
			var current_reward = WeightedObjectHelper.get_random_weighted_entry(remaining_rewards);
			current_reward.generate_new_reward();
			temp_reward_list.Add(new SaveableRewardInfo(current_reward.Reward, current_reward.NumToSpawn, current_reward.DisplayOrderPriority, saved_data_header));
			// Removing an exclusive reward after it is rolled keeps it from showing twice in the
			// same chest.
			if (current_reward.ExclusiveSpawn)
			{
				remaining_rewards.Remove(current_reward);
			}
		}

		// Rewards are sorted by DisplayOrderPriority so the dialog and the spawn order follow it,
		// lowest first.
		temp_reward_list.Sort((x, y) => x.DisplayOrderPriority.CompareTo(y.DisplayOrderPriority));

		int coins = current_chest.get_random_coin_amount();
		int seasonal_coins = current_chest.get_random_seasonal_coin_amount();
		RewardInfo new_reward_info = new RewardInfo(coins, seasonal_coins, temp_reward_list);
		m_current_rewards[chest_identifier] = new_reward_info;
		save_reward_data();
	}

	/// <summary>
	/// Generates a static reward for a chest for first time players
	/// </summary>
	/// <param name="identifier"></param>
	/// <param name="chest"></param>
	/// <result> If there are no rewards, the generatedRewards list is empty</result>
	private RewardInfo generate_first_time_experience_reward(string identifier, Chest chest)
	{
		string saved_data_header = build_base_save_key() + "::" + identifier;

		RewardInfo generatedReward = new RewardInfo();

		if (chest.FTUERewards == null || chest.FTUERewards.Count == 0)
		{
			return generatedReward;
		}

		generatedReward.NumCoins = chest.FTUECoins;
		// The Casino machine never receives seasonal coins, here or in the pending and spawn
		// paths.
		generatedReward.NumSeasonalCoins = MachineProxy.CurrentMachine.Identifier != "Casino" ? chest.FTUESeasonalCoins : 0;

		List<SaveableRewardInfo> rewards = new List<SaveableRewardInfo>();
		for (int i = 0; i < chest.FTUERewards.Count; i++)
		{
			ChestReward reward = chest.FTUERewards[i].Reward;
			reward.generate_new_reward();
			// The spawn count comes from the FTUE entry, not the ChestReward, so an FTUE chest can
			// give a fixed amount.
			rewards.Add(new SaveableRewardInfo(reward.Reward, chest.FTUERewards[i].NumToSpawn, reward.DisplayOrderPriority, saved_data_header));
		}

		generatedReward.Rewards = rewards;
		return generatedReward;
	}

	/**
	 Clears the rewards for the specified source and chest identifier

	 @param source: Source of the chest
	 @param chest_type: Identifier of the chest
	 **/
	public void clear_generated_reward(RewardedChestSource source, string chest_type)
	{
		string chest_identifier = string.Format("{0}_{1}_{2}", MachineProxy.CurrentMachineIdentifier, source, chest_type);
		m_current_rewards.Remove(chest_identifier);
		save_reward_data();
	}

	/**
	 Add a chests reward info to the pending rewards info. This is a seperate buffer from the
	 current rewards cache, so that the current info can still persist for RewardedChestDialogUI.
	 This allows for editor storage and the back button functionality

	 @param reward_info: The current generated reward info to add to pending
	 @param identifier: The identifier for this reward info for clearing it from the current stored rewards.
	 **/
	private void add_rewards_to_pending(RewardInfo reward_info, string identifier)
	{
		// Pending amounts add up across chests. Two chests with 10 and 15 coins leave 25 pending
		// until the spawn coroutine runs.
		m_pending_basic_coin_reward_amount += reward_info.NumCoins;
		// Seasonal coins are dropped rather than stored when no phase is active or on Casino, so
		// they are not carried into a later phase.
		if (SeasonalContentManager.Instance.IsPhaseActive && MachineProxy.CurrentMachine.Identifier != "Casino")
		{
			m_pending_seasonal_coin_reward_amount += reward_info.NumSeasonalCoins;
		}

		string saved_data_header = build_base_save_key() + PENDING_REWARD_SAVE_IDENTIFIER_PREFIX;
		for (int i = 0; i < reward_info.Rewards.Count; i++)
		{
			SaveableRewardInfo reward = reward_info.Rewards[i];
			// Each reward is copied with the pending save header so it saves under the pending
			// keys and not under the generated chest keys it came from.
			m_pending_rewards.Add(new SaveableRewardInfo(reward.Reward, reward.NumToSpawn, reward.DisplayOrderPriority, saved_data_header));
		}

		// Can only claim one chest per reward type, so clear the rewards and save the current data now
		m_current_rewards.Remove(identifier);
		save_reward_data();
		save_pending_rewards_data();
	}

	/**
	 Show the rewarded chest specified by the source and its identifier

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 **/
	public void show_rewarded_chest(RewardedChestSource source, string chest_type)
	{
		// The HUD, popups, shake, banner and machine are turned off only for the first chest in a
		// chain; queued chests reuse that state until spawning restores it.
		if (!m_turned_off_hud)
		{
			m_turned_off_hud = true;
			MonoBehaviourSingleton<HUDManager>.Instance.hide_hud();
			MonoBehaviourSingleton<PopupManager>.Instance.disable_popups();
			MachineProxy.CurrentMachine.activate_flush_surface(true);
			MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = false;
			MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
			// SAVE_KEY_PREFIX is passed as the pause owner, and the same value is used when
			// unpausing in handle_claim_click.
			MachineProxy.CurrentMachine.pause(true, false, SAVE_KEY_PREFIX);
		}

		internal_show_rewarded_chest(source, chest_type, false);
	}

	/**
	 Internal version of a function to show a rewarded chest

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 @param: from_queue: Was this chest function called from the queue
	 **/
	private void internal_show_rewarded_chest(RewardedChestSource source, string chest_type, bool from_queue)
	{
		// Queue the chest if a reward is already being shown
		if (m_reward_in_progress && !from_queue)
		{
			m_queued_chests.Enqueue(new ChestIdentifierInfo(source, chest_type));
			return;
		}
		m_reward_in_progress = true;

		// Generate the rewards for the chest
		string chest_identifier = string.Format("{0}_{1}_{2}", MachineProxy.CurrentMachineIdentifier, source, chest_type);
		generate_rewards(source, chest_type);

		RewardInfo reward_info;
		m_current_rewards.TryGetValue(chest_identifier, out reward_info);
		// If no rewards could be generated, the next queued chest is shown or the hidden state is
		// restored.
		if (reward_info.Rewards == null || reward_info.Rewards.Count == 0)
		{
			abort_rewarded_chest();
			return;
		}

		Chest current_chest = get_chest(source, chest_type);
		if (current_chest == null)
		{
			abort_rewarded_chest();
			return;
		}

		// Without a back button the rewards become pending as soon as the dialog opens; with one,
		// this waits for the open click so backing out keeps them unclaimed.
		if (!current_chest.AllowBackButton)
		{
			update_time_between_spawns(current_chest);
			add_rewards_to_pending(reward_info, chest_identifier);
		}

		MachineProxy.CurrentMachine.activate_flush_surface(true);

		m_reward_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_reward_screen_id).GetComponent<RewardedChestDialogUI>();
		m_reward_dialog.set_values(reward_info.NumCoins, reward_info.NumSeasonalCoins, reward_info.Rewards, current_chest);
	}

	/**
	 Ends a chest that could not be shown, moving on to the next queued chest or restoring the machine and HUD
	 **/
	private void abort_rewarded_chest()
	{
		m_reward_in_progress = false;
		if (m_queued_chests.Count != 0)
		{
			ChestIdentifierInfo identifier_info = m_queued_chests.Dequeue();
			internal_show_rewarded_chest(identifier_info.Source, identifier_info.ChestType, true);
			return;
		}

		if (m_turned_off_hud)
		{
			MachineProxy.CurrentMachine.activate_flush_surface(false);
			MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
			MachineProxy.CurrentMachine.pause(false, false, SAVE_KEY_PREFIX);
			restore_screens();
		}
	}

	/**
	 Unlocks the screens and brings back what show_rewarded_chest turned off for the chests
	 **/
	private void restore_screens()
	{
		Menus.IsScreenLocked = false;
		MonoBehaviourSingleton<RateUsSystem>.Instance.IsEnabled = true;
		MonoBehaviourSingleton<ShakeSystem>.Instance.ShakeEnabled = true;
		MonoBehaviourSingleton<HUDManager>.Instance.show_hud();
		MonoBehaviourSingleton<PopupManager>.Instance.enable_popups(false);
		m_turned_off_hud = false;
	}

	/**
	 Callback when the claim reward dialog back button is clicked

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 **/
	private void on_claim_reward_back_button_clicked_listener(RewardedChestSource source, string chest_type)
	{
		m_reward_in_progress = false;
		if (RewardedChestManager.on_claim_reward_back_button_clicked_event != null)
		{
			RewardedChestManager.on_claim_reward_back_button_clicked_event(source, chest_type);
		}
	}

	/**
	 Callback when the open chest button is clicked

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 **/
	private void on_open_chest_clicked_listener(RewardedChestSource source, string chest_type)
	{
		string chest_identifier = string.Format("{0}_{1}_{2}", MachineProxy.CurrentMachineIdentifier, source, chest_type);

		Chest current_chest = get_chest(source, chest_type);
		if (current_chest == null)
		{
			return;
		}

		if (current_chest.AllowBackButton)
		{
			RewardInfo reward_info;
			m_current_rewards.TryGetValue(chest_identifier, out reward_info);
			if (reward_info.Rewards == null || reward_info.Rewards.Count == 0)
			{
				return;
			}

			update_time_between_spawns(current_chest);
			add_rewards_to_pending(reward_info, chest_identifier);
		}

		if (RewardedChestManager.on_open_chest_clicked_event != null)
		{
			RewardedChestManager.on_open_chest_clicked_event(source, chest_type);
		}
	}

	/**
	 Resets the m_current_delay_between_item_spawns var and saves it
	 **/
	private void reset_time_between_spawns()
	{
		m_current_delay_between_item_spawns = m_default_time_between_item_spawn;
		SaveSystem.set_float(build_base_save_key() + PENDING_SPAWN_TIME_SAVE_IDENTIFIER_PREFIX, m_current_delay_between_item_spawns);
	}

	/**
	 Updates the time between each item spawn
	 **/
	private void update_time_between_spawns(Chest chest)
	{
		if (chest == null)
		{
			return;
		}

		// The first chest in a batch replaces the default delay with its own positive delay. After
		// that the slowest chest wins: 0.3 then 0.5 gives 0.5.
		if (m_current_delay_between_item_spawns == m_default_time_between_item_spawn)
		{
			if (chest.TimeBetweenItemSpawns > 0)
			{
				m_current_delay_between_item_spawns = chest.TimeBetweenItemSpawns;
			}
		}
		else
		{
			m_current_delay_between_item_spawns = Mathf.Max(m_current_delay_between_item_spawns, chest.TimeBetweenItemSpawns);
		}

		// The delay is saved so pending rewards spawned in a later session keep the delay of the
		// chests that produced them.
		SaveSystem.set_float(build_base_save_key() + PENDING_SPAWN_TIME_SAVE_IDENTIFIER_PREFIX, m_current_delay_between_item_spawns);
	}

	/**
	 Callback when the claim button is clicked

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 **/
	private void on_claim_rewards_clicked_listener(RewardedChestSource source, string chest_type)
	{
		if (m_reward_dialog != null)
		{
			MonoBehaviourSingleton<DialogManager>.Instance.close(m_reward_dialog.gameObject);
		}

		// The claim work is deferred through GameHelper.wait_to_call so it runs after the dialog
		// close has been issued.
		GameHelper.wait_to_call(this, () => { handle_claim_click(source, chest_type); });
	}

	/**
	 Handles what happens after the claim button is clicked

	 @param source: The source for the chest
	 @param chest_type: The identifier for the chest
	 **/
	private void handle_claim_click(RewardedChestSource source, string chest_type)
	{
		Chest chest = get_chest(source, chest_type);

		if (chest != null)
		{
			chest.TimesCollected++;
		}

		if (m_turned_off_hud)
		{
			MachineProxy.CurrentMachine.activate_flush_surface(false);
			MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
			MachineProxy.CurrentMachine.pause(false, false, SAVE_KEY_PREFIX);
		}

		// Show the next chest in the queue
		if (m_queued_chests.Count != 0)
		{
			if (RewardedChestManager.on_claim_rewards_clicked_event != null)
			{
				RewardedChestManager.on_claim_rewards_clicked_event(source, chest_type);
			}

			ChestIdentifierInfo identifier_info = m_queued_chests.Dequeue();
			internal_show_rewarded_chest(identifier_info.Source, identifier_info.ChestType, true);
		}
		else
		{
			// Chests that do not reward immediately leave their rewards pending until
			// award_pending_claims runs, for example on the Welcome to Main screen change.
			if (chest != null && chest.RewardImmediately)
			{
				StartCoroutine(spawn_reward_coroutine(source, chest_type));
			}
			else
			{
				m_reward_in_progress = false;
			}
			
			MachineProxy.CurrentMachine.activate_flush_surface(false);
			if (RewardedChestManager.on_claim_rewards_clicked_event != null)
			{
				RewardedChestManager.on_claim_rewards_clicked_event(source, chest_type);
			}
		}
	}

	/**
	 Gives the player the specified amount of pending rewards

	 @param source: The source of the rewardss
	 **/
	public void award_pending_claims(RewardedChestSource source)
	{
		if (HasPendingRewards)
		{
			StartCoroutine(spawn_reward_coroutine(source, SPAWN_ALL_PENDING_REWARDS_TYPE));
		}
	}

	/**
	 Coroutine useed to spawn in the reward from the chest

	 @param source: The source for the rewards
	 @param chest_typee: The identifier for the rewards
	 **/
	private IEnumerator spawn_reward_coroutine(RewardedChestSource source, string chest_type)
	{
		// Only one spawn runs at a time; a second request while spawning is dropped, not queued.
		if (this.RewardsAreSpawning)
		{
			yield break;
		}

		if (!this.HasPendingRewards)
		{
			yield break;
		}

		this.RewardsAreSpawning = true;

		// The amounts are copied first because the fields are decremented while spawning. That way
		// a save in the middle of spawning stores only what is left.
		int coin_amount = m_pending_basic_coin_reward_amount;
		int seasonal_coin_amount = m_pending_seasonal_coin_reward_amount;

		// The list is copied so the loop can remove entries from m_pending_rewards while walking
		// through its own snapshot.
		List<SaveableRewardInfo> rewards = new List<SaveableRewardInfo>(m_pending_rewards);

		ItemCollectable item = null;
		int basic_coins_left = coin_amount;
		if (coin_amount > 0)
		{
			GameObject basic_coin = MachineProxy.CurrentMachine.get_default_coin_prefab();
			if (basic_coin != null)
			{
				for (int i = 0; i < coin_amount; i++)
				{
					yield return m_yield_between_coin_spawns;
					item = (Coin.spawn(basic_coin, MachineProxy.CurrentMachine.get_random_transform().position, Quaternion.Euler(MathHelper.VECTOR3_ZERO), Coin.CoinSpawnType.DailyQuestReward)).GetComponent<ItemCollectable>();
					item.GetComponent<Rigidbody>().AddForce(m_item_spawn_force);
					m_pending_basic_coin_reward_amount--;
					basic_coins_left--;
				}
			}
		}
		// Coins of this run that were not spawned, for example when no coin prefab was found, are
		// given up rather than kept pending.
		m_pending_basic_coin_reward_amount -= basic_coins_left;

		int seasonal_coins_left = seasonal_coin_amount;
		if(SeasonalContentManager.Instance.IsPhaseActive && seasonal_coin_amount > 0 && MachineProxy.CurrentMachine.Identifier != "Casino")
		{
			GameObject seasonal_coin = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Seasonal");

			if (seasonal_coin != null)
			{
				for (int i = 0; i < seasonal_coin_amount; i++)
				{
					yield return m_yield_between_coin_spawns;
					item = (Coin.spawn(seasonal_coin, MachineProxy.CurrentMachine.get_random_transform().position, Quaternion.Euler(MathHelper.VECTOR3_ZERO), Coin.CoinSpawnType.DailyQuestReward)).GetComponent<ItemCollectable>();
					item.GetComponent<Rigidbody>().AddForce(m_item_spawn_force);
					m_pending_seasonal_coin_reward_amount--;
					seasonal_coins_left--;
				}
			}
		}
		// Seasonal coins that are skipped because no phase is active, on Casino or with no prefab
		// are also cleared here and not carried over.
		m_pending_seasonal_coin_reward_amount -= seasonal_coins_left;

		// The delay is read once per run, so changes made by update_time_between_spawns during
		// spawning apply only to the next run.
		YieldInstruction yield_between_item_spawns = new WaitForSeconds(m_current_delay_between_item_spawns);
		string reward_metrics = string.Empty;
		for (int i = 0; i < rewards.Count; i++)
		{
			yield return yield_between_item_spawns;
			var reward = rewards[i];
			m_pending_rewards.Remove(reward);
			// The metrics string is GroupId plus a two-digit count for each reward, joined by
			// commas, for example a group id followed by 03 when NumToSpawn is 3.
			reward_metrics += reward.Reward.GroupId + reward.NumToSpawn.ToString("00") + (i < rewards.Count - 1 ? "," : string.Empty);

			for (int spawn = 0; spawn < reward.NumToSpawn; spawn++)
			{
				switch (reward.Reward.SystemId)
				{
					case "Coin":
						Coin coin = reward.Reward as Coin;

						if (coin != null)
						{
							item = (Coin.spawn(reward.Reward.gameObject, MachineProxy.CurrentMachine.get_random_transform().position, Quaternion.Euler(MathHelper.VECTOR3_ZERO), Coin.CoinSpawnType.RewardedChest)).GetComponent<ItemCollectable>();
						}
						break;

					case "Prize":
						ItemTypePrize prize = reward.Reward as ItemTypePrize;

						item = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_specific_prize(prize.GroupId, prize.ItemId, CollectionsManager.PrizeSpawnType.RewardedChest, true).GetComponent<ItemCollectable>();
						break;

					case "Puzzle":
						ItemTypePuzzle type = reward.Reward as ItemTypePuzzle;
						if (type != null)
						{
							type = MonoBehaviourSingleton<PuzzleManager>.Instance.create_item(type.GroupId, type.ItemId, false) as ItemTypePuzzle;
							MonoBehaviourSingleton<PuzzleManager>.Instance.spawn_puzzle_item(type, PuzzleManager.PuzzleSpawnType.RewardedChest);
							// continue skips the force and delay below, so puzzle items spawn back
							// to back without a pause.
							continue;
						}
						break;

					case "CraftingKey":
						item = MonoBehaviourSingleton<KeySpawnManager>.Instance.spawn_key(reward.Reward.GroupId, source.ToString()).GetComponent<ItemCollectable>();
						break;
				}

				// item still holds the last spawned object if this case spawned nothing, so that
				// object can get the force applied again.
				if (item != null)
				{
					item.GetComponent<Rigidbody>().AddForce(m_item_spawn_force);
				}

				// spawn is always below NumToSpawn here, so every spawn of a multi-count reward
				// waits, including the last one.
				if (reward.NumToSpawn > 1 && spawn < reward.NumToSpawn)
				{
					yield return yield_between_item_spawns;
				}
			}
		}

		// Saving once at the end writes the emptied pending state; an earlier save on_before_save
		// keeps whatever is still left.
		save_pending_rewards_data();

		if (RewardedChestManager.on_spawn_rewards_finished_event != null)
		{
			RewardedChestManager.on_spawn_rewards_finished_event(source, chest_type, reward_metrics);
		}

		if (m_turned_off_hud)
		{
			//unlock screens back to their original state
			restore_screens();
		}

		m_reward_in_progress = false;

		// The flush surface stays up a little after the last spawn, so items can settle before the
		// walls come down.
		yield return m_yield_before_wall_lower;
		
		MachineProxy.CurrentMachine.activate_flush_surface(false);
		this.RewardsAreSpawning = false;
		// Resetting the delay afterwards makes the next batch start from the default again.
		reset_time_between_spawns();
	}

	/**
	 Called when the android back button is pressed. Generally used to pass to other objects

	 @retuurn: If any objects consumed the input
	 **/
	public bool on_hardware_back_pressed()
	{
		return m_reward_dialog != null ? m_reward_dialog.on_hardware_back_pressed() : false;
	}

	/**
	 Callback for when the screen changes the main menu. Used to trigger reward spawning
	 **/
	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool forced)
	{
		// Pending rewards left from a previous session are spawned only when moving from Welcome
		// to Main.
		if (old_screen == ScreenType.Welcome && new_screen == ScreenType.Main && HasPendingRewards)
		{
			award_pending_claims(RewardedChestSource.PendingRewardsLoaded);
		}
	}

	/// <summary>
	/// Debug method to organize all available rewards for debugging they are available or not
	/// </summary>
	public Dictionary<RewardedChestSource, Dictionary<string, List<ChestReward>>> debug_get_all_rewards()
	{
		// The result is built once and cached, so chests added or removed later are not reflected
		// in it.
		if (m_all_available_reward_types.Count > 0)
		{
			return m_all_available_reward_types;
		}

		for (int i = 0; i < m_rewarded_chests.Count; i++)
		{
			RewardedChestSource key = m_rewarded_chests[i].Source;

			if (!m_all_available_reward_types.ContainsKey(key))
			{
				m_all_available_reward_types[key] = new Dictionary<string, List<ChestReward>>();
			}

			Dictionary<string, List<ChestReward>> sourced_chest_type = m_all_available_reward_types[key];
			ChestReward[] chestRewards = m_rewarded_chests[i].Rewards;

			for (int j = 0; j < chestRewards.Length; j++)
			{
				if (!sourced_chest_type.ContainsKey(m_rewarded_chests[i].ChestType))
				{
					sourced_chest_type[m_rewarded_chests[i].ChestType] = new List<ChestReward>()
					{
						chestRewards[j]
					};
				}
				else if (!sourced_chest_type[m_rewarded_chests[i].ChestType].Contains(chestRewards[j]))
				{
					sourced_chest_type[m_rewarded_chests[i].ChestType].Add(chestRewards[j]);
				}
			}

			m_all_available_reward_types[key] = sourced_chest_type;

		}

		return m_all_available_reward_types;
	}

	/// <summary>
	/// Called before saving data. Used to make sure pending rewards are properly saved
	/// </summary>
	private void on_before_save_listener()
	{
		save_pending_rewards_data();
	}

	/// <summary>
	/// Marks the pending data as not loaded when the machine closes, since pending rewards are stored per machine
	/// </summary>
	private void on_machine_close_listener()
	{
		// Without this flag, saving between closing a machine and loading the next one would write
		// this machine's pending rewards under the new machine's key.
		m_pending_data_loaded = false;
	}

	/// <summary>
	/// Used for skipping a rewarded chest only when the machine has been initialized and
	/// will provide the first time experience
	/// </summary>
	/// <param name="source"></param>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_skip_ftue_chest_reward(RewardedChestSource source)
	{
		List<Chest> chest = m_rewarded_chests.FindAll(x => x.Source == source).ToList();
		for (int i = 0; i < chest.Count; i++)
		{
			if (chest[i].TimesCollected == 0)
			{
				chest[i].TimesCollected = 1;
			}
			else
			{
				chest[i].TimesCollected = chest[i].TimesCollected;
			}
		}
	}
}
