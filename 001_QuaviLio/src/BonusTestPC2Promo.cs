/*
 * Decides, from server switches and locally saved state, whether a cross-promotion toaster may be
 * shown, and records each showing. Unlike similar tests, its save keys come from GameSaveKeys ids
 * and the package name to probe comes from URLData. Awake fills the three fields,
 * conditions_are_met returns false at the first failed check, and bonus_shown persists the
 * last-shown time and, once, the end date.
 */
using UnityEngine;
using System;

/**
Created and added to the GameCanvas manually. This handles adding the
PC2 app install toaster to the flow of toasters, based on the server
setting and the priority of the toaster.
*/
public class BonusTestPC2Promo : BonusTest
{
    public override int LegacyPriority {
        get {
            return ABVariables.get_toast_priority_value("PrizeClawTwo");
        }
        set {
            //Do nothing, we get the value from server
        }
    }

    private bool m_app_installed = false;
    private DateTime m_end_date = default(DateTime);
    private DateTime m_last_shown_date = DateTime.MinValue;

    protected override void Awake()
    {
        Duration = ABVariables.get_toast_duration("PrizeClawTwo");
        // Awake, conditions_are_met and bonus_shown must all resolve the same GameSaveKeys ids, or
        // the saved state would not be read back.
        m_app_installed = PlayerPrefs.GetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2Installed), 0) == 1;
        m_last_shown_date = TimeUtility.get_date_from_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2ToasterLastShownDate), DateTime.MinValue);
        m_end_date = TimeUtility.get_date_from_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2ToasterEndDate), DateTime.MaxValue);
    }

    public override bool conditions_are_met()
    {
        if (ABVariables.get_toast_enabled("PrizeClawTwo") == false)
        {
            return false;
        }

        if (m_app_installed == true)
        {
            return false;
        }

        // The package name is looked up from URLData by app type instead of being held in a
        // constant here.
        if (MarketUtilities.is_application_installed(URLData.Instance.get_package_by_app_type(AppType.PrizeClaw2)))
        {
            m_app_installed = true;
            PlayerPrefs.SetInt(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2Installed), 1);
            return false;
        }

        if (m_end_date < DateTime.UtcNow)
        {
            return false;
        }

        if (MonoBehaviourSingleton<Progression>.Instance.CurrentLevel < ABVariables.get_toast_min_level("PrizeClawTwo"))
        {
            return false;
        }

        // Subtracting the MinValue default gives a very large span, so a toaster never shown
        // before passes the cooldown.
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
        if (ABVariables.get_toast_total_days("PrizeClawTwo") > 0 && TimeUtility.has_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2ToasterEndDate)) == false)
        {
            // Skipped when the day count is zero or negative, and also when an end date already
            // exists, so the window is set only on the first qualifying show.
            TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2ToasterEndDate), DateTime.UtcNow.Add(new TimeSpan(ABVariables.get_toast_total_days("PrizeClawTwo"), 0, 0, 0)));
        }

        m_last_shown_date = DateTime.UtcNow;
        TimeUtility.save_date_with_key(GameSaveKeys.get_save_key(GameSaveKeys.Ids.PC2ToasterLastShownDate), m_last_shown_date);
    }
}
