using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using LocalNotifications;
using UnityEngine;
using CyleBex.Sweepstakes;
using Xunit;

/// <summary>
/// The game's server calls from the start, through the maker's HTTP transport (GCHttpCall and the Android
/// plug-in's stand-in) to the loopback server stand-in (GameServer), which each test starts on a free port with a
/// data folder of its own, with a time server (NtpResponder) beside it.
/// </summary>
public class ServerJobTests : IDisposable
{
	private readonly string m_folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	private readonly GameServer m_server;
	private readonly NtpResponder m_time = new NtpResponder();

	public ServerJobTests()
	{
		m_server = new GameServer(Path.Combine(m_folder, "server"));
		m_server.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER", m_server.Url);
		Environment.SetEnvironmentVariable("NTP_SERVER", "127.0.0.1");
		Environment.SetEnvironmentVariable("NTP_PORT", m_time.Start(0).ToString());
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Environment.SetEnvironmentVariable("NTP_SERVER", null);
		Environment.SetEnvironmentVariable("NTP_PORT", null);
		m_server.Dispose();
		m_time.Dispose();
		try { Directory.Delete(m_folder, true); } catch (IOException) { }
	}

	private string device(string name)
	{
		return Path.Combine(m_folder, name);
	}

	/// <summary>Runs frames until the condition holds, the server's answers coming in real time; fails after the seconds.</summary>
	private static void wait(Func<bool> condition, float seconds, string what)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			Assert.True(DateTime.UtcNow < end, "not reached in " + seconds + " s: " + what);
			Engine.RunFrame();
			Thread.Sleep(1);
		}
	}

	/// <summary>The player taps the button of that name on the dialog showing.</summary>
	private static void click(string button)
	{
		GameObject found = GameObject.Find(button);
		Assert.True(found != null, button + " is not showing");
		UICamera.Click(found);
	}

	/// <summary>The player opens the settings from the HUD and taps the settings screen's button of that name.</summary>
	private static void settings(string button)
	{
		UICamera.Click(Play.hud_button("SettingsButton"));
		Play.frames(30);
		click(button);
	}

	/// <summary>The answers to logins and account creations, as AccountsManager tells them.</summary>
	private static List<AccountResponseInfo> login_answers()
	{
		List<AccountResponseInfo> answers = new List<AccountResponseInfo>();
		AccountsManager.on_account_login_event += answers.Add;
		return answers;
	}

	// ---- accounts ----

	[Fact]
	public void the_device_account_is_made_at_the_first_start_and_logged_in_at_the_next_and_a_wrong_password_is_refused()
	{
		string first_id = (string)FreshStart.run(typeof(ServerJobTests), nameof(first_start_with_a_named_account), device("phone"));
		string second_id = (string)FreshStart.run(typeof(ServerJobTests), nameof(start_again), device("phone"));
		Assert.Equal(first_id, second_id);
	}

	public static object first_start_with_a_named_account(string data)
	{
		Play.start_to_machine(data);
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		Assert.True(AccountsManagerCoinDozer.IsGCAccountCreated);
		string device_id = AccountsManager.Instance.GCID;
		Assert.Equal("Anonymous", AccountsManager.Instance.GCDisplayName);

		// The player makes a named account, then tries its name again, then a wrong password, then the right one.
		List<AccountResponseInfo> answers = login_answers();
		AccountsManager.Instance.create_account("dozer_fan", "secret");
		wait(() => answers.Count == 1, 30f, "the named account");
		string named_id = AccountsManager.Instance.GCID;
		AccountsManager.Instance.create_account("dozer_fan", "other");
		wait(() => answers.Count == 2, 30f, "the name taken");
		AccountsManager.Instance.login("dozer_fan", "wrong");
		wait(() => answers.Count == 4, 30f, "the wrong password");
		Assert.Equal(named_id, AccountsManager.Instance.GCID);
		AccountsManager.Instance.login("dozer_fan", "secret");
		wait(() => answers.Count == 5, 30f, "the right password");

		// The settings screen's manager answers a missing account by making one for the platform's sign-in service,
		// which the editor has none of (SOCIAL_LOGIN_FAILED, told while the refusal is being told).
		Assert.Equal(new[] { AccountsApiRelay.ErrorCode.SUCCESS, AccountsApiRelay.ErrorCode.USERNAME_IN_USE, AccountsApiRelay.ErrorCode.SOCIAL_LOGIN_FAILED,
			AccountsApiRelay.ErrorCode.ACCOUNT_NOT_FOUND, AccountsApiRelay.ErrorCode.SUCCESS }, answers.ConvertAll(a => a.ErrorCode));
		Assert.Equal("dozer_fan2", answers[1].SuggestedUsername);
		Assert.NotEqual(device_id, named_id);
		Assert.Equal(named_id, AccountsManager.Instance.GCID);
		Assert.True(AccountsManager.Instance.IsLoggedIn);
		Engine.Pause(true);
		Assert.Equal(0, Debug.ExceptionCount);
		return device_id;
	}

	public static object start_again(string data)
	{
		Play.start_to_machine(data);
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		Assert.Equal(0, Debug.ExceptionCount);
		return AccountsManager.Instance.GCID;
	}

	// ---- leaderboards ----

	[Fact]
	public void scores_put_to_the_leaderboards_are_read_back_from_the_server()
	{
		Assert.Equal("75 75 -1", (string)FreshStart.run(typeof(ServerJobTests), nameof(put_and_read_scores), device("phone")));
	}

	public static object put_and_read_scores(string data)
	{
		Play.start_to_machine(data);
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		RenleRia.Leaderboards.Leaderboards boards = RenleRia.Leaderboards.Leaderboards.Instance;
		boards.set_active_user(AccountsManager.Instance.GCID, "gc");
		Assert.True(boards.post_score(50, 1));
		Assert.True(boards.post_score(25, 1));
		// Board 0 stands for all boards: no score goes to it.
		Assert.False(boards.post_score(10, 0));

		// The scores go out at the next post (every 5 s, ServerDefaults); the board is then asked of the server
		// until its lifetime score (which only the server keeps) is there.
		RenleRia.Leaderboards.UserScore[] read = null;
		DateTime next_ask = DateTime.UtcNow;
		wait(() =>
		{
			if (read != null && read[0].lifetime_score > 0) return true;
			if (DateTime.UtcNow < next_ask) return false;
			next_ask = DateTime.UtcNow.AddSeconds(1);
			RenleRia.Leaderboards.UserScore[] users = new RenleRia.Leaderboards.UserScore[2];
			users[0].user_id = AccountsManager.Instance.GCID;
			users[0].user_type = "gc";
			users[1].user_id = "someone_else";
			users[1].user_type = "gc";
			boards.get_score((scores, error) => { if (error == RenleRia.Errors.GCErrorCodes.NoErr) read = scores; }, 1, users, true);
			return false;
		}, 30f, "the scores on the server");
		// The board asked of the server once more gives the same seven days, not the days again.
		Assert.Equal(7, read[0].daily_scores.Length);
		RenleRia.Leaderboards.UserScore[] again = null;
		RenleRia.Leaderboards.UserScore[] mine = new RenleRia.Leaderboards.UserScore[1];
		mine[0].user_id = AccountsManager.Instance.GCID;
		mine[0].user_type = "gc";
		boards.get_score((scores, error) => { if (error == RenleRia.Errors.GCErrorCodes.NoErr) again = scores; }, 1, mine, true);
		wait(() => again != null, 30f, "the scores read again");
		Assert.Equal(7, again[0].daily_scores.Length);
		Assert.Equal(0, Debug.ExceptionCount);
		return read[0].score + " " + read[0].lifetime_score + " " + read[1].score;
	}

	// ---- cloud save ----

	[Fact]
	public void the_game_saved_to_the_cloud_on_one_device_is_loaded_on_another_with_the_same_account()
	{
		int saved = (int)FreshStart.run(typeof(ServerJobTests), nameof(save_to_the_cloud), device("phone"));
		Assert.Equal(40, (int)FreshStart.run(typeof(ServerJobTests), nameof(load_from_the_cloud), device("tablet")));
		Assert.Equal(saved, (int)FreshStart.run(typeof(ServerJobTests), nameof(coins_at_the_start), device("tablet")));
	}

	public static object save_to_the_cloud(string data)
	{
		Play.start_to_machine(data);
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		List<AccountResponseInfo> answers = login_answers();
		AccountsManager.Instance.create_account("dozer_fan", "secret");
		wait(() => answers.Count == 1, 30f, "the player's account");
		MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, 123, PlayerResourceChangeType.Debug);

		bool posted = false;
		GCCloudSaveManager.OnSaveStatePostSuccessEvent += () => posted = true;
		settings("CloudSaveButton");
		click("SaveToCloudButton");
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);
		click("YesButton");
		wait(() => posted && GameObject.Find("OkButton") != null, 30f, "the save posted");
		click("OkButton");
		Play.frames(2);
		Assert.Null(GameObject.Find("OkButton"));
		Assert.Equal(0, Debug.ExceptionCount);
		return coins;
	}

	public static object load_from_the_cloud(string data)
	{
		Play.start_to_machine(data);
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted, 30f, "the device's account session");
		int coins = Play.amount(PlayerResourceType.PrimaryCurrency);

		// A wrong password first: no cloud data comes.
		List<AccountResponseInfo> answers = login_answers();
		AccountsManager.Instance.login("dozer_fan", "wrong");
		wait(() => answers.Exists(a => a.ErrorCode == AccountsApiRelay.ErrorCode.ACCOUNT_NOT_FOUND), 30f, "the wrong password");
		Play.frames(30);
		Assert.False(CloudSaveHandler.HasCloudData);
		AccountsManager.Instance.login("dozer_fan", "secret");
		wait(() => CloudSaveHandler.HasCloudData, 30f, "the account's cloud data");

		settings("CloudLoadButton");
		click("LoadFromCloudButton");
		click("YesButton");
		wait(() => GameObject.Find("OkButton") != null, 30f, "the load done");
		// A cloud load ends the game once its result is seen; the next start plays the loaded game.
		click("OkButton");
		Play.frames(2);
		Assert.True(Engine.QuitRequested);
		Assert.Equal(0, Debug.ExceptionCount);
		return coins;
	}

	public static object coins_at_the_start(string data)
	{
		Play.start_to_machine(data);
		Assert.Equal(0, Debug.ExceptionCount);
		return Play.amount(PlayerResourceType.PrimaryCurrency);
	}

	// ---- sweepstakes ----

	[Fact]
	public void the_daily_entry_is_claimed_once_named_and_the_next_day_the_winner_claims_the_prize()
	{
		// Two players enter the day's drawing, fewer than its prize tiers.
		foreach (string player in new[] { "laptop", "phone" })
			Assert.Equal("daily 1, weekly 0", (string)FreshStart.run(typeof(ServerJobTests), nameof(enter_the_drawing), device(player)));
		// A day later, on the server's clock and the time server's: each of the two won one of the top prizes.
		m_server.ClockOffset = TimeSpan.FromDays(1);
		m_time.ClockOffset = TimeSpan.FromDays(1);
		Assert.Equal("daily 1, won 1", (string)FreshStart.run(typeof(ServerJobTests), nameof(see_the_result_and_claim_the_prize), device("phone")));
		// The player follows the verification email's link, then comes back and takes the prize: it is paid once, its
		// email sent again at a second tap with the same payment.
		string[] mails = Directory.GetFiles(Path.Combine(m_folder, "server", "mail"));
		string link = Regex.Match(File.ReadAllText(Assert.Single(mails)), @"http://\S+").Value;
		using (var web = new System.Net.Http.HttpClient()) Assert.Contains("\"verified\":true", web.GetStringAsync(link).Result);
		FreshStart.run(typeof(ServerJobTests), nameof(take_the_verified_prize), device("phone"));
		string[] prize_mails = Array.FindAll(Directory.GetFiles(Path.Combine(m_folder, "server", "mail")), f => Array.IndexOf(mails, f) < 0);
		Assert.Equal(2, prize_mails.Length);
		Assert.Contains("Dozer Dollars, payment ", File.ReadAllText(prize_mails[0]));
		Assert.Equal(File.ReadAllText(prize_mails[0]), File.ReadAllText(prize_mails[1]));
	}

	/// <summary>The sweepstakes, as the tester's debug menu unlocks them once the account and the date are there.</summary>
	private static SweepstakesClientManager unlock_sweepstakes()
	{
		wait(() => AccountsManagerCoinDozer.AccountSessionHasStarted && NetworkTime.IsLoginDateSet, 30f, "the account session and the network date");
		SweepstakesClientManager.Instance.DebugLocked = false;
		return SweepstakesClientManager.Instance;
	}

	/// <summary>
	/// Once the sweepstakes are there, their tutorial shows: the player taps through its three pages to the name prompt
	/// (an "Anonymous" player's), which is returned.
	/// </summary>
	private static GameObject sweepstakes_tutorial_to_the_name_prompt(SweepstakesClientManager sweepstakes)
	{
		wait(() => sweepstakes.ActiveSweepstakes != null && sweepstakes.HasUnclaimedEntries, 30f, "the sweepstakes and an entry to claim");
		for (int page = 0; page < 3; page++)
		{
			wait(() => GameObject.Find("SweepstakesInfo") != null, 10f, "the tutorial's page " + page);
			click("OkButton");
			Play.frames(2);
		}
		wait(() => GameObject.Find("SweepstakesSubmitName") != null, 10f, "the tutorial's name prompt");
		return GameObject.Find("SweepstakesSubmitName");
	}

	/// <summary>The player types the name in the prompt showing and submits it; the server takes it.</summary>
	private static void submit_name(GameObject prompt, string name)
	{
		List<string> names = new List<string>();
		Action<AccountsApiRelay.ErrorCode, string> on_name = (error, taken) => names.Add(error + " " + taken);
		AccountsManager.on_display_name_change_event += on_name;
		prompt.transform.Find("NameInput").GetComponent<UIInput>().value = name;
		UICamera.Click(prompt.transform.Find("SubmitButton").gameObject);
		wait(() => names.Count == 1, 30f, "the name taken");
		AccountsManager.on_display_name_change_event -= on_name;
		Assert.Equal("SUCCESS " + name, names[0]);
		Play.frames(2);
	}

	/// <summary>The player taps the sweepstakes' button of the HUD.</summary>
	private static void open_sweepstakes()
	{
		wait(() => MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDBottom != null, 30f, "the sweepstakes' HUD");
		UICamera.Click(MonoBehaviourSingleton<HUDManager>.Instance.CurrentHUDBottom.transform.Find("SweepstakesButton").gameObject);
		Play.frames(2);
	}

	/// <summary>The player takes the day's entry in the sweepstakes' dialog, declining to double it.</summary>
	private static void take_the_entry(Sweepstake daily)
	{
		click("ReceiveEntriesButton");
		// With a video to be had, the game offers to double the entry first; the player declines.
		Play.frames(2);
		click("MissOutButton");
		wait(() => daily.CurrentEntryCount == 1 && !SweepstakesClientManager.Instance.HasUnclaimedEntries, 30f, "the entry claimed");
	}

	public static object enter_the_drawing(string data)
	{
		Play.start_to_machine(data);
		SweepstakesClientManager sweepstakes = unlock_sweepstakes();
		// The tutorial's name prompt refuses "Anonymous", in any case, then takes the player's name.
		GameObject prompt = sweepstakes_tutorial_to_the_name_prompt(sweepstakes);
		prompt.transform.Find("NameInput").GetComponent<UIInput>().value = "anonymous";
		UICamera.Click(prompt.transform.Find("SubmitButton").gameObject);
		Assert.True(((NamedValueBool)NamedValueRegistry.Root.get_named_value("Sweepstakes.SubmitName.InvalidName")).get_value());
		submit_name(prompt, "Fan " + Path.GetFileName(data));
		Assert.False(MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing);
		Sweepstake daily = sweepstakes.ActiveSweepstakes.Find(s => s.Type == "daily");
		Sweepstake weekly = sweepstakes.ActiveSweepstakes.Find(s => s.Type == "weekly");
		open_sweepstakes();
		take_the_entry(daily);
		// The next day's entry lies ahead: the sweepstakes wait for it, and leaving schedules its reminder at its start.
		Assert.Equal(SweepstakesState.WaitingForEntries, sweepstakes.State);
		Engine.Pause(true); // the player leaves the game, which saves it
		Assert.Contains(LocalNotificationCenter.Scheduled, n => n.Body.Contains("YOUR chance to WIN!") && n.FireTime == daily.EndDate.ToLocalTime());
		Assert.Equal(0, Debug.ExceptionCount);
		return "daily " + daily.CurrentEntryCount + ", weekly " + weekly.CurrentEntryCount;
	}

	public static object see_the_result_and_claim_the_prize(string data)
	{
		Play.start_to_machine(data);
		SweepstakesClientManager sweepstakes = unlock_sweepstakes();
		wait(() => sweepstakes.HasPendingResults && sweepstakes.UserHistory.IsValidObject, 30f, "the drawing's result and the prize history");
		CyleBex.Sweepstakes.SweepstakesResultInfo result = sweepstakes.ActiveResults[0];
		// The HUD's button opens the drawing machine, which draws the top prizes one after the other; at the player's,
		// the claim.
		open_sweepstakes();
		Play.until(() => ((NamedValueBool)NamedValueRegistry.Root.get_named_value("SweepstakesResults.ShowYouWonUI")).get_value(), 60f, "the player's prize drawn");
		Assert.Equal(result.UserReward.TierIdentifier, NamedValueRegistry.Root.get_named_value_data_as_string("SweepstakesResults.RewardTierName"));
		click("ClaimPrizeButton");
		Play.frames(2);
		// The winner's form shows the day of the drawing, not that of the claim's expiry a week later.
		Assert.Equal(result.EndDate.ToShortDateString(), NamedValueRegistry.Root.get_named_value_data_as_string("Sweepstakes.WinnerAffidavit.DrawingDate"));

		// The winner's form refuses a wrong email, then takes the player's: a verification email is sent.
		GameObject form = GameObject.Find("DialogSweepstakesWinnerAffidavit");
		form.transform.Find("FullNameInput").GetComponent<UIInput>().value = "Fan Phone";
		form.transform.Find("EmailInput").GetComponent<UIInput>().value = "player at home";
		click("AgreementCheckbox");
		click("SubmitButton");
		Assert.True(((NamedValueBool)NamedValueRegistry.Root.get_named_value("Sweepstakes.WinnerAffidavit.EmailInvalid")).get_value());
		Assert.Null(GameObject.Find("DialogSweepstakesSendVerifyEmail"));
		click("InvalidEmailButton");
		form.transform.Find("EmailInput").GetComponent<UIInput>().value = "player@example.com";
		click("SubmitButton");
		wait(() => GameObject.Find("DialogSweepstakesSendVerifyEmail") != null, 30f, "the verification offered");
		bool sent = false;
		Action<string, string> on_sent = (guid, what) => sent = guid == result.SweepstakeGUID && what == "Validate";
		DialogSweepstakesWinnerAffidavit.on_email_sent_success += on_sent;
		click("SendButton");
		wait(() => sent, 30f, "the verification email sent");
		DialogSweepstakesWinnerAffidavit.on_email_sent_success -= on_sent;
		UICamera.Click(GameObject.Find("DialogSweepstakesSendVerifyEmail").transform.Find("CloseButton").gameObject);
		Play.frames(2);
		Assert.Null(GameObject.Find("DialogSweepstakesWinnerAffidavit"));

		// The machine draws the rest, then its end screen shows all the winners, the player's name at the prize won.
		Play.until(() => GameObject.Find("DialogSweepstakesRewardEndCap") != null, 60f, "the drawing's end");
		Assert.False(sweepstakes.HasPendingResults);
		click("SeeAllWinnersButton");
		Play.frames(2);
		Assert.Contains(GameObject.Find("DialogSweepstakesResults").GetComponentsInChildren<SweepstakesRewardTierWidget>(),
			w => w.Identitifer == result.UserReward.TierIdentifier && w.WinnerName == "Fan phone");
		UICamera.Click(GameObject.Find("DialogSweepstakesResults").transform.Find("CloseButton").gameObject);
		UICamera.Click(GameObject.Find("DialogSweepstakesRewardEndCap").transform.Find("CloseButton").gameObject);
		Play.frames(2);

		// The sweepstakes' dialog opens the player's winnings: the won prize's row.
		Assert.Equal(result.SweepstakeGUID, open_winnings_row("ClaimButton").GetComponentInParent<SweepstakesHistoryWidget>().PriorWin.SweepstakeGUID);
		Assert.Equal(0, Debug.ExceptionCount);
		Assert.True(sweepstakes.HasUnclaimedPrizes);
		return result.Type + " " + result.UserEntryCount + ", won " + sweepstakes.UserHistory.Sweepstakes.FindAll(s => s.CurrentState == ClaimState.Pending).Count;
	}

	/// <summary>The player opens the winnings from the sweepstakes' dialog; the button of that name on its row is returned.</summary>
	private static GameObject open_winnings_row(string button)
	{
		open_sweepstakes();
		click("WinningsButton");
		Play.frames(2);
		return Play.child(GameObject.Find("DialogSweepstakesLifetimeWinnings"), button);
	}

	public static object take_the_verified_prize(string data)
	{
		Play.start_to_machine(data);
		SweepstakesClientManager sweepstakes = unlock_sweepstakes();
		wait(() => sweepstakes.UserHistory.IsValidObject, 30f, "the prize history");
		// The claimed prize's row, its details verified, opens the claim, whose button claims the prize.
		UICamera.Click(open_winnings_row("ViewButton"));
		Play.frames(2);
		for (int tap = 1; tap <= 2; tap++)
		{
			click("ResendPrizeEmailButton");
			wait(() => GameObject.Find("DialogSweepstakesClaimedPrizeConfirmation") != null, 30f, "the prize claimed");
			UICamera.Click(Play.child(GameObject.Find("DialogSweepstakesClaimedPrizeConfirmation"), "CloseButton"));
			Play.frames(2);
		}
		// The day's entry, listed the day before as the next one, is claimed once; then the next day's is waited for.
		open_sweepstakes();
		take_the_entry(sweepstakes.ActiveSweepstakes.Find(s => s.Type == "daily"));
		Assert.Equal(SweepstakesState.WaitingForEntries, sweepstakes.State);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	[Fact]
	public void leaving_with_the_quest_reward_unclaimed_and_the_days_entry_open_schedules_their_reminders()
	{
		FreshStart.run(typeof(ServerJobTests), nameof(forgotten_reminders), device("phone"));
	}

	public static object forgotten_reminders(string data)
	{
		Play.start_to_machine(data);
		SweepstakesClientManager sweepstakes = unlock_sweepstakes();
		wait(() => sweepstakes.ActiveSweepstakes != null && sweepstakes.HasUnclaimedEntries, 30f, "the day's entry");
		Play.close_tutorials();
		Play.finish_quests_with_tokens();
		// The player leaves with the quests' chest unclaimed and the day's entry not taken: beside the day reminders, the
		// forgotten reward's and the forgotten entry's, each in 30 seconds (not the entry's own, whose start has passed).
		Engine.Pause(true);
		LocalNotification[] reminders = LocalNotificationCenter.Scheduled.Where(n => n.Id != "Day Notification").ToArray();
		Assert.Equal(new[] { "Daily Quests", "Sweepstakes" }, reminders.Select(n => n.Id));
		Assert.Equal("Oops! You forgot to claim your Daily Reward", reminders[0].Body);
		Assert.Equal("Oops. You forgot to claim your free entry into the " + sweepstakes.get_grand_prize_amount(SweepstakesUIType.daily) + " Dozer Dollar Giveaway!", reminders[1].Body);
		Assert.All(reminders, n => Assert.InRange((n.FireTime - DateTime.Now).TotalSeconds, 25, 30));
		// The player taps the quest reminder: the device opens the game, which tells that the reminder was opened.
		Engine.Pause(false);
		string opened = null;
		Notification.on_notification_pressed_event += metric => opened = metric;
		NotificationsManager.Instance.on_notification_opened("Daily Quests", null);
		Assert.Equal("DailyQuests", opened);
		Assert.Equal(0, Debug.ExceptionCount);
		return null;
	}

	// ---- downloads ----

	[Fact]
	public void the_manifest_lists_the_published_bundles_and_a_listed_one_downloads_and_loads()
	{
		File.WriteAllText(Path.Combine(m_server.ContentFolder, "seasonal_christmas.bundle"), "christmas bundle");
		File.WriteAllText(Path.Combine(m_server.ContentFolder, "seasonal_halloween.bundle"), "halloween bundle");
		Assert.Equal("seasonal_christmas seasonal_halloween; loaded seasonal_christmas; failed seasonal_easter",
			(string)FreshStart.run(typeof(ServerJobTests), nameof(download_a_bundle), device("phone")));
	}

	public static object download_a_bundle(string data)
	{
		Play.start_to_machine(data);
		wait(() => DownloadManager.Instance.IsSystemReady, 30f, "the manifest");
		List<string> available = new List<string>(DownloadManager.Instance.available_bundle_ids);
		available.Sort(StringComparer.Ordinal);
		List<string> failed = new List<string>();
		DownloadManager.on_bundle_download_failed_event += (bundle, error) => failed.Add(bundle);

		// As the seasonal content's download button does; Easter is not published.
		AssetBundleManager.download_asset_bundle(AssetBundleType.SeasonalChristmas);
		AssetBundleManager.download_asset_bundle(AssetBundleType.SeasonalEaster);
		wait(() => DownloadManager.Instance.is_bundle_loaded("seasonal_christmas"), 30f, "the bundle loaded");
		Assert.Equal("christmas bundle", File.ReadAllText(Path.Combine(DownloadManager.Instance.CacheDirectory, "seasonal_christmas.bundle")));
		Assert.False(DownloadManager.Instance.is_bundle_downloaded("seasonal_easter"));
		Assert.Equal(0, Debug.ExceptionCount);
		return string.Join(" ", available) + "; loaded seasonal_christmas; failed " + string.Join(" ", failed);
	}

	// ---- game settings ----

	[Fact]
	public void a_setting_the_server_sends_changes_the_games_value()
	{
		File.WriteAllText(Path.Combine(m_folder, "server", "config.json"), "{\"Leader.PostScoreInterval\": \"3\"}");
		Assert.Equal(3, (int)FreshStart.run(typeof(ServerJobTests), nameof(take_the_server_settings), device("phone")));
	}

	public static object take_the_server_settings(string data)
	{
		Play.start_to_machine(data);
		FieldInfo interval = typeof(RenleRia.Leaderboards.Leaderboards).GetField("_posting_interval_sec", BindingFlags.Instance | BindingFlags.NonPublic);
		Assert.Equal(5, (int)interval.GetValue(RenleRia.Leaderboards.Leaderboards.Instance));
		// The settings check runs every 90 seconds.
		wait(() => "3".Equals(RenleRia.Manager.Instance.ServerSettings.get_setting("Leader.PostScoreInterval")), 120f, "the server's settings");
		Assert.Equal(0, Debug.ExceptionCount);
		return interval.GetValue(RenleRia.Leaderboards.Leaderboards.Instance);
	}

	// ---- feedback ----

	[Fact]
	public void the_feedback_screen_opens_from_the_settings_and_its_send_reaches_the_feedback_mailer()
	{
		// The feedback mail server that the dashboard's values name runs on loopback.
		string mail = Path.Combine(m_folder, "server", "mail");
		using (SmtpResponder.StartServed(mail))
			Assert.Equal("InvalidFeedbackBody InvalidSenderEmail Valid", (string)FreshStart.run(typeof(ServerJobTests), nameof(send_feedback), device("phone")));
		// The mail holds the player's text, the screen's report after the separator (quoted-printable), and the files.
		string sent = File.ReadAllText(Assert.Single(Directory.GetFiles(mail, "*.eml")));
		string text = Regex.Replace(sent.Replace("=\r\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
		Assert.Contains("The pusher stopped." + UserFeedback.SEPARATOR + "Global Data:", text);
		foreach (string file in new[] { "CoinDozerSave.json", "ABVariables.json", "ABVariables.Cached.json", "manifest.json" })
			Assert.Contains("name=" + file, sent);
	}

	public static object send_feedback(string data)
	{
		Play.start_to_machine(data);
		List<UserFeedback.ErrorCodes> results = new List<UserFeedback.ErrorCodes>();
		UserFeedback.on_send_complete_event += results.Add;
		settings("FeedbackButton");
		Play.frames(2);
		Assert.True(ScreenFeedback.IsShowing);

		// The player types a subject and an email and sends no message; then a wrong email and the message, and sends;
		// then mends the email and sends again.
		GameObject.Find("Subject").GetComponent<UIInput>().value = "Coins";
		GameObject.Find("Email").GetComponent<UIInput>().value = "player@example.com";
		GameObject.Find("Body").GetComponent<UIInput>().value = "  ";
		click("SendButton");
		wait(() => results.Count == 1, 30f, "the blank message told");
		click("ErrorButton");
		GameObject.Find("Email").GetComponent<UIInput>().value = "player at home";
		GameObject.Find("Body").GetComponent<UIInput>().value = "The pusher stopped.";
		click("SendButton");
		wait(() => results.Count == 2, 30f, "the wrong email told");
		click("ErrorButton");
		GameObject.Find("Email").GetComponent<UIInput>().value = "player@example.com";
		click("SendButton");
		wait(() => results.Count == 3, 30f, "the send ended");
		Assert.Equal(0, Debug.ExceptionCount);
		return string.Join(" ", results);
	}

	// ---- the in-game unit tests where the game has run ----

	[Fact]
	public void where_the_game_has_run_the_in_game_unit_tests_pass_but_the_two_seasonal_ones()
	{
		FreshStart.run(typeof(ServerJobTests), nameof(play_until_the_manifest_is_cached), device("phone"));
		FreshStart.run(typeof(ServerJobTests), nameof(play_until_the_manifest_is_cached), device("phone"));
		string failed = (string)FreshStart.run(typeof(InGameUnitTestRunTests), nameof(InGameUnitTestRunTests.run_the_tests), device("phone"));
		Assert.Equal("SeasonalEventUnitTests.initialize SeasonalEventUnitTests.test_phase_change", failed);
	}

	/// <summary>A session (a new player's, then a returning one's) that saves and caches the content manifest.</summary>
	public static object play_until_the_manifest_is_cached(string data)
	{
		Play.start_to_machine(data);
		wait(() => DownloadManager.Instance.IsSystemReady, 30f, "the manifest");
		Engine.Quit();
		Play.frames(2);
		return null;
	}

	// ---- real-time prediction ----

	[Fact]
	public void a_tracked_model_gets_its_result_from_the_prediction_server()
	{
		double result = (double)FreshStart.run(typeof(ServerJobTests), nameof(track_the_churn_model), device("phone"));
		Assert.InRange(result, 0.0, 1.0);
	}

	public static object track_the_churn_model(string data)
	{
		Play.start_to_machine(data);
		// What ChurnModel does once it is enabled: the model's input values go to the server.
		Singleton<RealTimePredictionManager>.Instance.start_model_tracking("Churn");
		wait(() => Singleton<RealTimePredictionManager>.Instance.get_model_results("Churn").Length == 1, 30f, "the model's result");
		Dictionary<string, object> result = Singleton<RealTimePredictionManager>.Instance.get_model_results("Churn")[0];
		Assert.Equal(new[] { "Churn" }, new List<string>(result.Keys).ToArray());
		Assert.Equal(0, Debug.ExceptionCount);
		return Convert.ToDouble(result["Churn"], System.Globalization.CultureInfo.InvariantCulture);
	}
}
