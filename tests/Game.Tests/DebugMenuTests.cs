using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The debug menu from the start: its button opens the main page, a page's entries run, its information lines
/// show, "[Go Back]" and the button again close it.
/// </summary>
public class DebugMenuTests
{
	[Fact]
	public void the_debug_button_opens_the_menu_whose_resources_page_gives_coins_and_dozer_dollars_then_goes_back_and_closes()
	{
		string data = Play.new_data();
		FreshStart.run(typeof(DebugMenuTests), nameof(open_run_and_close), data);
	}

	public static object open_run_and_close(string data)
	{
		Play.start_to_machine(data);
		DebugMenuDisplay menu = MonoBehaviourSingleton<DebugMenuDisplay>.Instance;
		GCPopupList list = menu.GetComponentInChildren<GCPopupList>();
		GameObject button = menu.transform.Find("DebugButton").gameObject;

		UICamera.Click(button);
		Assert.Contains("[Resources]", lines(list));
		// The main page's entries by their sort order: DebugSortOrder.LP_Attributes (11) before [Automation] (12).
		Assert.InRange(System.Array.IndexOf(lines(list), "[LP Attributes]"), 0, System.Array.IndexOf(lines(list), "[Automation]") - 1);
		Assert.DoesNotContain(DebugMenuDisplay.BACK_SELECTION, lines(list));

		Play.click_menu_line(list, "[Resources]");
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		int dozer_dollars = Play.amount(PlayerResourceType.PremiumCurrency);
		Play.click_menu_line(list, "+100 Coin");
		// The open page is rebuilt every second meanwhile.
		Play.frames(90);
		Play.click_menu_line(list, "+100 Coin");
		Play.click_menu_line(list, "+50 Dozer $");
		// An entry whose body is empty does nothing.
		Play.click_menu_line(list, "+1 Level");
		Assert.Equal(coins + 200, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(dozer_dollars + 50, Play.amount(PlayerResourceType.PremiumCurrency));
		Assert.Equal(1, MonoBehaviourSingleton<Progression>.Instance.CurrentLevel);

		Play.click_menu_line(list, DebugMenuDisplay.BACK_SELECTION);
		Assert.Contains("[Resources]", lines(list));
		Assert.DoesNotContain("+100 Coin", lines(list));

		// Information lines show; tapping one does nothing (the page stays).
		Play.click_menu_line(list, "[IAP]");
		Play.click_menu_line(list, lines(list).Single(l => l.StartsWith("IAPReadyForPurchase: ")));
		Play.click_menu_line(list, "[Offer Packs]");
		Assert.Single(lines(list), l => l.StartsWith("Current: "));
		Play.click_menu_line(list, DebugMenuDisplay.BACK_SELECTION);
		// [Price Point Info] lists the internal offers' price point groups; a group's page shows its rung and moves it.
		Play.click_menu_line(list, "[Price Point Info]");
		Assert.Equal(new[] { "Enabled: True", "BonusMode", "ChestPackOne", "ChestPackTwo", "OfflineRegenBoost", "PuzzleSpawn", "RarePrizeChest", DebugMenuDisplay.BACK_SELECTION }, lines(list));
		Play.click_menu_line(list, "ChestPackTwo");
		Assert.Equal("ChestPackTwo: index 1", lines(list)[0]);
		Play.click_menu_line(list, "Move Group Down");
		Assert.Equal("ChestPackTwo: index 0", lines(list)[0]);
		Play.click_menu_line(list, DebugMenuDisplay.BACK_SELECTION);
		Play.click_menu_line(list, DebugMenuDisplay.BACK_SELECTION);
		Play.click_menu_line(list, DebugMenuDisplay.BACK_SELECTION);

		UICamera.Click(button);
		Assert.False(list.isOpen);
		Play.frames(10);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	/// <summary>The lines of the open list, as its rows show them.</summary>
	private static string[] lines(GCPopupList list)
	{
		Assert.True(list.isOpen);
		return list.DropDownList.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
	}
}
