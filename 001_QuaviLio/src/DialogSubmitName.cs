/*
 * Runs the sweepstakes dialog that asks the player for a display name. Awake registers the submit
 * and close click handlers and publishes three named values: the error text, an invalid-name flag
 * and a name-required flag. Submitting first checks the text locally. It then hands the name to
 * AccountsManager and waits for one display-name change event, whose error code decides whether
 * the dialog closes or shows an error. While shown, the dialog pauses time, disables popups and
 * routes the hardware back button to the close handler.
 */
using UnityEngine;

public class DialogSubmitName : MonoBehaviour, ICallbackProvider, INamedValueProvider, IDialogCallbacks
{
    /// <summary>
    /// True between on_shown and on_hidden; being static, it reflects whichever instance was shown
    /// or hidden last.
    /// </summary>
    public static bool IsDisplayed { get; private set; }

    private const string ERROR_MESSAGE_INVALID_NAME = "Name not valid, try again";
    private const string ERROR_MESSAGE_GENERIC = "We've encountered an error submitting your name, please try again";

    [SerializeField] private UIInput m_input_name = null;

    /// <summary>
    /// Set while a name change is outstanding; both click handlers ignore input until the change
    /// event arrives, so a second submit cannot subscribe the listener twice.
    /// </summary>
    private bool m_is_waiting_for_response = false;

