/*
 * Holds one immutable test case: a display name, the ID stored in player prefs, the value it hands
 * out and an optional weight. Its static checks are what MultivariativeTest runs before indexing
 * or drawing.
 */
using UnityEngine;

public class VariativeCase<T>
{
	/// <summary>
	/// Private so every case is built with a name, ID and value.
	/// </summary>
	private VariativeCase() { }

	public VariativeCase(string name, int id, T value, uint? weighted_chance = null)
	{
		Name = name;
		ID = id;
		Value = value;
		WeightedChance = weighted_chance;
	}

	public string Name { get; private set; }
	public int ID { get; private set; }
	public T Value { get; private set; }
	public uint? WeightedChance { get; private set; }

	/// <summary>
	/// Returns true for an empty array, since no case lacks a weight.
	/// </summary>
	public static bool are_weights_setup(VariativeCase<T>[] variative_cases)
	{
		if (variative_cases == null)
		{
			return false;
		}

		for (int i = 0; i < variative_cases.Length; ++i)
		{
			if (variative_cases[i].WeightedChance == null)
			{
				return false;
			}
		}
		return true;
	}

	public static bool integrity_check(VariativeCase<T>[] variative_cases, int index)
	{
		if (variative_cases == null)
		{
			return false;
		}
		else if (!MathHelper.within(index, 0, variative_cases.Length))
		{
			return false;
		}
		else if (variative_cases[index] == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Fails on a null or empty array or on any null entry.
	/// </summary>
	public static bool integrity_check(VariativeCase<T>[] variative_cases)
	{
		if (variative_cases == null || variative_cases.Length <= 0)
		{
			return false;
		}

		for (int i = 0; i < variative_cases.Length; ++i)
		{
			if (!integrity_check(variative_cases[i]))
			{
				return false;
			}
		}
		return true;
	}

	public static bool integrity_check(VariativeCase<T> variative_case)
	{
		return (variative_case != null);
	}

	/// <summary>
	/// A missing weight prints as empty text.
	/// </summary>
	public override string ToString()
	{
		return "VariativeCase: ID: " + this.ID.ToString() +
		", Value: " + this.Value.ToString() +
		", Weight: " + this.WeightedChance.ToString();
	}
}
