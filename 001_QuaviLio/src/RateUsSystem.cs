/*
 * Shows the rate-us dialog when the plus-one regen popup completes, unless tutorials block
 * redirects, the player already rated, the network is down, or the system is disabled. Rating
 * saves a flag so later sessions stop asking and opens the platform's store page. init must run to
 * load the flag and subscribe.
 */
using UnityEngine;
using System;

public class RateUsSystem : MonoBehaviourSingleton<RateUsSystem>
{
	const string SHOULD_ASK_FOR_REVIEW_SAVE_KEY = "should_ask_for_review";

	[SerializeField] private ResourceID m_rate_us_dialog_resource_id;

	private bool m_should_ask_for_review = true;


	public bool IsEnabled { get; set; }

	public void init()
	{
		StopwatchHelper.Start();

		IsEnabled = true;
		// The flag is stored as an int, defaulting to 1 (true), so a player with no saved value is
		// asked.
		m_should_ask_for_review = Convert.ToBoolean(SaveSystemHelper.get_int(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, Convert.ToInt32(true)));

		LevelBonusManagerUI.on_plus_one_regen_popup_complete_event += on_plus_one_regen_popup_complete_listener;
		RateUsDialog.on_rate_us_event += on_rate_us_listener;

		StopwatchHelper.Stop();
	}

	/// <summary>
	/// Calls to this method are compiled out unless DEBUG or UNITY_EDITOR is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void debug_show_rate_us_dialog()
	{
		show_rate_us_dialog(true);
	}

	public void show_rate_us_dialog(bool force_view)
	{
		// Prevent showing the rate us popup while tutorials playing
		if (TutorialManager.IgnorePlayerRedirects)
		{
			return;
		}

		// force_view skips only the saved-flag and connectivity checks; the tutorial and IsEnabled
		// checks still apply.
		if (!force_view)
		{
			if (!m_should_ask_for_review || !NetworkStateManager.isConnected)
			{
				return;
			}
		}

		if(!IsEnabled)
		{
			return;
		}

		MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_rate_us_dialog_resource_id);
	}


	private void on_plus_one_regen_popup_complete_listener()
	{
		show_rate_us_dialog(false);
	}

	private void on_rate_us_listener()
	{
		m_should_ask_for_review = false;
		// Saved as 0, which the load in init reads back as false.
		SaveSystemHelper.set_int(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, Convert.ToInt32(m_should_ask_for_review));

		// Go to app store page
		Application.OpenURL(URLData.Instance.get_url_by_app_type(Platforms.AppType));
	}

	void Awake()
	{
		MonoBehaviourSingleton<RateUsSystem>.Instance = this;
	}
}
