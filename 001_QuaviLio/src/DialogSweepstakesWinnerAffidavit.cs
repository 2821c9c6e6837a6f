/*
 * Runs a sweepstakes winner's affidavit dialog. It fills the form from a fresh result or a prior
 * win, checks the entered email, full name and agreement checkbox, and then asks
 * SweepstakesManager to verify them. Form state is exposed as named values under
 * "Sweepstakes.WinnerAffidavit.", and button presses come back through callbacks registered under
 * the same prefix in Awake. The verify response picks one of three follow-up dialogs. Their
 * buttons send a verification email, a prize claim or a tax-form request, each through a one-shot
 * subscription to a static SweepstakesManager event.
 */
using UnityEngine;

public class DialogSweepstakesWinnerAffidavit : MonoBehaviour, INamedValueProvider, ICallbackProvider
{
    [SerializeField] private UIInput m_full_name_input_field;
    [SerializeField] private UIInput m_email_input_field;
    /// <summary>
    /// Resource IDs of the three follow-up dialogs; on_verify_personal_info_complete_listener opens
    /// exactly one of them per successful verify response.
    /// </summary>
    [SerializeField] private ResourceID m_send_verify_email_confirmation_dialog;
    [SerializeField] private ResourceID m_send_claim_prize_email_dialog;
    [SerializeField] private ResourceID m_send_w9_email_dialog;

    // Named Values
    private NamedValueBool m_agreement_checked;
    /// <summary>
    /// These fields stay null until set_data calls register_named_values, which is why
    /// on_timer_count_expired checks m_claim_timer before using it.
    /// </summary>
    private NamedValueString m_fullname_to_verify;
    private NamedValueString m_email_to_verify;
    private NamedValueString m_drawing_date;
    private NamedValueString m_claim_timer;
    /// <summary>
    /// Set by the submit handler when any check fails and cleared by on_input_field_changed on
    /// every edit.
    /// </summary>
    private NamedValueBool m_is_data_invalid;
    private NamedValueInt m_award_type;
    private NamedValueInt m_award_amount;
    /// <summary>
    /// True from the moment a server request is sent until its completion listener runs, on success
    /// or failure.
    /// </summary>
    private NamedValueBool m_waiting_on_server;
    private NamedValueString m_sprite_name;
    private NamedValueBool m_email_invalid;
    private NamedValueBool m_fullname_invalid;
    /// <summary>
    /// Once true, closing a send-email dialog through on_close_send_email_dialog also closes this
    /// affidavit dialog.
    /// </summary>
    private NamedValueBool m_has_email_request_been_sent;

    /// <summary>
    /// Static, so every instance shares the trimmed email and name, and they stay readable through
    /// CurrentEmail and CurrentFullName. The send handlers read them from here rather than from the
    /// input fields.
    /// </summary>
    private static string m_current_email;
    private static string m_current_full_name;
    private System.DateTime m_claim_end_date = new System.DateTime();
    private Timer m_seconds_timer;
    private string m_sweepstakes_guid;

    /// <summary>
    /// Raised after any of the three email requests succeeds, with the sweepstakes GUID and a tag
    /// of "Validate", "Claim" or "W9".
    /// </summary>
    public static System.Action<string, string> on_email_sent_success = null;

    public static string CurrentEmail { get { return m_current_email; } }
    public static string CurrentFullName { get { return m_current_full_name; } }

    void Awake()
    {
        // Callbacks are registered here, before populate runs, so the registry can route button
        // presses as soon as the object wakes.
        register_callbacks();

        m_seconds_timer = new Timer();
        // Repeating one-second timer, ticked from Update, that refreshes the claim countdown text.
        m_seconds_timer.init_repeating_timer(1.0f, on_timer_count_expired);

        // Hooks the shared UIHelper validators into each field's onValidate so input is filtered
        // as it is typed.
        m_email_input_field.onValidate = UIHelper.validate_input_email;
        m_full_name_input_field.onValidate = UIHelper.validate_input_full_name;
    }

