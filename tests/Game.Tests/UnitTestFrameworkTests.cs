using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug menu framework (DebugMenuDisplay, DebugMenuFunction): an entry's requirement on the game's state (the
/// in-game unit-test framework runs from its start in InGameUnitTestRunTests).
/// </summary>
public class UnitTestFrameworkTests : EngineTestBase
{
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
