/*
 * Shows a drawn sweepstake's single prize and lets the winner resend either the validation email
 * or the claimed-prize email. A caller opens the dialog and calls populate, which keeps the drawn
 * info and copies the reward, state, date and stored contact details into registry named values
 * and the two input fields. Both resend buttons are reached through callback ids registered in
 * Awake. Each sets the waiting flag, subscribes one handler to a static SweepstakesManager event
 * and sends a request. The handler unsubscribes itself, clears the flag, then opens the
 * confirmation dialog on success or the client manager's error dialog on failure.
 */
using UnityEngine;
using System.Collections.Generic;
using CyleBex.Serialization;

/*
dialog can state which rewards are in the drawn sweepstake results
display information about the reward

information required:
  state we're transitioning to
  drawing date. DrawnnSweepstakeInfo.DrawingDate
  reward information
*/

public class DialogSweepstakesClaimedPrize : MonoBehaviour, INamedValueProvider, ICallbackProvider
{
    // Script configured
    [SerializeField] UIInput m_input_email = null;
    [SerializeField] UIInput m_input_name = null;
    /// <summary>
    /// Resource id passed to DialogManager.open_from_id when a resend succeeds; the opened object
    /// is expected to carry DialogSweepstakesClaimedPrizeConfirmation.
    /// </summary>
    [SerializeField] ResourceID m_claimed_prize_confirmation_dialog = null;

    // Data from server
    private CyleBex.Sweepstakes.DrawnSweepstakeInfo m_sweepstakes_info = default(CyleBex.Sweepstakes.DrawnSweepstakeInfo);

    // named values
    private NamedValueInt m_current_state = null;
    private NamedValueString m_drawing_date = null;
    private NamedValueFloat m_reward_amount = null;
    private NamedValueString m_reward_type = null;
    private NamedValueString m_reward_name = null;
    private NamedValueString m_gift_card_sprite_name = null;
    private NamedValueString m_stored_email = null;
    /// <summary>
    /// True while a submit or claim request is outstanding; it is set before the request is sent
    /// and cleared by the matching completion listener.
    /// </summary>
    private NamedValueBool m_waiting_for_server = null;

    private const string INVALID_EMAIL_MESSAGE = "Invalid Email";
    /// <summary>
    /// Maps a reward type to a string.Format pattern for the displayed reward name; a type missing
    /// here makes populate return before any named value is set.
    /// </summary>
    private static readonly Dictionary<string, string> REWARD_NAME_FORMATS = new Dictionary<string, string>
    {
        { "PremiumCurrency", "{0} Dozer Dollars" },
        { "AmazonGiftCard", "${0} Gift Card" }
    };

    public void populate(CyleBex.Sweepstakes.DrawnSweepstakeInfo sweepstakes_info)
    {
        // Stored before any check, so even when populate returns early the resend handlers still
        // act on this info.
        m_sweepstakes_info = sweepstakes_info;
        if (!sweepstakes_info.IsValidObject)
        {
            return;
        }

        // award validation
        if (sweepstakes_info.Awards.Count != 1)
        {
            // Zero awards or several awards are not shown, and the named values keep whatever they
            // held before.
            return;
        }

        // For the gift card type with RewardAmount 2500, the amount becomes 2500 / 100 = 25 and
        // the name is formatted from the gift card pattern with 25; other types use RewardAmount
        // unchanged for both the amount and the name.
        CyleBex.Sweepstakes.RewardInfo award = sweepstakes_info.Awards[0];

        // get reward naming convention
        string reward_naming_format;
        if (!REWARD_NAME_FORMATS.TryGetValue(award.RewardType, out reward_naming_format))
        {
            // An unknown reward type ends here in the same way, with nothing displayed updated.
            return;
        }

        // Gift cards have a different reward amount than what is reported back
        // by the server.
        if (award.RewardType == "AmazonGiftCard")
        {
            // Premium currency profile needs to match gift card sprite
            m_gift_card_sprite_name.set_value(MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_gift_card_sprite_name(award.RewardAmount));

            // Reset profile amount
            m_reward_amount.set_value(award.RewardAmount / 100);

            // Set reward naming
            m_reward_name.set_value(string.Format(reward_naming_format, (award.RewardAmount / 100)));
        }
        else
        {
            // Set reward amount
            m_reward_amount.set_value(award.RewardAmount);

            // Set reward naming
            m_reward_name.set_value(string.Format(reward_naming_format, award.RewardAmount));
        }

        // state
        m_current_state.set_value((int)sweepstakes_info.CurrentState);

        // set drawing date
        m_drawing_date.set_value(sweepstakes_info.DrawingDate.ToString("d"));

        // set reward type
        m_reward_type.set_value(award.RewardType);

        // already entered fields
        m_stored_email.set_value(sweepstakes_info.ClaimedEmail);
        // Pre-fills the inputs with what the server holds, so resending the validation email
        // without edits submits that same email and name, trimmed.
        m_input_email.value = sweepstakes_info.ClaimedEmail;
        m_input_name.value = sweepstakes_info.ClaimedFullName;
    }

    #region INamedValueProvider

    /// <summary>
    /// Registers each named value under a fixed key in the root registry, starting from an empty,
    /// zero or false default, and keeps the returned handle so later set_value calls update that
    /// key.
    /// </summary>
    public void register_named_values()
    {
        m_current_state = NamedValueRegistry.Root.set_int(
            "SweepstakesClaimedPrize.CurrentState",
            0
        );

        m_drawing_date = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrize.DrawingDate",
            string.Empty
        );

