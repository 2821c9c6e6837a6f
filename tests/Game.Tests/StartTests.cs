using UnityEngine;
using Xunit;

/// <summary>
/// The start, from Loading to a loaded machine, for a new player and for a returning one on the same data.
/// </summary>
public class StartTests
{
	[Fact]
	public void a_new_player_reaches_the_machine_and_a_returning_player_reads_back_what_the_pause_saved()
	{
		string data = Play.new_data();
		Assert.Equal(40 + 7, (int)FreshStart.run(typeof(StartTests), nameof(new_player), data));
		Assert.Equal(40 + 7, (int)FreshStart.run(typeof(StartTests), nameof(returning_player), data));
	}

	public static object new_player(string data)
	{
		Play.start_to_machine(data);
		Assert.True(StateScript.IsNewPlayer);
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		Assert.NotNull(MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop);
		// The A/B starting amounts of the currencies.
		Assert.Equal(40, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(5, Play.amount(PlayerResourceType.PremiumCurrency));
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 7, PlayerResourceChangeType.Debug);
		// Two minutes of play: the idle interstitial's turn and the timed saves.
		Play.frames(120 * 60);
		// The device pauses the game (the player leaves it); the game is then ended without a quit.
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return Play.amount(PlayerResourceType.PrimaryCurrency);
	}

	public static object returning_player(string data)
	{
		Play.start(data);
		// A returning player sees the welcome-back dialog, whose display starts the deferred initializations.
		Play.until(() => DialogWelcomeBack.IsDisplayed, 30f, "welcome back shown");
		Play.until_initialized(30f);
		Assert.False(StateScript.IsNewPlayer);
		Assert.Equal("RedBrick", MachineProxy.CurrentMachineIdentifier);
		Assert.NotNull(MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDTop);
		// The player leaves and comes back: a new session.
		Engine.Pause(true);
		Play.frames(10);
		Engine.Pause(false);
		Play.frames(60);
		Assert.Equal(0, Debug.ExceptionCount);
		return Play.amount(PlayerResourceType.PrimaryCurrency);
	}
}
