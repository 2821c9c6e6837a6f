/*
 * Drives the mystery box feature: it counts coins the player spends, spawns one box item on the
 * current machine once enough coins are spent and the unlock, daily-limit and one-on-field checks
 * pass, and turns collection of that box into a reward. When a box is collected, collect_item
 * picks a reward (scripted first-time rewards first, then a weighted draw from a filtered pool).
 * show_reward_dialog_coroutine waits until no tutorial, dialog or mini game is on screen and then
 * opens a base or doubled-reward dialog. That dialog's buttons reach the callbacks registered in
 * init, which either play a rewarded video or call give_reward. CurrentReward, the counters and
 * the reset date are written on the save event and read back in load, so an unclaimed reward
 * survives a restart and its dialog reopens on the next return to the main screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/**
* @class MysteryBoxManager
* @desc Controls the lifecycle of Rewards's MysteryBoxes. These boxes will spawn
* as temporary items on the machine and will reward players with a random reward 
* after they are collected. The manager is responsible for determining when 
* mystery boxes should spawn and provides functionality for collecting, gutterring,
* discarding and creating them.
*/
public class MysteryBoxManager : MonoBehaviourSingleton<MysteryBoxManager>
{
	/*================================================================================================*/
	public static event System.Action on_mystery_box_spawned_event;
	/// <summary>
	/// Raised from collect_item with the reward that was just chosen, before any dialog is shown.
	/// </summary>
	public static event Action<RewardBase> on_mystery_box_collected_event;
	public static event Action on_mystery_box_guttered_event;
	/// <summary>
	/// Arguments are the reward identifier, "Normal" or "Double" depending on the claimed index,
	/// and the amount given at that index.
	/// </summary>
	public static event Action<string, string, int> on_mystery_box_reward_claimed_event;
	
	/*================================================================================================*/
	public const string ITEM_SYSTEM_IDENTIFIER						= "MysteryBox";
	
	/// <summary>
	/// Save keys written by save and read by load; changing a key string drops the value stored
	/// under the old key.
	/// </summary>
	private const string REWARDS_SPAWNED_COUNT_SAVE_KEY				= "MysteryBoxManager::RewardsSpawnedCount";
	private const string REWARDS_COLLECTED_COUNT_SAVE_KEY			= "MysteryBoxManager::RewardsCollectedCount";
	private const string LAST_RESET_DATE_SAVE_KEY					= "MysteryBoxManager::LastResetDate";
	private const string CURRENT_REWARD_SAVE_KEY					= "MysteryBoxManager::CurrentReward";
	private const string COIN_COUNTER_SAVE_KEY						= "MysteryBoxManager::CoinCounter";
	private const string FTUE_REWARD_INDEX_SAVE_KEY					= "MysteryBoxManager::FTUERewardIndex";
	
	/// <summary>
	/// Dialog opened when a rewarded video can be offered, so the player may choose the doubled
	/// reward.
	/// </summary>
	[SerializeField] private ResourceID				m_reward_dialog;
	/// <summary>
	/// Dialog opened instead of m_reward_dialog when no cached video is available or the placement
	/// cannot be used.
	/// </summary>
	[SerializeField] private ResourceID				m_reward_no_double_dialog;
	[SerializeField] private ResourceID				m_video_succeeded_dialog;
	[SerializeField] private ResourceID				m_video_failed_dialog;
	[SerializeField] private ResourceID				m_mystery_box_resource_id;
	/// <summary>
	/// Inclusive bounds for the random seasonal points roll in show_reward_dialog; with 5 and 20
	/// any value from 5 to 20 can come out.
	/// </summary>
	[SerializeField] private int					m_seasonal_coin_reward_amount_min = 5;
	[SerializeField] private int					m_seasonal_coin_reward_amount_max = 20;
	/// <summary>
	/// Scripted rewards handed out in order by collect_item before any random draw;
	/// m_ftue_reward_index tracks the next one and is saved.
	/// </summary>
	[SerializeField] private RewardBase[]			m_ftue_rewards;

