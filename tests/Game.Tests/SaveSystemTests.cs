using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The save system: saves that outlive the program, wiping, the unforced save, cloud data checks and
/// the move of legacy PlayerPrefs values.
/// </summary>
public class SaveSystemTests : EngineTestBase
{
	private const string CONTAINER = "CoinDozerSave";

	/// <summary>
	/// A fresh copy of the game and the engine stand-in, as a new start of the program gives: every
	/// static starts over and only files carry over.
	/// </summary>
	private sealed class NewProcess : AssemblyLoadContext
	{
		public NewProcess() : base("new process", isCollectible: true) { }

		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name != "Game" && name.Name != "Stubs")
			{
				return null;
			}
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	/// <summary>
	/// Calls a static method of the game in a new process that uses this test's data folder.
	/// </summary>
	private object call_in_new_process(string type_name, string method_name, Type[] parameter_types, params object[] args)
	{
		NewProcess process = new NewProcess();
		try
		{
			Assembly stubs = process.LoadFromAssemblyName(new AssemblyName("Stubs"));
			Assembly game = process.LoadFromAssemblyName(new AssemblyName("Game"));
			Assert.NotSame(typeof(SaveSystem).Assembly, game);
			stubs.GetType("UnityEngine.Debug").GetProperty("WriteToConsole")?.SetValue(null, false);
			stubs.GetType("UnityEngine.Application").GetProperty("persistentDataPath").SetValue(null, m_data_path);
			return game.GetType(type_name).GetMethod(method_name, parameter_types).Invoke(null, args);
		}
		finally
		{
			process.Unload();
		}
	}

	[Fact]
	public void saved_value_is_there_after_a_restart()
	{
		SaveSystem.set_int("Test.Coins", 1234);
		Assert.NotNull(SaveSystem.save_game_state(CONTAINER, true));
		SaveSystem.set_int("Test.Unsaved", 5);

		Type[] get_int = { typeof(string), typeof(int) };
		Assert.Equal(1234, call_in_new_process("SaveSystem", "get_int", get_int, "Test.Coins", 0));
		Assert.Equal(-1, call_in_new_process("SaveSystem", "get_int", get_int, "Test.Unsaved", -1));
	}

	[Fact]
	public void delete_all_empties_the_container()
	{
		SaveSystem.set_string("Test.Name", "dozer");
		SaveSystem.save_game_state(CONTAINER, true);

		SaveSystem.delete_all(CONTAINER);

		Assert.False(SaveSystem.has_key("Test.Name"));
		Assert.False(File.Exists(SaveStateExporter.get_save_file_path(CONTAINER)));
		SaveSystem.load_game_state();
		Assert.Equal("none", SaveSystem.get_string("Test.Name", "none"));
	}

	[Fact]
	public void unforced_save_writes_only_after_a_change()
	{
		SaveSystem.set_double("Test.PlayTime", 12.5);
		Assert.NotNull(SaveSystem.save_game_state(CONTAINER, false));

		SaveSystem.set_double("Test.PlayTime", 12.5);
		Assert.Null(SaveSystem.save_game_state(CONTAINER, false));
		Assert.NotNull(SaveSystem.save_game_state(CONTAINER, true));
	}

	[Fact]
	public void saved_bytes_load_as_cloud_data_and_other_bytes_do_not()
	{
		SaveSystem.set_int("Test.Xp", 40);
		SaveSystem.set_float("Test.Version", 2.5f);
		SaveSystem.set_double("TimeManager::PlayTimeSeconds", 99.0);
		SaveSystem.set_string("Test.Text", "a \"quoted\" é");
		byte[] data = SaveSystem.save_game_state(CONTAINER, true);

		Dictionary<string, int> ints;
		Dictionary<string, float> floats;
		Dictionary<string, double> doubles;
		Dictionary<string, string> strings;
		Assert.True(SaveStateExporter.load_game_state_from_data(data, out ints, out floats, out doubles, out strings));
		Assert.Equal(40, ints["Test.Xp"]);
		Assert.Equal(2.5f, floats["Test.Version"]);
		Assert.Equal(99.0, doubles["TimeManager::PlayTimeSeconds"]);
		Assert.Equal("a \"quoted\" é", strings["Test.Text"]);

		Assert.False(SaveStateExporter.load_game_state_from_data(Encoding.UTF8.GetBytes("{\"int\":{\"Test.Xp\":\"forty\"}}"), out ints, out floats, out doubles, out strings));
		Assert.Null(ints);
		Assert.False(SaveStateExporter.load_game_state_from_data(new byte[0], out ints, out floats, out doubles, out strings));
	}

	/// <summary>
	/// Calls SaveSystemHelper.get_int. It goes through reflection so that this file still compiles
	/// while SaveSystemHelper is left out of the build (it lacks DeviceUtilities); until it is in, the
	/// test fails here.
	/// </summary>
	private static int save_system_helper_get_int(string key, int default_value)
	{
		Type helper = typeof(SaveSystem).Assembly.GetType("SaveSystemHelper");
		Assert.True(helper != null, "SaveSystemHelper is not in the build (see Game.csproj)");
		return (int)helper.GetMethod("get_int", new[] { typeof(string), typeof(int) }).Invoke(null, new object[] { key, default_value });
	}

	[Fact]
	public void legacy_player_pref_moves_into_the_save_system()
	{
		PlayerPrefs.SetInt("Test.LegacyLevel", 7);

		Assert.Equal(7, save_system_helper_get_int("Test.LegacyLevel", 0));

		Assert.False(PlayerPrefs.HasKey("Test.LegacyLevel"));
		Assert.Equal(7, SaveSystem.get_int("Test.LegacyLevel", 0));
	}
}
