/*
 * Mirrors the player's primary currency into named values that UI elements read, decides whether
 * the free-coins button highlight shows, and shows short coin income popups. Awake registers the
 * named values and must run before any listener fires, because every listener writes through those
 * fields; init then subscribes to the game's coin, button, resource and video events. Resource
 * changes refresh the coin amount, and gains also pick a popup, a status message with a sound, or
 * both, by change type. Popups overlap through a shared counter, so income from several events
 * adds up and clears only after the last one expires.
 */
using System.Collections;
using System;
using UnityEngine;

public class CoinManagerUI : MonoBehaviourSingleton<CoinManagerUI>
{
	/// <summary>
	/// Seconds each popup keeps its income and particle flag alive before it counts down.
	/// </summary>
	private const float COIN_INCOME_PARTICLES_DURATION_IN_SEC = 3.0F;
	private const float CURRENCY_ADDED_MESSAGE_DURATION = 5f;
	
	/// <summary>
	/// Number of popup coroutines still waiting; the income display resets only when this drops
	/// back to zero.
	/// </summary>
	private int m_display_coin_income_counter = 0;
	
	/// <summary>
	/// Raised with the highlight condition alone, before the clicked-this-session check applied to
	/// the named value.
	/// </summary>
	public static event Action<bool> on_free_coins_button_highlight_updated_event;
	
	private NamedValueInt m_coin_income;
	private NamedValueBool m_coin_income_particles_active;
    private NamedValueBool m_is_free_coin_highlight_visible;
    private NamedValueInt m_player_coins;
	
	void Awake()
	{
		// Published here so other code can reach this component through the singleton before init
		// runs.
		MonoBehaviourSingleton<CoinManagerUI>.Instance = this;
		m_coin_income = NamedValueRegistry.Root.set_int("CoinManagerUI.CoinIncome", 0);
		m_coin_income_particles_active = NamedValueRegistry.Root.set_bool("CoinManagerUI.CoinIncomeParticlesActive", false);
        // Registered with a default but no reference is kept, so nothing in this class changes it
        // later.
        NamedValueRegistry.Root.set_bool("CoinManagerUI.DozerDollarShopButtonParticlesActive", false);
        m_player_coins = NamedValueRegistry.Root.set_int("CoinManager.PlayerCoins", 0);
        m_is_free_coin_highlight_visible = NamedValueRegistry.Root.set_bool("IsFreeCoinHighlightVisible", false);
	}
	
	public void init()
	{
		StopwatchHelper.Start(string.Empty);
		CoinManager.on_coin_collected_event += on_coin_collected_listener;
        Menus.on_free_coins_button_clicked_event += on_free_coins_button_clicked_listener;
        PlayerResource.on_player_resource_changed_event += on_player_resource_changed_listener;
        IncentiveManager.on_video_complete_event += on_video_complete_listener;
        StopwatchHelper.Stop(string.Empty);
    }
    
    private void on_video_complete_listener(IncentVideoPlacement placement, IncentiveRewardType reward_type)
    {
        update_coin_amount();
    }
    
    private void on_free_coins_button_clicked_listener()
    {
        update_coin_amount();
    }

