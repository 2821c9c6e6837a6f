/*
 * Backs the sweepstakes how-it-works dialog with a single integer named value holding the rules
 * mode. The show-rules click writes the clicked index into that value. Each time the dialog is
 * shown, the value returns to 0 and popups stay disabled until it is hidden.
 */
using UnityEngine;

public class DialogSweepstakesHowitWorks : MonoBehaviour, ICallbackProvider, INamedValueProvider, IDialogCallbacks
{
    /// <summary>
    /// True from on_shown to on_hidden; static, so it is shared by all instances.
    /// </summary>
    public static bool IsDisplayed { get; private set; }

    private NamedValueInt m_sweepstakes_rules_mode = null;

    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("Sweepstakes.HowItWorks.OnShowRulesClick", on_show_rules_click_listener);
    }

    public void register_named_values()
    {
        m_sweepstakes_rules_mode = NamedValueRegistry.Root.set_int("Sweepstakes.HowItWorks.RulesMode", 0);
    }

    private void on_show_rules_click_listener(int index, GameObject game_object)
    {
        // The callback index is stored as it comes, with no range check; a click with index 2 sets
        // RulesMode to 2.
        m_sweepstakes_rules_mode.set_value(index);
    }

    private void Awake()
    {
        register_callbacks();
        register_named_values();
    }

    void IDialogCallbacks.on_shown()
    {
        // Resetting on every show means the dialog always reopens in mode 0, whatever was clicked
        // last time.
        m_sweepstakes_rules_mode.set_value(0);
        IsDisplayed = true;

        PopupManager.Instance.disable_popups();
    }

    void IDialogCallbacks.on_hidden()
    {
        IsDisplayed = false;

        PopupManager.Instance.enable_popups();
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
