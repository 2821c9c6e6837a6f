/*
 * Warns the player that a won sweepstakes prize will expire soon, firing a configurable number of
 * seconds before that expiry. NextExpiringSweepstakesInfo scans the manager's user history for the
 * earliest-expiring drawing that has a qualifying claim state and at least one award. FireTime and
 * AlertBodyText both call it, so each read scans the history again. Schedulable uses the manager's
 * IsUnlocked and HasUnclaimedPrizes flags and not that scan.
 */
using System;
using System.Collections;
using UnityEngine;
using CyleBex.Sweepstakes;

// Notification shown when a user has redeemable sweeptakes prize
public class NotificationSweepstakesPrizeExpiration : Notification
{
	/// <summary>
	/// The lead time moves FireTime earlier and also sets the hour count shown in the message.
	/// </summary>
	[SerializeField] private float m_seconds_before_expiration = 86400.0f; // Default time is 24 hours

	public override string Name
	{
		get { return "Sweepstakes"; }
	}

	public override DateTime FireTime
	{
		get
		{
			DrawnSweepstakeInfo sweepstake_info = NextExpiringSweepstakesInfo;

			// An invalid info means nothing qualified, and MaxValue is returned. Otherwise, with
			// the default lead, an expiry at 18:00 UTC gives 18:00 UTC one day earlier, converted
			// to local time.
			return sweepstake_info.IsValidObject ? sweepstake_info.ExpireDate.AddSeconds(-m_seconds_before_expiration).ToLocalTime() : DateTime.MaxValue;
		}
	}

	public override string AlertTypeId
	{
		get { return Name; }
	}

	public override string AlertActionText
	{
		get { return "Play!"; }
	}

	public override string AlertBodyText
	{
		get
		{
			DrawnSweepstakeInfo sweepstake_info = NextExpiringSweepstakesInfo;
			// Only the first award decides the wording and the amount.
			CyleBex.Sweepstakes.RewardInfo reward_info = sweepstake_info.Awards[0];
			// The cast truncates, so 86400 seconds gives 24 hours and 5400 seconds gives 1.
			int hours = (int)(m_seconds_before_expiration / 3600.0f);
			string message;
			switch (reward_info.RewardType)
			{
				case "AmazonGiftCard":
					message = "Your ${0} Gift Card for winning Coin Dozer Sweepstakes will Expire in {1} hours. Claim Now!";
					break;
				case "PremiumCurrency":
					message = "Your {0} Dozer Dollars for winning Coin Dozer Sweepstakes will Expire in {1} hours. Claim Now!";
					break;
				default:
					// A reward type with no template gives an empty body.
					return string.Empty;
			}
				// For example, a currency award of 500 with the default lead reads "Your 500 Dozer
				// Dollars ... will Expire in 24 hours. Claim Now!".
				return string.Format(message, reward_info.RewardAmount, hours);
		}
	}

	public override string AlertTitleText
	{
		get { return MonoBehaviourSingleton<Main>.Instance.AppName; }
	}

	public override string TickerText
	{
		get { return AlertBodyText; }
	}

	public override string IconName
	{
		get
		{
			if (Platforms.IsHaunted)
				return "cdh_status_bar_icon";

			if (Platforms.IsJackpot)
				return "cdc_status_bar_icon";

			return "default_notification_icon";
		}
	}

	public override Hashtable CustomData
	{
		get { return null; }
	}

	public override bool Schedulable
	{
		get { return MonoBehaviourSingleton<SweepstakesClientManager>.Instance.IsUnlocked && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasUnclaimedPrizes; }
	}

	public override string ChannelId
	{
		get { return "Game Notifications"; }
	}

	public override string ChannelTitle
	{
		get { return "Game Notifications"; }
	}

	public override string MetricId
	{
		get { return "SweepstakesPrizeExpiring"; }
	}

	private DrawnSweepstakeInfo NextExpiringSweepstakesInfo
	{
		get
		{
			// When nothing qualifies, this default instance is returned unchanged, and FireTime
			// detects that through IsValidObject.
			DrawnSweepstakeInfo sweepstake_info = new DrawnSweepstakeInfo();

			DateTime min_sweepstake_expire_date = DateTime.MaxValue;

			foreach (DrawnSweepstakeInfo ds in MonoBehaviourSingleton<SweepstakesClientManager>.Instance.UserHistory.Sweepstakes)
			{
				// Drawings that are expired, unclaimed or failed to claim, and any without awards,
				// are passed over; every other state competes on expiry date.
				if (ds.CurrentState == ClaimState.Expired ||
				    ds.CurrentState == ClaimState.Unclaimed ||
				    ds.CurrentState == ClaimState.ClaimFailed ||
				    ds.Awards.Count == 0)
					continue;

				// Strict less-than keeps the first of several drawings that share the same expiry
				// date.
				if (ds.ExpireDate < min_sweepstake_expire_date)
				{
					min_sweepstake_expire_date = ds.ExpireDate;
					sweepstake_info = ds;
				}
			}

			return sweepstake_info;
		}
	}
}
