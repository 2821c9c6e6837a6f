/*
 * Reacts to changes in the player's premium currency balance. It mirrors the amount into the named
 * value registry, recomputes whether the free premium currency button is highlighted and, on
 * gains, shows a status message, plays sounds and queues a reward popup. init reads the balance
 * from PlayerResourceManager and wires the listeners for balance changes, free-button clicks and
 * finished videos; each of these recomputes the highlight.
 */
using System;
using UnityEngine;

public class PremiumCurrencyUI : MonoBehaviourSingleton<PremiumCurrencyUI>
{
	private const float CURRENCY_ADDED_MESSAGE_DURATION = 5f;

	[SerializeField]
	private string m_premium_currency_sprite_name;

	[SerializeField]
	private UIAtlas m_premium_currency_atlas;

	[SerializeField]
	private string m_popup_name;

	[SerializeField]
	private string m_popup_style;

	private NamedValueInt m_player_premium_currency;

	private NamedValueBool m_is_free_premium_currency_highlight_visible;

	public static event Action<bool> on_free_premium_currency_button_highlight_updated_event;

	public string PremiumCurrencyNameSingular
	{
		get
		{
			return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_name_singular(PlayerResourceType.PremiumCurrency);
		}
	}

	public string PremiumCurrencyNamePlural
	{
		get
		{
			return MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_name_plural(PlayerResourceType.PremiumCurrency);
		}
	}

	public string PopupName
	{
		get
		{
			return m_popup_name;
		}
	}

	public string PopupStyle
	{
		get
		{
			return m_popup_style;
		}
	}

	public string PremiumCurrencySpriteName
	{
		get
		{
			return m_premium_currency_sprite_name;
		}
	}

	public UIAtlas PremiumCurrencyAtlas
	{
		get
		{
			return m_premium_currency_atlas;
		}
	}

	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		m_player_premium_currency = NamedValueRegistry.Root.set_int("DozerDollarManager.PlayerDozerDollars", MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency));
		m_is_free_premium_currency_highlight_visible = NamedValueRegistry.Root.set_bool("IsFreePremiumCurrencyHighlightVisible", false);
		PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
		Menus.on_free_premium_currency_button_clicked_event += on_free_premium_currency_button_clicked_listener;
		IncentiveManager.on_video_complete_event += on_video_complete_listener;
		StopwatchHelper.Stop(string.Empty);
	}

	private void on_free_premium_currency_button_clicked_listener()
	{
		update_free_premium_currency_button_highlight_visibility();
	}

	private void on_video_complete_listener(IncentVideoPlacement placement, IncentiveRewardType reward_type)
	{
		update_free_premium_currency_button_highlight_visibility();
	}

	private void update_free_premium_currency_button_highlight_visibility()
	{
		int amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PremiumCurrency);
		// Eligible when the balance is at or below FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD and a
		// free reward is available. Example: with a threshold of 10, balances of 8 or 10 qualify
		// and 11 does not.
		bool arg = amount <= ABVariables.FREE_PREMIUM_CURRENCY_HIGHLIGHT_THRESHOLD.Value && MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePremiumAvailable;
		// The stored flag also turns the highlight off once the button has been clicked this
		// session, but the event below passes eligibility alone.
		m_is_free_premium_currency_highlight_visible.set_value(arg && !Menus.FreePremiumCurrencyButtonClickedThisSession);
		if (PremiumCurrencyUI.on_free_premium_currency_button_highlight_updated_event != null)
		{
			PremiumCurrencyUI.on_free_premium_currency_button_highlight_updated_event(arg);
		}
	}

	private void show_status_message_and_popups(int delta, PlayerResourceChangeType earn_type)
	{
		string name_plural = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_name_plural(PlayerResourceType.PremiumCurrency);
		string text = string.Empty;
		// Only purchases, the offer wall, incentive ads, mystery boxes and debug grants get a
		// message and the Sell sound; other change types leave the text empty. Example: a purchase
		// of 50 shows +50 and the plural name for 5 seconds.
		switch (earn_type)
		{
		case PlayerResourceChangeType.InAppPurchase:
		case PlayerResourceChangeType.OfferWall:
		case PlayerResourceChangeType.IncentiveAd:
		case PlayerResourceChangeType.MysteryBox:
			text = $"+{delta} {name_plural}!";
			break;
		case PlayerResourceChangeType.Debug:
			text = $"+{delta} {name_plural}!(DEBUG)";
			break;
		}
		if (!string.IsNullOrEmpty(text))
		{
			StatusMessage.show_message(text, CURRENCY_ADDED_MESSAGE_DURATION, false, false);
			MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell, 0f, 1f, false, false, 1f);
		}
		// Played for every gain, whether or not a message was shown.
		MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.PrizeReceived, 0f, 1f, false, false, 1f);
		if (earn_type != PlayerResourceChangeType.PuzzlePieceReward && earn_type != PlayerResourceChangeType.SpinWheel)
		{
			// Queued behind any popup already in the center slot rather than replacing it; puzzle
			// piece and spin wheel rewards get no popup.
			MonoBehaviourSingleton<PopupManager>.Instance.request_popup(override_current: false, PopupManager.PopupLocations.Center, m_popup_name, m_popup_style);
		}
	}

	private void Awake()
	{
		MonoBehaviourSingleton<PremiumCurrencyUI>.Instance = this;
	}

	private void on_player_resource_changed_listener(PlayerResourceType resource_type, int amount, int delta, PlayerResourceChangeType change_type, string metrics_source, string metrics_id)
	{
		if (resource_type == PlayerResourceType.PremiumCurrency)
		{
			// Every change updates the stored amount and the highlight; only gains (delta above
			// zero) reach the message and popup path.
			m_player_premium_currency.set_value(amount);
			update_free_premium_currency_button_highlight_visibility();
			if (delta > 0)
			{
				show_status_message_and_popups(delta, change_type);
			}
		}
	}
}
