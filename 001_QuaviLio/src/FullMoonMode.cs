/*
 * Runs the game's Full Moon mode, a timed mode that, once time is added, gathers the coins and
 * common prizes on the field for conversion, schedules rare prize swaps, and reverts changed
 * prizes when the time runs out. The singleton owns the shared timer, the UI-bound named values
 * and the conversion lists. The state objects in STATE_CONTAINER drive progress from Update and
 * call back into get_items_to_convert, the two transform coroutines and transition_to_state. init
 * must run before Update, because it sets the starting Inactive state, registers the UI values and
 * callbacks, and loads saved progress. Prize swaps are deferred: a transform effect is scheduled
 * first, and convert_prize_rareness does the replacement when its callback fires.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class FullMoonMode : MonoBehaviourSingleton<FullMoonMode>
{
	// --------------------------------------------------
	// Time Values

	private const string FULL_MOON_MODE_TIME_REMAINING_SAVE_KEY = "FullMoonMode::FullMoonModeTimeRemaining";
	private const string TOTAL_RARE_PRIZES_SPAWNED_NEAR_MISS_SAVE_KEY = "FullMoonMode::TotalRarePrizesSpawnedNearMiss";
	private const string NEAR_MISS_TIME_PURCHASE_MADE_SAVE_KEY = "FullMoonMode::NearMissTimePurchaseMade";
	private const string NEAR_MISS_TRIGGERED_THIS_SESSION_SAVE_KEY = "FullMoonMode::NearMissTriggeredThisSession";
	private const string NEAR_MISS_SPAWNED_SOMETHING_SAVE_KEY = "FullMoonMode::NearMissSpawnedSomething";
	private const string FULL_MOON_TIME_PURCHASED_SAVE_KEY = "FullMoonMode::FullMoonTimePurchased";

	/// <summary>
	/// One shared instance of each state, keyed by id. transition_to_state only accepts ids present
	/// here, so Invalid and any other id are ignored. Because the dictionary is static, every
	/// FullMoonMode instance shares these state objects.
	/// </summary>
	public static readonly Dictionary<FullMoonStateIDs, FullMoonState> STATE_CONTAINER = new Dictionary<FullMoonStateIDs, FullMoonState>
	{
		{ FullMoonStateIDs.Starting, new FullMoonStateStarting() },
		{ FullMoonStateIDs.Ending, new FullMoonStateEnding() },
		{ FullMoonStateIDs.Active, new FullMoonStateActive() },
		{ FullMoonStateIDs.Inactive, new FullMoonStateInactive() }
	};

	[SerializeField] private ResourceID m_full_moon_dialog_id = default;

	public bool m_impulse_offer_made { get; set; }
	/// <summary>
	/// Set to true when the Starting scan finds a Rare or SuperRare prize on the field;
	/// near_miss_prize_spawn reads it to decide the near-miss outcome.
	/// </summary>
	public bool m_rare_prize_on_field { get; private set; }
	public bool m_near_miss_display_result { get; set; }

	//The formatted strings to display for the time remaining
	public NamedValueString m_full_moon_mode_time_remaining { get; set; }
	public NamedValueFloat m_full_moon_mode_time_remaining_seconds { get; set; }
	public NamedValueFloat m_full_moon_mode_dialog_fill_bar { get; set; }
	public NamedValueBool m_full_moon_mode_is_active { get; set; }
	public NamedValueBool m_full_moon_mode_max_time_is_active { get; set; }
	public NamedValueBool m_full_moon_mode_badge_is_active { get; set; }
	public bool NearMissTriggeredThisSession { get; set; }
	public bool NearMissSpawnedSomething { get; set; }

	/**
	* Means we're now in a state to show the "You should buy more time," window
	*/
	public bool ShouldAttemptMoreTimeTutorial { get; set; }


	public float FullMoonModeTimeRemaining { get; set; }

	/// <summary>
	/// True while either transform coroutine is still walking its list; FullMoonStateStarting waits
	/// for this to go false before it moves to Active.
	/// </summary>
	public bool IsConversionInProgress
	{
		get
		{
			return m_coin_convertion_in_progress || m_prize_convertion_in_progress;
		}
	}
	public bool HasPurchasedFullMoonTime { get { return m_full_moon_mode_time_purchased; } }

	//for moving each coin once they changed into a gold one
	[SerializeField] private float m_coin_transform_speed = 0.01f;

	//for moving each prizeonce they changed into an new one
	[SerializeField] private float m_time_between_prize_transforms = 0.5f;

	/**
	 * How much to move the prize up in the Y direction after it transforms
	 */
	[SerializeField] private float m_drop_distance_after_transform = 0.2f;

	/// <summary>
	/// Remaining-seconds threshold for the low-time badge; with the default 5, the badge turns on
	/// once 5.0 seconds or less remain.
	/// </summary>
	public float m_low_time_warning_hud = 5f;
	private bool m_coin_convertion_in_progress = false;
	private bool m_prize_convertion_in_progress = false;
	/// <summary>
	/// Filled by get_items_to_convert and consumed by the transform coroutines, so the scan must
	/// run before the coroutines start.
	/// </summary>
	private List<ItemCollectable> m_sorted_list_of_coins_converted = new List<ItemCollectable>();
	private List<ItemCollectable> m_sorted_list_of_prizes_converted = new List<ItemCollectable>();
	/// <summary>
	/// Set by add_full_moon_time and consumed by Update, so the switch to Starting happens on the
	/// next unpaused frame and not inside the caller.
	/// </summary>
	private bool m_delayed_start_transition = false;
	FullMoonState m_current_state;

	private GameObject m_conversion_target_silver_prefab;
	private GameObject m_conversion_target_gold_prefab;
	private GameObject m_conversion_target_ghost_prefab;

	//how many special prizes this user has had spawn due to near miss.
	// used to determine favorability of near-miss / near-win funnel
	private int m_total_rare_prizes_spawned_near_miss;

	//Did the user ever purchase full moon time after a near miss event? If so, skip full moon mode outcome tracking altogether
	private bool m_near_miss_time_purchase_made;

	public static event Action on_full_moon_activated_event;

	public static event Action<float> on_full_moon_time_purchased_event;

	public static event Action<ItemTypePrize> on_near_miss_rare_prize_event;

	/**
	 * Whether user has ever made a Full Moon purchase.
	 * This value must be in memory lookup due to repeated calls.
	 */
	private bool m_full_moon_mode_time_purchased;

	/// <summary>
	/// Set only by debug_disable_full_moon_mode; while it is set and autodrop is on,
	/// add_full_moon_time ignores new time.
	/// </summary>
	private bool m_automation_disable_active = false;

	//check status strings
	private const string RARE_ON_FIELD_TEXT = "RareOnField";
	private const string NEAR_MISS_TWO_TIMES_TEXT = "NearMissTwoTimes";
	private const string ENOUGH_GEMS_TEXT = "EnoughGems";
	private const string NEVER_GOTTEN_RARE_TEXT = "NeverGottenRare";
	private const string NO_RARES_LATELY_TEXT = "NoRaresLately";
	private const string PURCHASED_TIME_BEFORE_TEXT = "PurchasedTimeBefore";
	private const string EVER_MADE_IAP_TEXT = "EverMadeIAP";
	private const string RECENT_IAP_TEXT = "RecentIAP";

	//debug toggles for the near miss checks
	public static readonly Dictionary<string, bool> NEAR_MISS_DEBUG_TOGGLES = new Dictionary<string, bool>
	{
		{RARE_ON_FIELD_TEXT, true},
		{NEAR_MISS_TWO_TIMES_TEXT, true},
		{ENOUGH_GEMS_TEXT, true},
		{NEVER_GOTTEN_RARE_TEXT, true},
		{NO_RARES_LATELY_TEXT, true},
		{PURCHASED_TIME_BEFORE_TEXT, true},
		{EVER_MADE_IAP_TEXT, true},
		{RECENT_IAP_TEXT, true}
	};

	private void Awake()
	{
		// Publishes this object as the singleton so the state classes can reach it through
		// Instance.
		MonoBehaviourSingleton<FullMoonMode>.Instance = this;
	}

	public void init()
	{
		// Starts in Inactive; load below may switch straight to Active, which calls end_state on
		// this Inactive instance first.
		STATE_CONTAINER.TryGetValue(FullMoonStateIDs.Inactive, out m_current_state);
		m_conversion_target_silver_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Silver", "FullMoon");
		m_conversion_target_gold_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Gold", null);
		m_conversion_target_ghost_prefab = MachineProxy.CurrentMachine.get_coin_prefab_from_type("Ghost", "FullMoon");
		// Hooks the save event so the timer and near-miss data are written whenever Main raises
		// its before-save event.
		Main.on_before_save_event += on_before_save_listener;


		// --------------------------------------------------
		// Register Variables
		// --------------------------------------------------
		m_full_moon_mode_is_active = NamedValueRegistry.Root.set_bool("FullMoonMode.IsModeActive", false);
		m_full_moon_mode_max_time_is_active = NamedValueRegistry.Root.set_bool("FullMoonMode.IsMaxTimeActive", false);
		m_full_moon_mode_badge_is_active = NamedValueRegistry.Root.set_bool("FullMoonMode.IsTimeLowActive", false);
		m_full_moon_mode_time_remaining = NamedValueRegistry.Root.set_string("FullMoonMode.TimeRemaining", string.Empty);
		m_full_moon_mode_time_remaining_seconds = NamedValueRegistry.Root.set_float("FullMoonMode.TimeRemainingSeconds", 0.0f);
		m_full_moon_mode_dialog_fill_bar = NamedValueRegistry.Root.set_float("FullMoonMode.DialogFillBar", 0.0f);


		// The string names are the lookup keys that other code uses to reach these receivers.
		DefaultCallbackRegistry.Instance.register_callback("FullMoonMode.on_full_moon_dialog_receiver", on_full_moon_dialog_receiver);
		DefaultCallbackRegistry.Instance.register_callback("FullMoonMode.on_click_full_moon_more_time_receiver", on_click_full_moon_more_time_receiver);
		DefaultCallbackRegistry.Instance.register_callback("FullMoonMode.on_new_coin_full_moon_check_receiver", on_new_coin_full_moon_check_receiver);
		DefaultCallbackRegistry.Instance.register_callback("FullMoonMode.on_new_prize_full_moon_check_receiver", on_new_prize_full_moon_check_receiver);

		//load 'live' data 
		load();
	}

	/// <summary>
	/// Builds the conversion lists for the current state. In Starting it takes basic coins and
	/// prizes that have neither rarity flag; in Ending it takes haunted full-moon coins and prizes
	/// marked IsFullMoonPrize. Any other state leaves both lists empty. transition_to_state assigns
	/// the new state before calling begin_state, so when Starting.begin_state calls this method the
	/// Starting branch is taken.
	/// </summary>
	public void get_items_to_convert()
	{
		m_sorted_list_of_coins_converted.Clear();
		m_sorted_list_of_prizes_converted.Clear();

		if (FullMoonStateIDs.Starting == m_current_state.get_state_name())
		{
			foreach (ItemCollectable collectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
			{
				if (null == collectable)
				{
					continue;
				}

				if (collectable.SystemId == "Coin" && collectable.GroupId == "Basic")
				{
					m_sorted_list_of_coins_converted.Add(collectable);
				}
				else if (collectable.SystemId == "Prize")
				{
					ItemTypePrize prize_item = collectable as ItemTypePrize;
					if (null != prize_item)
					{
						// Bitwise test where zero means neither Rare nor SuperRare is set, so the
						// prize is common and can be transformed.
						if ((prize_item.Rarity & (Rarity.Rare | Rarity.SuperRare)) == 0)
						{
							m_sorted_list_of_prizes_converted.Add(collectable);
						}
						else
						{
							m_rare_prize_on_field = true;
						}
					}
				}
			}
		}
		else if (m_current_state.get_state_name() == FullMoonStateIDs.Ending)
		{
			foreach (ItemCollectable collectable in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
			{
				if (null == collectable)
				{
					continue;
				}

				// The two components are checked independently, so a collectable carrying both
				// would be added to both lists.
				HauntedFullMoonCoin full_moon_coin = collectable.GetComponent<HauntedFullMoonCoin>();
				if (null != full_moon_coin)
				{
					m_sorted_list_of_coins_converted.Add(collectable);
				}

				HauntedItemTypePrize full_moon_prize = collectable.GetComponent<HauntedItemTypePrize>();
				if (null != full_moon_prize)
				{
					if (full_moon_prize.IsFullMoonPrize)
					{
						m_sorted_list_of_prizes_converted.Add(collectable);
					}
				}
			}
		}

		// Sorted by z ascending, so the coroutines convert items starting from the lowest z, one
		// item per wait.
		m_sorted_list_of_coins_converted.Sort((x, y) => x.transform.position.z.CompareTo(y.transform.position.z));
		m_sorted_list_of_prizes_converted.Sort((x, y) => x.transform.position.z.CompareTo(y.transform.position.z));
	}

	/// <summary>
	/// Walks the sorted coin list and converts each coin that should_coin_convert allows into the
	/// target chosen by get_coin_convert_target. It waits m_coin_transform_speed seconds after each
	/// non-null entry. Null entries, such as coins destroyed since the scan, are skipped without
	/// waiting.
	/// </summary>
	public IEnumerator full_moon_coin_transform_coroutine()
	{
		m_coin_convertion_in_progress = true;

		foreach (ItemCollectable each_coin in m_sorted_list_of_coins_converted)
		{
			if (null == each_coin)
			{
				continue;
			}

			if (should_coin_convert(currently_on_field: true))
			{
				CoinConverter.convert_coin_to_special(
					each_coin as Coin,
					get_coin_convert_target(),
					true,
					Coin.CoinSpawnType.FullMoonTransform,
					-1
				);
			}

			yield return new WaitForSeconds(m_coin_transform_speed);
		}

		m_coin_convertion_in_progress = false;
	}

	/// <summary>
	/// Walks the sorted prize list with a pause of m_time_between_prize_transforms after each
	/// non-null entry. In Starting, each prize gets a transform effect and a random rare target
	/// from its group. In Ending, the flag passed to convert_prize_rareness is true, so the prize
	/// reverts to its stored pre-transform id instead and no target is set.
	/// </summary>
	public IEnumerator full_moon_prize_transform_coroutine()
	{
		m_prize_convertion_in_progress = true;

		foreach (ItemCollectable each_prize in m_sorted_list_of_prizes_converted)
		{
			if (null == each_prize)
			{
				continue;
			}

			if (should_prize_convert())
			{
				ItemTypePrize prize = each_prize as ItemTypePrize;
				if (null != prize)
				{
					// Use true if we're currently sampling (because we're ending) instead of actively transforming
					var bShouldConvertToRare = m_current_state.get_state_name() == FullMoonStateIDs.Ending;
					prize.play_effect_then_activate_method(
						PrizeEventEffectType.Transform,
						convert_prize_rareness,
						new object[] { each_prize, bShouldConvertToRare }
					);

					if (!bShouldConvertToRare)
					{
						prize.m_transformation_target = MonoBehaviourSingleton<CollectionsManager>.Instance.get_random_prize_prefab_for_group(
							prize.GroupId,
							CollectionsManager.PrizeSpawnType.FullMoonTransform,
							Rarity.Rare
						);
					}
				}
			}

			yield return new WaitForSeconds(m_time_between_prize_transforms);
		}

		m_prize_convertion_in_progress = false;
	}

	/// <summary>
	/// Callback form used with play_effect_then_activate_method. It expects exactly [prize, flag]
	/// and silently ignores an array of any other length. The flag goes through Convert.ToBoolean
	/// and is passed on as back_to_common.
	/// </summary>
	public void convert_prize_rareness(object[] parameters)
	{
		if (parameters.Length != 2)
		{
			return;
		}

		ItemCollectable prize = parameters[0] as ItemCollectable;
		bool back_to_common = Convert.ToBoolean(parameters[1]);
		if (null != prize)
		{
			convert_prize_rareness(prize, back_to_common);
		}
	}

	/// <summary>
	/// Replaces one prize with another. Reverting needs a HauntedItemTypePrize and recreates the
	/// item from item_id_before_transform. Transforming takes the prize's m_transformation_target
	/// and clears it, so a repeated callback spawns nothing; a collectable that is not an
	/// ItemTypePrize gets a random rare prefab instead. If nothing is spawned, the old prize stays
	/// in play untouched.
	/// </summary>
	private void convert_prize_rareness(ItemCollectable transform_this_prize, bool back_to_common)
	{
		GameObject newly_created_prize = null;
		HauntedItemTypePrize transform_this_prize_as_haunted = null;
		ItemTypePrize prize_to_spawn = null;

		if (back_to_common)
		{
			transform_this_prize_as_haunted = transform_this_prize as HauntedItemTypePrize;
			if (null != transform_this_prize_as_haunted)
			{
				prize_to_spawn = MonoBehaviourSingleton<CollectionsManager>.Instance.create_item(
					transform_this_prize.GroupId,
					transform_this_prize_as_haunted.item_id_before_transform,
					true
				);
			}
		}
		else
		{
			ItemTypePrize prize = transform_this_prize as ItemTypePrize;
			if (null != prize)
			{
				if (null != prize.m_transformation_target)
				{
					prize_to_spawn = prize.m_transformation_target;
					prize.m_transformation_target = null;
				}
			}
			else
			{
				prize_to_spawn = MonoBehaviourSingleton<CollectionsManager>.Instance.get_random_prize_prefab_for_group(transform_this_prize.GroupId, CollectionsManager.PrizeSpawnType.FullMoonTransform, Rarity.Rare);
			}
		}

		if (null != prize_to_spawn)
		{
			ItemCollectable newly_spawned_item = spawn_specific_prize_no_announcement(prize_to_spawn);
			if (null != newly_spawned_item)
			{
				newly_created_prize = newly_spawned_item.gameObject;
			}
		}

		// Forward transforms stamp the new haunted prize with the old item id and IsFullMoonPrize;
		// the Ending scan uses this to find the prize, and the revert path uses it to rebuild the
		// original.
		if (!back_to_common && null != newly_created_prize)
		{
			transform_this_prize_as_haunted = newly_created_prize.GetComponent<HauntedItemTypePrize>();
			if (null != transform_this_prize_as_haunted)
			{
				transform_this_prize_as_haunted.item_id_before_transform = transform_this_prize.ItemId;
				transform_this_prize_as_haunted.IsFullMoonPrize = true;
			}
		}

		if (null != newly_created_prize)
		{
			// Place the new prize slightly above the old one; the new prize keeps its own rotation.

			Vector3 shifted_position = transform_this_prize.transform.position;
			// For example, an old prize at y = 1.0 with the default 0.2 puts the new prize at y =
			// 1.2, with x and z kept.
			shifted_position.y += m_drop_distance_after_transform;
			newly_created_prize.transform.position = shifted_position;

			// The old prize is removed only after a replacement exists and has been placed.
			MonoBehaviourSingleton<CollectionsManager>.Instance.remove_prize_from_play(transform_this_prize, false);

			//Announce that an object you've created has caused a new spawn.
			ItemTypePrize newly_created_prize_as_prize = newly_created_prize.GetComponent<ItemTypePrize>();
			if (null != newly_created_prize_as_prize)
			{
				if (back_to_common)
				{
					Activator.activate_all_activators(newly_created_prize_as_prize, Activator.TriggerType.OnRevert);
				}
				else //A transformed prize is a totally new item replacing what was previously on the field
				{
					Activator.activate_all_activators(newly_created_prize_as_prize, Activator.TriggerType.OnTransform);
				}
			}
		}
	}

	/// <summary>
	/// Creates an item from the prefab's ItemCollectableID and registers it with ItemStorage, so
	/// later scans of CollectablesOnField include it. Returns null if creation fails.
	/// </summary>
	private ItemCollectable spawn_specific_prize_no_announcement(ItemCollectable prize_prefab)
	{
		ItemCollectable created_prize = null;

		created_prize = Singleton<ItemCollector>.Instance.create_item(
			prize_prefab.ItemCollectableID,
			false
		);

		if (null != created_prize)
		{
			MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(created_prize);
		}

		return created_prize;
	}

	private bool should_coin_convert(bool currently_on_field)
	{
		return false;
	}

	/// <summary>
	/// Prizes convert in every state except Inactive.
	/// </summary>
	private bool should_prize_convert()
	{
		return FullMoonStateIDs.Inactive != m_current_state.get_state_name();
	}

	/// <summary>
	/// Returns the gold target while Ending and the full-moon silver prefab otherwise.
	/// </summary>
	private GameObject get_coin_convert_target()
	{
		if (FullMoonStateIDs.Ending == m_current_state.get_state_name())
		{
			return m_conversion_target_gold_prefab;
		}

		return m_conversion_target_silver_prefab;
	}

	/// <summary>
	/// Ignores ids missing from STATE_CONTAINER. Otherwise it ends the old state, swaps, then
	/// begins the new one. A transition to the current id still runs end_state and begin_state on
	/// the same instance.
	/// </summary>
	public void transition_to_state(FullMoonStateIDs next_state)
	{
		if (!STATE_CONTAINER.ContainsKey(next_state))
		{
			return;
		}

		m_current_state.end_state();
		m_current_state = STATE_CONTAINER[next_state];
		m_current_state.begin_state();
	}

	/// <summary>
	/// Decides the near-miss outcome. A forced tutorial near miss spawns a rare and returns true;
	/// every other path calls near_miss_spawn_nothing and returns false. In debug builds the
	/// rare-on-field toggle only decides whether the failure message path is taken; the result is
	/// the same either way.
	/// </summary>
	public bool near_miss_prize_spawn()
	{
		if (MonoBehaviourSingleton<HauntedTutorialManager>.Instance.check_force_near_miss_tutorial())
		{
			near_miss_spawn_rare_prize();

			if (Debug.isDebugBuild)
			{
				if (m_near_miss_display_result)
				{
					StatusMessage.show_message("FMNM SUCCEEDED: tutorial force near miss abvariable true (DEBUG)", 3);
				}
			}

			return true;
		}

		if (m_rare_prize_on_field)
		{
			if (!Debug.isDebugBuild || NEAR_MISS_DEBUG_TOGGLES[RARE_ON_FIELD_TEXT])
			{
				near_miss_spawn_nothing();

				if (Debug.isDebugBuild)
				{
					if (m_near_miss_display_result)
					{
						StatusMessage.show_message(
							"FMNM FAILED: too many rare prizes on the field (DEBUG)",
							3
						);
					}
				}
				return false;
			}
		}

		near_miss_spawn_nothing();
		return false;
	}

	/// <summary>
	/// Spawns a random prize or treasure with no rarity filter, then schedules a transform to a
	/// random Rare of its group through m_transformation_target, which convert_prize_rareness
	/// consumes when the effect callback runs. Listeners are told about the prize before the swap
	/// happens.
	/// </summary>
	private void near_miss_spawn_rare_prize()
	{
		GameObject rare_spawned_prize = MonoBehaviourSingleton<CollectionsManager>.Instance.spawn_random_prize(
			MachineProxy.CurrentMachineIdentifier,
			CollectionsManager.PrizeSpawnType.FullMoonTransformNearMiss,
			PrizeLineType.Prize | PrizeLineType.Treasure,
			Rarity.None,
			false
		);

		if (null != rare_spawned_prize)
		{
			ItemCollectable collectable = rare_spawned_prize.GetComponent<ItemCollectable>();
			if (null != collectable)
			{
				ItemTypePrize prize = collectable as ItemTypePrize;
				if (null != prize)
				{
					prize.play_effect_then_activate_method(
						PrizeEventEffectType.Transform,
						convert_prize_rareness,
						new object[] { collectable, false }
					);

					// if anyone cares, tell them we've gone and done that thing
					if (on_near_miss_rare_prize_event != null)
					{
						on_near_miss_rare_prize_event(prize);
					}

					prize.m_transformation_target = MonoBehaviourSingleton<CollectionsManager>.Instance.get_random_prize_prefab_for_group(
						prize.GroupId,
						CollectionsManager.PrizeSpawnType.FullMoonTransformNearMiss,
						Rarity.Rare
					);
				}
			}

			NearMissSpawnedSomething = true;
			// Math.Max guards against overflow: at int.MaxValue the +1 wraps to a negative number,
			// so the count stays at int.MaxValue.
			m_total_rare_prizes_spawned_near_miss = Math.Max(m_total_rare_prizes_spawned_near_miss + 1, m_total_rare_prizes_spawned_near_miss);
		}
	}

	private void near_miss_spawn_nothing()
	{
		// Floors at zero, so 3 becomes 2 and 0 stays 0.
		m_total_rare_prizes_spawned_near_miss = Math.Max(m_total_rare_prizes_spawned_near_miss - 1, 0);
	}

	/// <summary>
	/// Ignores non-positive amounts and, while the automation disable flag is set, any time while
	/// autodrop is on. Otherwise it re-arms the once-per-session near miss, clears the impulse
	/// offer flag, adds the time and refreshes both UI values. From Inactive or Ending it also
	/// requests a Starting transition for the next Update. Example: adding 30 to 12.5 gives 42.5
	/// and the text 0:42.
	/// </summary>
	public void add_full_moon_time(float how_much_time)
	{
		if (MachineProxy.CurrentMachine.IsAutodropOn && m_automation_disable_active)
		{
			return;
		}

		if (how_much_time <= 0)
		{
			return;
		}

		NearMissTriggeredThisSession = false;
		m_impulse_offer_made = false;

		FullMoonModeTimeRemaining += how_much_time;
		m_full_moon_mode_time_remaining_seconds.set_value(FullMoonModeTimeRemaining);
		m_full_moon_mode_time_remaining.set_value(build_timer(FullMoonModeTimeRemaining));

		if (m_current_state.get_state_name() == FullMoonStateIDs.Inactive || m_current_state.get_state_name() == FullMoonStateIDs.Ending)
		{
			m_delayed_start_transition = true;
		}
	}

	/// <summary>
	/// Needs init to have run, since m_current_state is set there, and does nothing until a machine
	/// exists. While paused, delta_time stays 0, so the state still updates but the timer does not
	/// move, and any requested Starting transition waits until unpause. The transition happens
	/// before this frame's state update, so the new Starting state gets the first tick.
	/// </summary>
	private void Update()
	{
		float delta_time = 0;
		if (null != MachineProxy.CurrentMachine)
		{
			if (!MachineProxy.CurrentMachine.IsPaused)
			{
				delta_time = UnityEngine.Time.deltaTime;

				if (m_delayed_start_transition)
				{
					m_delayed_start_transition = false;
					transition_to_state(FullMoonStateIDs.Starting);

					if (on_full_moon_activated_event != null)
					{
						on_full_moon_activated_event();
					}
				}
			}

			m_current_state.update(delta_time);
		}
	}

	public void on_full_moon_dialog_receiver(int index_in, GameObject object_in)
	{
		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_full_moon_dialog_id, null);
	}

	/// <summary>
	/// Refuses while the max-time flag is set. If the player has the premium amount, it is deducted
	/// and listeners receive the remaining time from before the addition; then the time is added,
	/// and a purchase made after a near-miss spawn is recorded. Otherwise the not-enough-currency
	/// dialog opens for that cost.
	/// </summary>
	private void on_click_full_moon_more_time_receiver(int index_in, GameObject object_in)
	{
		if (m_full_moon_mode_max_time_is_active.get_value())
		{
			return;
		}

		int award_purchase_cost = 0;
		float award_time_to_give = 0.0f;

		if (MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, award_purchase_cost))
		{
			MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, award_purchase_cost, PlayerResourceChangeType.FullMoonModeTime, null, "BuyFullMoonModeTime");

			if (on_full_moon_time_purchased_event != null)
			{
				on_full_moon_time_purchased_event(FullMoonModeTimeRemaining);
			}

			//add the active time
			add_full_moon_time(award_time_to_give);

			if (NearMissSpawnedSomething)
			{
				// File for later analysis!
				m_near_miss_time_purchase_made = true;
			}
		}
		else
		{
			MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(
				NotEnoughCurrencyDialogManager.CurrencyType.Premium,
				"AddFullMoonTime",
				award_purchase_cost,
				false,
				null
			);
		}
	}

	private void on_new_coin_full_moon_check_receiver(int index_in, GameObject object_in)
	{
		// The cast reads the named value's bool; nothing happens outside the mode or for a null
		// object.
		if (!(bool)m_full_moon_mode_is_active || object_in == null)
		{
			return;
		}

		Coin coin = object_in.GetComponent<Coin>();
		if (null != coin)
		{
			// Only normally spawned gold coins qualify, so coins already produced by a full-moon
			// transform are not converted again.
			if (coin.CoinType == "Gold" && coin.SpawnType == Coin.CoinSpawnType.Normal)
			{
				if (m_current_state.get_state_name() != FullMoonStateIDs.Ending && should_coin_convert(currently_on_field: false))
				{
					CoinConverter.convert_coin_to_special(
						coin,
						get_coin_convert_target(),
						true,
						Coin.CoinSpawnType.FullMoonTransform,
						-1
					);
				}
			}
		}
	}

	/// <summary>
	/// Newly spawned common prizes get the same scheduled rare transform as in the Starting pass,
	/// except while Ending.
	/// </summary>
	private void on_new_prize_full_moon_check_receiver(int index_in, GameObject object_in)
	{
		if (!(bool)m_full_moon_mode_is_active)
		{
			return;
		}

		if (null != object_in)
		{
			ItemTypePrize prize = object_in.GetComponent<ItemTypePrize>();
			if (null != prize)
			{
				//ignore rare prizes. Only good prizes get transformed during Full Moon Mode.
				if ((prize.Rarity & (Rarity.Rare | Rarity.SuperRare)) == 0)
				{
					if (m_current_state.get_state_name() != FullMoonStateIDs.Ending && should_prize_convert())
					{
						prize.play_effect_then_activate_method(
							PrizeEventEffectType.Transform,
							convert_prize_rareness,
							new object[] { prize, false }
						);

						prize.m_transformation_target = MonoBehaviourSingleton<CollectionsManager>.Instance.get_random_prize_prefab_for_group(
							prize.GroupId,
							CollectionsManager.PrizeSpawnType.FullMoonTransform,
							Rarity.Rare
						);
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes every persisted field under its key. The timer is clamped, so a last frame that
	/// overshot zero, for example -0.3, is saved as 0.
	/// </summary>
	private void on_before_save_listener()
	{
		SaveSystemHelper.set_float(FULL_MOON_MODE_TIME_REMAINING_SAVE_KEY, Math.Max(FullMoonModeTimeRemaining, 0));
		SaveSystemHelper.set_int(TOTAL_RARE_PRIZES_SPAWNED_NEAR_MISS_SAVE_KEY, m_total_rare_prizes_spawned_near_miss);
		SaveSystemHelper.save_bool(NEAR_MISS_TIME_PURCHASE_MADE_SAVE_KEY, m_near_miss_time_purchase_made);
		SaveSystemHelper.save_bool(NEAR_MISS_TRIGGERED_THIS_SESSION_SAVE_KEY, NearMissTriggeredThisSession);
		SaveSystemHelper.save_bool(NEAR_MISS_SPAWNED_SOMETHING_SAVE_KEY, NearMissSpawnedSomething);
		SaveSystemHelper.save_bool(FULL_MOON_TIME_PURCHASED_SAVE_KEY, m_full_moon_mode_time_purchased);
	}

	/// <summary>
	/// Restores the saved values, defaulting to zero or false when a key is absent.
	/// </summary>
	protected virtual void load()
	{
		m_total_rare_prizes_spawned_near_miss = SaveSystemHelper.get_int(TOTAL_RARE_PRIZES_SPAWNED_NEAR_MISS_SAVE_KEY, 0);
		m_near_miss_time_purchase_made = SaveSystemHelper.load_bool(NEAR_MISS_TIME_PURCHASE_MADE_SAVE_KEY, false);
		NearMissTriggeredThisSession = SaveSystemHelper.load_bool(NEAR_MISS_TRIGGERED_THIS_SESSION_SAVE_KEY, false);
		NearMissSpawnedSomething = SaveSystemHelper.load_bool(NEAR_MISS_SPAWNED_SOMETHING_SAVE_KEY, false);
		m_full_moon_mode_time_purchased = SaveSystemHelper.load_bool(FULL_MOON_TIME_PURCHASED_SAVE_KEY, false);
		FullMoonModeTimeRemaining = SaveSystemHelper.get_float(FULL_MOON_MODE_TIME_REMAINING_SAVE_KEY, 0f);

		/*
		 * no transition to START state is needed because we are jumping right back
		 * into the grey-scale view after loading
		 */
		if (FullMoonModeTimeRemaining > 0)
		{
			// Going straight to Active means no conversion scan or transform coroutines run on
			// resume; Active's begin_state still raises the mode-active flag.
			transition_to_state(FullMoonStateIDs.Active);
		}
	}

	/// <summary>
	/// Formats seconds for the HUD. Negative input clamps to zero, and days are rounded up, so 7
	/// days plus 1 second counts as 8 and shows 8 Days. Above 1000 days it returns an empty string.
	/// Above 365 it shows whole years by integer division, so 400 days gives 1 years. Up to 7 days
	/// falls through to the clock format.
	/// </summary>
	public static string build_timer(float seconds)
	{
		TimeSpan span = TimeSpan.FromSeconds(Mathf.Max(0.0f, seconds));
		int total_days = Mathf.CeilToInt((float)span.TotalDays);
		if (total_days > 1000)
		{
			return string.Empty;
		}
		else if (total_days > 365)
		{
			//This range would display in many number of years range.
			return string.Format("{0} years", total_days / 365);
		}
		else if (total_days > 7)
		{
			//This range would display in a many number of days range.
			return string.Format("{0} Days", total_days);
		}

		//This range would be MM:ss or HH:MM:ss range.
		return build_timer(span);
	}

	/// <summary>
	/// Over one hour, days are folded into the hour field: 3725 seconds gives 1:02:05, and 1 day 2
	/// hours 3 minutes 4 seconds gives 26:03:04. Otherwise it shows minutes and seconds, so 90
	/// seconds gives 1:30.
	/// </summary>
	private static string build_timer(TimeSpan span)
	{
		return span.TotalHours > 1
			? string.Format("{0:D1}:{1:D2}:{2:D2}", (span.Days * 24) + span.Hours, span.Minutes, span.Seconds)
			: string.Format("{0:D1}:{1:D2}", span.Minutes, span.Seconds);
	}

	/**
	 * Completely removes Full Moon mode from play.
	 * Only enabled for DEBUG builds and QA testing.
	 * Used in automation where the Full Moon popup window interrupts play and tanks automation.
	 */
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_disable_full_moon_mode()
	{
		// Because of the Conditional attributes, calls to this method are dropped entirely unless
		// DEBUG or UNITY_EDITOR is defined, so the flag can only be set in those builds.
		m_automation_disable_active = true;
	}
}
