/*
 * Drives AchievementsManager, AccountsManager and the cloud save classes through the calls the
 * game makes. What their static events report is gathered into lists, and the tests check the
 * order and contents of those lists. Handlers are removed in finally blocks or in Dispose, and
 * Dispose also restores network reachability and shuts down the fake sign-in. The managers are
 * reached through shared Instance objects and static events, so anything one test leaves behind
 * would reach the next.
 */
using System;
using System.Collections.Generic;
using CyleBex;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements as the game reports them, and the account and cloud save path of a device that is
/// offline: signed out, no cloud data, no errors.
/// </summary>
public class AccountsAndCloudTests : EngineTestBase
{
	/// <summary>
	/// The changes told through Achievement.on_achievement_updated_event, as "id delta".
	/// </summary>
	private readonly List<string> m_updates = new List<string>();

	/// <summary>
	/// A whole-number delta such as 7f prints as "7", which is why the expected strings carry no
	/// decimals.
	/// </summary>
	private void on_achievement_updated(Achievement achievement, float delta)
	{
		m_updates.Add(achievement.Identifier + " " + delta);
	}

	/// <summary>
	/// Removing the achievement handler is harmless even in tests that never added it, since
	/// removing an absent delegate does nothing. The shutdown clears a fake sign-in left by
	/// set_up_unit_testing_environment.
	/// </summary>
	public override void Dispose()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Achievement.on_achievement_updated_event -= on_achievement_updated;
		AccountsManager.Instance.shut_down_unit_testing_environment();
		base.Dispose();
	}

	[Fact]
	public void achievements_progress_stop_at_the_target_and_complete_once()
	{
		// As Achievements.initialize and update_achievements call the manager.
		AchievementsManager.Instance.initialize();
		// Target 20, and the expected deltas show progress starting at 5: the first update to 12
		// reports 7.
		AchievementsManager.Instance.add_achievement("test_coin_attack_20", 20f, 5f);
		AchievementsManager.Instance.add_achievement("test_first_boost_used", 1f, 0f);
		AchievementsManager.Instance.add_achievement("test_full_moon", 1, 0, string.Empty, hidden: true);
		// Subscribed only after the three achievements are added, so m_updates holds only what the
		// update and complete calls below report.
		Achievement.on_achievement_updated_event += on_achievement_updated;

		AchievementsManager.Instance.update_progress("test_coin_attack_20", 12f);
		// Asks for 30 while progress is 12: progress stops at the target of 20, yet the reported
		// delta is 30 - 12 = 18.
		AchievementsManager.Instance.update_progress("test_coin_attack_20", 30f);
		// The achievement is already complete at 20, so this update reports nothing.
		AchievementsManager.Instance.update_progress("test_coin_attack_20", 40f);
		AchievementsManager.Instance.complete_achievement("test_first_boost_used");
		// A second completion of an achievement that is already complete adds no event.
		AchievementsManager.Instance.complete_achievement("test_first_boost_used");
		AchievementsManager.Instance.complete_achievement("test_full_moon", true);
		// An id that was never added reports no update, and the ErrorCount check below shows it
		// logs no error either.
		AchievementsManager.Instance.update_progress("never_added", 3f);

		// 5 -> 12 -> 20 (capped; the delta told is the asked one), then nothing once complete.
		Assert.Equal(new[] { "test_coin_attack_20 7", "test_coin_attack_20 18", "test_first_boost_used 1", "test_full_moon 1" }, m_updates);
		Assert.Equal(0, Debug.ErrorCount);
	}

	[Fact]
	public void the_offline_account_path_stays_signed_out_without_cloud_data()
	{
		List<bool> renewals = new List<bool>();
		List<AccountResponseInfo> logins = new List<AccountResponseInfo>();
		List<string> header_failures = new List<string>();
		Action<bool> on_renew = (bool success) => renewals.Add(success);
		Action<AccountResponseInfo> on_login = (AccountResponseInfo info) => logins.Add(info);
		Action<string> on_header_failed = (string error) => header_failures.Add(error);
		AccountsManager.on_account_renew_token_finished_event += on_renew;
		AccountsManager.on_account_login_event += on_login;
		GCCloudSaveManager.OnHeaderInfoLoadFailedEvent += on_header_failed;
		// Set before initialize, so every account and cloud call below runs while offline.
		Application.internetReachability = NetworkReachability.NotReachable;
		try
		{
			// AccountsManagerCoinDozer.login in the editor: renew, then the GC account, then the platform service.
			AccountsManager.Instance.initialize();
			AccountsManager.Instance.create_account(AccountServiceType.GC);
			AccountsManager.Instance.login(AccountServiceType.GOOGLE, true);
			CloudSaveHandler.fetch_new_cloud_data();
			GCCloudSaveManager.load_header();
		}
		finally
		{
			// Removed in finally so a failing call cannot leave these lambdas on the static events
			// for later tests.
			AccountsManager.on_account_renew_token_finished_event -= on_renew;
			AccountsManager.on_account_login_event -= on_login;
			GCCloudSaveManager.OnHeaderInfoLoadFailedEvent -= on_header_failed;
		}

		// One token renewal is tried and it fails.
		Assert.Equal(new[] { false }, renewals);
		// One login event for each of the two logins, in call order: first the GC account, then
		// the Google service.
		Assert.Equal(new[] { AccountsApiRelay.ErrorCode.NETWORK_ERROR, AccountsApiRelay.ErrorCode.SOCIAL_LOGIN_FAILED }, logins.ConvertAll(info => info.ErrorCode));
		// Every failed login carries an error code above None and an empty session token, never a
		// partial session.
		Assert.True(logins.TrueForAll(info => info.ErrorCode > AccountsError.None && info.SessionToken == string.Empty));
		Assert.False(AccountsManager.Instance.IsLoggedIn);
		Assert.Equal(string.Empty, AccountsManager.Instance.GCID);
		Assert.False(GCGooglePlayGamesManager.Instance.IsLoggedIn);
		Assert.False(CloudSaveHandler.IsRequestingHeader);
		Assert.False(CloudSaveHandler.HasCloudData);
		// load_header fails exactly once through its event instead of waiting for a reply.
		Assert.Single(header_failures);
		Assert.Empty(GCCloudSaveManager.get_available_save_states(CloudSaveHandler.SAVE_TYPE));
		// The offline failures reach the test only through events: nothing is logged as an error
		// or exception.
		Assert.Equal(0, Debug.ErrorCount);
		Assert.Equal(0, Debug.ExceptionCount);
	}

	[Fact]
	public void a_display_name_change_needs_a_signed_in_account_and_the_fake_login_has_no_cloud_session()
	{
		List<string> changes = new List<string>();
		Action<AccountsApiRelay.ErrorCode, string> on_change = (AccountsApiRelay.ErrorCode error, string name) => changes.Add(error + " " + name);
		AccountsManager.on_display_name_change_event += on_change;
		try
		{
			// Before any sign-in, the change is refused with NOT_LOGGED_IN but still reported with
			// the name asked for.
			AccountsManager.Instance.display_name = "Player One";
			AccountsManager.Instance.set_up_unit_testing_environment("gc_id", "username", "Anonymous");
			// An empty name is refused with INVALID_NAME_ERROR, which is why that expected string
			// ends in a space.
			AccountsManager.Instance.display_name = "";
			AccountsManager.Instance.display_name = "Player Two";
		}
		finally
		{
			AccountsManager.on_display_name_change_event -= on_change;
		}

		Assert.Equal(new[] { "NOT_LOGGED_IN Player One", "INVALID_NAME_ERROR ", "SUCCESS Player Two" }, changes);
		Assert.Equal("Player Two", AccountsManager.Instance.GCDisplayName);
		// Signed in, but the made-up session is no session for the cloud save.
		Assert.True(AccountsManager.Instance.IsLoggedIn);
		Assert.False(CloudSaveHandler.CanFetchData);

		// After shutdown the account is signed out again and the display name goes back to empty.
		AccountsManager.Instance.shut_down_unit_testing_environment();
		Assert.False(AccountsManager.Instance.IsLoggedIn);
		Assert.Equal(string.Empty, AccountsManager.Instance.GCDisplayName);
	}
}
