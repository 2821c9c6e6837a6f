using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// B11: the game's server calls from the start, through the maker's HTTP transport (GCHttpCall and the Android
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
}
