/*
 * Picks one case from a fixed set, either at random by weight or from a saved choice. The choice
 * is kept in player prefs by case ID, so the same player stays on the same case across runs. The
 * constructor loads the saved ID; only when none matches and start_test is true does it draw and
 * save a new case. It then registers the chosen case name with MultivariativeTestMetrics, and
 * Value returns the chosen case's value or the default.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public class MultivariativeTest<T>
{
	VariativeCase<T>[] m_variative_cases;
	/// <summary>
	/// Index into m_variative_cases, not the stored ID. Null means no case is chosen, and Value
	/// then returns m_default_value.
	/// </summary>
	uint? m_selected_case_index = null;

	string m_save_data_key;
	T m_default_value = default(T);

	public MultivariativeTest(T default_value, string metrics_event_name, string save_data_key, VariativeCase<T>[] variative_cases, bool start_test = true)
	{
		m_default_value = default_value;

		MetricsEventName = metrics_event_name;
		m_save_data_key = save_data_key;
		m_variative_cases = variative_cases;
		
		// A null or empty case array, or one with a null entry, leaves no case selected, so Value
		// returns the default.
		if (!VariativeCase<T>.integrity_check(m_variative_cases))
		{
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: m_variative_cases is null or empty");
			return;
		}
		
		m_selected_case_index = load_case_index(m_save_data_key, m_variative_cases);
		// With start_test false, a player without a saved case stays unassigned.
		if (!HasCaseSelected && start_test)
		{
			select_case();
		}

		if (m_selected_case_index != null)
		{
			MultivariativeTestMetrics.register_test(MetricsEventName, m_variative_cases[(int)m_selected_case_index.Value].Name);
		}
	}

	public string MetricsEventName { get; private set; }

	public T Value
	{
		get
		{
			if (!HasCaseSelected || !VariativeCase<T>.integrity_check(m_variative_cases, (int)m_selected_case_index.Value))
			{
				return m_default_value;
			}

			return m_variative_cases[(int)m_selected_case_index.Value].Value;
		}
	}

	public bool HasCaseSelected
	{
		get { return (m_selected_case_index != null); }
	}

	void select_case()
	{
		m_selected_case_index = get_random_weighted_case(m_variative_cases);
		// Persists the case ID rather than the index, so reordering cases keeps each player's
		// assignment.
		save_case_index();

		if (m_selected_case_index != null)
		{
			MultivariativeTestMetrics.register_new_test_started(MetricsEventName, m_variative_cases[(int)m_selected_case_index.Value].Name);
		}
	}

	/// <summary>
	/// The Conditional attribute drops calls to this method unless UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (string.IsNullOrEmpty(m_save_data_key))
		{
			Debug.LogError("MultivariativeTest: m_save_data_key is null or empty");
		}

		// Duplicate ID Check
		List<int> all_ids = new List<int>();
		uint num_weighted = 0;
		for (int i = 0; i < m_variative_cases.Length; ++i)
		{
			all_ids.Add(m_variative_cases[i].ID);
			if (m_variative_cases[i].WeightedChance != null)
			{
				++num_weighted;
			}
		}
		int num_ids = all_ids.Count;
		int num_distict_ids = all_ids.Distinct().Count();
		if (num_ids != num_distict_ids)
		{
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: " + (num_ids - num_distict_ids) + " duplicate case ID found");
		}

		// Weight Check
		if (num_weighted != 0 && num_weighted != m_variative_cases.Length)
		{
			Debug.LogError("MultivariativeTest[" + m_save_data_key + "]: WeightedChance is not consistantly setup");
		}
	}

	static uint? load_case_index(string save_key, VariativeCase<T>[] variative_case_list)
	{
		// Returns null when nothing is stored or the stored ID matches no case, which makes the
		// constructor draw again.
		if (!VariativeCase<T>.integrity_check(variative_case_list) || string.IsNullOrEmpty(save_key) || !PlayerPrefs.HasKey(save_key))
		{
			return null;
		}

		int test_case_id = PlayerPrefs.GetInt(save_key);

		if (variative_case_list != null && variative_case_list.Length > 0)
		{
			for (uint i = 0; i < variative_case_list.Length; ++i)
			{
				if (variative_case_list[i].ID == test_case_id)
				{
					return i;
				}
			}
		}

		return null;
	}

	void save_case_index()
	{
		PlayerPrefs.SetInt(m_save_data_key, m_variative_cases[(int)m_selected_case_index.Value].ID);
	}

	static uint? get_random_weighted_case(VariativeCase<T>[] variative_case_list)
	{
		if (!VariativeCase<T>.integrity_check(variative_case_list))
		{
			return null;
		}

		// Weights are used only if every case has one; otherwise each case gets equal odds.
		bool all_cases_have_weights = VariativeCase<T>.are_weights_setup(variative_case_list);
		if (!all_cases_have_weights)
		{
			// If no vargs are specified, treat the choices as even probabilities
			return (uint)UnityEngine.Random.Range(0, variative_case_list.Length);
		}

		// Determine total odds
		int total_odds = 0;
		for (int i = 0; i < variative_case_list.Length; ++i)
		{
			total_odds += (int)variative_case_list[i].WeightedChance.Value;
		}

		// Example with weights 75 and 25: total_odds is 100 and Range returns 0 to 99. A draw of
		// 80 leaves 5 after the first case and -20 after the second, so index 1 is chosen; draws 0
		// to 74 choose index 0.
		int random_odd = UnityEngine.Random.Range(0, total_odds);
		for (uint i = 0; i < variative_case_list.Length; ++i)
		{
			random_odd -= (int)variative_case_list[i].WeightedChance.Value;
			if (random_odd < 0)
			{
				return i;
			}
		}

		return null;
	}

	/// <summary>
	/// True once a value has been saved under the key; it does not check that the value matches a
	/// case.
	/// </summary>
	public static bool has_test(string save_key)
	{
		return PlayerPrefs.HasKey(save_key);
	}
}
