using System;
using System.Collections.Generic;
using System.Linq;
using CyleBex;
using CyleBex.Sweepstakes;

/// <summary>
/// The client of the sweepstakes server: fetches the active sweepstakes with the player's entries, claims entries,
/// fetches drawing results and the player's prize history, and sends a winner's details, prize claim and tax-form
/// request. Every request goes through SweepstakesApiRelay and ends in one of the static events below, on a later
/// frame; SweepstakesClientManager turns them into the game's state and UI.
/// </summary>
public class SweepstakesManager : Singleton<SweepstakesManager>
{
	/// <summary>
	/// Player values the server's eligibility rules use.
	/// </summary>
	public enum PlayerValueType
	{
		/// <summary>The player's level.</summary>
		Level
	}

	/// <summary>
	/// Placeholder keys of the unit-test verify answers and the emails they stand for (see VerifyPersonalInfo).
	/// </summary>
	public static List<KeyValuePair<string, string>> unit_test_keys = null;

	/// <summary>
	/// Placeholder names of the unit-test verify answers and the full names they stand for.
	/// </summary>
	public static List<KeyValuePair<string, string>> unit_test_names = null;

	private static readonly Dictionary<PlayerValueType, object> s_player_values = new Dictionary<PlayerValueType, object>();
	private static readonly Dictionary<PlayerValueType, object> s_player_required_values = new Dictionary<PlayerValueType, object>();

	/// <summary>
	/// The active sweepstakes with the player's entries (empty when none are active), or null and the error.
	/// </summary>
	public static event Action<List<Sweepstake>, SweepstakesApiRelay.ErrorCode> on_get_active_sweepstakes_complete;

	/// <summary>
	/// What a claim gave, per sweepstake, and the entries left to claim per sweepstake id.
	/// </summary>
	public static event Action<List<ClaimResult>, Dictionary<string, List<EntryInfo>>> on_claim_entry_complete;

	/// <summary>
	/// A claim failed.
	/// </summary>
	public static event Action<SweepstakesApiRelay.ErrorCode> on_claim_entry_failed;

	/// <summary>
	/// The drawn results waiting to be shown, and the ended drawings not drawn yet.
	/// </summary>
	public static event Action<List<SweepstakesResultInfo>, List<SweepstakesResultInfo>> on_get_sweepstakes_results_complete;

	/// <summary>
	/// Fetching the results failed.
	/// </summary>
	public static event Action<SweepstakesApiRelay.ErrorCode> on_get_sweepstakes_results_failed;

	/// <summary>
	/// The player's prize history (the default history with an error).
	/// </summary>
	public static event Action<UserHistoryInfo, SweepstakesApiRelay.ErrorCode> on_get_user_history_complete;

	/// <summary>
	/// How checking a winner's name and email went (the default results with an error).
	/// </summary>
	public static event Action<VerifyPersonalInfo.VerifyResults, SweepstakesApiRelay.ErrorCode> on_verify_personal_info_results_complete;

	/// <summary>
	/// How sending a winner's name and email (for the verification email) went.
	/// </summary>
	public static event Action<SweepstakesApiRelay.ErrorCode> on_submit_personal_info_results_complete;

	/// <summary>
	/// How claiming a prize went.
	/// </summary>
	public static event Action<SweepstakesApiRelay.ErrorCode> on_claim_reward_complete;

	/// <summary>
	/// How asking for the tax-form email went.
	/// </summary>
	public static event Action<SweepstakesApiRelay.ErrorCode> on_request_tax_info_complete;

	/// <summary>
	/// The active sweepstakes of the last complete fetch; empty before one.
	/// </summary>
	public List<Sweepstake> CurrentActiveSweepstakes { get; private set; }

	/// <summary>
	/// The ended drawings that the server had not drawn at the last results fetch.
	/// </summary>
	public List<SweepstakesResultInfo> UncalculatedSweepstakes { get; private set; }

	/// <summary>
	/// The running promotion, as of the last fetch of the active sweepstakes.
	/// </summary>
	public PromotionInfo Promotion { get; private set; }

	/// <summary>
	/// Whether the server runs sweepstakes for this game; false until the server has said so.
	/// </summary>
	public bool SystemEnabled { get; private set; }

	/// <summary>
	/// The email the player last sent with a prize claim or check.
	/// </summary>
	public string LastEmail { get; private set; }

