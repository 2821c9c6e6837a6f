using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// B8: play on a machine from the start: drop coins with the drop button, collect and gutter them.
/// </summary>
public class MachineTests
{
	private static string new_data() { return Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")); }

	private static GameObject drop_button() { return MachineProxy.CurrentMachine.GetComponentInChildren<CoinDropButton>().gameObject; }

	private static Coin[] coins_on_field()
	{
		return MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.OfType<Coin>().Where(c => c.SpawnType == Coin.CoinSpawnType.Normal && c.GroupId == "Basic").ToArray();
	}

	[Fact]
	public void each_tap_on_the_drop_button_spends_a_coin_and_drops_one() { FreshStart.run(typeof(MachineTests), nameof(drop_coins), new_data()); }

	public static object drop_coins(string data)
	{
		Play.start_to_machine(data);
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		Play.touch(drop_button(), -0.3f);
		Play.touch(drop_button(), 0.3f);
		Assert.Equal(coins - 2, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.Equal(on_field + 2, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void with_no_coins_left_a_tap_drops_nothing_and_shows_out_of_coins() { FreshStart.run(typeof(MachineTests), nameof(out_of_coins), new_data()); }

	public static object out_of_coins(string data)
	{
		Play.start_to_machine(data);
		PlayerResourceManager resources = MonoBehaviourSingleton<PlayerResourceManager>.Instance;
		resources.remove_amount(PlayerResourceType.PrimaryCurrency, resources.get_amount(PlayerResourceType.PrimaryCurrency), PlayerResourceChangeType.Debug);
		int on_field = MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count;
		Play.touch(drop_button());
		Assert.Equal(on_field, MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField.Count);
		Assert.True(CoinDropSystem.OutOfCoinsEffectActive);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void a_coin_in_the_pit_is_credited_and_one_in_the_gutter_is_lost() { FreshStart.run(typeof(MachineTests), nameof(collect_and_gutter), new_data()); }

	public static object collect_and_gutter(string data)
	{
		Play.start_to_machine(data);
		Play.touch(drop_button(), -0.3f);
		Play.touch(drop_button(), 0.3f);
		Coin[] dropped = coins_on_field();
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorCollection>(), dropped[0]);
		Play.enter_trigger(MachineProxy.CurrentMachine.GetComponentInChildren<DetectorGutter>(), dropped[1]);
		Play.frames(2);
		Assert.Equal(coins + Coin.BasicCoinValue, Play.amount(PlayerResourceType.PrimaryCurrency));
		Assert.DoesNotContain(dropped[0], MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField);
		Assert.DoesNotContain(dropped[1], MonoBehaviourSingleton<ItemStorage>.Instance.CollectablesOnField);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}
}
