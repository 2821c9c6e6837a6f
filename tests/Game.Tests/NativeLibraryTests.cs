using System.IO;
using System.Text;
using RenleRia;
using RenleRia.File;
using UnityEngine;
using Xunit;

/// <summary>
/// The native library renleria (stood in for by stubs/renleria/renleria.c) through the plug-in layer's own Crypto and
/// its encrypted settings files (GCJsonFile).
/// </summary>
public class NativeLibraryTests : EngineTestBase
{
	private const string KEY = "0123456789abcdefg4c1";

	[Fact]
	public void crypto_md5_gives_the_known_digest_and_the_salted_hash_checks_as_the_reply_check_does()
	{
		Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", Crypto.gc_md5("The quick brown fox jumps over the lazy dog"));

		// GCBaseApiRequestAction signs with a fresh salt and checks a reply by hashing again with the received hash
		// as the key; the items come from a Hashtable, so their order must not matter.
		string hash = Crypto.gc_hash_crypt(Crypto.generate_crypt_salt(), new[] { "nonce", "42" });
		Assert.Equal(hash, Crypto.gc_hash_crypt(hash, new[] { "42", "nonce" }));
		Assert.NotEqual(hash, Crypto.gc_hash_crypt(hash, new[] { "43", "nonce" }));
	}

	[Fact]
	public void encrypted_settings_file_round_trips_and_is_not_plain_text_on_disk()
	{
		Directory.CreateDirectory(m_data_path);
		string path = Path.Combine(m_data_path, "settings.json");
		GCJsonFile file = new GCJsonFile();
		file.set_setting("best_score", "12345");
		Assert.True(file.save_file_as(path, true, KEY));

		string on_disk = File.ReadAllText(path, Encoding.UTF8);
		Assert.DoesNotContain("best_score", on_disk);

		GCJsonFile read = new GCJsonFile(path, true, KEY);
		Assert.Equal("12345", read.get_setting("best_score", null));
	}

	[Fact]
	public void encrypted_settings_file_does_not_load_with_another_key()
	{
		Directory.CreateDirectory(m_data_path);
		string path = Path.Combine(m_data_path, "settings.json");
		GCJsonFile file = new GCJsonFile();
		file.set_setting("best_score", "12345");
		Assert.True(file.save_file_as(path, true, KEY));

		GCJsonFile other = new GCJsonFile();
		Assert.False(other.load_file(path, true, "another key"));
		Assert.Null(other.get_setting("best_score", null));
	}
}
