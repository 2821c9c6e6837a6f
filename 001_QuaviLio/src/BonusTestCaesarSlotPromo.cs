/*
 * Gates a cross-promotion toaster on server settings, install state, expiry, player level and a
 * cooldown, and stores when it was shown. Awake moves saved preferences into the fields,
 * conditions_are_met reads them and may update the installed flag, and bonus_shown writes the
 * last-shown date. The first time the server sets a day count, bonus_shown also writes an end
 * date. Every server lookup uses the same promo key string.
 */
using UnityEngine;
using System;

/**
Created and added to the GameCanvas manually. This handles adding the
caesar slot app install toaster to the flow of toasters, based on the server
setting and the priority of the toaster.
*/
public class BonusTestCaesarSlotPromo : BonusTest
{
    public override int LegacyPriority {
        get {
            return ABVariables.get_toast_priority_value("CaesarSlot");
        }
        set {
            //Do nothing, we get the value from server
        }
    }

    private bool m_app_installed = false;
    private DateTime m_end_date = default(DateTime);
    private DateTime m_last_shown_date = DateTime.MinValue;

    private const string INSTALLED_SAVE_KEY = "Ads.CaesarSlotInstalled";
    private const string END_DATE_SAVE_KEY = "Ads.CaesarSlotToasterEndDate";
    private const string LAST_SHOWN_DATE_SAVE_KEY = "Ads.CaesarSlotToasterLastShownDate";

    private const string BUNDLE_IDENTIFIER_ANDROID = "com.playtika.caesarscasino";
    private const string BUNDLE_IDENTIFIER_IOS = "com.playtika.caesars.videoslots";

    public static string BundleIdentifier
    {
        get
        {
            // Google Play builds check the Android package name, and every other platform value
            // gets the iOS identifier.
            if (Platforms.platform == Platform.GOOGLEPLAY)
            {
                return BUNDLE_IDENTIFIER_ANDROID;
            }
            else
            {
                return BUNDLE_IDENTIFIER_IOS;
            }
        }
    }

    protected override void Awake()
    {
        Duration = ABVariables.get_toast_duration("CaesarSlot");
        m_app_installed = PlayerPrefs.GetInt(INSTALLED_SAVE_KEY, 0) == 1;
        m_last_shown_date = TimeUtility.get_date_from_key(LAST_SHOWN_DATE_SAVE_KEY, DateTime.MinValue);
        // MaxValue as the fallback keeps the end-date check passing until bonus_shown has stored a
        // real date.
        m_end_date = TimeUtility.get_date_from_key(END_DATE_SAVE_KEY, DateTime.MaxValue);
    }
    
    public override bool conditions_are_met()
    {
        if (ABVariables.get_toast_enabled("CaesarSlot") == false)
        {
            return false;
        }
        
        if (m_app_installed == true)
        {
            return false;
        }

        if (MarketUtilities.is_application_installed(BundleIdentifier))
        {
            m_app_installed = true;
            PlayerPrefs.SetInt(INSTALLED_SAVE_KEY, 1);
            return false;
        }

        if (m_end_date < DateTime.UtcNow)
        {
            return false;
        }

        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.get_toast_min_level("CaesarSlot"))
        {
            return false;
        }

        // Example: with a cooldown of 60 and a show 45 minutes ago, TotalMinutes is 45 and the
        // toaster is refused. The MinValue default for the last-shown date lets the very first
        // check pass.
        TimeSpan time_span = DateTime.UtcNow.Subtract(m_last_shown_date);
        if (time_span.TotalMinutes < ABVariables.CROSS_PROMO_TOAST_COOLDOWN)
        {
            return false;
        }

        return true;
    }

    public override void bonus_shown()
    {
        //only save the end date if the days are actually set
        if (ABVariables.get_toast_total_days("CaesarSlot") > 0 && TimeUtility.has_date_with_key(END_DATE_SAVE_KEY) == false)
        {
            // Example: 7 total days on a first show at noon UTC stores an end date seven days
            // later at noon. Later shows keep that date because the key already exists.
            TimeUtility.save_date_with_key(END_DATE_SAVE_KEY, DateTime.UtcNow.Add(new TimeSpan(ABVariables.get_toast_total_days("CaesarSlot"), 0, 0, 0)));
        }

        m_last_shown_date = DateTime.UtcNow;
        TimeUtility.save_date_with_key(LAST_SHOWN_DATE_SAVE_KEY, m_last_shown_date);
    }
}
