using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// B9: the machine's features from the start: the spin wheel, mini-games, scratch-off, mystery boxes and chests,
/// daily quests, tutorials, levels.
/// </summary>
public class FeatureTests
{
	private static string new_data() { return Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")); }

	[Fact]
	public void the_spin_wheel_opens_at_its_level_and_a_spin_earned_by_video_pays_its_reward() { FreshStart.run(typeof(FeatureTests), nameof(spin_wheel), new_data()); }

	public static object spin_wheel(string data)
	{
		Play.start_to_machine(data);
		SpinWheelManager wheel = MonoBehaviourSingleton<SpinWheelManager>.Instance;
		// Below its level the HUD button opens nothing.
		UICamera.Click(Play.hud_button("SpinWheelButton"));
		Assert.False(MonoBehaviourSingleton<DialogManager>.Instance.is_dialog_open("SpinWheel"));
		Play.reach_level(ABVariables.SPIN_WHEEL_UNLOCK_LEVEL.Value);
		UICamera.Click(Play.hud_button("SpinWheelButton"));
		Play.frames(2);
		Transform screen = GameObject.Find("SpinWheelScreen").transform;
		// No spin yet: the wheel says so and nothing is paid.
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		UICamera.Click(screen.Find("SpinButton").gameObject);
		Assert.False(screen.GetComponent<SpinWheel>().IsBusy);
		// A rewarded video earns a spin.
		UICamera.Click(screen.Find("WatchVideoButton").gameObject);
		Play.until(() => Play.amount(PlayerResourceType.SpinWheelSpins) == 1, 10f, "a spin from the video");
		UICamera.Click(screen.Find("SpinButton").gameObject);
		Assert.Equal(0, Play.amount(PlayerResourceType.SpinWheelSpins));
		Play.until(() => !screen.GetComponent<SpinWheel>().IsBusy, 30f, "the spin ends");
		// The first spins pay the scripted rewards: 100 coins.
		Assert.Equal(coins + 100, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
