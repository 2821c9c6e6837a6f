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

	[Fact]
	public void a_new_player_sees_the_first_tutorial_once() 
	{
		string data = new_data();
		FreshStart.run(typeof(FeatureTests), nameof(first_tutorial), data);
		FreshStart.run(typeof(FeatureTests), nameof(no_first_tutorial), data);
	}

	public static object first_tutorial(string data)
	{
		Play.start(data);
		Play.until(() => MonoBehaviourSingleton<TutorialManager>.Instance != null && MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing, 30f, "the first tutorial shown");
		TutorialManager tutorials = MonoBehaviourSingleton<TutorialManager>.Instance;
		// The prompt pauses the game until the player closes it.
		Assert.Equal(0f, Time.timeScale);
		Play.close_tutorial();
		Assert.False(tutorials.IsTutorialShowing);
		Assert.Equal(1f, Time.timeScale);
		Engine.Quit();
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	public static object no_first_tutorial(string data)
	{
		Play.start(data);
		Play.until(() => MonoBehaviourSingleton<Main>.Instance != null && MonoBehaviourSingleton<Main>.Instance.IsDoneInitializing, 60f, "Main done initializing");
		Play.frames(120);
		Assert.False(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void the_first_special_coins_are_the_scripted_ones() { FreshStart.run(typeof(FeatureTests), nameof(ftue_spawns), new_data()); }

	public static object ftue_spawns(string data)
	{
		Play.start_to_machine(data);
		ItemStorage storage = MonoBehaviourSingleton<ItemStorage>.Instance;
		Component pit = MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>();
		// The player pushes coins into the pit, six at once, then three: a multi-coin bonus that spawns a special coin.
		foreach (int count in new[] { 6, 3 })
		{
			foreach (Coin coin in System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(System.Linq.Enumerable.OfType<Coin>(storage.CollectablesOnField), count))) Play.enter_trigger(pit, coin);
			Play.frames(90);
		}
		Assert.Contains(storage.CollectablesOnField, item => item.GroupId == "Red" && ((Coin)item).SpawnType == Coin.CoinSpawnType.FTUE);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
