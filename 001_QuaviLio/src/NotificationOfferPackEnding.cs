/*
 * Warns that the current offer pack sale is about to end. It fires a configurable number of hours
 * before the pack's start date plus its default duration. Title and body use the pack looked up by
 * m_offer_name_leanplum_id. The schedulability check instead searches the current pack for an IAP
 * element named by the A/B string stored under that id. No custom data is attached.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationOfferPackEnding : Notification
{
	[SerializeField]
	private string m_offer_name_leanplum_id;

	[SerializeField]
	private string m_alert_action_text = "Play!";

	[SerializeField]
	private int m_fire_hours_before_expiration = 4;

	public override string Name => MonoBehaviourSingleton<OfferPackManager>.Instance.find_offer_pack_by_leanplum_id(m_offer_name_leanplum_id).Title + " Sale Ending";

	public override DateTime FireTime
	{
		get
		{
			// With no current pack or an inactive offer, FireTime is default DateTime, which lies
			// in the past.
			if (MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack == null || !MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.IsOfferActive)
			{
				return new DateTime();
			}
			// Example: a pack starting at 00:00 with a 48-hour duration and
			// m_fire_hours_before_expiration = 4 fires 44 hours after its start.
			DateTime dateTime = MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.StartDate + MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.DefaultDuration;
			return dateTime.Subtract(TimeSpan.FromHours(m_fire_hours_before_expiration));
		}
	}

	public override string AlertTypeId => Name;

	public override string AlertActionText => m_alert_action_text;

	public override string AlertBodyText
	{
		get
		{
			OfferPackBase offerPackBase = MonoBehaviourSingleton<OfferPackManager>.Instance.find_offer_pack_by_leanplum_id(m_offer_name_leanplum_id);
			string text = $"Your {offerPackBase.Title} expires soon! Get {offerPackBase.OfferValueText} {offerPackBase.OfferText}!";
			// On iOS the text goes through the base class's convert_string_for_ios.
			if (Platforms.IsiOS)
			{
				return convert_string_for_ios(text);
			}
			return text;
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
			if ((UnityEngine.Object)MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack != null)
			{
				// The lookup key is the A/B string value stored under m_offer_name_leanplum_id,
				// not the id itself.
				OfferPackIAPElement offer_iap_element_by_name = MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.get_offer_iap_element_by_name(ABVariables.get_string(m_offer_name_leanplum_id));
				if (offer_iap_element_by_name != null && MonoBehaviourSingleton<OfferPackManager>.Instance.CurrentPack.IsOfferActive)
				{
					// Only a fire time still ahead is schedulable, so a sale already inside its
					// final hours is skipped.
					return FireTime > DateTime.Now;
				}
			}
			return false;
		}
	}

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	/// <summary>
	/// Built from the A/B string value, so the metric id follows that value.
	/// </summary>
	public override string MetricId => ABVariables.get_string(m_offer_name_leanplum_id) + "Ending";
}
