/*
 * Runs the welcome dialog's loading countdown, then shows its continue button. The first time the
 * dialog is enabled in the process, a coroutine steps a countdown label and raises
 * on_loading_countdown_finished_event. Later enables show the button at once. The "close_dialog"
 * callback registered in Awake closes the dialog and switches to the main screen. The
 * ICallbackRegistry members forward to the private registry, and the other IDialogCallbacks
 * members do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WelcomeScreenContinueButton : MonoBehaviour, IDialogCallbacks, ICallbackRegistry
{
    // Game objects
    public static event System.Action on_loading_countdown_finished_event;
    [SerializeField]
    private GameObject m_continue_button = null;
    [SerializeField]
    private UILabel m_loading_text_label = null;

    // Internal
    private CallbackRegistry m_callback_registry = new CallbackRegistry();

    // The loading countdown only shows once
    private static bool s_loading_countdown_shown = false;

    void Awake()
    {
        // Lookups through ICallbackRegistry.call find the handler by this name.
        m_callback_registry.register_callback("close_dialog", close_dialog);
    }

    // Interface events

    void IDialogCallbacks.on_enable()
    {
        // The flag is static, so it outlives dialog instances, and only the first enable runs the
        // countdown and raises the event.
        if (s_loading_countdown_shown == false)
        {
            StartCoroutine(loading_countdown_coroutine());
            s_loading_countdown_shown = true;
        }
        else
        {
            show_continue_button();
        }
    }

    private IEnumerator loading_countdown_coroutine()
    {
        // Performance check
        if (Utility.get_performance_level() < 5)
        {
            // Reached only below performance level 5. The waits total about 1.7 s (0.4 + 0.4 +
            // 0.35 + 0.25 + 0.15 + 0.15), and other levels go straight to the button.
            yield return new WaitForSeconds(0.4f);
            m_loading_text_label.text = "Loading\n5";
            yield return new WaitForSeconds(0.4f);
            m_loading_text_label.text = "Loading\n4";
            yield return new WaitForSeconds(0.35f);
            m_loading_text_label.text = "Loading\n3";
            yield return new WaitForSeconds(0.25f);
            m_loading_text_label.text = "Loading\n2";
            yield return new WaitForSeconds(0.15f);
            m_loading_text_label.text = "Loading\n1";
            yield return new WaitForSeconds(0.15f);
        }

        // Finish up
        show_continue_button();
        // Raised only at the end of this coroutine, after the button is shown.
        if (on_loading_countdown_finished_event != null)
        {
            on_loading_countdown_finished_event();
        }
    }

    private void show_continue_button()
    {
        // Clears the loading text so the button takes its place.
        m_loading_text_label.text = string.Empty;
        m_continue_button.SetActive(true);
    }

    private void close_dialog(int index, GameObject game_object)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close_parent_dialog(gameObject);

        Menus.set_screen(ScreenType.Main, false);
    }

    // ICallbackRegistry
    bool ICallbackRegistry.call(string name, int index, GameObject game_object)
    {
        return m_callback_registry.call(name, index, game_object);
    }

    IEnumerable<string> ICallbackRegistry.get_callbacks()
    {
        return m_callback_registry.get_callbacks();
    }

    void ICallbackRegistry.register_callback(string name, CallbackRegistryDelegate callback)
    {
        m_callback_registry.register_callback(name, callback);
    }


    // IDialogCallbacks

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, System.Object> param_list)
    {

    }

    void IDialogCallbacks.on_create()
    {

    }

    void IDialogCallbacks.on_destroy()
    {

    }

    void IDialogCallbacks.on_disable()
    {

    }

    void IDialogCallbacks.on_showing()
    {

    }

    void IDialogCallbacks.on_shown()
    {

    }

    void IDialogCallbacks.on_covering()
    {

    }

    void IDialogCallbacks.on_covered()
    {

    }

    void IDialogCallbacks.on_uncovering()
    {

    }

    void IDialogCallbacks.on_uncovered()
    {

    }

    void IDialogCallbacks.on_hiding()
    {

    }

    void IDialogCallbacks.on_hidden()
    {

    }
}
