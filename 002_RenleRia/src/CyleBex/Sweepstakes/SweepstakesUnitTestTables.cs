using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyleBex.Sweepstakes
{
	/// <summary>
	/// Canned sweepstakes server answers, for SweepstakesApiRelay.UnitTestResponseData: the debug menu and tests play
	/// the sweepstakes through them without a server. Each read builds a new answer, its dates counted from now by
	/// network time, so the sweepstakes in it are running when it is used. The answers fit together: the daily
	/// sweepstake DAILY_GUID and the weekly WEEKLY_GUID, with a result of RESULT_GUID.
	/// </summary>
	public static class SweepstakesUnitTestTables
	{
		/// <summary>
		/// The daily sweepstake of the canned answers.
		/// </summary>
		public const string DAILY_GUID = "unit-test-daily-sweepstake";

		/// <summary>
		/// The weekly sweepstake of the canned answers.
		/// </summary>
		public const string WEEKLY_GUID = "unit-test-weekly-sweepstake";

		/// <summary>
		/// The drawn (yesterday's daily) sweepstake of the canned results.
		/// </summary>
		public const string RESULT_GUID = "unit-test-drawn-sweepstake";

		/// <summary>
		/// The daily entry that can be claimed today.
		/// </summary>
		public const string TODAY_ENTRY_GUID = "unit-test-entry-today";

		/// <summary>
		/// The two running sweepstakes, daily and weekly.
		/// </summary>
		public static Dictionary<string, object> TEST_GET_ACTIVE_SWEEPSTAKES_HASHTABLE
		{
			get
			{
				DateTime today = NetworkTime.ProjectedDate.Date;
				return answer(new Dictionary<string, object>
				{
					{ "system_enabled", true },
					{ "sweepstakes", new List<object>
						{
							new Dictionary<string, object>
							{
								{ "sweepstakes_guid", DAILY_GUID }, { "name", "Daily Drawing" }, { "type", "daily" },
								{ "start_date", date(today) }, { "end_date", date(today.AddDays(1)) },
								{ "max_entries", 10 }, { "entry_claim_video_multiplier", 2 },
								{ "reward_tiers", tiers("PremiumCurrency", 1000, 500, 250, 50, 5, false) }
							},
							new Dictionary<string, object>
							{
								{ "sweepstakes_guid", WEEKLY_GUID }, { "name", "Weekly Drawing" }, { "type", "weekly" },
								{ "start_date", date(today.AddDays(-2)) }, { "end_date", date(today.AddDays(5)) },
								{ "max_entries", 50 }, { "entry_claim_video_multiplier", 1 },
								{ "reward_tiers", tiers("AmazonGiftCard", 10000, 5000, 2000, 500, 100, false) }
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// No sweepstake is running.
		/// </summary>
		public static Dictionary<string, object> TEST_GET_ACTIVE_SWEEPSTAKES_NONE_AVAILABLE_HASHTABLE
		{
			get
			{
				return answer(new Dictionary<string, object>
				{
					{ "system_enabled", true },
					{ "sweepstakes", new List<object>() }
				});
			}
		}

		/// <summary>
		/// A Dozer Dollar promotion that opens at level 5.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_PROMOTION_INFO_HASHTABLE
		{
			get
			{
				return answer(new Dictionary<string, object>
				{
					{ "promotion", new Dictionary<string, object>
						{
							{ "type", "VirtualCurrency" },
							{ "disclosure_text", "NO PURCHASE NECESSARY. Void where prohibited. See the official rules." },
							{ "rules_url", string.Empty },
							{ "player_requirements", new Dictionary<string, object> { { "Level", 5 } } }
						}
					}
				});
			}
		}

		/// <summary>
		/// The player has no daily entries yet and 3 weekly entries.
		/// </summary>
		public static Dictionary<string, object> TEST_GET_USER_INFO_HASHTABLE
		{
			get
			{
				return answer(new Dictionary<string, object>
				{
					{ "entries", new List<object>
						{
							new Dictionary<string, object> { { "sweepstakes_guid", DAILY_GUID }, { "entry_count", 0 } },
							new Dictionary<string, object> { { "sweepstakes_guid", WEEKLY_GUID }, { "entry_count", 3 } }
						}
					}
				});
			}
		}

		/// <summary>
		/// Today's general daily entry (1 entry) can be claimed; 4 of the 5 daily claims for a weekly bonus entry are
		/// done.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_AVAILABLE_ENTRIES_HASHTABLE
		{
			get
			{
				DateTime today = NetworkTime.ProjectedDate.Date;
				return answer(new Dictionary<string, object>
				{
					{ "available_entries", new List<object>
						{
							new Dictionary<string, object>
							{
								{ "sweepstakes_guid", DAILY_GUID },
								{ "entries", new List<object>
									{
										new Dictionary<string, object>
										{
											{ "entry_guid", TODAY_ENTRY_GUID }, { "entry_type", "general" },
											{ "start_date", date(today) }, { "end_date", date(today.AddDays(1)) },
											{ "num_entries_awarded", 1 }
										}
									}
								},
								{ "auto_entries", new List<object> { auto_entry(4) } }
							},
							new Dictionary<string, object>
							{
								{ "sweepstakes_guid", WEEKLY_GUID },
								{ "entries", new List<object>() },
								{ "auto_entries", new List<object>() }
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// Claiming today's entry gave 1 daily entry and, as the fifth daily claim, 1 weekly bonus entry; no daily entry
		/// is left today.
		/// </summary>
		public static Dictionary<string, object> TEST_CLAIM_ENTRY_MULTIPLE_HASHTABLE
		{
			get
			{
				return answer(new Dictionary<string, object>
				{
					{ "claim_results", new List<object>
						{
							new Dictionary<string, object> { { "sweepstakes_guid", DAILY_GUID }, { "entries_awarded", 1 } },
							new Dictionary<string, object> { { "sweepstakes_guid", WEEKLY_GUID }, { "entries_awarded", 1 } }
						}
					},
					{ "available_entries", new List<object>
						{
							new Dictionary<string, object>
							{
								{ "sweepstakes_guid", DAILY_GUID },
								{ "entries", new List<object>() },
								{ "auto_entries", new List<object> { auto_entry(0) } }
							}
						}
					}
				});
			}
		}

		/// <summary>
		/// No results wait.
		/// </summary>
		public static Dictionary<string, object> TEST_GET_PENDING_RESULTS_NO_DATA_HASHTABLE
		{
			get { return answer(new Dictionary<string, object> { { "results", new List<object>() } }); }
		}

		/// <summary>
		/// Yesterday's daily drawing, which the player entered 5 times and did not win.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_NOT_WINNER_HASHTABLE
		{
			get { return results(null); }
		}

		/// <summary>
		/// Yesterday's daily drawing; the player won the grand prize.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_1ST_WINNER_HASHTABLE
		{
			get { return results("Grand Prize"); }
		}

		/// <summary>
		/// Yesterday's daily drawing; the player won 2nd place.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_2ND_WINNER_HASHTABLE
		{
			get { return results("2nd Place"); }
		}

		/// <summary>
		/// Yesterday's daily drawing; the player won 3rd place.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_3RD_WINNER_HASHTABLE
		{
			get { return results("3rd Place"); }
		}

		/// <summary>
		/// Yesterday's daily drawing; the player won an honorable mention.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_HM_WINNER_HASHTABLE
		{
			get { return results("Honorable Mention"); }
		}

		/// <summary>
		/// Yesterday's daily drawing; the player won a consolation prize.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_RESULTS_CON_WINNER_HASHTABLE
		{
			get { return results("Consolation"); }
		}

		/// <summary>
		/// A history with one won drawing in each claim state: a 500 Dozer Dollar prize waiting (Pending), a $20 gift
		/// card being processed (Processing), a sent and a viewed prize, and the states of the claim steps.
		/// </summary>
		public static Dictionary<string, object> TEST_CLIENT_GET_USER_HISTORY_SUCCESS_CLAIM_STATES_HASHTABLE
		{
			get
			{
				List<object> drawings = new List<object>
				{
					drawn(1, ClaimState.Pending, "PremiumCurrency", 500),
					drawn(2, ClaimState.Processing, "AmazonGiftCard", 2000),
					drawn(3, ClaimState.Sent, "PremiumCurrency", 1000),
					drawn(4, ClaimState.Viewed, "AmazonGiftCard", 500),
					drawn(5, ClaimState.ReadyToClaimSweepstakes, "AmazonGiftCard", 1000),
					drawn(6, ClaimState.NotValidatedButReadyToClaim, "AmazonGiftCard", 500),
					drawn(7, ClaimState.ClaimedButNotValidated, "AmazonGiftCard", 500),
					drawn(8, ClaimState.ClaimedAndValidatedPendingRewardChoice, "AmazonGiftCard", 1000),
					drawn(9, ClaimState.PaymentConfirmationPending, "AmazonGiftCard", 2000),
					drawn(10, ClaimState.ClaimedAndValidated, "AmazonGiftCard", 500),
					drawn(11, ClaimState.NotATierOneWinner, "PremiumCurrency", 50),
					drawn(12, ClaimState.ShippingUnsuccessful, "AmazonGiftCard", 100),
					drawn(13, ClaimState.Unclaimed, "PremiumCurrency", 250),
					drawn(14, ClaimState.Expired, "AmazonGiftCard", 10000),
					drawn(15, ClaimState.ClaimFailed, "PremiumCurrency", 5000)
				};
				return answer(new Dictionary<string, object>
				{
					{ "current_year_winnings", year_winnings(95.0) },
					{ "sweepstakes", drawings }
				});
			}
		}

		/// <summary>
		/// The player has won nothing.
		/// </summary>
		public static Dictionary<string, object> TEST_GET_USER_HISTORY_NO_DATA_HASHTABLE
		{
			get
			{
				return answer(new Dictionary<string, object>
				{
					{ "current_year_winnings", year_winnings(0) },
					{ "sweepstakes", new List<object>() }
				});
			}
		}

		/// <summary>
		/// The name is verified but the email ("hash_1", see SweepstakesManager.unit_test_keys) is not.
		/// </summary>
		public static Dictionary<string, object> TEST_VERIFY_PERSONAL_INFO_NOT_VERIFIED_EMAIL_HASHTABLE
		{
			get { return verify(false, false); }
		}

		/// <summary>
		/// Email and name are verified; the winnings are under the tax-form limit.
		/// </summary>
		public static Dictionary<string, object> TEST_VERIFY_PERSONAL_INFO_VERIFIED_UNDER_LIMIT_HASHTABLE
		{
			get { return verify(true, false); }
		}

		/// <summary>
		/// Email and name are verified; the winnings are over the tax-form limit.
		/// </summary>
		public static Dictionary<string, object> TEST_VERIFY_PERSONAL_INFO_VERIFIED_OVER_LIMIT_NEEDS_TAX_INFO_HASHTABLE
		{
			get { return verify(true, true); }
		}

		/// <summary>
		/// The verification email was sent.
		/// </summary>
		public static Dictionary<string, object> TEST_SUBMIT_PERSONAL_INFO_SUCCESS_HASHTABLE
		{
			get { return answer(new Dictionary<string, object> { { "email_sent", true } }); }
		}

		/// <summary>
		/// The prize claim was taken and is being processed.
		/// </summary>
		public static Dictionary<string, object> TEST_CLAIM_REWARD_SUCCESS_HASHTABLE
		{
			get { return answer(new Dictionary<string, object> { { "claim_state", ClaimState.Processing.ToString() } }); }
		}

		/// <summary>
		/// The tax-form email was sent.
		/// </summary>
		public static Dictionary<string, object> TEST_REQUEST_TAX_INFO_SUCCESS_HASHTABLE
		{
			get { return answer(new Dictionary<string, object> { { "email_sent", true } }); }
		}

		/// <summary>
		/// A server answer around the data.
		/// </summary>
		private static Dictionary<string, object> answer(Dictionary<string, object> data)
		{
			return new Dictionary<string, object> { { "data", data } };
		}

		/// <summary>
		/// A date as the server writes it (ISO 8601, UTC).
		/// </summary>
		private static string date(DateTime value)
		{
			return DateTime.SpecifyKind(value, DateTimeKind.Utc).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The five tiers with these prize amounts of the type; with drawn, each with its winners.
		/// </summary>
		private static List<object> tiers(string reward_type, int grand, int second, int third, int honorable, int consolation, bool drawn)
		{
			return new List<object>
			{
				tier(1, "Grand Prize", 1, reward_type, grand, drawn),
				tier(2, "2nd Place", 1, reward_type, second, drawn),
				tier(3, "3rd Place", 1, reward_type, third, drawn),
				tier(4, "Honorable Mention", 3, reward_type, honorable, drawn),
				tier(5, "Consolation", 5, reward_type, consolation, drawn)
			};
		}

		/// <summary>
		/// One tier; drawn gives it made-up winners "Player{tier}{n}#{id}".
		/// </summary>
		private static Dictionary<string, object> tier(int rank, string identifier, int num_winners, string reward_type, int amount, bool drawn)
		{
			List<object> winners = new List<object>();
			for (int i = 0; drawn && i < num_winners; i++)
			{
				winners.Add(string.Format(CultureInfo.InvariantCulture, "Player{0}{1}#{2}", rank, i + 1, 1000 + rank * 100 + i));
			}
			return new Dictionary<string, object>
			{
				{ "tier", rank }, { "tier_identifier", identifier }, { "num_winners", num_winners }, { "winners", winners },
				{ "rewards", new List<object> { new Dictionary<string, object> { { "reward_type", reward_type }, { "reward_amount", amount } } } }
			};
		}

		/// <summary>
		/// The daily sweepstake's auto entry toward the weekly one, with this progress of 5.
		/// </summary>
		private static Dictionary<string, object> auto_entry(int progress)
		{
			return new Dictionary<string, object>
			{
				{ "sweepstakes_guid", WEEKLY_GUID }, { "required_entry_count", 5 },
				{ "current_entry_progress", progress }, { "num_entries_awarded", 1 }
			};
		}

		/// <summary>
		/// The results answer: yesterday's daily drawing, drawn, with the player's prize tier (none if null).
		/// </summary>
		private static Dictionary<string, object> results(string won_tier)
		{
			DateTime today = NetworkTime.ProjectedDate.Date;
			List<object> reward_tiers = tiers("PremiumCurrency", 1000, 500, 250, 50, 5, true);
			Dictionary<string, object> result = new Dictionary<string, object>
			{
				{ "sweepstakes_guid", RESULT_GUID }, { "type", "daily" },
				{ "end_date", date(today) }, { "expire_date", date(today.AddDays(7)) },
				{ "user_entry_count", 5 }, { "is_calculated", true }, { "reward_tiers", reward_tiers }
			};
			foreach (object item in reward_tiers)
			{
				Dictionary<string, object> tier_data = (Dictionary<string, object>)item;
				if ((string)tier_data["tier_identifier"] == won_tier)
				{
					result["user_reward"] = tier_data;
				}
			}
			return answer(new Dictionary<string, object> { { "results", new List<object> { result } } });
		}

		/// <summary>
		/// A won drawing of the history, drawn the given number of days ago, claimable for 7 days.
		/// </summary>
		private static Dictionary<string, object> drawn(int days_ago, ClaimState state, string reward_type, int amount)
		{
			DateTime drawing_date = NetworkTime.ProjectedDate.Date.AddDays(-days_ago);
			return new Dictionary<string, object>
			{
				{ "sweepstakes_guid", "unit-test-history-" + days_ago }, { "drawing_date", date(drawing_date) },
				{ "expire_date", date(drawing_date.AddDays(7)) }, { "claim_state", state.ToString() },
				{ "claimed_email", string.Empty }, { "claimed_full_name", string.Empty },
				{ "awards", new List<object> { new Dictionary<string, object> { { "reward_type", reward_type }, { "reward_amount", amount } } } }
			};
		}

		/// <summary>
		/// This year's winnings.
		/// </summary>
		private static Dictionary<string, object> year_winnings(double amount)
		{
			return new Dictionary<string, object> { { "year", NetworkTime.ProjectedDate.Year }, { "current_winnings", amount } };
		}

		/// <summary>
		/// A verify answer for the placeholder email "hash_1" and name "name_1" (the name always verified).
		/// </summary>
		private static Dictionary<string, object> verify(bool email_verified, bool need_tax_info)
		{
			return answer(new Dictionary<string, object>
			{
				{ "emails", new Dictionary<string, object> { { "hash_1", email_verified } } },
				{ "names", new Dictionary<string, object> { { "name_1", true } } },
				{ "need_tax_info", need_tax_info }
			});
		}
	}
}
