/*
 * Shows the Android rate-this-app prompt through EtceteraAndroid after the plus-one regen popup
 * finishes, until the player has rated or declined for good. init must run first: it stores the ad
 * system, hooks the three prompt outcome events and loads the saved ask flag. on_before_pause is
 * called on the ad system before the prompt, and every outcome handler calls on_after_pause.
 */
using System;
using UnityEngine;

public class RateApp : MonoBehaviourSingleton<RateApp>
{
    private const string SHOULD_ASK_FOR_REVIEW_SAVE_KEY = "should_ask_for_review";

    private static AdSystemCoinDozer s_ad_system_coin_dozer = null;

    [SerializeField] private string m_rate_us_dialog_title = string.Empty;

    [SerializeField] private string m_rate_us_dialog_question = string.Empty;

    private bool m_should_ask_for_review = true;

    public void Awake()
    {
        MonoBehaviourSingleton<RateApp>.Instance = this;
    }

    public void init(AdSystemCoinDozer ad_system_coin_dozer)
    {
        s_ad_system_coin_dozer = ad_system_coin_dozer;
        EtceteraAndroidManager.askForReviewDontAskAgainEvent += clicked_rate_us_button_success_listener;
        EtceteraAndroidManager.askForReviewRemindMeLaterEvent += clicked_rate_us_button_listener;
        EtceteraAndroidManager.askForReviewWillOpenMarketEvent += clicked_rate_us_button_success_listener;
        // Stored as an int with a default of 1, so a fresh install asks; any nonzero value reads
        // as true.
        m_should_ask_for_review = Convert.ToBoolean(PlayerPrefs.GetInt(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, 1));
        LevelBonusManagerUI.on_plus_one_regen_popup_complete_event +=
            new Action(
                on_plus_one_regen_popup_complete_listener);
    }

    private void on_plus_one_regen_popup_complete_listener()
    {
        show_rate_us_dialog();
    }

    public void show_rate_us_dialog()
    {
        if (!m_should_ask_for_review)
        {
            return;
        }
        // Skipped when offline without touching the saved flag, so the prompt is offered again
        // after a later popup.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        s_ad_system_coin_dozer.on_before_pause();
        show_ask_for_review_dialog(m_rate_us_dialog_title, m_rate_us_dialog_question);
    }

    private void show_ask_for_review_dialog(string title, string dialog_text)
    {
        EtceteraAndroid.askForReviewNow(title, dialog_text, Platforms.IsAmazon);
    }

    private void clicked_rate_us_button_listener()
    {
        s_ad_system_coin_dozer.on_after_pause();
    }

    /// <summary>
    /// "Don't ask again" and opening the store both end asking permanently by saving 0, then call
    /// on_after_pause just as "remind me later" does.
    /// </summary>
    private void clicked_rate_us_button_success_listener()
    {
        m_should_ask_for_review = false;
        PlayerPrefs.SetInt(SHOULD_ASK_FOR_REVIEW_SAVE_KEY, Convert.ToInt32(m_should_ask_for_review));
        clicked_rate_us_button_listener();
    }
}
