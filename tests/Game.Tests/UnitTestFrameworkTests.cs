using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game unit-test framework (UnitTestManager, TestCase, TestCasePhase, UnitTest.Assert, UnitTestRunner) and
/// the debug menu framework (DebugMenuDisplay, DebugMenuFunction, the [DebugMenuMainFunction] attributes).
/// </summary>
public class UnitTestFrameworkTests : EngineTestBase
{
	private readonly List<string> m_log = new List<string>();

	public UnitTestFrameworkTests()
	{
		Application.logMessageReceived += on_log;
		UnitTestProbe.s_calls.Clear();
	}

	public override void Dispose()
	{
		Application.logMessageReceived -= on_log;
		base.Dispose();
	}

	private void on_log(string message, string stack, LogType type) { m_log.Add(message); }

	[Fact]
	public void manager_runs_hooks_tests_and_phases_in_order_and_reports_the_failing_assert()
	{
		UnitTest.UnitTestManager.execute_unit_tests("UnitTestProbe", null);
		Assert.True(UnitTest.UnitTestManager.IsUnitTestingActive);

		// The phase waits half a second (30 frames of 1/60 s): 25 frames are not enough.
		run_frames(25);
		Assert.True(UnitTest.UnitTestManager.IsUnitTestingActive);
		run_frames(15);
		Assert.False(UnitTest.UnitTestManager.IsUnitTestingActive);

		Assert.Equal(new[] { "class_setup", "setup", "failing_test", "shutdown", "setup", "phased_test", "phase_two",
			"shutdown", "class_shutdown" }, UnitTestProbe.s_calls);
		Assert.Contains(m_log, l => l.Contains("assert failed in UnitTestProbe.failing_test") && l.Contains("expected 2 (Int32) but got 3"));
		Assert.Contains("UnitTest: FAILED UnitTestProbe.failing_test", m_log);
		Assert.Contains("UnitTest: passed UnitTestProbe.phased_test", m_log);
		Assert.Contains(m_log, l => l.StartsWith("UnitTest: 2 tests run, 1 failed"));
	}

	/// <summary>
	/// The debug menu's object as the Main scene holds it: the menu with its popup list and paging buttons.
	/// </summary>
	private static void make_debug_menu()
	{
		using System.Text.Json.JsonDocument data = System.Text.Json.JsonDocument.Parse("{\"children\": [{\"name\": \"DebugMenuDisplay\", "
			+ "\"scripts\": {\"DebugMenuDisplay\": {\"m_popup_list\": \"DebugMenuDisplay/PopupList\", \"m_button_up\": \"DebugMenuDisplay/ButtonUp\", "
			+ "\"m_button_down\": \"DebugMenuDisplay/ButtonDown\"}}, \"children\": [{\"name\": \"PopupList\", \"scripts\": {\"GCPopupList\": {}}}, "
			+ "{\"name\": \"ButtonUp\"}, {\"name\": \"ButtonDown\"}]}]}");
		SceneData.Apply(new GameObject("Main"), data.RootElement);
	}

	[Fact]
	public void debug_menu_entry_with_a_requirement_is_shown_only_while_the_state_meets_it()
	{
		make_debug_menu();
		DebugMenuDisplay.Instance.add_current_state("Machine", "Casino");
		DebugMenuFunction page = new DebugMenuFunction(() => { }, -1f, "requirement_page");
		page.insert("always");
		page.insert("[Jackpot Plaque]", () => { }, -1, new List<string> { "Machine,Jackpot" });
		page.insert("first", () => { }, 0);
		GCPopupList list = DebugMenuDisplay.Instance.GetComponentInChildren<GCPopupList>(true);
		DebugMenuDisplay.Instance.open_sub_menu(page);
		Assert.Equal(new[] { "first", "always" }, list.items.GetRange(0, 2));
		Assert.DoesNotContain("[Jackpot Plaque]", list.items);

		// The page's rebuild (its builder opens it anew) shows what the new state allows.
		DebugMenuDisplay.Instance.add_current_state("Machine", "Jackpot");
		DebugMenuDisplay.Instance.open_sub_menu(page);
		Assert.Contains("[Jackpot Plaque]", list.items);
	}
}

/// <summary>
/// A game test class as the game writes them: one test with a failing assert, one that goes on in a phase.
/// </summary>
public class UnitTestProbe : UnitTest.TestCase
{
	public static readonly List<string> s_calls = new List<string>();

	public override void class_setup() { s_calls.Add("class_setup"); }
	public override void class_shutdown() { s_calls.Add("class_shutdown"); }
	public override void setup() { s_calls.Add("setup"); }
	public override void shutdown() { s_calls.Add("shutdown"); }

	[UnitTest.UnitTestMethod]
	public void failing_test()
	{
		s_calls.Add("failing_test");
		UnitTest.Assert.isEqual(2, 3);
		UnitTest.Assert.isEqual(2, 2L);
	}

	[UnitTest.UnitTestMethod]
	public UnitTest.TestCasePhase phased_test()
	{
		s_calls.Add("phased_test");
		return new UnitTest.TestCasePhase("phase_two", 0.5f);
	}

	public UnitTest.TestCasePhase phase_two()
	{
		s_calls.Add("phase_two");
		UnitTest.Assert.isNull(null);
		return null;
	}
}
