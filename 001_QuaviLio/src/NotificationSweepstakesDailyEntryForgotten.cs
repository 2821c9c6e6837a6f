/*
 * Reminds players who have unclaimed daily sweepstakes entries, firing 30 seconds after the fire
 * time is read. The body template is chosen by the daily grand prize type and filled with the
 * daily grand prize amount. Scheduling needs the feature unlocked, unclaimed entries, and a
 * positive daily grand prize amount.
 */
using System;
using System.Collections;

public class NotificationSweepstakesDailyEntryForgotten : Notification
{
	public override string Name => "Sweepstakes";

	public override DateTime FireTime => DateTime.Now.AddSeconds(30.0);

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText
	{
		get
		{
			string text = MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_type(SweepstakesUIType.daily);
			string format;
			// "AmazonGiftCard" uses a template with a dollar sign and "PremiumCurrency" its own
			// template; any other type returns an empty body.
			if (text == "AmazonGiftCard")
			{
				format = "Oops. You forgot to claim your free entry into the ${0} Gift Card Giveaway!";
			}
			else
			{
				if (!(text == "PremiumCurrency"))
				{
					return string.Empty;
				}
				format = "Oops. You forgot to claim your free entry into the {0} Dozer Dollar Giveaway!";
			}
			// Example: type "PremiumCurrency" with an amount of 500 puts 500 in place of {0}.
			return string.Format(format, MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(SweepstakesUIType.daily));
		}
	}

	public override string AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override string TickerText => AlertBodyText;

	public override string IconName => (!Platforms.IsHaunted) ? ((!Platforms.IsJackpot) ? "default_notification_icon" : "cdc_status_bar_icon") : "cdh_status_bar_icon";

	public override Hashtable CustomData => null;

	public override bool Schedulable
	{
		get
		{
			if (MonoBehaviourSingleton<SweepstakesClientManager>.Instance.IsUnlocked && MonoBehaviourSingleton<SweepstakesClientManager>.Instance.HasUnclaimedEntries)
			{
				// A zero or negative amount blocks scheduling, so the body never shows an empty
				// prize.
				return MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_grand_prize_amount(SweepstakesUIType.daily) > 0;
			}
			return false;
		}
	}

	public override string ChannelId => "Game Notifications";

	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "SweepstakesDailyClaimForgotten";
}