	/// <summary>
	/// MinValue makes the first are_conditions_met call see an elapsed time far above the reset
	/// span, so it resets the collected count and stamps the current time.
	/// </summary>
	private DateTime						m_last_reset_date							= DateTime.MinValue;
	/// <summary>
	/// Replaced in init from the reset-hours AB value; are_conditions_met compares elapsed time
	/// since m_last_reset_date against it.
	/// </summary>
	private TimeSpan						m_rewards_collected_reset_time_span			= TimeSpan.MinValue;
	/// <summary>
	/// Registry string values that the reward dialogs read; show_reward_dialog fills them with the
	/// base (index 0) and enhanced (index 1) texts.
	/// </summary>
	private NamedValueString				m_reward_description;
	private NamedValueString				m_enhanced_reward_description;
	/// <summary>
	/// Seasonal points granted alongside the reward; rolled when the dialog opens, doubled when a
	/// video completes, and paid out in give_reward.
	/// </summary>
	private NamedValueInt					m_seasonal_coin_reward_amount;
	/// <summary>
	/// Coins spent since the last spawn; spawn resets it to 0 and can_spawn requires it to reach
	/// the coin drop cooldown.
	/// </summary>
	private int								m_coin_counter;
	private int								m_rewards_spawned_count;
	private int								m_rewards_collected_count;
	private int								m_ftue_reward_index;
	/// <summary>
	/// Set while show_reward_dialog_coroutine runs, so collection and screen changes never start a
	/// second waiting coroutine.
	/// </summary>
	private bool							m_coroutine_running;
	/// <summary>
	/// Screen position of the most recently opened reward dialog, used as the start point of the
	/// currency flyoffs in give_reward.
	/// </summary>
	private Vector3							m_flyoff_start_pos							= Vector3.zero;
	
	/*================================================================================================*/
	public RewardBase CurrentReward					{ get; private set; }
	public RewardBase[] Rewards						{ get; private set; }
	/// <summary>
	/// Read-only status text; the checks run in order and the first one that fails decides the
	/// message, so "Ready To Spawn" appears only when every check passes.
	/// </summary>
	public string SystemStatus
	{
		get
		{
			if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value)
				return "Locked Until L" + ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value;

			if (!MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable)
				return "Video Not Available";

			if (!MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.MysteryBox))
				return "Video limit exceeded";

			if (m_coin_counter < ABVariables.MYSTERY_BOX_COIN_DROP_COOLDOWN.Value)
				return string.Format("Counting {0}/{1}", m_coin_counter, ABVariables.MYSTERY_BOX_COIN_DROP_COOLDOWN.Value);

			if (m_rewards_collected_count >= ABVariables.MYSTERY_BOX_COLLECTION_LIMIT.Value)
				return string.Format("Capped! ({0}), Reset: {1}H", ABVariables.MYSTERY_BOX_COLLECTION_LIMIT.Value, ((GCDateTime.UtcNow - m_last_reset_date).TotalHours.ToString("0.0")));

