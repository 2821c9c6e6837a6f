/*
 * Confirms a resent prize email. populate takes the same drawn sweepstake info as the
 * claimed-prize dialog. When that info holds exactly one award of a known reward type, it
 * publishes a wording for the reward, the claim state and the stored email as named values. The
 * named values are registered in Awake, so populate must come after it.
 */
using UnityEngine;
using System.Collections.Generic;
using CyleBex.Serialization;

public class DialogSweepstakesClaimedPrizeConfirmation : MonoBehaviour, INamedValueProvider
{
    // named values
    private NamedValueInt m_current_state = null;
    private NamedValueString m_resent_text = null;
    private NamedValueString m_stored_email = null;

    /// <summary>
    /// Maps a reward type to the text published as ResentText; any other type leaves all three
    /// named values untouched.
    /// </summary>
    private static readonly Dictionary<string, string> REWARD_NAME = new Dictionary<string, string>
    {
        { "PremiumCurrency", "prize reciept" },
        { "AmazonGiftCard", "Amazon.com gift card" }
    };

    public void populate(CyleBex.Sweepstakes.DrawnSweepstakeInfo sweepstakes_info)
    {
        // An invalid info, or an award count other than one, also returns before any named value
        // is set.
        if (!sweepstakes_info.IsValidObject)
        {
            return;
        }
        // award validation
        if (sweepstakes_info.Awards.Count != 1)
        {
            return;
        }
        CyleBex.Sweepstakes.RewardInfo award = sweepstakes_info.Awards[0];

        // get reward naming convention
        string reward_name;
        if (!REWARD_NAME.TryGetValue(award.RewardType, out reward_name))
        {
            return;
        }

        m_resent_text.set_value(reward_name);

        // state
        m_current_state.set_value((int)sweepstakes_info.CurrentState);

        // store email on resend
        m_stored_email.set_value(sweepstakes_info.ClaimedEmail);

    }

    #region INamedValueProvider

    public void register_named_values()
    {
        m_current_state = NamedValueRegistry.Root.set_int(
            "SweepstakesClaimedPrizeConfirmation.CurrentState",
            0
        );

        m_resent_text = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrizeConfirmation.ResentText",
            string.Empty
        );

        m_stored_email = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrizeConfirmation.StoredEmail",
            string.Empty
        );
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        register_named_values();
    }

    #endregion
}