	/// <summary>
	/// The full name the player last sent with a prize claim or check.
	/// </summary>
	public string LastFullName { get; private set; }

	/// <summary>
	/// Made by Singleton.Instance.
	/// </summary>
	public SweepstakesManager()
	{
		CurrentActiveSweepstakes = new List<Sweepstake>();
		UncalculatedSweepstakes = new List<SweepstakesResultInfo>();
		LastEmail = string.Empty;
		LastFullName = string.Empty;
	}

	/// <summary>
	/// Sets a player value that goes with every request, for the server's eligibility rules.
	/// </summary>
	public static void set_player_value(PlayerValueType type, object value)
	{
		s_player_values[type] = value;
	}

	/// <summary>
	/// The value the promotion requires of the player (e.g. the unlock level); null if it requires none.
	/// </summary>
	public static object get_player_required_value(PlayerValueType type)
	{
		object value;
		return s_player_required_values.TryGetValue(type, out value) ? value : null;
	}

	/// <summary>
	/// Fetches the active sweepstakes, then the promotion, then the player's entry counts, then the entries the player
	/// can claim, and raises on_get_active_sweepstakes_complete with the whole; with none active, after the first step.
	/// </summary>
	public void get_active_sweepstakes()
	{
		SweepstakesApiRelay.send("get_active_sweepstakes", make_body(), (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				raise_active_sweepstakes(null, error);
				return;
			}

			SystemEnabled = SweepstakesJson.get_bool(data, "system_enabled");
			List<Sweepstake> sweepstakes = new List<Sweepstake>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "sweepstakes"))
			{
				Sweepstake sweepstake = new Sweepstake(item);
				if (!string.IsNullOrEmpty(sweepstake.SweepstakeGUID))
				{
					sweepstakes.Add(sweepstake);
				}
			}

			if (sweepstakes.Count == 0)
			{
				CurrentActiveSweepstakes = sweepstakes;
				raise_active_sweepstakes(sweepstakes, SweepstakesApiRelay.ErrorCode.None);
				return;
			}

