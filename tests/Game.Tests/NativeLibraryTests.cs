/*
 * Saves a one-setting file encrypted with a fixed key, then checks three things: the text on disk
 * hides the setting name, a reader with the same key gets the value back, and a reader with a
 * different key fails and holds nothing.
 */
using System.IO;
using System.Text;
using RenleRia.File;
using UnityEngine;
using Xunit;

/// <summary>
/// The plug-in layer's encrypted settings files (GCJsonFile), through the native library renleria (stood in for by
/// stubs/renleria/renleria.c).
/// </summary>
public class NativeLibraryTests : EngineTestBase
{
	/// <summary>
	/// Key shared by the save and the matching load; the test relies only on it differing from the
	/// wrong key used further down.
	/// </summary>
	private const string KEY = "0123456789abcdefg4c1";

	[Fact]
	public void encrypted_settings_file_round_trips_and_is_not_plain_text_on_disk_and_does_not_load_with_another_key()
	{
		Directory.CreateDirectory(m_data_path);
		string path = Path.Combine(m_data_path, "settings.json");
		GCJsonFile file = new GCJsonFile();
		file.set_setting("best_score", "12345");
		Assert.True(file.save_file_as(path, true, KEY));

		// Reading the file back as UTF-8 text and not finding the setting name shows the content
		// is not stored as plain JSON.
		string on_disk = File.ReadAllText(path, Encoding.UTF8);
		Assert.DoesNotContain("best_score", on_disk);

		GCJsonFile read = new GCJsonFile(path, true, KEY);
		Assert.Equal("12345", read.get_setting("best_score", null));

		// A fresh instance is used, so the failed load cannot see a value already held by another
		// object.
		GCJsonFile other = new GCJsonFile();
		Assert.False(other.load_file(path, true, "another key"));
		Assert.Null(other.get_setting("best_score", null));
	}
}
