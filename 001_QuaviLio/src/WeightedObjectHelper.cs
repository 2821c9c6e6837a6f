using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// Weighted random selection among objects that carry their own weight (IWeightedObject).
/// </summary>
public static class WeightedObjectHelper
{
	/// <summary>
	/// Picks an entry with a probability of its weight over the sum of the weights; an entry whose weight
	/// is zero or less is never picked while another has weight. When no entry has weight, each is
	/// equally likely. Returns the default value for an empty or missing list.
	/// </summary>
	public static T get_random_weighted_entry<T>(this IList<T> entries) where T : IWeightedObject
	{
		if (entries == null || entries.Count == 0)
		{
			return default(T);
		}

		// Each weight is read once: some entries work theirs out on reading.
		float[] weights = new float[entries.Count];
		float total_weight = 0f;
		int last_weighted_index = -1;
		for (int i = 0; i < entries.Count; ++i)
		{
			weights[i] = entries[i] != null ? entries[i].Weight : 0f;
			if (weights[i] > 0f)
			{
				total_weight += weights[i];
				last_weighted_index = i;
			}
		}

		if (last_weighted_index < 0)
		{
			return entries[Random.Range(0, entries.Count)];
		}

		float roll = Random.value * total_weight;
		float cumulative_weight = 0f;
		for (int i = 0; i < entries.Count; ++i)
		{
			if (weights[i] <= 0f)
			{
				continue;
			}

			cumulative_weight += weights[i];
			if (roll < cumulative_weight)
			{
				return entries[i];
			}
		}

		// A roll of exactly the total (or lost to rounding) belongs to the last weighted entry.
		return entries[last_weighted_index];
	}
}
