/*
 * Picks one key from a table at random, in proportion to each enabled item's weight times its
 * bonus multiplier, then rubber-bands the weights. The chosen item's weight is divided down and
 * every other enabled item's weight grows toward its max, so items left out become likelier over
 * time. Callers build the table with init_default_weights, enable items, call load_state, then
 * call choose_item, and persist the table with save_state. When the coin-wall rule and currency
 * threshold both hold, the "Wall" item's weight is kept at or below its configured initial weight.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class WeightedRandomSelector
{
	private const string WEIGHT_SAVE_KEY = "weight";
	private const string ENABLED_SAVE_KEY = "enabled";
	private const string BONUS_MULTIPLIER_SAVE_KEY = "bonus_multiplier";

	public class Item
	{
		public Item(float initial_weight, float max_weight, bool enabled, float bonus_multiplier)
		{
			Weight = initial_weight;
			MaxWeight = max_weight;
			Enabled = enabled;
			BonusMultiplier = bonus_multiplier;
		}

		public float Weight { get; set; }
		public float MaxWeight { get; set; }
		public bool Enabled { get; set; }
		public float BonusMultiplier { get; set; }

		public float AdjustedWeight { get { return Weight * BonusMultiplier; } }
	}

	private float m_decrease_factor = 2f;   // Amount to reduce the weight of the item when it is chosen
	private float m_increase_percent;   // Amount to increase the weight of all items each selection
	private float m_increase_constant;  // Contant amount to increase weight of all items

	public Dictionary<string, Item> WeightTable { get; private set; }

	/// <summary>
	/// True only when the coin-wall rule flag is on and the player's primary currency is at least
	/// the configured threshold.
	/// </summary>
	public bool CoinWallCoinCountThresholdMet => ABVariables.GAME_BALANCE_COIN_WALL_RULES.Value && MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency) >= ABVariables.GAME_BALANCE_COIN_THRESHOLD.Value;

	public WeightedRandomSelector(float decrease_factor, float increase_percent, float increase_constant)
	{
		WeightTable = new Dictionary<string, Item>();

		m_decrease_factor = decrease_factor;
		m_increase_percent = increase_percent;
		m_increase_constant = increase_constant;
	}

	/// <summary>
	/// Reads "{coin_weight_key}.{key}.Initial" and "...Max" for each key. Every item starts
	/// disabled with multiplier 1, so choose_item returns null until enable_item is called.
	/// </summary>
	public void init_default_weights(string[] keys, string coin_weight_key)
	{
		foreach (string key in keys)
		{
			var initial = ABVariables.get_float($"{coin_weight_key}.{key}.{"Initial"}");
			var max = ABVariables.get_float($"{coin_weight_key}.{key}.{"Max"}");
			add_item(key, initial, max, false, 1f);
		}
	}

	/// <summary>
	/// A null or empty name, or a name already in the table, is ignored, so the first registration
	/// wins.
	/// </summary>
	private void add_item(string name, float initial_weight, float max_weight, bool enabled, float bonus_multiplier = 1f)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		// Item already exists
		if (WeightTable.ContainsKey(name))
		{
			return;
		}

		WeightTable[name] = new Item(initial_weight, max_weight, enabled, bonus_multiplier);
	}

	public void enable_item(string name, bool enable = true)
	{
		if (WeightTable.ContainsKey(name))
		{
			WeightTable[name].Enabled = enable;
		}
	}

	public void set_bonus_multiplier(string name, float bonus_multiplier)
	{
		if (WeightTable.ContainsKey(name))
		{
			WeightTable[name].BonusMultiplier = bonus_multiplier;
		}
	}

	/// <summary>
	/// Walks enabled items in dictionary order, subtracting each adjusted weight from a random draw
	/// in [0, sum]. Example: A=2, B=3, draw 2.5 gives 2.5 &gt; 2, then 0.5 &lt;= 3, so B is chosen.
	/// With no enabled items the result is null and no weights change.
	/// </summary>
	public string choose_item(bool update_item_weights = true)
	{
		float weight_sum = WeightTable.
			Where(item => item.Value.Enabled).
			Sum(item => item.Value.AdjustedWeight);
		float random_val = UnityEngine.Random.Range(0f, weight_sum);

		string chosen_key = null;
		foreach (var item in WeightTable)
		{
			if (!item.Value.Enabled)
			{
				continue;
			}

			if (random_val <= item.Value.AdjustedWeight)
			{
				chosen_key = item.Key;
				break;
			}

			random_val -= item.Value.AdjustedWeight;
		}

		if (!string.IsNullOrEmpty(chosen_key) && update_item_weights)
		{
			update_weights(chosen_key);
		}
		return chosen_key;
	}

	/// <summary>
	/// Disabled items keep their weights. The Wall cap is applied after that item's own decrease or
	/// increase in the same pass.
	/// </summary>
	public void update_weights(string chosen_item)
	{
		if (string.IsNullOrEmpty(chosen_item))
		{
			return;
		}

		foreach (var entry in WeightTable)
		{
			var item = entry.Value;
			if (!item.Enabled)
			{
				continue;
			}

            if (chosen_item == entry.Key)
            {
                decrease_weight(item);
            }
            else
            {
				increase_weight(item);

			}

			if (chosen_item == "Wall" && entry.Key == chosen_item && CoinWallCoinCountThresholdMet)
			{
				var initialWeight = ABVariables.get_float($"{"CoinWeights"}.{chosen_item}.{"Initial"}");
				if (item.Weight > initialWeight)
				{
					item.Weight = initialWeight;
				}
			}
		}
	}

	/// <summary>
	/// Resets every item, including disabled ones, from the "CoinWeights" config prefix, whatever
	/// key was passed to init_default_weights.
	/// </summary>
	public void reset_weights()
	{
		foreach (var entry in WeightTable)
		{
			var item = entry.Value;
			var initialWeight = ABVariables.get_float($"{"CoinWeights"}.{entry.Key}.{"Initial"}");
			item.Weight = initialWeight;
		}
	}
			

	public void decrease_weight(Item item)
	{
		// Uses division instead of addition to guarantee we don't eventually try and push it negative
		if (m_decrease_factor > 0f)
		{
			item.Weight /= m_decrease_factor;
		}
	}

	public void increase_weight(Item item)
	{
		// Example: weight 4, percent 0.1 and constant 0.5 give 4 × 1.1 + 0.5 = 4.9, which is then
		// capped at MaxWeight.
		var new_weight = item.Weight * (m_increase_percent + 1f) + m_increase_constant;
		item.Weight = Mathf.Min(item.MaxWeight, new_weight);
	}

	/// <summary>
	/// Stored values default to the current ones, so items with no save data keep their
	/// init_default_weights values.
	/// </summary>
	public void load_state(string save_string_prefix)
	{
		foreach (var item in WeightTable)
		{
			item.Value.Weight = SaveSystemHelper.get_float(build_save_key(save_string_prefix, item.Key, WEIGHT_SAVE_KEY), item.Value.Weight);
			item.Value.Enabled = SaveSystemHelper.load_bool(build_save_key(save_string_prefix, item.Key, ENABLED_SAVE_KEY), item.Value.Enabled);
			item.Value.BonusMultiplier = SaveSystemHelper.get_float(build_save_key(save_string_prefix, item.Key, BONUS_MULTIPLIER_SAVE_KEY), item.Value.BonusMultiplier);
		}

		// One-time migration behind a saved flag: weights are reset once, overriding the loaded
		// weights but keeping the loaded enabled and multiplier values.
		if (!SaveSystemHelper.load_bool("SpecialCoinRubberBandingReset", false))
		{
			reset_weights();
			SaveSystemHelper.save_bool("SpecialCoinRubberBandingReset", true);
		}

		if (CoinWallCoinCountThresholdMet)
		{
			var initialWeight = ABVariables.get_float($"{"CoinWeights"}.{"Wall"}.{"Initial"}");
			// Indexes "Wall" directly, so when the threshold is met the table must contain that
			// key or a KeyNotFoundException is thrown.
			if (WeightTable["Wall"].Weight > initialWeight)
			{
				WeightTable["Wall"].Weight = initialWeight;
			}
		}
	}

	public void save_state(string save_string_prefix)
	{
		foreach (var item in WeightTable)
		{
			SaveSystemHelper.set_float(build_save_key(save_string_prefix, item.Key, WEIGHT_SAVE_KEY), item.Value.Weight);
			SaveSystemHelper.save_bool(build_save_key(save_string_prefix, item.Key, ENABLED_SAVE_KEY), item.Value.Enabled);
			SaveSystemHelper.set_float(build_save_key(save_string_prefix, item.Key, BONUS_MULTIPLIER_SAVE_KEY), item.Value.BonusMultiplier);
		}
	}

	/// <summary>
	/// For example, prefix "p", item "Wall" and suffix "weight" give "p.Wall.weight".
	/// </summary>
	private string build_save_key(string prefix, string item, string suffix)
	{
		return string.Format("{0}.{1}.{2}", prefix, item, suffix);
	}
}
