using System;
using UnityEngine;

namespace CyleBex.NativeUtilities
{
	/// <summary>
	/// The GDPR consent: the player's answer to the terms-of-service prompt. Once accepted, the answer is saved and
	/// every later listener hears "accepted" as soon as it subscribes, so the prompt is shown only until the player
	/// accepts. The prompt itself is the native plug-in's, which is not part of this build: until the answer is
	/// reported through on_gdpr_prompt_result, listeners wait.
	/// </summary>
	public static class TermsOfServiceManager
	{
		private const string GDPR_PERMISSION_SAVE_KEY = "TermsOfServiceManager::GDPRPermissionObtained";

		private static Action<bool> s_on_gdpr_permission_obtained = null;

		/// <summary>
		/// Raised with the player's answer (true: accepted). A listener added after the player accepted is called at
		/// once with true.
		/// </summary>
		public static event Action<bool> OnGDPRPermissionObtained
		{
			add
			{
				s_on_gdpr_permission_obtained += value;
				if (IsGDPRPermissionObtained && value != null)
				{
					value(true);
				}
			}
			remove
			{
				s_on_gdpr_permission_obtained -= value;
			}
		}

		/// <summary>
		/// True once the player has accepted (saved across launches).
		/// </summary>
		public static bool IsGDPRPermissionObtained
		{
			get { return PlayerPrefs.GetInt(GDPR_PERMISSION_SAVE_KEY, 0) == 1; }
		}

		/// <summary>
		/// The prompt's report of the player's answer: an acceptance is saved; the listeners hear the answer.
		/// </summary>
		public static void on_gdpr_prompt_result(bool is_accepted)
		{
			if (is_accepted)
			{
				PlayerPrefs.SetInt(GDPR_PERMISSION_SAVE_KEY, 1);
				PlayerPrefs.Save();
			}
			if (s_on_gdpr_permission_obtained != null)
			{
				s_on_gdpr_permission_obtained(is_accepted);
			}
		}
	}
}
