using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// Checks a winner's name and email against what the server has verified before. The server answers with the
	/// hashes of the emails and the names it knows for the player, each with whether it is verified, and whether the
	/// player's winnings this year need tax information; the typed email and name are verified when they match a
	/// verified one.
	/// </summary>
	public static class VerifyPersonalInfo
	{
		/// <summary>
		/// The outcome of a check.
		/// </summary>
		public struct VerifyResults
		{
			/// <summary>
			/// The email is one the server has verified.
			/// </summary>
			public bool EmailVerified { get; private set; }

			/// <summary>
			/// The full name is one the server has verified.
			/// </summary>
			public bool FullNameVerified { get; private set; }

			/// <summary>
			/// The player's winnings are over the limit above which a tax form (W-9) is needed.
			/// </summary>
			public bool NeedTaxInfo { get; private set; }

			/// <summary>
			/// The outcome with the given flags.
			/// </summary>
			public VerifyResults(bool email_verified, bool full_name_verified, bool need_tax_info) : this()
			{
				EmailVerified = email_verified;
				FullNameVerified = full_name_verified;
				NeedTaxInfo = need_tax_info;
			}
		}

		/// <summary>
		/// Checks the typed email and name against the server's answer ("emails": email hash to verified flag,
		/// "names": name to verified flag, "need_tax_info"). A key of the answer that is listed in key_substitutes or
		/// name_substitutes (placeholder, value) stands for that value: the unit-test answers name their email and
		/// name that way.
		/// </summary>
		public static VerifyResults read_results(IDictionary<string, object> data, string email, string full_name,
			List<KeyValuePair<string, string>> key_substitutes, List<KeyValuePair<string, string>> name_substitutes)
		{
			bool email_verified = is_verified(SweepstakesJson.get_map(data, "emails"), hash_email(email), key_substitutes, hash_email, x => x.ToLowerInvariant());
			bool name_verified = is_verified(SweepstakesJson.get_map(data, "names"), normalize_name(full_name), name_substitutes, normalize_name, normalize_name);
			return new VerifyResults(email_verified, name_verified, SweepstakesJson.get_bool(data, "need_tax_info"));
		}

		/// <summary>
		/// The hex SHA-256 of the trimmed, lower-case email, as the server keys emails.
		/// </summary>
		public static string hash_email(string email)
		{
			string normalized = (email ?? string.Empty).Trim().ToLowerInvariant();
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(normalized));
				StringBuilder hex = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
				{
					hex.Append(b.ToString("x2"));
				}
				return hex.ToString();
			}
		}

		/// <summary>
		/// A name as compared: trimmed, single spaces, lower case.
		/// </summary>
		private static string normalize_name(string full_name)
		{
			string[] words = (full_name ?? string.Empty).Trim().ToLowerInvariant().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			return string.Join(" ", words);
		}

		/// <summary>
		/// Whether the map holds the key with a true flag. A map key that is a placeholder of a substitute is read as
		/// that substitute's value made into a key (read_substitute); any other map key is read through read_stored.
		/// </summary>
		private static bool is_verified(Dictionary<string, object> flags, string key, List<KeyValuePair<string, string>> substitutes,
			Func<string, string> read_substitute, Func<string, string> read_stored)
		{
			if (flags == null || string.IsNullOrEmpty(key))
			{
				return false;
			}
			foreach (KeyValuePair<string, object> flag in flags)
			{
				string stored = null;
				if (substitutes != null)
				{
					foreach (KeyValuePair<string, string> substitute in substitutes)
					{
						if (substitute.Key == flag.Key)
						{
							stored = read_substitute(substitute.Value);
							break;
						}
					}
				}
				if (stored == null)
				{
					stored = read_stored(flag.Key);
				}
				if (stored == key && SweepstakesJson.get_bool(flags, flag.Key))
				{
					return true;
				}
			}
			return false;
		}
	}
}