			get_promotion_info(sweepstakes);
		});
	}

	/// <summary>
	/// Second step of get_active_sweepstakes: the promotion and what it requires of the player.
	/// </summary>
	private void get_promotion_info(List<Sweepstake> sweepstakes)
	{
		SweepstakesApiRelay.send("get_promotion_info", make_body(), (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				raise_active_sweepstakes(null, error);
				return;
			}

			Dictionary<string, object> promotion = SweepstakesJson.get_map(data, "promotion");
			Promotion = new PromotionInfo(promotion);
			s_player_required_values.Clear();
			Dictionary<string, object> requirements = SweepstakesJson.get_map(promotion, "player_requirements");
			if (requirements != null)
			{
				foreach (PlayerValueType type in Enum.GetValues(typeof(PlayerValueType)))
				{
					object value;
					if (requirements.TryGetValue(type.ToString(), out value))
					{
						s_player_required_values[type] = value;
					}
				}
			}

			get_user_info(sweepstakes);
		});
	}

	/// <summary>
	/// Third step of get_active_sweepstakes: the player's entry count in each sweepstake.
	/// </summary>
	private void get_user_info(List<Sweepstake> sweepstakes)
	{
		SweepstakesApiRelay.send("get_user_info", make_body(), (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				raise_active_sweepstakes(null, error);
				return;
			}

			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "entries"))
			{
				Sweepstake sweepstake = sweepstakes.Find(x => x.SweepstakeGUID == SweepstakesJson.get_string(item, "sweepstakes_guid"));
				if (sweepstake != null)
				{
					sweepstake.CurrentEntryCount = SweepstakesJson.get_int(item, "entry_count");
				}
			}

			get_available_entries(sweepstakes);
		});
	}

	/// <summary>
	/// Last step of get_active_sweepstakes: the entries the player can claim and the auto entries of each sweepstake.
	/// </summary>
	private void get_available_entries(List<Sweepstake> sweepstakes)
	{
		SweepstakesApiRelay.send("get_available_entries", make_body(), (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				raise_active_sweepstakes(null, error);
				return;
			}

			apply_available_entries(sweepstakes, data);
			CurrentActiveSweepstakes = sweepstakes;
			raise_active_sweepstakes(sweepstakes, SweepstakesApiRelay.ErrorCode.None);
		});
	}

	/// <summary>
	/// Claims the entry (doubled when the player watched the video). On success the sweepstakes' entry counts and
	/// entry lists are brought up to date before on_claim_entry_complete is raised.
	/// </summary>
	public void claim_entry(string entry_guid, bool double_entries)
	{
		Dictionary<string, object> body = make_body();
		body["entry_guid"] = entry_guid;
		body["double_entries"] = double_entries;

		SweepstakesApiRelay.send("claim_entry", body, (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				if (on_claim_entry_failed != null)
				{
					on_claim_entry_failed(error);
				}
				return;
			}

			List<ClaimResult> claim_results = new List<ClaimResult>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "claim_results"))
			{
				ClaimResult claim_result = new ClaimResult(item);
				claim_results.Add(claim_result);

				Sweepstake sweepstake = CurrentActiveSweepstakes.Find(x => x.SweepstakeGUID == claim_result.SweepstakeGUID);
				if (sweepstake != null)
				{
					sweepstake.CurrentEntryCount += claim_result.EntriesAwarded;
				}
			}

			// The claimed entry is used up even where the answer lists no entries left.
			foreach (Sweepstake sweepstake in CurrentActiveSweepstakes)
			{
				sweepstake.AvailableEntries.RemoveAll(x => x.EntryGUID == entry_guid);
			}
			Dictionary<string, List<EntryInfo>> remaining_entries = apply_available_entries(CurrentActiveSweepstakes, data);

			if (on_claim_entry_complete != null)
			{
				on_claim_entry_complete(claim_results, remaining_entries);
			}
		});
	}

	/// <summary>
	/// Fetches the results of the player's drawings that have not been acknowledged, split into drawn and not yet drawn.
	/// </summary>
	public void get_results()
	{
		SweepstakesApiRelay.send("get_results", make_body(), (error, data) =>
		{
			if (error != SweepstakesApiRelay.ErrorCode.None)
			{
				if (on_get_sweepstakes_results_failed != null)
				{
					on_get_sweepstakes_results_failed(error);
				}
				return;
			}

			List<SweepstakesResultInfo> pending_results = new List<SweepstakesResultInfo>();
			List<SweepstakesResultInfo> uncalculated_results = new List<SweepstakesResultInfo>();
			foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "results"))
			{
				SweepstakesResultInfo result = new SweepstakesResultInfo(item);
				if (!result.IsValidObject)
				{
					continue;
				}
				(result.IsCalculated ? pending_results : uncalculated_results).Add(result);
			}

			UncalculatedSweepstakes = uncalculated_results;

			if (on_get_sweepstakes_results_complete != null)
			{
				on_get_sweepstakes_results_complete(pending_results, uncalculated_results);
			}
		});
	}

	/// <summary>
	/// Tells the server the player has seen these results, so they are not sent again.
	/// </summary>
	public void acknowledge_result(List<string> sweepstakes_guids)
	{
		Dictionary<string, object> body = make_body();
		body["sweepstakes_guids"] = new List<object>(sweepstakes_guids.Cast<object>());
		SweepstakesApiRelay.send("acknowledge_results", body, null);
	}

	/// <summary>
	/// Fetches the player's prize history.
	/// </summary>
	public void get_user_history()
	{
		SweepstakesApiRelay.send("get_user_history", make_body(), (error, data) =>
		{
			UserHistoryInfo history = error == SweepstakesApiRelay.ErrorCode.None ? new UserHistoryInfo(data) : new UserHistoryInfo();
			if (on_get_user_history_complete != null)
			{
				on_get_user_history_complete(history, error);
			}
		});
	}

	/// <summary>
	/// Checks the winner's typed email and full name against those the server has verified for the player.
	/// </summary>
	public void verify_stored_personal_info(string sweepstakes_guid, string email, string full_name)
	{
		remember_personal_info(email, full_name);
		Dictionary<string, object> body = make_body();
		body["sweepstakes_guid"] = sweepstakes_guid;
		body["email_hash"] = VerifyPersonalInfo.hash_email(email);
		body["full_name"] = full_name;

		SweepstakesApiRelay.send("verify_personal_info", body, (error, data) =>
		{
			VerifyPersonalInfo.VerifyResults results = error == SweepstakesApiRelay.ErrorCode.None
				? VerifyPersonalInfo.read_results(data, email, full_name, unit_test_keys, unit_test_names)
				: new VerifyPersonalInfo.VerifyResults();
			if (on_verify_personal_info_results_complete != null)
			{
				on_verify_personal_info_results_complete(results, error);
			}
		});
	}

	/// <summary>
	/// Sends the winner's email and full name, for the server to send the verification email.
	/// </summary>
	public void submit_personal_info(string sweepstakes_guid, string email, string full_name)
	{
		remember_personal_info(email, full_name);
		send_prize_request("submit_personal_info", sweepstakes_guid, email, full_name, () => on_submit_personal_info_results_complete);
	}

	/// <summary>
	/// Claims the prize of the drawing for the winner with this email and full name.
	/// </summary>
	public void claim_reward(string sweepstakes_guid, string email, string full_name)
	{
		remember_personal_info(email, full_name);
		send_prize_request("claim_reward", sweepstakes_guid, email, full_name, () => on_claim_reward_complete);
	}

	/// <summary>
	/// Asks the server to email the winner the tax form for the drawing's prize.
	/// </summary>
	public void request_tax_info(string sweepstakes_guid)
	{
		send_prize_request("request_tax_info", sweepstakes_guid, null, null, () => on_request_tax_info_complete);
	}

	/// <summary>
	/// Sends a request about a won prize and raises the event that get_event reads when the answer comes (read then,
	/// so listeners added meanwhile are told).
	/// </summary>
	private void send_prize_request(string action, string sweepstakes_guid, string email, string full_name, Func<Action<SweepstakesApiRelay.ErrorCode>> get_event)
	{
		Dictionary<string, object> body = make_body();
		body["sweepstakes_guid"] = sweepstakes_guid;
		if (email != null)
		{
			body["email"] = email;
			body["full_name"] = full_name;
		}

		SweepstakesApiRelay.send(action, body, (error, data) =>
		{
			Action<SweepstakesApiRelay.ErrorCode> handler = get_event();
			if (handler != null)
			{
				handler(error);
			}
		});
	}

	/// <summary>
	/// Keeps the details the player sent, to fill the next claim form.
	/// </summary>
	private void remember_personal_info(string email, string full_name)
	{
		LastEmail = email ?? string.Empty;
		LastFullName = full_name ?? string.Empty;
	}

	/// <summary>
	/// Puts the entries and auto entries of an answer's "available_entries" ({sweepstakes_guid, entries,
	/// auto_entries} per sweepstake) into the sweepstakes, and gives the entries by sweepstake id.
	/// </summary>
	private static Dictionary<string, List<EntryInfo>> apply_available_entries(List<Sweepstake> sweepstakes, Dictionary<string, object> data)
	{
		Dictionary<string, List<EntryInfo>> entries_by_guid = new Dictionary<string, List<EntryInfo>>();
		foreach (Dictionary<string, object> item in SweepstakesJson.get_maps(data, "available_entries"))
		{
			string sweepstake_guid = SweepstakesJson.get_string(item, "sweepstakes_guid");
			List<EntryInfo> entries = EntryInfo.read_list(item, "entries");
			entries_by_guid[sweepstake_guid] = entries;

			Sweepstake sweepstake = sweepstakes.Find(x => x.SweepstakeGUID == sweepstake_guid);
			if (sweepstake != null)
			{
				sweepstake.AvailableEntries = new List<EntryInfo>(entries);
				sweepstake.AutoEntries = AutoEntryInfo.read_list(item, "auto_entries");
			}
		}
		return entries_by_guid;
	}

	/// <summary>
	/// The fields every request carries: the player values.
	/// </summary>
	private static Dictionary<string, object> make_body()
	{
		Dictionary<string, object> player_values = new Dictionary<string, object>();
		foreach (KeyValuePair<PlayerValueType, object> value in s_player_values)
		{
			player_values[value.Key.ToString()] = value.Value;
		}
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["player_values"] = player_values;
		return body;
	}

	/// <summary>
	/// Raises on_get_active_sweepstakes_complete.
	/// </summary>
	private static void raise_active_sweepstakes(List<Sweepstake> sweepstakes, SweepstakesApiRelay.ErrorCode error)
	{
		if (on_get_active_sweepstakes_complete != null)
		{
			on_get_active_sweepstakes_complete(sweepstakes, error);
		}
	}
}
