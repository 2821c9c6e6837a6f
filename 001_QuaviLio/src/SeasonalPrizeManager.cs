/*
 * Routes the seasonal prize through the shared item system: init registers an ItemInterface with
 * ItemCollector, so that collector's collect, gutter, discard and create callbacks land on this
 * singleton. Prizes are built from the prefab that SeasonalContentManager holds for a group and
 * placed at the current machine's spawn transform. spawn_seasonal_prize adds the new instance to
 * ItemStorage, fires its OnSpawn activators and raises a static event carrying its MetricsId. init
 * binds the handlers through Instance, so Awake must have run first.
 */
using System;
using UnityEngine;

public class SeasonalPrizeManager : MonoBehaviourSingleton<SeasonalPrizeManager>
{
	public const string ITEM_SYSTEM_IDENTIFIER = "SeasonalPrize";
	/// <summary>
	/// Fallback used only when the current machine has no transform named "TrinketSpawnTransform".
	/// </summary>
	private static readonly Vector3 DEFAULT_SPAWN_POSITION = new Vector3(0.1865917f, 0.2784545f, -1.350929f);

	public static event Action<ItemCollectable> on_seasonal_prize_collected_event;
	public static event Action<string> on_seasonal_prize_guttered_event;
	public static event Action<string> on_seasonal_prize_spawned_event;

	public void init()
	{
		ItemInterface interface_ = new ItemInterface();
		// Handlers are bound to the Instance at call time, not to this object; a later Awake that
		// replaces Instance does not rebind them.
		interface_.on_item_collected_event += MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.collect_item;
		interface_.on_item_guttered_event += MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.gutter_item;
		interface_.on_item_discarded_event += MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.discard_item;
		interface_.on_item_created_event += MonoBehaviourSingleton<SeasonalPrizeManager>.Instance.create_item;
		// Delisting bypasses this class and goes straight to ItemStorage removal.
		interface_.on_item_delist_event += MonoBehaviourSingleton<ItemStorage>.Instance.remove_item_collectable;
		Singleton<ItemCollector>.Instance.add_interface(ItemInterface.SystemType.SeasonalPrize, interface_);
	}

	public void collect_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}

		// ItemCollector has taken the item off the field (the delist path); Destroy is deferred to
		// frame end, so subscribers still get a live reference.
		Activator.activate_all_activators(item, Activator.TriggerType.OnCollection);
		UnityEngine.Object.Destroy(item.gameObject);

		if (on_seasonal_prize_collected_event != null)
		{
			on_seasonal_prize_collected_event(item);
		}
	}

	public void gutter_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}

		Activator.activate_all_activators(item, Activator.TriggerType.OnGutter);
		UnityEngine.Object.Destroy(item.gameObject);

		if (on_seasonal_prize_guttered_event != null)
		{
			on_seasonal_prize_guttered_event(item.MetricsId);
		}
	}

	/// <summary>
	/// Returns null when the group has no seasonal content, the content has no prize object, or
	/// that object lacks an ItemCollectable.
	/// </summary>
	private ItemCollectable get_seasonal_prize_prefab(string group_id)
	{
		SeasonalContentBase seasonal_content = SeasonalContentManager.Instance.get_seasonal_content(group_id);
		if (seasonal_content == null)
		{
			return null;
		}

		GameObject prize_game_object = seasonal_content.SeasonalPrize;
		if (prize_game_object == null)
		{
			return null;
		}

		return prize_game_object.GetComponent<ItemCollectable>();
	}

	public ItemCollectable create_item(string group_id, string item_id, bool display_only = false)
	{
		if (!MachineProxy.HasCurrentMachine)
		{
			return null;
		}

		ItemCollectable seasonal_prize = get_seasonal_prize_prefab(group_id);
		if (seasonal_prize == null)
		{
			return null;
		}

		// Display-only callers get the prefab itself, not a copy, so they must not destroy or move
		// it.
		if (display_only)
		{
			return seasonal_prize;
		}

		Transform spawn_location = MachineProxy.CurrentMachine.get_named_transform("TrinketSpawnTransform");
		Vector3 spawn_position = spawn_location != null ? spawn_location.position : DEFAULT_SPAWN_POSITION;
		// The prefab's own rotation is kept; only the position comes from the machine.
		Quaternion spawn_rotation = seasonal_prize.gameObject.transform.rotation;

		// The instance is not added to ItemStorage here; only
		// spawn_seasonal_prize(ItemCollectable) does that.
		GameObject reward = UnityEngine.Object.Instantiate(seasonal_prize.gameObject, spawn_position, spawn_rotation) as GameObject;
		return reward.GetComponent<ItemCollectable>();
	}

	public void discard_item(ItemCollectable item)
	{
		if (item == null)
		{
			return;
		}

		UnityEngine.Object.Destroy(item.gameObject);
	}

	public ItemCollectable get_active_seasonal_prize_prefab()
	{
		SeasonalContentBase seasonal_content = SeasonalContentManager.Instance.get_active_seasonal_content();
		if (seasonal_content != null && seasonal_content.SeasonalPrize != null)
		{
			return seasonal_content.SeasonalPrize.GetComponent<ItemCollectable>();
		}
		else
		{
			return null;
		}
	}

	public void spawn_seasonal_prize()
	{
		ItemCollectable seasonal_prize = get_active_seasonal_prize_prefab();
		if (seasonal_prize != null)
		{
			spawn_seasonal_prize(seasonal_prize);
		}
	}

	public void spawn_seasonal_prize(string group_id)
	{
		ItemCollectable seasonal_prize = get_seasonal_prize_prefab(group_id);
		if (seasonal_prize != null)
		{
			spawn_seasonal_prize(seasonal_prize);
		}
	}

	/// <summary>
	/// Scans every collectable on the field and returns true at the first whose SystemId matches
	/// ITEM_SYSTEM_IDENTIFIER.
	/// </summary>
	public bool SeasonalPrizeOnField
	{
		get
		{
			foreach (ItemCollectable item in MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField)
			{
				if (item.SystemId == ITEM_SYSTEM_IDENTIFIER)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// The argument serves only as a source of GroupId and ItemId; a fresh instance is created from
	/// the group's prefab.
	/// </summary>
	public void spawn_seasonal_prize(ItemCollectable seasonal_prize)
	{
		if (!MachineProxy.HasCurrentMachine)
		{
			return;
		}

		if (!SeasonalContentManager.Instance.IsUnlocked)
		{
			return;
		}

		ItemCollectable item = create_item(seasonal_prize.GroupId, seasonal_prize.ItemId);
		if (item == null)
		{
			return;
		}

		// Order: stored first, then OnSpawn activators, then the spawned event.
		MonoBehaviourSingleton<ItemStorage>.Instance.add_item_collectable(item);
		Activator.activate_all_activators(item, Activator.TriggerType.OnSpawn);

		if (on_seasonal_prize_spawned_event != null)
		{
			on_seasonal_prize_spawned_event(item.MetricsId);
		}
	}

	private void Awake()
	{
		// Each Awake overwrites Instance, so the last one to wake becomes the singleton.
		MonoBehaviourSingleton<SeasonalPrizeManager>.Instance = this;
	}
}
