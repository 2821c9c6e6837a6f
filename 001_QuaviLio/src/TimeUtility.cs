/*
 * Stores and reads DateTime values in the save system as strings holding DateTime.ToBinary longs,
 * under keys such as the constants declared here. get_date_from_key returns the caller's default
 * when the stored text is not a long or DateTime.FromBinary rejects it. save_date_with_key writes
 * the same format, so a saved date reads back with its Kind preserved. has_date_with_key only
 * checks that the key exists.
 */
using System;

public static class TimeUtility
{
    public const string INSTALL_TIME = "install_time";
    public const string TIER_POPUP_TIME = "tier_popup_time";
    public const string LOGOFF_TIME = "logoff_time";
    public const string SALE_01_ACTIVATION_TIME = "sale_01_activation_time";
    public const string SALE_01_START_TIME = "sale_01_start_time";

    public const string UPDATE_TIME_KEY = "Game::UpdateTime";
    public const string NEW_SESSION_INTERSTITIAL_TIME_KEY = "AdSystem::NewSessionInterstitialTime";
    public const string STARTUP_TIME_KEY = "startup_date";
    public const string REGEN_NOTIFICATION_SCHEDULED_KEY =
        "Notifications::MaxRegenScheduledTime";
    public const string DAILY_MYSTERY_BOX_TIME = "DailyMysteryBox::OpenTime";

    public static DateTime get_date_from_key
    (
        string key,
        DateTime default_date
    )
    {
        // The default is encoded in the same binary form and passed to get_string as its fallback
        // value.
        long stored_time_ticks = default_date.ToBinary
        (
        );

        string stored_time_string = SaveSystemHelper.get_string
        (
            key,
            stored_time_ticks.ToString()
        );

        if
        (
            Int64.TryParse
            (
                stored_time_string,
                out stored_time_ticks
            )
        )
        {
            try
            {
                return DateTime.FromBinary
                (
                    stored_time_ticks
                );
            }
            catch(Exception e)
            {
                //All we're trying to do here is convert the stored string back into a datetime and
                //the TryParse already filtered any invalid values out, so we should be able to safely ignore
                //the exception and just return the default.
            }
        }

        return default_date;
    }

    public static void save_date_with_key
    (
        string key,
        DateTime date
    )
    {
        // ToBinary keeps the DateTime's Kind, so a UTC or local date decodes back to the same
        // Kind.
        SaveSystemHelper.set_string
        (
            key,
            date.ToBinary
            (
            ).ToString
            (
            )
        );
    }
    public static bool has_date_with_key(string key)
    {
        return SaveSystemHelper.has_key(key);
    }
}
