/*
 * Announces that the offer pack found by m_offer_name_leanplum_id has become active, firing at the
 * pack's NextActivationDate. Schedulable needs only that date to lie in the future. The body names
 * the pack's title and offer text and is converted on iOS.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationOfferPackStart : Notification
{
	[SerializeField]
	private string m_offer_name_leanplum_id;

	[SerializeField]
	private string m_alert_action_text = "Play!";

	public override string Name => MonoBehaviourSingleton<OfferPackManager>.Instance.find_offer_pack_by_leanplum_id(m_offer_name_leanplum_id).Title + " Sale Started";

	public override DateTime FireTime
	{
		get
		{
			OfferPackBase offerPackBase = MonoBehaviourSingleton<OfferPackManager>.Instance.find_offer_pack_by_leanplum_id(m_offer_name_leanplum_id);
			// A pack that is not found gives default(DateTime), the minimum value, so FireTime >
			// DateTime.Now is false and nothing is scheduled.
			return (offerPackBase == null) ? default(DateTime) : offerPackBase.NextActivationDate;
		}
	}

	public override string AlertTypeId => Name;

	public override string AlertActionText => m_alert_action_text;

	public override string AlertBodyText
	{
		get
		{
			OfferPackBase offerPackBase = MonoBehaviourSingleton<OfferPackManager>.Instance.find_offer_pack_by_leanplum_id(m_offer_name_leanplum_id);
			string text = $"Your {offerPackBase.Title} is active now! Get {offerPackBase.OfferValueText} {offerPackBase.OfferText}!";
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

	public override bool Schedulable => FireTime > DateTime.Now;

	public override string ChannelId => "Special Event Notifications";

	public override string ChannelTitle => "Special Event Notifications";

	/// <summary>
	/// Appends "Start" to the A/B string value under the same id, just as the ending notification
	/// appends "Ending".
	/// </summary>
	public override string MetricId => ABVariables.get_string(m_offer_name_leanplum_id) + "Start";
}
