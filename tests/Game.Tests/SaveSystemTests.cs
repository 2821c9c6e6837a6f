/*
 * Each test drives the static SaveSystem key-value store against one save container. It checks the
 * outcome through SaveStateExporter, the store's own getters or PlayerPrefs. The store is shared
 * state, so each test writes keys of its own and compares only against them.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The save system: wiping, the unforced save, cloud data checks and the move of legacy PlayerPrefs values (a save
/// read back at the next start is played in StartTests).
/// </summary>
public class SaveSystemTests : EngineTestBase
{
	/// <summary>
	/// Name of the save container that every test saves to, wipes and reads back.
	/// </summary>
	private const string CONTAINER = "CoinDozerSave";

	[Fact]
	public void delete_all_empties_the_container()
	{
		SaveSystem.set_string("Test.Name", "dozer");
		SaveSystem.save_game_state(CONTAINER, true);

		// The forced save just above puts a file on disk first. The checks below therefore show
		// that the wipe removes both the in-memory key and that file.
		SaveSystem.delete_all(CONTAINER);

		Assert.False(SaveSystem.has_key("Test.Name"));
		Assert.False(File.Exists(SaveStateExporter.get_save_file_path(CONTAINER)));
		// Reloading after the wipe must not bring the key back, so the getter returns its default
		// "none".
		SaveSystem.load_game_state();
		Assert.Equal("none", SaveSystem.get_string("Test.Name", "none"));
	}

	[Fact]
	public void unforced_save_writes_only_after_a_change()
	{
		SaveSystem.set_double("Test.PlayTime", 12.5);
		Assert.NotNull(SaveSystem.save_game_state(CONTAINER, false));

		// Setting the same value again is no change, so the unforced save returns null while the
		// forced one still returns bytes.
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

		// A string where an int is expected makes the whole parse fail, and the out tables come
		// back null rather than partly filled.
		Assert.False(SaveStateExporter.load_game_state_from_data(Encoding.UTF8.GetBytes("{\"int\":{\"Test.Xp\":\"forty\"}}"), out ints, out floats, out doubles, out strings));
		Assert.Null(ints);
		Assert.False(SaveStateExporter.load_game_state_from_data(new byte[0], out ints, out floats, out doubles, out strings));
	}

	[Fact]
	public void legacy_player_pref_moves_into_the_save_system()
	{
		// The value is written only to PlayerPrefs, as an older build would have left it.
		PlayerPrefs.SetInt("Test.LegacyLevel", 7);

		// Reading through the helper moves the value: afterwards the PlayerPrefs key is gone and
		// SaveSystem holds 7.
		Assert.Equal(7, SaveSystemHelper.get_int("Test.LegacyLevel", 0));

		Assert.False(PlayerPrefs.HasKey("Test.LegacyLevel"));
		Assert.Equal(7, SaveSystem.get_int("Test.LegacyLevel", 0));
	}
}