        m_reward_amount = NamedValueRegistry.Root.set_float(
            "SweepstakesClaimedPrize.RewardAmount",
            0.0f
        );

        m_reward_type = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrize.RewardType",
            string.Empty
        );

        m_reward_name = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrize.RewardName",
            string.Empty
        );

        m_waiting_for_server = NamedValueRegistry.Root.set_bool(
            "SweepstakesClaimedPrize.WaitingForServer",
            false
        );

        m_gift_card_sprite_name = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrize.GiftCardSpriteName",
            string.Empty
        );

        m_stored_email = NamedValueRegistry.Root.set_string(
            "SweepstakesClaimedPrize.StoredEmail",
            string.Empty
        );
    }

    #endregion

    #region ICallbackProvider

    /// <summary>
    /// Binds the two resend buttons to their listeners by callback id; for_validation is not read
    /// here.
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.OnResendValidationEmailClick",
            on_resend_validation_email_click_listener
        );

        DefaultCallbackRegistry.Instance.register_callback(
            "Sweepstakes.OnResendClaimedPrizeEmailClick",
            on_resend_claimed_prize_email_click_listener
        );
    }

    /// <summary>
    /// Checks the edited email and then submits the email and name as personal info for the stored
    /// sweepstake GUID. An invalid format shows a three-second status message and sends nothing.
    /// </summary>
    private void on_resend_validation_email_click_listener(int index, GameObject button)
    {
        // Validate email
        string email = m_input_email.value.Trim();
        if (!UserFeedback.is_email_format_valid(email))
        {
            // Invalid email
            StatusMessage.show_message(
                INVALID_EMAIL_MESSAGE,
                3.0f,
                false,
                false
            );
            return;
        }

        // Get full name
        string full_name = m_input_name.value.Trim();

        // Start waiting for server
        m_waiting_for_server.set_value(true);

        // Listen for results
        SweepstakesManager.on_submit_personal_info_results_complete += on_submit_personal_info_results_complete_listener;

        // Submit the information
        Singleton<SweepstakesManager>.Instance.submit_personal_info(
            m_sweepstakes_info.SweepstakeGUID,
            email,
            full_name
        );
    }

    /// <summary>
    /// Handles one response per subscription: it unsubscribes first, so a later submit result is
    /// only handled if the button subscribes again.
    /// </summary>
    private void on_submit_personal_info_results_complete_listener(SweepstakesApiRelay.ErrorCode err)
    {
        SweepstakesManager.on_submit_personal_info_results_complete -= on_submit_personal_info_results_complete_listener;
        m_waiting_for_server.set_value(false);

        // Only ErrorCode.None counts as success; every other code opens the shared error dialog.
        if (err == SweepstakesApiRelay.ErrorCode.None)
        {
            show_claimed_prize_confirmation_dialog();
        }
        else
        {
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }

    /// <summary>
    /// Resends the claim with the email and full name stored on the drawn info, not the input field
    /// contents, so edits in the fields have no effect here.
    /// </summary>
    private void on_resend_claimed_prize_email_click_listener(int index, GameObject button)
    {
        // start waiting for response
        m_waiting_for_server.set_value(true);

        // register callback
        SweepstakesManager.on_claim_reward_complete += on_claim_reward_complete_listener;

        // submit to server
        Singleton<SweepstakesManager>.Instance.claim_reward(
            m_sweepstakes_info.SweepstakeGUID,
            // Stored email for resend functionality
            m_sweepstakes_info.ClaimedEmail,
            m_sweepstakes_info.ClaimedFullName
        );
    }

    /// <summary>
    /// Works like the submit listener: a one-shot unsubscribe, then the waiting flag is cleared,
    /// then the confirmation opens on None or the error dialog opens otherwise.
    /// </summary>
    private void on_claim_reward_complete_listener(SweepstakesApiRelay.ErrorCode err)
    {
        SweepstakesManager.on_claim_reward_complete -= on_claim_reward_complete_listener;
        m_waiting_for_server.set_value(false);

        if (err == SweepstakesApiRelay.ErrorCode.None)
        {
            show_claimed_prize_confirmation_dialog();
        }
        else
        {
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }

    // no longer just a simple confirmation dialog so need to push additional information
    private void show_claimed_prize_confirmation_dialog()
    {
        // Opens the configured confirmation dialog and hands it the same drawn info, so it can
        // show the reward wording, the state and the email.
        GameObject confirmation_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_claimed_prize_confirmation_dialog);
        DialogSweepstakesClaimedPrizeConfirmation dialog_component = confirmation_dialog.GetComponent<DialogSweepstakesClaimedPrizeConfirmation>();
        if (dialog_component != null)
        {
            dialog_component.populate(m_sweepstakes_info);
        }
    }
    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Registers named values and callbacks, then sets UIHelper's email and full-name validators as
    /// the onValidate handlers of the two inputs.
    /// </summary>
    void Awake()
    {
        register_named_values();
        register_callbacks();

        m_input_email.onValidate = UIHelper.validate_input_email;
        m_input_name.onValidate = UIHelper.validate_input_full_name;
    }

    #endregion
}
