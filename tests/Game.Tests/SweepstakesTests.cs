/*
 * Each test gives SweepstakesApiRelay a canned answer through the static UnitTestResponseData and
 * calls a SweepstakesManager request. It then runs two frames so the reply is handled and checks
 * what the manager's static events delivered. The canned tables are edited in place before use to
 * reach extra branches, such as an undrawn result or an unknown claim state. The constructor and
 * Dispose clear the canned answer, and Dispose restores network reachability, because both are
 * static and would carry into other tests. Event handlers are removed in finally blocks for the
 * same reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyleBex;
using CyleBex.Sweepstakes;
using UnityEngine;
using Xunit;

/// <summary>
/// The branches of the sweepstakes client (SweepstakesManager through SweepstakesApiRelay) that the server stand-in
/// of ServerJobTests does not reach, on the canned answers of SweepstakesUnitTestTables, and without a network.
/// </summary>
public class SweepstakesTests : EngineTestBase
{
	public SweepstakesTests()
	{
		// Cleared so that a request in this test cannot pick up an answer left behind by another
		// test.
		SweepstakesApiRelay.UnitTestResponseData = null;
	}

	public override void Dispose()
	{
		SweepstakesApiRelay.UnitTestResponseData = null;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		base.Dispose();
	}

	[Fact]
	public void results_are_split_into_drawn_and_undrawn_with_the_players_prize_tier()
	{
		List<SweepstakesResultInfo> pending = null;
		List<SweepstakesResultInfo> uncalculated = null;
		Action<List<SweepstakesResultInfo>, List<SweepstakesResultInfo>> on_results = (p, u) => { pending = p; uncalculated = u; };
		SweepstakesManager.on_get_sweepstakes_results_complete += on_results;
		try
		{
			Dictionary<string, object> answer = SweepstakesUnitTestTables.TEST_CLIENT_GET_RESULTS_2ND_WINNER_HASHTABLE;
			List<object> results = (List<object>)((Dictionary<string, object>)answer["data"])["results"];
			// Adds a weekly result with is_calculated false. It must land in the second list with
			// its entry count of 7, while the drawn one stays alone in the first.
			results.Add(new Dictionary<string, object> { { "sweepstakes_guid", "weekly-not-drawn" }, { "type", "weekly" }, { "user_entry_count", 7 }, { "is_calculated", false } });
			SweepstakesApiRelay.UnitTestResponseData = answer;
			Singleton<SweepstakesManager>.Instance.get_results();
			// Two frames give the request time to finish and raise its event before the captured
			// lists are read.
			run_frames(2);

			SweepstakesResultInfo drawn = Assert.Single(pending);
			Assert.Equal("2nd Place", drawn.UserReward.TierIdentifier);
			Assert.Equal(500, drawn.UserReward.Rewards.Single().RewardAmount);
			Assert.Equal(3, drawn.RewardTiers.Single(x => x.TierIdentifier == "Honorable Mention").Winners.Count);
			// The jackpot tier is kept in the tier list even though it is not a valid object.
			Assert.False(drawn.RewardTiers.Find(x => x.TierIdentifier == "Jackpot").IsValidObject);
			Assert.Equal(7, Assert.Single(uncalculated).UserEntryCount);
			// The manager keeps the same list instance it passed to the listener, not a copy.
			Assert.Same(uncalculated, Singleton<SweepstakesManager>.Instance.UncalculatedSweepstakes);
		}
		finally
		{
			SweepstakesManager.on_get_sweepstakes_results_complete -= on_results;
		}
	}

	[Fact]
	public void history_reads_the_claim_state_of_each_won_drawing()
	{
		UserHistoryInfo history = new UserHistoryInfo();
		// The handler replaces the local object with the one the history event delivers, ignoring
		// the error code.
		Action<UserHistoryInfo, SweepstakesApiRelay.ErrorCode> on_history = (h, error) => history = h;
		SweepstakesManager.on_get_user_history_complete += on_history;
		try
		{
			Dictionary<string, object> answer = SweepstakesUnitTestTables.TEST_CLIENT_GET_USER_HISTORY_SUCCESS_CLAIM_STATES_HASHTABLE;
			// Edits the claim_state of the first two drawings, so the parsing of each state name
			// can be checked against the values asserted below.
			List<object> drawings = (List<object>)((Dictionary<string, object>)answer["data"])["sweepstakes"];
			((Dictionary<string, object>)drawings[0])["claim_state"] = "processing";
			((Dictionary<string, object>)drawings[1])["claim_state"] = "NoSuchState";
			SweepstakesApiRelay.UnitTestResponseData = answer;
			Singleton<SweepstakesManager>.Instance.get_user_history();
			run_frames(2);

			Assert.True(history.IsValidObject);
			// The canned history holds 15 drawings; the third keeps its unedited state, so it
			// still reads as Sent.
			Assert.Equal(15, history.Sweepstakes.Count);
			Assert.Equal(ClaimState.Processing, history.Sweepstakes[0].CurrentState); // names are read in any case
			Assert.Equal(ClaimState.Inactive, history.Sweepstakes[1].CurrentState);   // an unknown state is no claim
			Assert.Equal(ClaimState.Sent, history.Sweepstakes[2].CurrentState);
			Assert.Equal(2000, history.Sweepstakes[1].Awards.Single().RewardAmount);
			Assert.Equal(95f, history.CurrentYearWinnings.CurrentWinnings);
		}
		finally
		{
			SweepstakesManager.on_get_user_history_complete -= on_history;
		}
	}

	[Fact]
	public void without_network_every_request_ends_in_its_error_event()
	{
		// With reachability set to NotReachable, each of the four requests below must end in its
		// own failure event carrying NO_CONNECTION.
		Application.internetReachability = NetworkReachability.NotReachable;
		List<string> events = new List<string>();
		// Each handler records the error. Where the event carries data, it also records whether
		// that data is missing: a null list for active sweepstakes, an invalid object for history.
		Action<List<Sweepstake>, SweepstakesApiRelay.ErrorCode> on_active = (list, error) => events.Add("active " + (list == null) + " " + error);
		Action<SweepstakesApiRelay.ErrorCode> on_claim_failed = error => events.Add("claim " + error);
		Action<SweepstakesApiRelay.ErrorCode> on_results_failed = error => events.Add("results " + error);
		Action<UserHistoryInfo, SweepstakesApiRelay.ErrorCode> on_history = (h, error) => events.Add("history " + h.IsValidObject + " " + error);
		SweepstakesManager.on_get_active_sweepstakes_complete += on_active;
		SweepstakesManager.on_claim_entry_failed += on_claim_failed;
		SweepstakesManager.on_get_sweepstakes_results_failed += on_results_failed;
		SweepstakesManager.on_get_user_history_complete += on_history;
		try
		{
			Singleton<SweepstakesManager>.Instance.get_active_sweepstakes();
			Singleton<SweepstakesManager>.Instance.claim_entry("any-entry", true);
			Singleton<SweepstakesManager>.Instance.get_results();
			Singleton<SweepstakesManager>.Instance.get_user_history();
			run_frames(2);

			// The events come in the order the requests were made, and a missing connection logs
			// neither an error nor an exception.
			Assert.Equal(new[] { "active True NO_CONNECTION", "claim NO_CONNECTION", "results NO_CONNECTION", "history False NO_CONNECTION" }, events);
			Assert.Equal(0, Debug.ExceptionCount);
			Assert.Equal(0, Debug.ErrorCount);
		}
		finally
		{
			SweepstakesManager.on_get_active_sweepstakes_complete -= on_active;
			SweepstakesManager.on_claim_entry_failed -= on_claim_failed;
			SweepstakesManager.on_get_sweepstakes_results_failed -= on_results_failed;
			SweepstakesManager.on_get_user_history_complete -= on_history;
		}
	}
}
