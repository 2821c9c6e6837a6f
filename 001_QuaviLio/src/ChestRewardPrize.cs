/*
 * Chest reward that hands out collection prizes limited by prize line type and rarity flags. Awake
 * reduces the rarity flags to two booleans: normal (common or uncommon) and rare (rare or super
 * rare). These choose both the display wording and the A/B variable key. The actual prize comes
 * from CollectionsManager for the current machine.
 */
using UnityEngine;

using System.Collections.Generic;

public class ChestRewardPrize : ChestReward
{
	private string LEANPLUM_VARIABLE_IDENTIFIER_TYPE = "Prize";
	private string LEANPLUM_VARIABLE_IDENTIFIER_NORMAL = "Normal";
	private string LEANPLUM_VARIABLE_IDENTIFIER_RARE = "Rare";
	private string LEANPLUM_VARIABLE_IDENTIFIER_BOTH = "Both";

	private bool m_allows_normal_prizes;
	private bool m_allows_rare_prizes;

	[EnumFlags]
	[SerializeField]
	private PrizeLineType m_allowed_prize_types = PrizeLineType.Prize;         // Which collection prize to spawn?
	[EnumFlags]
	[SerializeField]
	private Rarity m_allowed_prize_rarities = Rarity.Common | Rarity.Uncommon; // Which prizes in the allowed prize types to spawn?
	[SerializeField]
	private int m_spawn_num_range_min = 1;
	[SerializeField]
	private int m_spawn_num_range_max = 1;

	private string m_identifier = string.Empty;

	public int MinSpawnNumber
	{
		get { return m_spawn_num_range_min; }
	}

	public int MaxSpawnNumber
	{
		get { return m_spawn_num_range_max; }
	}

	public override string DisplayName
	{
		get
		{
			// Only normal gives "Common ", only rare gives "Rare ", and both or neither keep
			// "Random "; for example, Rare | SuperRare with a minimum of two spawns reads "Rare
			// Prizes".
			string spawnType = "Random ";

			if (m_allows_normal_prizes && !m_allows_rare_prizes)
			{
				spawnType = "Common ";
			}

			if (!m_allows_normal_prizes && m_allows_rare_prizes)
			{
				spawnType = "Rare ";
			}

			// An exact equality check, so a type mask combining Treasure with another line reads
			// as Prize.
			bool isTreasure = m_allowed_prize_types == PrizeLineType.Treasure;
			spawnType += isTreasure ? "Treasure" : "Prize";

			return spawnType + (m_spawn_num_range_min > 1 ? "s" : string.Empty);			
		}
	}

	public override string Identifier
	{
		get
		{
			if (m_identifier == string.Empty)
			{
				// Built once from the type and rarity flags OR-ed into a single int, then cached;
				// if the conversion returns an empty string, it is rebuilt on each read.
				m_identifier = CollectionsManager.convert_type_rarity_int_to_string((int)m_allowed_prize_types | (int)m_allowed_prize_rarities);
			}

			return m_identifier;
		}
	}

	public override string VariableIdentifier
	{
		get
		{
			// Relies on Awake having run; before that both flags are false and the key falls
			// through to Prize.Both.
			if (m_allows_normal_prizes && !m_allows_rare_prizes)
			{
				return string.Format("{0}.{1}", LEANPLUM_VARIABLE_IDENTIFIER_TYPE, LEANPLUM_VARIABLE_IDENTIFIER_NORMAL);
			}

			if (!m_allows_normal_prizes && m_allows_rare_prizes)
			{
				return string.Format("{0}.{1}", LEANPLUM_VARIABLE_IDENTIFIER_TYPE, LEANPLUM_VARIABLE_IDENTIFIER_RARE);
			}

			return string.Format("{0}.{1}", LEANPLUM_VARIABLE_IDENTIFIER_TYPE, LEANPLUM_VARIABLE_IDENTIFIER_BOTH);
		}
	}

	public override bool IsAvailable
	{
		get
		{
			return MonoBehaviourSingleton<CollectionsManager>.Instance.has_available_prizes_for_specification(m_allowed_prize_types, m_allowed_prize_rarities);
		}
	}

	public override int NumToSpawn
	{
		get
		{
			return Random.Range(m_spawn_num_range_min, m_spawn_num_range_max + 1);  
		}
	}

	void Awake()
	{
		// A flag is set when either of its two rarity bits is present in the inspector mask.
		m_allows_normal_prizes = !((m_allowed_prize_rarities & (Rarity.Common | Rarity.Uncommon)) == 0);
		m_allows_rare_prizes = !((m_allowed_prize_rarities & (Rarity.Rare | Rarity.SuperRare)) == 0);
	}

	public override void generate_new_reward()
	{
		m_current_reward_item = MonoBehaviourSingleton<CollectionsManager>.Instance.get_random_prize(
			MachineProxy.CurrentMachineIdentifier, m_allowed_prize_types, m_allowed_prize_rarities);
	}

	public override void debug_toggle_guaranteed_reward_type(string allowed_reward_type)
	{
		// Any string is accepted and flipped in or out of the shared static list, with no check
		// against known types.
		if (!s_debug_guaranteed_reward_types.Contains(allowed_reward_type))
		{
			s_debug_guaranteed_reward_types.Add(allowed_reward_type);
		}
		else
		{
			s_debug_guaranteed_reward_types.Remove(allowed_reward_type);
		}
	}

	public override bool debug_is_reward_type_guaranteed_spawn_enabled(string reward_type)
	{
		return s_debug_guaranteed_reward_types.Contains(reward_type);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void debug_clear_guaranteed_rewards()
	{
		s_debug_guaranteed_reward_types.Clear();
	}

	private static List<string> s_debug_guaranteed_reward_types = new List<string>();

}
