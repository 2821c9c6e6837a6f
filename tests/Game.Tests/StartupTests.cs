/*
 * Runs game classes through the frame loop of the engine test base. It covers the first jobs of
 * Main.init, the object pool, and a timed callback whose private fields are set by reflection. A
 * second class checks that CallbackRegistry.call_any climbs the parent chain from a button until a
 * registry holds the callback name, and returns false when none does.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Game classes that compile with the engine stand-in, driven through their own code in the frame loop.
/// </summary>
public class StartupTests : EngineTestBase
{
	/// <summary>
	/// Writes a private instance field by reflection, the way serialized scene data would set it.
	/// If the name matches no field on the runtime type, GetField returns null and the SetValue
	/// call throws.
	/// </summary>
	private static void set_field(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	[Fact]
	public void main_init_first_jobs_load_their_settings_assets_and_count_game_time()
	{
		// Main.init: UIOverrideManager.Instance.init(), then GameTimeTracking.init(), from Resources assets.
		UIOverrideManager.Instance.init();
		UIOverrideManager.Instance.set_color("Main", "Title", Color.red);
		Assert.NotNull(UIOverrideManager.Instance.get_named_value("Main", UIOverrideManager.UIOverrideType.Color, "Title"));

		GameTimeTracking.init();
		float before = GameTimeTracking.TotalSecondsInGame;
		run_frames(60);
		// At 60 frames the tracked time should grow by about one second; the 0.9–1.1 range allows
		// for frame rounding.
		Assert.InRange(GameTimeTracking.TotalSecondsInGame - before, 0.9f, 1.1f);
		Assert.Equal(0, Debug.ExceptionCount);
	}

	[Fact]
	public void game_object_pool_hands_out_clones_and_reuses_recycled_ones()
	{
		var prefab = new GameObject("Coin");
		var pool = new GameObjectPool();
		// Starting with zero objects means the first active request has to clone the prefab, which
		// gives the engine's "(Clone)" suffix.
		pool.initialize(0, prefab);

		GameObject first = pool.request_active_object();
		Assert.True(first.activeSelf);
		Assert.Equal("Coin(Clone)", first.name);

		pool.recycle_object(first);
		Assert.False(first.activeSelf);
		Assert.Same(first, pool.request_inactive_object());
		// The recycled object has just been handed out by the inactive request, so this active
		// request must create a new clone.
		Assert.NotSame(first, pool.request_active_object());
	}

	[Fact]
	public void timed_callback_registry_calls_back_after_its_delay_in_frame_time()
	{
		int calls = 0;
		DefaultCallbackRegistry.Instance.register_callback("timed_test", (index, go) => calls += index);
		var holder = new GameObject("Timed");
		// The holder stays inactive while the private fields are written, so the component does
		// not start with its default values.
		holder.SetActive(false);
		var timed = holder.AddComponent<TimedCallbackRegistry>();
		set_field(timed, "m_seconds_until_call", 1.0f);
		set_field(timed, "m_callback_name", "timed_test");
		set_field(timed, "m_callback_parameter", 3);
		set_field(timed, "m_use_default_registry", true);
		holder.SetActive(true);

		// At 60 frames per second, 55 frames are about 0.92 s, still short of the 1 s delay. Ten
		// more frames (about 1.08 s) pass it, and the callback has then run once with parameter 3.
		run_frames(55);
		Assert.Equal(0, calls);
		run_frames(10);
		Assert.Equal(3, calls);
		Assert.Equal(0, Debug.ExceptionCount);
	}
}

/// <summary>
/// A registry component as the scene would hold one (the game's are dialogs and HUDs).
/// </summary>
public class TestCallbackRegistryComponent : MonoBehaviour, ICallbackRegistry
{
	/// <summary>
	/// The wrapped registry that does the work; the component only forwards to it so that it can
	/// sit on a GameObject in the hierarchy.
	/// </summary>
	public readonly CallbackRegistry m_registry = new CallbackRegistry();
	public void register_callback(string name, CallbackRegistryDelegate callback) { m_registry.register_callback(name, callback); }
	public bool call(string name, int index, GameObject game_object) { return m_registry.call(name, index, game_object); }
	public System.Collections.Generic.IEnumerable<string> get_callbacks() { return m_registry.get_callbacks(); }
}

public class CallbackRegistryTests : EngineTestBase
{
	[Fact]
	public void call_any_walks_out_to_the_next_registry_up_the_tree()
	{
		var outer = new GameObject("Outer").AddComponent<TestCallbackRegistryComponent>();
		var inner = new GameObject("Inner").AddComponent<TestCallbackRegistryComponent>();
		inner.transform.parent = outer.transform;
		var button = new GameObject("Button");
		button.transform.parent = inner.transform;
		int called = 0;
		// Only the outer registry knows this name, so the inner registry must pass the call up one
		// more level before it is handled.
		outer.register_callback("outer_only", (index, go) => called = index);

		Assert.True(CallbackRegistry.call_any("outer_only", 7, button, button));
		Assert.Equal(7, called);
		Assert.False(CallbackRegistry.call_any("nobody", 1, button, button));
	}
}