    public void register_named_values()
    {
        // Each set_* call binds a field to its registry key with a starting value. set_data calls
        // this on every populate, before any named value is written.
        m_agreement_checked = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.Agreementchecked", false);
        m_fullname_to_verify = NamedValueRegistry.Root.set_string("Sweepstakes.WinnerAffidavit.FullName", "");
        m_email_to_verify = NamedValueRegistry.Root.set_string("Sweepstakes.WinnerAffidavit.Email", "");
        m_drawing_date = NamedValueRegistry.Root.set_string("Sweepstakes.WinnerAffidavit.DrawingDate", "");
        m_claim_timer = NamedValueRegistry.Root.set_string("Sweepstakes.WinnerAffidavit.ClaimTimer", "");
        m_is_data_invalid = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.IsDataInvalid", false);
        m_award_type = NamedValueRegistry.Root.set_int("Sweepstakes.WinnerAffidavit.AwardType", 0);
        m_award_amount = NamedValueRegistry.Root.set_int("Sweepstakes.WinnerAffidavit.AwardAmount", 0);
        m_waiting_on_server = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.WaitingOnServer", false);
        m_sprite_name = NamedValueRegistry.Root.set_string("Sweepstakes.WinnerAffidavit.SpriteName", "");
        m_email_invalid = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.EmailInvalid", false);
        m_fullname_invalid = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.FullNameInvalid", false);
        m_has_email_request_been_sent = NamedValueRegistry.Root.set_bool("Sweepstakes.WinnerAffidavit.HasEmailRequestBeenSent", false);
    }

    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnCheckmarkClicked", on_checkmark_clicked_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnSubmitPersonalInfoClick", on_submit_info_for_verification_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnInvalidEmailClick", on_click_invalid_email);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnInvalidFullNameClick", on_click_invalid_fullname);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnSendVerificationEmailClick", on_send_verification_email_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnSendPromoCodeEmailClick", on_send_promo_code_email_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnSendW9EmailClick", on_send_w9_email_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.WinnerAffidavit.OnCloseSendEmailDialog", on_close_send_email_dialog);
    }

    public void on_checkmark_clicked_listener(int index, GameObject button)
    {
        // Toggles on each press; the submit handler refuses to send unless this is true.
        m_agreement_checked.set_value(!m_agreement_checked.get_value());
    }

    void Update()
    {
        m_seconds_timer.update();
    }

    private void on_timer_count_expired()
    {
        if (m_claim_timer != null)
        {
            // Formats the time left from now until the claim deadline; because the timer fires
            // each second, the text counts down live.
            m_claim_timer.set_value(DateTimeUtilities.get_formatted_time_remaining(GCDateTime.Now, m_claim_end_date));
        }
    }

    public void populate(CyleBex.Sweepstakes.SweepstakesResultInfo result)
    {
        // A fresh result takes the email and name last entered from SweepstakesManager. It passes
        // ExpireDate as the claim deadline and EndDate as the drawing date, matching the prior-win
        // overload.
        set_data(result.SweepstakeGUID, Singleton<SweepstakesManager>.Instance.LastEmail, Singleton<SweepstakesManager>.Instance.LastFullName, result.UserReward.Rewards, result.ExpireDate, result.EndDate);
    }

    public void populate(CyleBex.Sweepstakes.DrawnSweepstakeInfo prior_win)
    {
        // A prior win fills the form with the email and name that were claimed earlier rather than
        // the last ones entered.
        set_data(prior_win.SweepstakeGUID, prior_win.ClaimedEmail, prior_win.ClaimedFullName, prior_win.Awards, prior_win.ExpireDate, prior_win.DrawingDate);
    }

    private void set_data(string sweepstakes_guid, string email, string fullname, System.Collections.Generic.List<CyleBex.Sweepstakes.RewardInfo> rewards, System.DateTime claim_end_date, System.DateTime drawing_date)
    {
        // Must come first, since every line below writes to a named value that only exists after
        // registration.
        register_named_values();

        m_sweepstakes_guid = sweepstakes_guid;
        // Both flags are reset so a request sent for an earlier winner cannot make the next close
        // also dismiss this dialog.
        m_has_email_request_been_sent.set_value(false);
        m_waiting_on_server.set_value(false);
        m_drawing_date.set_value(drawing_date.ToShortDateString());

        // A blank email or name is skipped, leaving the input field and the static value as they
        // were.
        if (!email.is_null_or_white_space())
        {
            m_email_input_field.value = email;
            m_email_to_verify.set_value(email);
            m_current_email = email.Trim();
        }
        if (!fullname.is_null_or_white_space())
        {
            m_full_name_input_field.value = fullname;
            m_fullname_to_verify.set_value(fullname);
            m_current_full_name = fullname.Trim();
        }
        m_claim_end_date = claim_end_date;

        // The award display is set only when there is exactly one reward; with none or several,
        // type, amount and sprite keep what register_named_values gave them.
        if (rewards.Count == 1)
        {
            CyleBex.Sweepstakes.RewardInfo reward = rewards[0];
            m_award_amount.set_value(reward.RewardAmount);

            // "PremiumCurrency" maps to type 0 with no sprite; any other type string maps to 1,
            // with a gift-card sprite chosen by amount.
            if (reward.RewardType == "PremiumCurrency")
            {
                m_award_type.set_value(0);
                m_sprite_name.set_value("");
            }
            else
            {
                m_award_type.set_value(1);
                m_sprite_name.set_value(MonoBehaviourSingleton<SweepstakesClientManager>.Instance.get_gift_card_sprite_name(reward.RewardAmount));
            }
        }
    }

    public void on_input_field_changed()
    {
        // Any edit clears the error flag and re-reads both fields trimmed, keeping the named
        // values and static copies in step.
        m_is_data_invalid.set_value(false);
        m_email_to_verify.set_value(m_email_input_field.value.Trim());
        m_current_email = m_email_input_field.value.Trim();
        m_fullname_to_verify.set_value(m_full_name_input_field.value.Trim());
        m_current_full_name = m_full_name_input_field.value.Trim();
    }

    private bool is_full_name_format_valid(string fullname)
    {
        // Rejects blank input and the placeholder text left in the field.
        if (fullname.is_null_or_white_space() || fullname == "Enter Full Name")
        {
            return false;
        }
        fullname = fullname.Trim();

        // The length and space checks run on the trimmed string. "Al Bo" is 5 characters with a
        // space and passes, while "Alice" (no space) and "A B" (3 characters) fail.
        if (fullname.Length < 5 || fullname.Length > 128 || !fullname.Contains(" "))
        {
            return false;
        }

        return true;
    }

    private void on_click_invalid_email(int index, GameObject button)
    {
        m_email_invalid.set_value(false);
    }

    private void on_click_invalid_fullname(int index, GameObject button)
    {
        m_fullname_invalid.set_value(false);
    }

    private void on_submit_info_for_verification_click_listener(int index, GameObject button)
    {
        // All three checks run with no early exit, so both the email and name error flags are
        // updated on a single press.
        bool data_invalid = false;
        string current_email_val = m_email_input_field.value.Trim();
        string current_full_name_val = m_full_name_input_field.value.Trim();

        if (!m_agreement_checked.get_value())
        {
            data_invalid = true;
        }

        if (!UserFeedback.is_email_format_valid(current_email_val))
        {
            m_email_invalid.set_value(true);
            data_invalid = true;
        }
        else
        {
            m_email_invalid.set_value(false);
        }

        if (!is_full_name_format_valid(current_full_name_val))
        {
            m_fullname_invalid.set_value(true);
            data_invalid = true;
        }
        else
        {
            m_fullname_invalid.set_value(false);
        }

        m_is_data_invalid.set_value(data_invalid);
        // The waiting flag is cleared here and set again only when a request is actually sent.
        m_waiting_on_server.set_value(false);

        if (!data_invalid)
        {
            m_waiting_on_server.set_value(true);
            // Subscribing before the call keeps the listener attached even if the manager raises
            // the event before verify_stored_personal_info returns.
            SweepstakesManager.on_verify_personal_info_results_complete += on_verify_personal_info_complete_listener;
            Singleton<SweepstakesManager>.Instance.verify_stored_personal_info(m_sweepstakes_guid, current_email_val, current_full_name_val);
        }
    }

    private void on_verify_personal_info_complete_listener(CyleBex.Sweepstakes.VerifyPersonalInfo.VerifyResults verify_results, SweepstakesApiRelay.ErrorCode err)
    {
        // Unsubscribing first means each request is answered once, and a later submit adds a fresh
        // subscription.
        SweepstakesManager.on_verify_personal_info_results_complete -= on_verify_personal_info_complete_listener;
        m_waiting_on_server.set_value(false);

        if (err == SweepstakesApiRelay.ErrorCode.SUCCESS)
        {
            // If either the email or the name is unverified, the verification-email dialog opens.
            // Only when both are verified is the choice made between the W9 dialog (tax info
            // needed) and the claim dialog.
            if (!verify_results.EmailVerified || !verify_results.FullNameVerified)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_send_verify_email_confirmation_dialog);
            }
            else if (verify_results.NeedTaxInfo)
            {
                MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_send_w9_email_dialog);
            }
            else
            {
                MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_send_claim_prize_email_dialog);
            }
        }
        else
        {
            // Any error code other than SUCCESS shows the shared error dialog and opens no
            // follow-up dialog.
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }

    private void on_send_verification_email_click_listener(int index, GameObject button)
    {
        m_waiting_on_server.set_value(true);
        SweepstakesManager.on_submit_personal_info_results_complete += on_submit_personal_info_complete_listener;
        // Sends the static trimmed values last written by set_data or on_input_field_changed.
        Singleton<SweepstakesManager>.Instance.submit_personal_info(m_sweepstakes_guid, CurrentEmail, CurrentFullName);
    }

    private void on_send_promo_code_email_click_listener(int index, GameObject button)
    {
        // Only award type 1, a non-premium reward, sends a claim request.
        if (m_award_type.get_value() == 1)
        {
            m_waiting_on_server.set_value(true);
            SweepstakesManager.on_claim_reward_complete += on_claim_reward_complete_listener;
            Singleton<SweepstakesManager>.Instance.claim_reward(m_sweepstakes_guid, CurrentEmail, CurrentFullName);
        }
        else
        {
            //Coins
        }
    }

    private void on_send_w9_email_click_listener(int index, GameObject button)
    {
        m_waiting_on_server.set_value(true);
        SweepstakesManager.on_request_tax_info_complete += on_request_tax_info_complete_listener;
        // The tax-form request needs only the sweepstakes GUID, not the email or name.
        Singleton<SweepstakesManager>.Instance.request_tax_info(m_sweepstakes_guid);
    }

    private void on_close_send_email_dialog(int index, GameObject dialog)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close(dialog);
        // The dialog passed in is the send-email dialog. This affidavit closes as well only after
        // a request has succeeded.
        if (m_has_email_request_been_sent.get_value())
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(gameObject);
        }
    }

    //Private Helpers 
    private void on_submit_personal_info_complete_listener(SweepstakesApiRelay.ErrorCode err)
    {
        // Same one-shot pattern as the verify listener: unsubscribe, clear waiting, then branch on
        // the error code.
        SweepstakesManager.on_submit_personal_info_results_complete -= on_submit_personal_info_complete_listener;
        m_waiting_on_server.set_value(false);

        if (err == SweepstakesApiRelay.ErrorCode.SUCCESS)
        {
            // Marks success so that closing the confirmation dialog also dismisses the affidavit.
            m_has_email_request_been_sent.set_value(true);
            if (on_email_sent_success != null)
            {
                on_email_sent_success(m_sweepstakes_guid, "Validate");
            }
        }
        else
        {
            // On failure the flag is false, so closing the send-email dialog leaves the user on
            // the affidavit form.
            m_has_email_request_been_sent.set_value(false);
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }

    private void on_claim_reward_complete_listener(SweepstakesApiRelay.ErrorCode err)
    {
        SweepstakesManager.on_claim_reward_complete -= on_claim_reward_complete_listener;
        m_waiting_on_server.set_value(false);

        if (err == SweepstakesApiRelay.ErrorCode.SUCCESS)
        {
            m_has_email_request_been_sent.set_value(true);
            if (on_email_sent_success != null)
            {
                // Tags the success as a prize claim for on_email_sent_success subscribers.
                on_email_sent_success(m_sweepstakes_guid, "Claim");
            }
        }
        else
        {
            m_has_email_request_been_sent.set_value(false);
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }

    private void on_request_tax_info_complete_listener(SweepstakesApiRelay.ErrorCode err)
    {
        SweepstakesManager.on_request_tax_info_complete -= on_request_tax_info_complete_listener;
        m_waiting_on_server.set_value(false);

        if (err == SweepstakesApiRelay.ErrorCode.SUCCESS)
        {
            m_has_email_request_been_sent.set_value(true);
            if (on_email_sent_success != null)
            {
                // Tags the success as a tax-form request for on_email_sent_success subscribers.
                on_email_sent_success(m_sweepstakes_guid, "W9");
            }
        }
        else
        {
            m_has_email_request_been_sent.set_value(false);
            // The error dialog is shown after the flags are reset, so the form can be used to try
            // again.
            MonoBehaviourSingleton<SweepstakesClientManager>.Instance.show_error_dialog();
        }
    }
}
