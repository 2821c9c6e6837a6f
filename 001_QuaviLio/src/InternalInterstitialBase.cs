/*
 * Decides when an in-game interstitial may appear. It blocks the interstitial while certain
 * dialogs are open and until a randomized cooldown, measured in device time, has passed. The
 * cooldown range comes from an A/B variable in "min,max" form, which is parsed once into the min
 * and max fields. Each show draws a new cooldown from that range and saves it, together with the
 * show time, under keys built from Identifier, so both survive restarts. can_show compares the
 * seconds since the last show against the cooldown. show has to run whenever the interstitial
 * really appears, so that the next wait starts from that moment.
 */
using System.Globalization;
using UnityEngine;
public abstract class InternalInterstitialBase : InternalInterstitial
{
    private const string AB_VARIABLE_KEY_COOLDOWN_RANGE = "InterstitialValues.Internal.{0}Cooldown";
    private const string SAVE_KEY_TIME_LAST_SHOWN = "InternalInterstitial.{0}.TimeLastShown";
    private const string SAVE_KEY_TIME_CURRENT_COOLDOWN = "InternalInterstitial.{0}.CurrentCooldown";

    /// <summary>
    /// Both stay null until setup_ab_variables runs. After that they hold either the parsed range
    /// or float.MaxValue when parsing failed, and m_ab_variable_name must be set before this first
    /// parse, because the result is kept.
    /// </summary>
    protected float? m_min_cooldown;
    protected float? m_max_cooldown;

    protected string m_identifier = string.Empty;

    protected string m_ab_variable_name = string.Empty;

    /// <summary>
    /// A negative value means not loaded yet, and the Cooldown getter fills it on the first read.
    /// </summary>
    double m_current_cooldown = -1;

    public override string Identifier
    {
        get
        {
            return m_identifier;
        }
    }

    public double Cooldown
    {
        get
        {
            // Read order is the in-memory value, then the saved value, then a fresh draw. A
            // missing save key yields the default 0, which passes the second check as a zero
            // cooldown.
            if (m_current_cooldown >= 0)
            {
                return m_current_cooldown;
            }

            string save_key = string.Format(SAVE_KEY_TIME_CURRENT_COOLDOWN, Identifier);
            m_current_cooldown = SaveSystem.get_double(save_key, 0);

            if (m_current_cooldown >= 0)
            {
                return m_current_cooldown;
            }

            // The A/B range is parsed lazily, on the first read that needs it.
            if (!m_min_cooldown.HasValue || !m_max_cooldown.HasValue)
            {
                setup_ab_variables();
            }

            // The draw is stored, so later reads and restarts see the same value. For a range of
            // "30,60" this gives something like 42.7 seconds.
            m_current_cooldown = Random.Range(m_min_cooldown.Value, m_max_cooldown.Value);
            SaveSystem.set_double(save_key, m_current_cooldown);
            return m_current_cooldown;
        }
        set
        {
            // Only debug builds can override the cooldown, and only the in-memory copy changes.
            // The saved value stays, so a restart or the next show replaces the override.
            if (!Debug.isDebugBuild)
            {
                return;
            }

            m_current_cooldown = value;
        }
    }

    public double TimeLastShown
    {
        get
        {
            string save_key = string.Format(SAVE_KEY_TIME_LAST_SHOWN, Identifier);
            // With nothing saved, the current device time is returned, so SecondsSinceLastShown
            // reads 0 and a never-shown interstitial first waits a full cooldown.
            return SaveSystem.get_double(save_key, TimeManager.DeviceCurrentTime);
        }
        private set
        {
            string save_key = string.Format(SAVE_KEY_TIME_LAST_SHOWN, Identifier);
            SaveSystem.set_double(save_key, value);
        }
    }

    public double CooldownRemaining
    {
        get
        {
            // The result is clamped at zero. A cooldown of 60 with 45 seconds elapsed gives 15,
            // and with 80 seconds elapsed gives 0.
            return System.Math.Max(0, Cooldown - SecondsSinceLastShown);
        }
    }

