/*
 * Rewards crafting keys of the configured type, spawning them one at a time through
 * KeySpawnManager with a serialized delay between spawns. The display name is looked up lazily and
 * cached: the crafting event's key name while a special-event phase is active, otherwise the key
 * prefab's ItemCollectable name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardSpawnCraftingKeys : RewardBase
{
	[SerializeField] private KeySpawnManager.KeyType m_key_type;
	[SerializeField] private string m_metrics_source = "SeasonalContentReward";
	[SerializeField] private float m_delay_between_reward_spawns = 0.5f;

	private int m_reward_level;
	private string m_cached_display_name;

	public override string NameSingular
	{
		get
		{
			get_display_name();
			if (m_cached_display_name != null)
			{
				return m_cached_display_name;
			}
			return base.NameSingular;
		}
	}

	public override string NamePlural
	{
		get
		{
			get_display_name();
			if (m_cached_display_name != null)
			{
				return m_cached_display_name + "s";
			}
			return base.NamePlural;
		}
	}

	private void Awake()
	{
		// Only special-event keys take their name from the event phase, so only they need the
		// cache cleared when the phase changes.
		if (m_key_type == KeySpawnManager.KeyType.SpecialEvent)
		{
			CraftingEventManager.on_phase_changed_event += on_phase_changed_listener;
		}
	}

	private void on_phase_changed_listener()
	{
		m_cached_display_name = null;
	}

	private void get_display_name()
	{
		if (m_cached_display_name == null)
		{
			GameObject prefab = MonoBehaviourSingleton<KeySpawnManager>.Instance.get_key_prefab(m_key_type.ToString());
			if (prefab == null)
			{
				// The cache stays null here, so the getters fall back to the base names and the
				// lookup is retried on the next read.
				return;
			}

			// Update name if we are currently in the phase
			if (CraftingEventManager.Instance.IsPhaseActive && m_key_type == KeySpawnManager.KeyType.SpecialEvent)
			{
				m_cached_display_name = CraftingEventManager.Instance.CurrentCraftingEventContent.CraftingEventKeyName;
			}
			else
			{
				m_cached_display_name = prefab.GetComponent<ItemCollectable>().DisplayName;
			}
		}
	}

	protected override void give_reward_internal(int reward_level = 0)
	{
		m_reward_level = reward_level;
		StartCoroutine(reward_keys_coroutine());
	}

	IEnumerator reward_keys_coroutine()
	{
		int reward_amount = get_reward_amount(m_reward_level);
		// One WaitForSeconds is reused for every spawn, and the wait follows each key, including
		// the last.
		WaitForSeconds yield_time = new WaitForSeconds(m_delay_between_reward_spawns);

		for (int i = 0; i < reward_amount; ++i)
		{
			MonoBehaviourSingleton<KeySpawnManager>.Instance.spawn_key(m_key_type.ToString(), m_metrics_source);
			yield return yield_time;
		}
	}
}
