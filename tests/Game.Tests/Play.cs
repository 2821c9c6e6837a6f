using System;
using UnityEngine;
using Xunit;

/// <summary>
/// What a test body does in a fresh start (FreshStart): the start as the player runs it (Loading, the terms prompt
/// answered, Main, the machine), then the frame loop until the game reaches a state.
/// </summary>
public static class Play
{
	/// <summary>The start, with the player's data in the folder given.</summary>
	public static void start(string data_path)
	{
		Debug.WriteToConsole = false;
		Application.persistentDataPath = data_path;
		Program.start("Loading", true);
	}

	/// <summary>Runs frames until the condition holds; fails after the given seconds of game time.</summary>
	public static void until(Func<bool> condition, float seconds, string what)
	{
		float end = Time.unscaledTime + seconds;
		while (!condition())
		{
			Assert.True(Time.unscaledTime < end, "not reached in " + seconds + " s: " + what);
			Engine.RunFrame();
		}
	}

	public static void frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.RunFrame();
	}

	/// <summary>The start up to a loaded machine with every deferred initialization done.</summary>
	public static void start_to_machine(string data_path)
	{
		start(data_path);
		until(() => MonoBehaviourSingleton<Main>.Instance != null && MonoBehaviourSingleton<Main>.Instance.IsDoneInitializing, 60f, "Main done initializing");
	}

	public static int amount(PlayerResourceType type)
	{
		return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(type);
	}
}