    private NamedValueBool m_invalid_name = null;
    /// <summary>
    /// Raised by the first close press; while true, submit clears it instead of submitting and a
    /// second close press closes the dialog.
    /// </summary>
    private NamedValueBool m_name_required_enabled = null;
    private NamedValueString m_error_message = null;

    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.SubmitName.OnSubmitClick", on_submit_name_click_listener);
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.SubmitName.OnCloseClick", on_close_click_listener);
    }

    public void register_named_values()
    {
        m_error_message = NamedValueRegistry.Root.set_string("Sweepstakes.SubmitName.ErrorMessage", string.Empty);
        m_invalid_name = NamedValueRegistry.Root.set_bool("Sweepstakes.SubmitName.InvalidName", false);
        m_name_required_enabled = NamedValueRegistry.Root.set_bool("Sweepstakes.SubmitName.NameRequiredEnabled", false);
    }

    private void on_submit_name_click_listener(int index, GameObject game_object)
    {
        if (m_is_waiting_for_response == true)
        {
            return;
        }

        // Submit in the name-required state returns to plain entry: both flags are cleared and
        // nothing is sent.
        if (m_name_required_enabled.Value == true)
        {
            m_name_required_enabled.set_value(false);
            m_invalid_name.set_value(false);
            return;
        }

        string display_name = m_input_name.value;

        // The ToUpper comparison makes the check case-insensitive, so "anonymous" or "ANONYMOUS"
        // is rejected the same way as an empty name.
        if (string.IsNullOrEmpty(display_name) == true ||
            display_name.ToUpper() == "Anonymous".ToUpper())
        {
            m_error_message.set_value(ERROR_MESSAGE_INVALID_NAME);
            m_invalid_name.set_value(true);

            return;
        }

        m_invalid_name.set_value(false);

        m_is_waiting_for_response = true;

        // Subscribing before the assignment lets the listener catch the change event even if the
        // setter raises it straight away.
        AccountsManager.on_display_name_change_event += on_display_name_change_listener;
        AccountsManager.Instance.display_name = display_name;
    }

    private void on_display_name_change_listener(AccountsApiRelay.ErrorCode error, string name)
    {
        // Removing itself first means each submit handles exactly one reply; clearing the wait
        // flag lets a failed submit be retried.
        AccountsManager.on_display_name_change_event -= on_display_name_change_listener;

        m_is_waiting_for_response = false;

        switch (error)
        {   
        case AccountsApiRelay.ErrorCode.SUCCESS:
            {
                if (SweepstakesClientManager.Instance.IsFTUEActive == true)
                {
                    TutorialManager.Instance.dismiss_current_tutorial();
                }
                else
                {
                    DialogManager.Instance.close(gameObject);
                }

                break;
            }   
        // Invalid-data and invalid-name replies both show the local invalid-name message; any
        // other non-success code shows the generic error.
        case AccountsApiRelay.ErrorCode.INVALID_DATA_ERROR:
        case AccountsApiRelay.ErrorCode.INVALID_NAME_ERROR:
            {
                m_error_message.set_value(ERROR_MESSAGE_INVALID_NAME);
                m_invalid_name.set_value(true);

                break;
            }
        default:
            {
                m_error_message.set_value(ERROR_MESSAGE_GENERIC);
                m_invalid_name.set_value(true);

                break;
            }
        }
    }

    private void on_close_click_listener(int index, GameObject game_object)
    {
        if (m_is_waiting_for_response == true)
        {
            return;
        }

        // On the second press the dialog closes, or the tutorial is dismissed during the FTUE; the
        // first press only raises the name-required flag and leaves the dialog open.
        if (m_name_required_enabled.Value == true)
        {
            if (SweepstakesClientManager.Instance.IsFTUEActive)
            {
                TutorialManager.Instance.dismiss_current_tutorial();
            }
            else
            {
                DialogManager.Instance.close(gameObject);
            }
        }
        else
        {
            m_name_required_enabled.set_value(true);
        }
    }

    /// <summary>
    /// Per-character filter installed as UIInput.onValidate; returning '\0' drops the typed
    /// character. It rejects whitespace at index 0, any whitespace other than a plain space (tab,
    /// newline), '#', and each UTF-16 surrogate half, so characters outside the Basic Multilingual
    /// Plane, such as most emoji, cannot be entered.
    /// </summary>
    private char on_name_validate(string text, int char_index, char added_char)
    {
        if (char_index == 0 && char.IsWhiteSpace(added_char))
        {
            return '\0';
        }

        if (added_char != ' ' && char.IsWhiteSpace(added_char))
        {
            return '\0';
        }

        if (added_char == '#')
        {
            return '\0';
        }

        if (added_char >= '\uD800' && added_char <= '\uDFFF')
        {
            return '\0';
        }

        return added_char;
    }

    private void Awake()
    {
        register_callbacks();
        register_named_values();

        m_input_name.onValidate = on_name_validate;
    }

    private void on_hardware_back_button_up_listener()
    {
        // The back button behaves like the close button, including the two-press rule.
        on_close_click_listener(0, null);
    }

    void IDialogCallbacks.on_shown()
    {
        IsDisplayed = true;

        // Each show starts with empty text, no pending request and the name-required flag cleared.
        m_input_name.value = string.Empty;   
        m_is_waiting_for_response = false;
        m_name_required_enabled.set_value(false);

        PopupManager.Instance.disable_popups();        

        // Pauses time-scaled game time while the dialog is up; on_hidden restores it through
        // GameSpeed.resume_default_game_speed.
        Time.timeScale = 0.0f;

        HardwareButtonInputManager.Instance.on_hardware_back_button_up_event += on_hardware_back_button_up_listener;
    }

    void IDialogCallbacks.on_hidden()
    {
        IsDisplayed = false;

        GameSpeed.resume_default_game_speed();

        PopupManager.Instance.enable_popups();

        HardwareButtonInputManager.Instance.on_hardware_back_button_up_event -= on_hardware_back_button_up_listener;
    }

    void IDialogCallbacks.on_create()
    {
        // no implementation
    }

    void IDialogCallbacks.on_enable()
    {
        // no implementation
    }

    void IDialogCallbacks.on_disable()
    {
        // no implementation
    }

    void IDialogCallbacks.on_parameters(System.Collections.Generic.Dictionary<DialogParamType, object> param_list)
    {
        // no implementation
    }

    void IDialogCallbacks.on_destroy()
    {
        // no implementation
    }

    void IDialogCallbacks.on_showing()
    {
        // no implementation
    }

    void IDialogCallbacks.on_covering()
    {
        // no implementation 
    }

    void IDialogCallbacks.on_covered()
    {
        // no implementation
    }

    void IDialogCallbacks.on_uncovering()
    {
        // no implementation
    }

    void IDialogCallbacks.on_uncovered()
    {
        // no implementation
    }

    void IDialogCallbacks.on_hiding()
    {
        // no implementation
    }
}
