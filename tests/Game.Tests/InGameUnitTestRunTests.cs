using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game unit tests from their start (the test scene and its UnitTestRunner): each test class runs in the
/// test scene loaded anew, with the scene's machine and test resource, and the run quits at the end.
/// </summary>
public class InGameUnitTestRunTests
{
	[Fact]
	public void the_test_scene_runs_the_game_tests_that_need_its_machine_progression_and_test_resource_and_quits()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(InGameUnitTestRunTests), nameof(run_the_tests), data);
	}

	public static object run_the_tests(string data)
	{
		var log = new List<string>();
		Application.logMessageReceived += (message, stack, type) => log.Add(message);
		Debug.WriteToConsole = false;
		Application.persistentDataPath = data;
		Program.start("UnitTests", false);
		Play.until(() => Engine.QuitRequested, 120f, "the test run quits");

		// The machine (ItemStorage), a Progression of its own per class (prize lines, offerwalls), the test resource
		// (tutorial prompt), the feedback defaults; the crafting event's unlock and phases over the real seconds its dates
		// move by (the event's A/B defaults, its bundle definition, the managers its phases reach), feedback's availability.
		foreach (string test in new[] { "ItemStorageUnitTests.test_adding_and_removing_items", "CollectionRefactorUnitTests.prize_unlock",
			"OfferwallManagerUnitTests.test_initialize_and_call_show_offerwall", "TutorialManagerUnitTests.test_show_and_dismiss_tutorial",
			"TutorialManagerUnitTests.test_show_and_back_out_of_tutorial", "UserFeedback_UnitTest.test_get_target_email_address",
			"CraftingEventUnitTests.initialize", "CraftingEventUnitTests.test_phase_change", "CollectionRefactorUnitTests.alter_prize_counts",
			"UserFeedback_UnitTest.test_is_available" })
			Assert.Contains("UnitTest: passed " + test, log);
		Assert.DoesNotContain(log, line => line.Contains("already exists"));
		List<string> failed = log.FindAll(line => line.StartsWith("UnitTest: FAILED "));
		Assert.Equal(failed.Count, UnitTest.UnitTestManager.FailedTestCount);
		return string.Join(" ", failed.ConvertAll(line => line.Substring("UnitTest: FAILED ".Length)));
	}
}