			if (MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER) != null)
				return "Locked! L" + ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value;

			return "Ready To Spawn";
		}
	}
	
	/*================================================================================================*/
	public System.Collections.Generic.Dictionary<string, int> SimulatedSpins = new System.Collections.Generic.Dictionary<string, int>();
	/// <summary>
	/// With these Conditional attributes the compiler removes calls to the method unless DEBUG or
	/// UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_simulate_1000_rewards()
	{
		SimulatedSpins.Clear();
		
		// Uses the same filtered pool as a real collection, so the counts reflect the player's
		// current currency, unlocks and machine.
		var weighted_objects = get_filtered_reward_pool();
		
		for (var i=0; i<1000; ++i)
		{
		    RewardBase spin = WeightedObjectHelper.get_random_weighted_entry(weighted_objects);
		    // Results are keyed by plural display name, so two rewards that share a NamePlural are
		    // counted together.
		    string name = spin.NamePlural;
		    if (!SimulatedSpins.ContainsKey(name))
		    {
		        SimulatedSpins[name] = 0;
		    }
		    SimulatedSpins[name]++;
		}
	}
	    
	/*================================================================================================*/

	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_reset_rewards_collected()
	{
		// Starts a fresh reset window and clears the collected count, as the automatic reset in
		// are_conditions_met does.
		m_last_reset_date = GCDateTime.UtcNow;
		m_rewards_collected_count = 0;
	}
	
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_spawn_mystery_box()
	{
		// only spawn one at a time
		if (MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER) != null)
			return;
		
		// Clears the daily cap and fills the coin counter to the cooldown, so try_spawn passes
		// every check except unlock level and one-box-on-field.
		m_rewards_collected_count = 0;
		m_coin_counter = ABVariables.MYSTERY_BOX_COIN_DROP_COOLDOWN.Value;
		
		try_spawn();
	}
	
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_collect_mystery_box()
	{
		// Finds the first collectable on the field that belongs to this system and runs the normal
		// collect path on it.
		var mystery_box = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER);
		if (mystery_box != null)
			collect_item(mystery_box);
	}
	
	[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_gutter_mystery_box()
	{
		var mystery_box = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER);
		if (mystery_box != null)
			gutter_item(mystery_box);
	}
	
	/*================================================================================================*/
	public void init()
	{
		// Rewards must be cached from the child components before load, because load resolves the
		// saved reward and writes AB weights and amounts into these objects.
		StopwatchHelper.Start(string.Empty);
		
		// cache rewards
		Rewards = GetComponentsInChildren<RewardBase>();		
		m_reward_description = NamedValueRegistry.Root.set_string("MysteryBoxManager::RewardDescription", string.Empty);
		m_enhanced_reward_description = NamedValueRegistry.Root.set_string("MysteryBoxManager::EnhancedRewardDescription", string.Empty);

		// read from ab vars
		m_rewards_collected_reset_time_span = TimeSpan.FromHours(ABVariables.MYSTERY_BOX_RESET_TIMEHOURS.Value);
		// Named values are created before load and before the callbacks, so dialogs and callbacks
		// find them in the registry even before a box is ever collected.
		m_seasonal_coin_reward_amount = NamedValueRegistry.Root.set_int("MysteryBoxManager.SeasonalCoinRewardAmount", 0);
		
		// load our previous state
		load();

		// hook up to callbacks
		DefaultCallbackRegistry.Instance.register_callback("MysteryBoxManager.WatchVideo", 						on_watch_video);
		// These names are the hooks the reward dialogs invoke: watch a video, take the base reward
		// (index 0), or take the enhanced reward (index 1).
		DefaultCallbackRegistry.Instance.register_callback("MysteryBoxManager.AwardBaseReward",					on_award_base_reward_video);
		DefaultCallbackRegistry.Instance.register_callback("MysteryBoxManager.AwardEnhancedReward", 			on_award_enhanced_reward_video);
		
		// hook up to events
		PlayerResource.on_player_resource_changed_event	+= on_player_resource_changed_listener;
		// Saving is event driven; without this subscription the counters and the pending reward
		// would never be stored.
		Main.on_before_save_event						+= on_before_save_listener;
		IncentiveRewardMysteryBox.on_video_complete_event += on_video_complete_listener;
		IncentiveRewardMysteryBox.on_video_failed_event 	+= on_video_failed_listener;
		Menus.on_after_screen_change_event				+= on_after_screen_change_listener;
		
		// spawn our initial mystery box if applicable
		if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value)
		{
			// Listens for level-ups only while the player is below the unlock level, so the first
			// box can be spawned the moment the level is reached.
			Progression.on_level_change_event += on_level_change_listener;
		}

		StopwatchHelper.Stop(string.Empty);
	}
	
	/*================================================================================================*/
	private List<RewardBase> get_filtered_reward_pool() 
	{
		// Copies Rewards so the removals below filter only this draw and leave the cached array
		// untouched.
		var reward_pool = new List<RewardBase>(Rewards);
		
		if (Platforms.IsVanilla && MachineProxy.HasCurrentMachine && MachineProxy.CurrentMachine.MachineType == MachineType.Second)
		{
			// no silver burst on vanilla second screen
			reward_pool.RemoveAll(x => x.GetType() == typeof(RewardSilverBurst));
		}
		
	    // Players holding 3 or more premium currency cannot draw the dozer dollar reward; for
	    // example, with 3 in hand it is removed, with 2 it stays.
	    if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency) >= 3)
	    {
	    	reward_pool.RemoveAll(x => x.GetType() == typeof(RewardDozerDollar));
		}
		
		// Likewise, 10 or more primary currency removes the plain coin reward from the pool.
		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) >= 10)
	    {
	    	reward_pool.RemoveAll(x => x.GetType() == typeof(RewardCoin));
		}
		
		if (!MonoBehaviourSingleton<CraftingManager>.Instance.IsUnlocked)
		{
			reward_pool.RemoveAll(x => x.GetType() == typeof(RewardSpawnCraftingKeys));
		}
		
		if (!MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked)
		{
			// These two rewards are matched by Identifier string rather than by type, so a renamed
			// identifier would no longer be filtered.
			reward_pool.RemoveAll(x => x.Identifier == "WheelTokens");
		}
		
		if (!CraftingEventManager.Instance.IsPhaseActive)
		{
			reward_pool.RemoveAll(x => x.Identifier == "CraftingEventKeys");
		}
		
		// Coin-spawn rewards stay only when their own feature prerequisites report as met.
		reward_pool.RemoveAll(x => (x is RewardCoinSpawn) && !(x as RewardCoinSpawn).AreFeaturePrerequisitesMet);
		
		if (MachineProxy.HasCurrentMachine && MachineProxy.CurrentMachine.RandomCoinSelector != null
			&& MachineProxy.CurrentMachine.RandomCoinSelector.CoinWallCoinCountThresholdMet)
		{
			// Drops the coin wall effect once the machine's random coin selector reports its coin
			// wall threshold as already met.
			reward_pool.RemoveAll(x => x.GetType() == typeof(RewardCoinWallEffect));
		}
		
		return reward_pool;
	}
	
	/*================================================================================================*/
	public void collect_item(ItemCollectable item)
	{
		// A null item leaves the reward, counters and dialog untouched.
		if (item == null)
			return;

		// activate our people
		Activator.activate_all_activators(item, Activator.TriggerType.OnCollection);

		// remove the mystery box
		GameObject.Destroy(item.gameObject);
		// Asks for asset cleanup on the next frame, after Destroy has taken effect, so the box's
		// assets can be released.
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();

		// determine reward
		if (m_ftue_rewards.is_index_valid(m_ftue_reward_index))
		{
			// Post-increment hands out the current scripted reward and advances the index, so each
			// scripted reward is given once, in array order.
			CurrentReward = m_ftue_rewards[m_ftue_reward_index++];
		}
		else
		{
			// note: we wanna spin the wheel every time to consume a random seed value Unity-side on each collection, but not if we FTUE'd it
			// #random_determinism
			var reward_pool = get_filtered_reward_pool();
			// The draw is weighted by each reward's Weight, which load fills from AB variables.
			CurrentReward = WeightedObjectHelper.get_random_weighted_entry(reward_pool);
		}
		
		// send event
		if (on_mystery_box_collected_event != null)
			on_mystery_box_collected_event(CurrentReward);

		// show the dialog after some delay
		if (!m_coroutine_running)
			StartCoroutine(show_reward_dialog_coroutine());
	}
	
	/*================================================================================================*/
	private IEnumerator show_reward_dialog_coroutine()
	{
		// Polls once per second with a single reused WaitForSeconds until nothing else is holding
		// the screen.
		m_coroutine_running = true;
		var yield_wait = new WaitForSeconds(1f);

		while (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing 
			|| MonoBehaviourSingleton<DialogManager>.Instance.NumDialogs > 0
			|| MonoBehaviourSingleton<MiniGameManager>.Instance.IsMiniGameShowing
			|| ScratchOffManager.IsGameShowing)
		{
			yield return yield_wait;
		}

		// Clears the running flag only after the dialog call, so a collection arriving during the
		// wait reuses this coroutine, which then shows the latest CurrentReward.
		show_reward_dialog();
		m_coroutine_running = false;
	}

	/*================================================================================================*/
	private void show_reward_dialog()
	{
		// When player redirects are suppressed, no dialog opens and the base reward is granted at
		// once.
		if (TutorialManager.IgnorePlayerRedirects)
		{
			// if the reward is already loaded, then just give it away
			on_award_base_reward_video();
			return;
		}
		
		// With no pending reward, nothing opens and m_flyoff_start_pos keeps its previous value.
		if (CurrentReward != null)
		{
			GameObject opened_dialog = null;
			
			// The seasonal amount is only touched when seasonal content exists; otherwise it keeps
			// whatever value it held before.
			if (SeasonalContentManager.Instance.CurrentSeasonalContent != null)
			{
				if (SeasonalContentManager.Instance.IsPhaseActive && MachineProxy.CurrentMachine.Identifier != "Casino")
				{
					// Random.Range with ints excludes the upper bound, hence the +1 to make the
					// configured maximum reachable.
					m_seasonal_coin_reward_amount.set_value(UnityEngine.Random.Range(m_seasonal_coin_reward_amount_min, m_seasonal_coin_reward_amount_max + 1));
				}
				else
				{
					// A zero amount makes give_reward skip the seasonal payout.
					m_seasonal_coin_reward_amount.set_value(0);
				}
			}

			// get reward description
			m_reward_description.set_value(string.Format("You won {0}\n{1}!", 
				CurrentReward.get_reward_amount(0), 
				CurrentReward.get_reward_amount(0) > 1 ? CurrentReward.NamePlural : CurrentReward.NameSingular));
			// Index 1 is the doubled amount set in load; an amount of 1 or less uses the singular
			// name, so "You won 1\nCoin!" versus "You won 2\nCoins!".
			m_enhanced_reward_description.set_value(string.Format("You won {0}\n{1}!", 
				CurrentReward.get_reward_amount(1),
				CurrentReward.get_reward_amount(1) > 1 ? CurrentReward.NamePlural : CurrentReward.NameSingular));

			// open dialog
			if (MonoBehaviourSingleton<IncentiveManager>.Instance.IsCachedVideoAvailable 
				&& MonoBehaviourSingleton<IncentivizedInfo>.Instance.placement_available(IncentVideoPlacement.MysteryBox))
			{
				// Opens the dialog that offers the doubled reward only when a video is cached and
				// the placement is allowed, matching the checks shown in SystemStatus.
				opened_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_reward_dialog);
			}
			else
			{
				opened_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_reward_no_double_dialog);
			}
			
			// for flyoffs
			m_flyoff_start_pos = opened_dialog.transform.position;
		}
	}

	/*================================================================================================*/
	public void gutter_item(ItemCollectable item)
	{
		// Guttering runs the OnGutter activators and raises the guttered event, but picks no
		// reward and leaves CurrentReward as it is.
		if (item == null)
			return;
		
		// activate our people
		Activator.activate_all_activators(item, Activator.TriggerType.OnGutter);

		// remove the mystery box
		GameObject.Destroy(item.gameObject);
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
		
		// show a message
		if (on_mystery_box_guttered_event != null)
			on_mystery_box_guttered_event();
	}
	
	/*================================================================================================*/
	public void discard_item(ItemCollectable item)
	{
		// Removes the box without activators, events or reward.
		if (item == null)
			return;
		
		GameObject.Destroy(item.gameObject);
		MonoBehaviourSingleton<ResourceManager>.Instance.unload_unused_assets_next_frame();
	}
	
	/*================================================================================================*/
	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		// look for item on current machine
		if (!MachineProxy.HasCurrentMachine)
			return null;
		
		// The spawn point is the machine's "TrinketSpawnTransform"; the box is placed at its
		// position with no rotation.
		Transform spawn_transform = MachineProxy.CurrentMachine.get_named_transform("TrinketSpawnTransform");
		ItemCollectable prefab = get_mystery_box_prefab();
		
		// just return it in display mode
		if (display_only)
			return prefab;
		
		// create an instance of the prefab
		GameObject item_instance = Instantiate(prefab.gameObject, spawn_transform.position, Quaternion.identity) as GameObject;
		ItemCollectable item = item_instance.GetComponent<ItemCollectable>();
		
		// return it
		return item;
	}
	
	/*================================================================================================*/
	private ItemCollectable get_mystery_box_prefab()
	{
		// Loads the prefab by resource ID each time it is called; both create_item paths go
		// through here.
		GameObject item_prefab = MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(m_mystery_box_resource_id);
		return item_prefab.GetComponent<ItemCollectable>();
	}

	/*================================================================================================*/
	private void save()
	{
		SaveSystemHelper.set_int(COIN_COUNTER_SAVE_KEY, m_coin_counter);
		SaveSystemHelper.set_int(REWARDS_SPAWNED_COUNT_SAVE_KEY, m_rewards_spawned_count);
		SaveSystemHelper.set_int(REWARDS_COLLECTED_COUNT_SAVE_KEY, m_rewards_collected_count);
		SaveSystemHelper.set_date(LAST_RESET_DATE_SAVE_KEY, m_last_reset_date);
		// Only the identifier is stored; load maps it back to a reward in Rewards, and an empty
		// string stands for no pending reward.
		SaveSystemHelper.set_string(CURRENT_REWARD_SAVE_KEY, CurrentReward == null ? string.Empty : CurrentReward.Identifier);
		SaveSystemHelper.set_int(FTUE_REWARD_INDEX_SAVE_KEY, m_ftue_reward_index);
	}

	/*================================================================================================*/
	private void load()
	{
		// Missing keys fall back to zero counters and a MinValue reset date, which is the state of
		// a player who has never seen a box.
		m_coin_counter = SaveSystemHelper.get_int(COIN_COUNTER_SAVE_KEY, 0);
		m_rewards_spawned_count = SaveSystemHelper.get_int(REWARDS_SPAWNED_COUNT_SAVE_KEY, 0);
		m_rewards_collected_count = SaveSystemHelper.get_int(REWARDS_COLLECTED_COUNT_SAVE_KEY, 0);
		m_last_reset_date = SaveSystemHelper.get_date(LAST_RESET_DATE_SAVE_KEY, DateTime.MinValue);
		// A saved identifier that matches no reward, or a missing key, leaves CurrentReward null,
		// so no dialog reappears.
		CurrentReward = Rewards.FirstOrDefault(x => x.Identifier == SaveSystemHelper.get_string(CURRENT_REWARD_SAVE_KEY, null));
		m_ftue_reward_index = SaveSystemHelper.get_int(FTUE_REWARD_INDEX_SAVE_KEY, 0);
		
		// read weights and amounts from ab vars
		foreach (RewardBase reward in Rewards)
		{
			// Weights and amounts come from AB variables named "MysteryBox.Weights.<Identifier>"
			// and "MysteryBox.Amounts.<Identifier>".
			int weight = get_mystery_box_weight(reward.Identifier);
			reward.Weight = weight;
			int amount = get_mystery_box_amount(reward.Identifier);
			// Index 0 is the base amount and index 1 the enhanced amount at twice that; an AB
			// amount of 50 gives {50, 100}.
			reward.AmountPerLevel = new int[2]{amount, amount * 2};
		}
	}

	/*================================================================================================*/
	private int get_mystery_box_weight(string identifier)
	{
		return ABVariables.get_int("MysteryBox.Weights." + identifier);
	}

	/*================================================================================================*/
	private int get_mystery_box_amount(string identifier)
	{
		return ABVariables.get_int("MysteryBox.Amounts." + identifier);
	}

	/*================================================================================================*/
	private void on_watch_video(int index_in, GameObject object_in)
	{
		// With no connection this reuses the video-failed path, so the player still gets the
		// no-double dialog, plus a three-second status message.
		if (!NetworkStateManager.isConnected)
		{
			on_video_failed_listener();
			StatusMessage.show_message("Internet Connection Required", 3f, false, false);
		}
		else
			MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.MysteryBox, IncentiveRewardType.MysteryBox);
	}
	
	/*================================================================================================*/
	private void on_award_base_reward_video(int index_in = 0, GameObject object_in = null)
	{
		give_reward(0);
	}
	
	/*================================================================================================*/
	private void on_award_enhanced_reward_video(int index_in = 0, GameObject object_in = null)
	{
		give_reward(1);
	}
	
	/*================================================================================================*/
	private void give_reward(int index)
	{
		// A null CurrentReward means the reward was already claimed or never chosen, so repeated
		// button presses grant nothing.
		if (CurrentReward == null)
			return;

		// Counts toward the collection limit only when a reward is actually granted, not when the
		// box is collected.
		m_rewards_collected_count++;
		CurrentReward.give_reward(index);
		
		if (on_mystery_box_reward_claimed_event != null)
			on_mystery_box_reward_claimed_event(CurrentReward.Identifier, index == 0 ? "Normal" : "Double", CurrentReward.get_reward_amount(index));
		
		if (CurrentReward is RewardDozerDollar)
		{
			// Only the two currency rewards get a flyoff here, starting from the last opened
			// dialog's position.
			MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_premium_flyoff(CurrentReward.get_reward_amount(index), m_flyoff_start_pos);
		}
		else if (CurrentReward is RewardCoin)
		{
			MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_primary_flyoff(CurrentReward.get_reward_amount(index), m_flyoff_start_pos);
		}
		
		// Seasonal points are paid only while the phase is active, outside the "Casino" machine,
		// and when the rolled amount is positive.
		if (SeasonalContentManager.Instance.IsPhaseActive && m_seasonal_coin_reward_amount.get_value() > 0 && MachineProxy.CurrentMachine.Identifier != "Casino")
		{
			MonoBehaviourSingleton<FlyoffManager>.Instance.show_main_screen_seasonal_points_flyoff(m_seasonal_coin_reward_amount.get_value(), m_flyoff_start_pos);
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.SeasonalPoints, m_seasonal_coin_reward_amount.get_value(), PlayerResourceChangeType.MysteryBox, null, null);
		}
		
		// Clearing the reward ends the claim; the next save stores an empty identifier, and the
		// screen-change listener stops reopening the dialog.
		CurrentReward = null;
	}

	/*================================================================================================*/
	private void try_spawn()
	{
		if (!can_spawn())
			return;

		spawn();
	}

	/*================================================================================================*/
	private void spawn()
	{
		// Counts every spawn, including the first-unlock spawn, which is what
		// on_level_change_listener checks.
		m_rewards_spawned_count++;
		m_coin_counter = 0;

		// spawn a reward on the machine
		ItemCollectable item = create_item(null, null);
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);

		// activate our people
		Activator.activate_all_activators(item, Activator.TriggerType.OnSpawn);
		
		// send event
		if (on_mystery_box_spawned_event != null)
			on_mystery_box_spawned_event();
	}

	/*================================================================================================*/
	private bool can_spawn()
	{
		// didn't reach the required amount of coin wastage since last spawn
		if (m_coin_counter < ABVariables.MYSTERY_BOX_COIN_DROP_COOLDOWN.Value)
			return false;

		// The coin cooldown is checked first, so are_conditions_met and its reset side effect run
		// only once enough coins have been spent.
		return are_conditions_met();
	}
	
	/*================================================================================================*/
	private bool are_conditions_met()
	{
		// not yet unlocked
		if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value)
			return false;

		// need to reset reward counters
		if (GCDateTime.UtcNow - m_last_reset_date >= m_rewards_collected_reset_time_span)
		{
			// Besides checking, this resets the collected count whenever the reset span has
			// elapsed, so it also keeps the daily window up to date.
			m_last_reset_date = GCDateTime.UtcNow;
			m_rewards_collected_count = 0;
		}

		// over collection limit
		if (m_rewards_collected_count >= ABVariables.MYSTERY_BOX_COLLECTION_LIMIT.Value)
			return false;

		// trying to spawn when one already exists
		if (MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.FirstOrDefault(x => x.SystemId == ITEM_SYSTEM_IDENTIFIER) != null)
			return false;
		
		// Reaching here means the player is unlocked, under the collection limit, and has no box
		// on the field.
		return true;
	}

	/*================================================================================================*/
	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		// only care about coins
		if (resource_type != PlayerResourceType.PrimaryCurrency)
			return;

		// only cares about subtracting currency
		if (delta >= 0 || !are_conditions_met())
			return;

		// record wasted coins and see if we can spawn our box now
		m_coin_counter += -delta;
		// Spending adds its absolute value; with a cooldown of 30, three spends of 10 coins bring
		// the counter to 30 and the third one spawns a box.
		try_spawn();
	}
	
	/*================================================================================================*/
	private void on_before_save_listener()
	{
		// Writes all state in one step whenever the main save runs.
		save();
	}
	
	/*================================================================================================*/
	private void on_video_complete_listener()
	{
		// A completed video doubles the seasonal points; the base reward amounts are not changed
		// here, since index 1 already holds the doubled value.
		m_seasonal_coin_reward_amount.set_value(m_seasonal_coin_reward_amount.get_value() * 2);
		
		// open double dialog
		var opened_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_video_succeeded_dialog);
			
		// for flyoffs
		m_flyoff_start_pos = opened_dialog.transform.position;
	}
	
	/*================================================================================================*/
	private void on_video_failed_listener()
	{
		// open reward dialog with no double
		var opened_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_video_failed_dialog);
			
		// for flyoffs
		m_flyoff_start_pos = opened_dialog.transform.position;
	}

	/*================================================================================================*/
	private void on_level_change_listener(int current_level, int previous_level)
	{
		// Level changes that stay below the unlock level are ignored, and the listener stays
		// subscribed.
		if (current_level < ABVariables.MYSTERY_BOX_UNLOCK_LEVEL.Value)
			return;

		// spawn mystery box after hitting level requirement if it's the first time we're unlocked
		if (m_rewards_spawned_count <= 0 && m_rewards_collected_count <= 0)
		{
			// Unsubscribes only when it actually spawns; the spawn skips the coin, limit and
			// one-on-field checks that try_spawn applies.
			Progression.on_level_change_event -= on_level_change_listener;
			spawn();
		}
	}
	
	/*================================================================================================*/
	private void on_after_screen_change_listener(ScreenType old_screen, ScreenType new_screen, bool screen_was_forced_to_changed)
	{
		// Brings back a pending reward's dialog whenever the player returns to the main screen,
		// including after a load restored CurrentReward.
		if (CurrentReward != null && new_screen == ScreenType.Main && !m_coroutine_running)
		{
			StartCoroutine(show_reward_dialog_coroutine());
		}
	}
	
	/*================================================================================================*/
	private void Awake()
	{
		// Registers this component as the shared instance as soon as it wakes; init is a separate
		// call that does the setup.
		MonoBehaviourSingleton<MysteryBoxManager>.Instance = this;
	}
}
