using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnitTest
{
	/// <summary>
	/// Finds the in-game unit tests (concrete TestCase subclasses in the loaded assemblies, as the maker's plug-in
	/// layer compiles apart from the game; their [UnitTestMethod] methods) and runs them one after another in a coroutine, so that tests may wait for frames through their
	/// TestCasePhase. Each test class runs in the test scene as loaded anew (its runner wipes the saved data, which is
	/// then saved, so that the save file is there as where the game has run; the scene's Progression, which every
	/// class inits and destroys, is a new one), so nothing a class left over reaches the next. Each test's failed asserts and exceptions are logged as they happen; a line per test and a
	/// summary are logged at the end, when IsUnitTestingActive turns false.
	/// </summary>
	public static class UnitTestManager
	{
		private const string LOG_PREFIX = "UnitTest: ";
		private const string COROUTINE_NAME = "execute_unit_tests";
		private const BindingFlags METHOD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// "Class.method" of the test running now; null between tests.
		/// </summary>
		private static string s_current_test = null;

		/// <summary>
		/// Whether the running test has failed so far.
		/// </summary>
		private static bool s_current_test_failed = false;

		/// <summary>
		/// True from execute_unit_tests until the last test class has shut down.
		/// </summary>
		public static bool IsUnitTestingActive { get; private set; }

		/// <summary>
		/// Number of the tests of the last run that failed.
		/// </summary>
		public static int FailedTestCount { get; private set; }

		/// <summary>
		/// Starts running the tests: all of them when both names are null, else only the test class of that name
		/// and / or the test methods of that name. Nothing starts while a run is still active (the test scene,
		/// loaded anew for each class, starts its runner again).
		/// </summary>
		public static void execute_unit_tests(string test_case_name, string test_method_name)
		{
			if (IsUnitTestingActive)
			{
				return;
			}

			List<Type> test_cases = AppDomain.CurrentDomain.GetAssemblies().SelectMany(get_types)
				.Where(t => t.IsSubclassOf(typeof(TestCase)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				.Where(t => test_case_name == null || t.Name == test_case_name)
				.OrderBy(t => t.Name, StringComparer.Ordinal)
				.ToList();

			IsUnitTestingActive = true;
			CoroutineManager.Instance.start_coroutine(typeof(UnitTestManager), COROUTINE_NAME, run_tests(test_cases, test_method_name));
		}

		/// <summary>
		/// Called by Assert when a check fails: logs the failure as an error and marks the running test failed.
		/// </summary>
		public static void report_failure(string message)
		{
			if (s_current_test == null)
			{
				Debug.LogError(LOG_PREFIX + "assert failed outside a test: " + message);
				return;
			}
			s_current_test_failed = true;
			Debug.LogError(LOG_PREFIX + "assert failed in " + s_current_test + ": " + message);
		}

		private static IEnumerator run_tests(List<Type> test_cases, string test_method_name)
		{
			List<string> failed_tests = new List<string>();
			int tests_run = 0;
			bool scene_used = false;

			foreach (Type type in test_cases)
			{
				List<MethodInfo> tests = type.GetMethods(METHOD_FLAGS)
					.Where(m => m.IsDefined(typeof(UnitTestMethodAttribute), true) && m.GetParameters().Length == 0)
					.Where(m => test_method_name == null || m.Name == test_method_name)
					.OrderBy(m => m.MetadataToken)
					.ToList();
				if (tests.Count == 0)
				{
					continue;
				}

				if (scene_used)
				{
					SceneManager.LoadScene(SceneManager.GetActiveScene().name);
					yield return null;
					// The runner's wipe deleted the save file; the wiped data is saved, as the game keeps a save file.
					SaveSystem.save_game_state("CoinDozerSave", true);
				}
				scene_used = true;

				Debug.Log(LOG_PREFIX + "class " + type.Name + " (" + tests.Count + " tests)");
				TestCase test_case = (TestCase)System.Activator.CreateInstance(type);

				// A class whose setup failed runs none of its tests; each counts as failed.
				s_current_test = type.Name + ".class_setup";
				s_current_test_failed = false;
				call(test_case, "class_setup");
				bool class_ready = !s_current_test_failed;
				s_current_test = null;
				if (test_case.PostClassSetupWaitSeconds > 0f)
				{
					yield return new WaitForSecondsRealtime(test_case.PostClassSetupWaitSeconds);
				}

				foreach (MethodInfo test in tests)
				{
					tests_run++;
					s_current_test = type.Name + "." + test.Name;
					s_current_test_failed = !class_ready;
					if (class_ready)
					{
						call(test_case, "setup");
						TestCasePhase phase = call(test_case, test.Name, test);
						while (phase != null)
						{
							// A phase always lets at least one frame run.
							if (phase.DelaySeconds > 0f)
							{
								yield return new WaitForSecondsRealtime(phase.DelaySeconds);
							}
							else
							{
								yield return null;
							}
							if (phase.NextPhaseMethod == null)
							{
								break;
							}
							MethodInfo next = type.GetMethod(phase.NextPhaseMethod, METHOD_FLAGS, null, Type.EmptyTypes, null);
							if (next == null)
							{
								report_failure("no phase method " + phase.NextPhaseMethod + "()");
								break;
							}
							phase = call(test_case, next.Name, next);
						}
						call(test_case, "shutdown");
					}

					if (s_current_test_failed)
					{
						failed_tests.Add(s_current_test);
					}
					Debug.Log(LOG_PREFIX + (s_current_test_failed ? "FAILED " : "passed ") + s_current_test);
					s_current_test = null;
				}

				s_current_test = type.Name + ".class_shutdown";
				s_current_test_failed = false;
				call(test_case, "class_shutdown");
				if (s_current_test_failed)
				{
					failed_tests.Add(s_current_test);
				}
				s_current_test = null;

				// The objects the class destroyed go at the end of this frame, before the next class starts.
				yield return null;
				if (test_case.PostClassShutdownWaitSeconds > 0f)
				{
					yield return new WaitForSecondsRealtime(test_case.PostClassShutdownWaitSeconds);
				}
			}

			// A failed class setup or shutdown is listed with the failures, but is no test of its own.
			int failed_test_count = failed_tests.FindAll(name => !name.EndsWith(".class_setup") && !name.EndsWith(".class_shutdown")).Count;
			string summary = LOG_PREFIX + tests_run + " tests run, " + failed_test_count + " failed";
			if (failed_tests.Count > 0)
			{
				Debug.LogError(summary + ": " + string.Join(", ", failed_tests.ToArray()));
			}
			else
			{
				Debug.Log(summary);
			}
			FailedTestCount = failed_test_count;
			IsUnitTestingActive = false;
		}

		/// <summary>
		/// The types of the assembly that could be loaded.
		/// </summary>
		private static IEnumerable<Type> get_types(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		/// <summary>
		/// Calls a hook, test or phase of the test case. What it throws is logged and fails the running test; a
		/// returned TestCasePhase is handed back.
		/// </summary>
		private static TestCasePhase call(TestCase test_case, string name, MethodInfo method = null)
		{
			try
			{
				method = method ?? test_case.GetType().GetMethod(name, METHOD_FLAGS, null, Type.EmptyTypes, null);
				return method.Invoke(test_case, null) as TestCasePhase;
			}
			catch (TargetInvocationException e)
			{
				s_current_test_failed = true;
				Debug.LogError(LOG_PREFIX + s_current_test + " threw " + e.InnerException.GetType().Name);
				Debug.LogException(e.InnerException);
				return null;
			}
		}
	}
}
