/*
 * Routes the Google Play Games UI buttons to sign-in, sign-out, achievements and leaderboards.
 * Awake registers five receivers in DefaultCallbackRegistry under string keys of the form class
 * name, dot, method name. Every receiver first requires a network connection; without one it shows
 * a three-second status message and stops. It then acts on whether GCGooglePlayGamesManager
 * reports the player logged in. Sign-out takes two steps: the sign-out button only opens a
 * confirmation dialog, and the confirmation receiver performs the logout.
 */
using UnityEngine;

public class GooglePlayGamesManager : MonoBehaviour, ICallbackProvider
{
	// Inspector Variables
	[SerializeField] private ResourceID m_google_play_games_dialog_resource_id;
	/// <summary>
	/// Set in the Inspector: the field above is the dialog a logged-in player gets from the GPG
	/// button, and this one is the sign-out confirmation dialog.
	/// </summary>
	[SerializeField] private ResourceID m_sign_out_dialog_resource_id;

	// Callbacks
	public void register_callbacks(bool for_validation = false)
	{
		// The keys are literal strings, so renaming a receiver method does not change the key it
		// is registered under.
		DefaultCallbackRegistry.Instance.register_callback("GooglePlayGamesManager.gpg_button_pressed_receiver", new CallbackRegistryDelegate(gpg_button_pressed_receiver));
		DefaultCallbackRegistry.Instance.register_callback("GooglePlayGamesManager.sign_out_button_pressed_receiver", new CallbackRegistryDelegate(sign_out_button_pressed_receiver));
		DefaultCallbackRegistry.Instance.register_callback("GooglePlayGamesManager.achievements_button_pressed_receiver", new CallbackRegistryDelegate(achievements_button_pressed_receiver));
		DefaultCallbackRegistry.Instance.register_callback("GooglePlayGamesManager.leaderboards_button_pressed_receiver", new CallbackRegistryDelegate(leaderboards_button_pressed_receiver));
		DefaultCallbackRegistry.Instance.register_callback("GooglePlayGamesManager.sign_out_confirmation_button_pressed_receiver", new CallbackRegistryDelegate(sign_out_confirmation_button_pressed_receiver));
	}

	// MonoBehaviour Functions
	private void Awake()
	{
		register_callbacks();
	}

	// Callbacks
	private void gpg_button_pressed_receiver(int index_in, GameObject object_in)
	{	
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		// When the player is logged out, the same button starts a login instead of opening the
		// dialog.
		if (GCGooglePlayGamesManager.Instance.IsLoggedIn)
		{
			DialogManager.Instance.open_from_id(m_google_play_games_dialog_resource_id);
		}
		else
		{
			GCGooglePlayGamesManager.Instance.login(true);
		}
	}

	private void sign_out_button_pressed_receiver(int index_in, GameObject object_in)
	{	
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		// When logged out, the sign-out button does nothing beyond the connection check.
		if (GCGooglePlayGamesManager.Instance.IsLoggedIn)
		{
			DialogManager.Instance.open_from_id(m_sign_out_dialog_resource_id);
		}
	}

	private void achievements_button_pressed_receiver(int index_in, GameObject object_in)
	{	
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		if (GCGooglePlayGamesManager.Instance.IsLoggedIn)
		{
			// The adapter is chosen by a name string, so a typo here is not caught at compile
			// time; the leaderboards receiver follows the same pattern.
			Singleton<AchievementsManager>.Instance.show_achievements("GooglePlayGamesAchievementsAdapter");
		}
		else
		{
			StatusMessage.show_message("Unable to connect to Google Play Games.");
		}
	}

	private void leaderboards_button_pressed_receiver(int index_in, GameObject object_in)
	{	
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		if (GCGooglePlayGamesManager.Instance.IsLoggedIn)
		{
			LeaderboardsManager.show_leaderboards("GooglePlayGamesLeaderboardsAdapter");
		}
		else
		{
			StatusMessage.show_message("Unable to connect to Google Play Games.");
		}
	}

	private void sign_out_confirmation_button_pressed_receiver(int index_in, GameObject object_in)
	{	
		if (!NetworkStateManager.isConnected)
		{
			StatusMessage.show_message("Internet Connection Required", 3.0f);
			return;
		}

		// Logout runs only if the player is still logged in when the confirmation is pressed;
		// otherwise the press has no effect.
		if (GCGooglePlayGamesManager.Instance.IsLoggedIn)
		{
			GCGooglePlayGamesManager.Instance.logout();
		}
	}
}
