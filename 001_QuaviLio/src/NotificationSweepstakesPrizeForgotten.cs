/*
 * Reminds the player about a sweepstakes prize they have not claimed, firing a fixed delay after
 * the moment FireTime is read. The prize type and amount come directly from the manager's
 * ClaimableAwardType and ClaimablePrizeAmount. Scheduling depends only on the manager being
 * unlocked and having unclaimed prizes.
 */
using System;
using System.Collections;
using UnityEngine;
using CyleBex.Sweepstakes;

// Notification shown when a user has redeemable sweeptakes prize
public class NotificationSweepstakesPrizeForgotten : Notification
{
	/// <summary>
	/// The default of 60 fires one minute after FireTime is read.
	/// </summary>
	[SerializeField] private float m_delay = 60; // Time in seconds

	public override string Name
	{
		get { return "Sweepstakes"; }
	}

	public override DateTime FireTime
	{
		get
		{
				// Based on local DateTime.Now, so the value moves forward with each read; two
				// reads a moment apart return different times.
				return DateTime.Now.AddSeconds(m_delay);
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
			string message;
			// The claimable award type picks the template; any unrecognized type returns an empty
			// body.
			switch (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ClaimableAwardType)
			{
				case "AmazonGiftCard":
					message = "You forgot to claim your ${0} Gift Card for winning Coin Dozer Sweepstakes!";
					break;
				case "PremiumCurrency":
					message = "You forgot to claim your {0} Dozer Dollars for winning Coin Dozer Sweepstakes!";
					break;
				default:
					return string.Empty;
			}
			// For example, a gift card award of 10 gives "You forgot to claim your $10 Gift Card
			// for winning Coin Dozer Sweepstakes!".
			return string.Format(message, MonoBehaviourSingleton<SweepstakesClientManager>.Instance.ClaimablePrizeAmount);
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
		get { return "SweepstakesPrizeForgotten"; }
	}
}
