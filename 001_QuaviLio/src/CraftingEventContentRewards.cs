/*
 * Maps each machine to a reward-set object and builds that machine's event chests or reward tiers
 * from the components under it. Both lookups return null for a machine with no set. Otherwise they
 * init every component found before returning, so each call reinitialises them; tiers also receive
 * the theme type.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CraftingEventContentRewards : MonoBehaviour
{
	[SerializeField] private DictionaryMachineRewards m_machine_reward_sets;

	public List<Chest> get_crafting_event_rewarded_chests(Machine machine)
	{
		GameObject reward_set;
		if (!m_machine_reward_sets.TryGetValue(machine.MachineNameEnum, out reward_set))
		{
			return null;
		}

		List<Chest> chest_rewards = reward_set.GetComponentsInChildren<Chest>().ToList();

		for (int i = 0; i < chest_rewards.Count; ++i)
		{
			chest_rewards [i].init();
		}

		return chest_rewards;
	}

    public List<CraftingEventRewardTier> get_crafting_event_reward_tiers(Machine machine, AssetBundleType theme_type)
	{
		GameObject reward_set;
		if (!m_machine_reward_sets.TryGetValue(machine.MachineNameEnum, out reward_set))
		{
			return null;
		}

		// Hierarchy order becomes tier order, which CurrentTier walks first to last; inactive
		// children are skipped.
		List<CraftingEventRewardTier> chest_reward_tiers = reward_set.GetComponentsInChildren<CraftingEventRewardTier>().ToList();
        
		for (int i = 0; i < chest_reward_tiers.Count; ++i)
		{
            chest_reward_tiers [i].init(theme_type);
		}

        return chest_reward_tiers;
	}
}
