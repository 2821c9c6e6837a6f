using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// B1: game classes that compile with the engine stand-in, driven through their own code in the frame loop.
/// </summary>
public class StartupTests : EngineTestBase
{
	private static void set_field(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void game_object_pool_hands_out_clones_and_reuses_recycled_ones()
	{
		var prefab = new GameObject("Coin");
		var pool = new GameObjectPool();
		pool.initialize(0, prefab);

		GameObject first = pool.request_active_object();
		Assert.True(first.activeSelf);
		Assert.Equal("Coin(Clone)", first.name);

		pool.recycle_object(first);
		Assert.False(first.activeSelf);
		Assert.Same(first, pool.request_inactive_object());
		Assert.NotSame(first, pool.request_active_object());
	}

	[Fact]
	public void timed_callback_registry_calls_back_after_its_delay_in_frame_time()
	{
		int calls = 0;
		DefaultCallbackRegistry.Instance.register_callback("timed_test", (index, go) => calls += index);
		var holder = new GameObject("Timed");
		holder.SetActive(false);
		var timed = holder.AddComponent<TimedCallbackRegistry>();
		set_field(timed, "m_seconds_until_call", 1.0f);
		set_field(timed, "m_callback_name", "timed_test");
		set_field(timed, "m_callback_parameter", 3);
		set_field(timed, "m_use_default_registry", true);
		holder.SetActive(true);

		run_frames(55);
		Assert.Equal(0, calls);
		run_frames(10);
		Assert.Equal(3, calls);
		Assert.Equal(0, Debug.ExceptionCount);
	}
}