    public double SecondsSinceLastShown
    {
        get
        {
            // The clamp keeps the elapsed time from going negative when the device clock is
            // earlier than the saved show time.
            return System.Math.Max(0, TimeManager.DeviceCurrentTime - TimeLastShown);
        }
    }

    public override bool can_show()
    {
       

        // Any blocking dialog or state returns false at once, and the cooldown is checked last.
        if (MonoBehaviourSingleton<TutorialManager>.Instance.IsTutorialShowing)
        {
            return false;
        }

        if (IsShowingAny == true)
        {
            return false;
        }

        if (DialogWelcomeBack.IsDisplayed == true)
        {
            return false;
        }

        if (DialogSubmitName.IsDisplayed == true)
        {
            return false;
        }

        if (DialogScreenRewardMachine.IsDisplayed == true)
        {
            return false;
        }

        //sweepstakes
        if (DialogSweepstakesResults.IsDisplayed == true)
        {
            return false;
        }

        if (DialogClaimEntries.IsDisplayed == true)
        {
            return false;
        }

        if (DialogSweepstakesHowitWorks.IsDisplayed == true)
        {
            return false;
        }

        if (DialogSweepstakesRewardEndCap.IsDisplayed == true)
        {
            return false;
        }


        if (MonoBehaviourSingleton<OfferPackManager>.Instance.IsStarterPackDialogDisplayed == true)
        {
            return false;
        }

        // The check is strict less-than, so once the elapsed time equals the cooldown the
        // interstitial may show.
        if (SecondsSinceLastShown < Cooldown)
        {
            return false;
        }

        return true;
    }

    public override void show(string placement_alias, string placement_id)
    {
        base.show(placement_alias, placement_id);

        if (!m_min_cooldown.HasValue || !m_max_cooldown.HasValue)
        {
            setup_ab_variables();
        }

        // Set the next cooldown and reset the time last shown
        m_current_cooldown = Random.Range(m_min_cooldown.Value, m_max_cooldown.Value);
        string save_key_cooldown = string.Format(SAVE_KEY_TIME_CURRENT_COOLDOWN, Identifier);
        SaveSystem.set_double(save_key_cooldown, m_current_cooldown);

        // This is written after the new cooldown is saved, so the next can_show measures that
        // fresh cooldown from this moment.
        TimeLastShown = TimeManager.DeviceCurrentTime;
    }

    private void setup_ab_variables()
    {
        // Both values are preset to float.MaxValue, so a malformed or too-short value leaves a
        // cooldown that never elapses in practice. A missing variable falls back to "0,0" instead,
        // which gives a zero cooldown.
        m_min_cooldown = float.MaxValue;
        m_max_cooldown = float.MaxValue;

        string ab_range = ABVariables.get_string(string.Format(AB_VARIABLE_KEY_COOLDOWN_RANGE, m_ab_variable_name), "0,0");
        string[] parsed_range = ab_range.Split(new char[] { ',' });

        if ( parsed_range.is_null_or_empty() || parsed_range.Length < 2 )
        {
            return;
        }

        float min = 0;
        float max = 0;

        // Parsing uses the invariant culture, so "2.5" reads the same under every device locale.
        // Both halves must parse, or the MaxValue preset stays.
        if (!float.TryParse(parsed_range[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out min) || !float.TryParse(parsed_range[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out max))
        {
            return;
        }

        m_min_cooldown = min;
        m_max_cooldown = max;
    }

    /// <summary>
    /// The Conditional attributes drop calls to this method from builds that define neither DEBUG
    /// nor UNITY_EDITOR.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public virtual void debug_skip_popup_interstitial_cooldown()
    {
        // Backdating the last show by exactly Cooldown makes SecondsSinceLastShown equal Cooldown,
        // so the strict check in can_show lets the interstitial through.
        TimeLastShown = TimeManager.DeviceCurrentTime - Cooldown;
    }
}
