/*
 * Reminds players that the spin wheel video placement is available again once its frequency caps
 * reset. FireTime is the later of the placement's own cap reset date and the global cap reset
 * date. Each of these counts only when its cap is enabled and already reached. Scheduling requires
 * the spin wheel to be unlocked and the placement currently unable to show.
 */
using System;
using System.Collections;

public class NotificationSpinWheel : Notification
{
	public override string Name => "Spin Wheel";

	public override DateTime FireTime
	{
		get
		{
			Incentivized placement = MonoBehaviourSingleton<IncentivizedInfo>.Instance.get_placement(IncentVideoPlacement.SpinWheel);
			if (placement == null)
			{
				// A missing placement pushes the fire time to MaxValue; Schedulable returns false
				// in the same case.
				return DateTime.MaxValue;
			}
			// MinValue marks a cap that is not binding, so it loses the comparison below.
			DateTime placement_cap_reset_date = DateTime.MinValue;
			if (placement.FrequencyCapEnabled && placement.FrequencyCapTimesShown >= placement.FrequencyCap)
			{
				placement_cap_reset_date = placement.FrequencyCapResetDate;
			}
			DateTime global_cap_reset_date = DateTime.MinValue;
			if (placement.GlobalFrequencyCapEnabled && MonoBehaviourSingleton<IncentivizedInfo>.Instance.GlobalFrequencyCapTimesShown >= MonoBehaviourSingleton<IncentivizedInfo>.Instance.GlobalFrequencyCap)
			{
				global_cap_reset_date = MonoBehaviourSingleton<IncentivizedInfo>.Instance.GlobalFrequencyCapResetDate;
			}
			// Example: the placement resets at 12:00 and the global cap at 15:00, both reached, so
			// it fires at 15:00. If neither cap is reached, MinValue is returned.
			return placement_cap_reset_date > global_cap_reset_date ? placement_cap_reset_date : global_cap_reset_date;
		}
	}

	public override string AlertTypeId => Name;

	public override string AlertActionText => "Play!";

	public override string AlertBodyText => "Free fortune spin available!";

	public override string AlertTitleText => MonoBehaviourSingleton<Main>.Instance.AppName;

	public override string TickerText => AlertBodyText;

	public override string IconName => (!Platforms.IsHaunted) ? ((!Platforms.IsJackpot) ? "default_notification_icon" : "cdc_status_bar_icon") : "cdh_status_bar_icon";

	public override Hashtable CustomData => null;

	public override bool Schedulable
	{
		get
		{
			Incentivized placement = MonoBehaviourSingleton<IncentivizedInfo>.Instance.get_placement(IncentVideoPlacement.SpinWheel);
			if (placement == null)
			{
				return false;
			}
			if (MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked)
			{
				// Schedulable only while can_show_incentivized is false, so the reminder covers
				// the wait until a reset.
				return !placement.can_show_incentivized();
			}
			return false;
		}
	}

	public override string ChannelId => "Game Notifications";

	public override string ChannelTitle => "Game Notifications";

	public override string MetricId => "SpinWheel";
}
