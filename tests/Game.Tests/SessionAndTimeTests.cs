/*
 * The constructor subscribes to SessionManager's static events and records each one as a short
 * string. Each test then compares that list after driving the engine's pause, resume and quit
 * messages. Dispose unsubscribes and puts the static resume flag and network reachability back to
 * their defaults, because both outlive a single test. The remaining tests check that
 * NetworkStateManager reports a lost connection once. They also check that InputManager hands a
 * touch to an input layer before the game's own listener sees it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The session events raised from the engine's application messages (SessionManager), the connection event and the
/// input layers.
/// </summary>
public class SessionAndTimeTests : EngineTestBase
{
	/// <summary>
	/// Events in the order they were raised, as name:argument strings such as "pause:True".
	/// </summary>
	private readonly List<string> m_events = new List<string>();

	public SessionAndTimeTests()
	{
		// Set in every constructor because the ad test turns it off and the flag is static.
		SessionManager.start_new_session_on_resume = true;
		SessionManager.OnApplicationPauseEvent += on_pause;
		SessionManager.OnApplicationResumeEvent += on_resume;
		SessionManager.OnNewSessionCleanUpEvent += on_clean_up;
		SessionManager.OnApplicationQuitEvent += on_quit;
	}

	public override void Dispose()
	{
		SessionManager.OnApplicationPauseEvent -= on_pause;
		SessionManager.OnApplicationResumeEvent -= on_resume;
		SessionManager.OnNewSessionCleanUpEvent -= on_clean_up;
		SessionManager.OnApplicationQuitEvent -= on_quit;
		SessionManager.start_new_session_on_resume = true;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		base.Dispose();
	}

	private void on_pause(bool new_session_next) { m_events.Add("pause:" + new_session_next); }
	private void on_resume(bool new_session) { m_events.Add("resume:" + new_session); }
	private void on_clean_up() { m_events.Add("clean-up"); }
	private void on_quit() { m_events.Add("quit"); }

	[Fact]
	public void pause_and_resume_through_the_engine_raise_the_session_events_and_count_a_new_session()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		// One frame is run so the component's start-up has happened before the session count is
		// taken.
		run_frames(1);
		int sessions = SessionManager.num_sessions_played;

		Engine.Pause(true);
		Engine.Pause(false);

		// With a new session due, the pause passes True, the clean-up runs between pause and
		// resume, and the resume passes True. The counter then goes up by exactly one.
		Assert.Equal(new[] { "pause:True", "clean-up", "resume:True" }, m_events);
		Assert.Equal(sessions + 1, SessionManager.num_sessions_played);
		Assert.Equal(0, Debug.ExceptionCount);
	}

	[Fact]
	public void coming_back_from_an_ad_continues_the_session()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		int sessions = SessionManager.num_sessions_played;

		// What the ad system does before sending the player away.
		SessionManager.start_new_session_on_resume = false;
		// With the flag off, pause and resume both pass False, no clean-up event is raised and the
		// session count stays the same.
		Engine.Pause(true);
		Engine.Pause(false);

		Assert.Equal(new[] { "pause:False", "resume:False" }, m_events);
		Assert.Equal(sessions, SessionManager.num_sessions_played);
	}

	[Fact]
	public void quitting_raises_the_quit_event_once_even_with_a_second_component_in_the_scene()
	{
		new GameObject("SessionManager").AddComponent<SessionManager>();
		// A second component in the scene must not produce a second quit event, so the expected
		// list holds exactly one entry.
		new GameObject("SessionManager (copy)").AddComponent<SessionManager>();
		run_frames(1);

		Engine.Quit();

		Assert.Equal(new[] { "quit" }, m_events);
	}

	[Fact]
	public void losing_the_connection_is_reported_once()
	{
		List<bool> changes = new List<bool>();
		Action<bool> listener = connected => changes.Add(connected);
		// Reachability starts connected, so the only change the listener can see is the drop to
		// NotReachable.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		NetworkStateManager.OnConnectedEvent += listener;
		try
		{
			run_frames(2);
			Application.internetReachability = NetworkReachability.NotReachable;
			// Several frames after the drop still give a single false, so the manager reports
			// changes rather than each frame's state.
			run_frames(3);
		}
		finally
		{
			NetworkStateManager.OnConnectedEvent -= listener;
		}

		Assert.Equal(new[] { false }, changes);
		Assert.False(NetworkStateManager.isConnected);
	}

	private sealed class BlockingLayer : IInputLayer
	{
		public int Seen;
		/// <summary>
		/// Returning false stops the touch from reaching the game's listener; Seen counts how many
		/// touches reached this layer.
		/// </summary>
		bool IInputLayer.should_continue_processing(List<TouchResult> touches) { Seen++; return false; }
	}

	[Fact]
	public void an_input_layer_that_keeps_a_touch_hides_it_from_the_game()
	{
		List<TouchPhase> game_touches = new List<TouchPhase>();
		Action<List<TouchResult>> listener = touches => game_touches.Add(touches[0].Phase);
		BlockingLayer layer = new BlockingLayer();
		InputManager.OnTouchResultEvent += listener;
		try
		{
			InputManager.input_layer += layer;
			// While the layer is added, the Began touch goes to it and not to the game. After
			// removal, the Ended touch reaches the game.
			InputManager.simulate_touch(new Vector2(10f, 10f), TouchPhase.Began);
			InputManager.input_layer -= layer;
			InputManager.simulate_touch(new Vector2(10f, 10f), TouchPhase.Ended);
		}
		finally
		{
			InputManager.OnTouchResultEvent -= listener;
			// Removing the layer again here keeps it out of the static layer list for later tests
			// if a simulated touch throws before the earlier removal.
			InputManager.input_layer -= layer;
		}

		Assert.Equal(1, layer.Seen);
		Assert.Equal(new[] { TouchPhase.Ended }, game_touches);
	}
}