    private void on_player_resource_changed_listener( PlayerResourceType resource_type,
                                                      int amount,
                                                      int delta,
													  PlayerResourceChangeType change_type,
                                                      string metrics_source,
                                                      string metrics_id )
    {
        // Only primary currency affects the coin display; every other resource type is ignored.
        if (resource_type != PlayerResourceType.PrimaryCurrency) return;
        
        // Runs before the delta check, so losses and zero changes still refresh the shown amount.
        update_coin_amount();
        
        // This early out will prevent us from getting the "Player.CoinsLost" message.
        if (delta < 1) return;
        
        // An empty message means the status message and the sound are both skipped below; change
        // types not listed leave it empty and show nothing.
        string message = string.Empty;
        
        // For example, an IncentiveAd gain of 20 shows "+20 Free Coins!", plays the sound and also
        // pops 20 into the income display, whereas RegenOnline only pops.
        switch(change_type)
        {
        case PlayerResourceChangeType.RegenOnline:
        case PlayerResourceChangeType.SellPrize:
        case PlayerResourceChangeType.JackpotDice:
        case PlayerResourceChangeType.Puzzle:
		case PlayerResourceChangeType.AddCoinsIncentive:
            pop_up_coin_income(delta);
            break;
        case PlayerResourceChangeType.InAppPurchase:
            message = string.Format("+{0} Coins!", delta);
            break;
        case PlayerResourceChangeType.MysteryBox:
            message = string.Format("+{0} Coins!", delta);
            pop_up_coin_income(delta);
            break;
        case PlayerResourceChangeType.GameCenter:
        case PlayerResourceChangeType.OfferWall:
            message = string.Format("+{0} Free Coins!", delta);
            break;
        case PlayerResourceChangeType.IncentiveAd:
            message = string.Format("+{0} Free Coins!", delta);
            pop_up_coin_income(delta);
            break;
        case PlayerResourceChangeType.Debug:
            message = string.Format("+{0} Free Coins!(DEBUG)", delta);
            break;
        }

        if (!string.IsNullOrEmpty(message))
        {
			StatusMessage.show_message(message, CURRENCY_ADDED_MESSAGE_DURATION, false, false);

            // Play the coin sound effect.
            MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell, 0f, 1f, false, false, 1f);
        }
	}
    
    // This function is called when the currency is changed.
    public void update_coin_amount()
    {
        int amount = MonoBehaviourSingleton<PlayerResourceManager>.Instance.get_amount(PlayerResourceType.PrimaryCurrency);
        m_player_coins.set_value(amount);
        // With a threshold of 50, a balance of 40 and a free primary offer available, the
        // condition is true; if the button was already clicked this session the named value
        // becomes false, but the event still receives true.
        bool coin_highlight_visible = amount <= ABVariables.FREE_COINS_HIGHLIGHT_THRESHOLD.Value &&
            MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePrimaryAvailable;
        m_is_free_coin_highlight_visible.set_value(coin_highlight_visible && !Menus.FreeCoinsButtonClickedThisSession);
        if (on_free_coins_button_highlight_updated_event != null)
        {
            on_free_coins_button_highlight_updated_event(coin_highlight_visible);
        }
    }
    
	// Immediate listener for the coin_collected event.
	private void on_coin_collected_listener(Coin coin, int coins_earned, bool rescued_from_gutter)
	{
		// Collected coins pop straight away, whether or not a resource change event also follows.
		pop_up_coin_income(coins_earned);
	}
    
    // This function will simply popup the provided amount and eventually hide it.
    private void pop_up_coin_income(int amount)
    {
        StartCoroutine(pop_up_coin_income_coroutine(amount));
    }

	// This coroutine will allow us to do the actual work of hiding and showing the 'popup' values.
	private IEnumerator pop_up_coin_income_coroutine(int amount)
	{
		// Counted up before the wait and down after it, so each popup is matched by exactly one
		// decrement.
		m_display_coin_income_counter++;

		// Adds to any income still on screen: popups of 10 and then 5 within three seconds show
		// 15.
		m_coin_income.set_value(m_coin_income.get_value() + amount);
		m_coin_income_particles_active.set_value(true);
		
		yield return new WaitForSeconds(COIN_INCOME_PARTICLES_DURATION_IN_SEC);
		
		m_display_coin_income_counter--;
		
		// In that example the counter goes 2, then 1 after the first wait (the display still shows
		// 15), then 0 after the second, which clears income to 0 and turns the particles off.
		if (m_display_coin_income_counter <= 0)
        {
			m_coin_income.set_value(0);
			m_coin_income_particles_active.set_value(false);
		}
	}
}
