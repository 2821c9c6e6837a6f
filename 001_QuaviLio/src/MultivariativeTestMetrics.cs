/*
 * Records which case each named test is on, keyed by test name, and announces tests that have just
 * drawn a new case through a static event. Calls with an empty test or case name are refused, with
 * a warning only in debug builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultivariativeTestMetrics
{
	private const string AB_CASE_SUBTYPE_1 = "ABTest";
	static Dictionary<string, string> s_multivariative_test_dictionary = new Dictionary<string, string>();

	public static event Action<string, string> on_new_test_started_event = null;

	public static void register_new_test_started(string multivariative_test_name, string case_name)
	{
		if (string.IsNullOrEmpty(multivariative_test_name) || string.IsNullOrEmpty(case_name))
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("MultivariativeTestMetrics: Unable to register new test");
			}
			return;
		}

		if (on_new_test_started_event != null)
		{
			on_new_test_started_event(multivariative_test_name, case_name);
		}
	}

	public static void register_test(string multivariative_test_name, string case_name)
	{
		if (string.IsNullOrEmpty(multivariative_test_name) || string.IsNullOrEmpty(case_name))
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogWarning("MultivariativeTestMetrics: Unable to register test");
			}
			return;
		}

		// Overwrites any earlier entry for the same test name, so the last registration wins.
		s_multivariative_test_dictionary[multivariative_test_name] = case_name;
	}

	public static void output_all_tests_debug()
	{
		if (!Debug.isDebugBuild)
		{
			return;
		}

		// Output goes to the Unity log and only in debug builds.
		foreach (KeyValuePair<string, string> kvp in s_multivariative_test_dictionary)
		{
			Debug.Log("AB Test: " + kvp.Key + ", " + kvp.Value);
		}
	}
}
