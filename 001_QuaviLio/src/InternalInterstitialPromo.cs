/*
 * Shows a promotional dialog as an interstitial, configured through the
 * InternalInterstitialPromoSerialData registered under Identifier. The constructor copies the
 * dialog resource and A/B variable name from that data. It then registers the activate and dismiss
 * callbacks and a dismiss-button named value under keys built from Identifier. show hides the
 * banner and opens the dialog, keeps the dismiss button inactive for five seconds through a
 * coroutine, and only then calls the base show that starts the next cooldown. When the dialog is
 * destroyed, dismiss ends the interstitial.
 */
using System.Collections;
using UnityEngine;

public abstract class InternalInterstitialPromo : InternalInterstitialBase, ICallbackProvider, INamedValueProvider
{
    /// <summary>
    /// One cached WaitForSeconds is shared by every instance and every show.
    /// </summary>
    private static readonly WaitForSeconds DISMISS_BUTTON_DELAY = new WaitForSeconds(5f);

    public enum InterstitialType
    {
        CraftingEvent
    }

    ResourceID m_interstitial_resource_id;

    NamedValueBool m_dismiss_button_active = null;

    DialogBase m_interstitial_dialog = null;

    /// <summary>
    /// This serves as the key object for CoroutineManager, and together with the coroutine name it
    /// identifies this instance's dismiss-delay coroutine.
    /// </summary>
    object m_coroutine_object = new object();

    public InternalInterstitialPromo()
    {
        // Outside play mode the constructor does nothing, leaving the resource id, A/B variable
        // name and registrations unset.
        if ( !Application.isPlaying )
        {
            return;
        }

        // Identifier is virtual, and C# calls the subclass override even from this base
        // constructor, so the subclass constant is used. The matching serial data component must
        // already have run Awake, or null comes back and nothing is registered.
        InternalInterstitialPromoSerialData serial_data = InternalInterstitialPromoSerialData.get_serial_data(Identifier);

        if (serial_data == null)
        {
            return;
        }

        m_interstitial_resource_id = serial_data.InterstitialResourceId;
        m_ab_variable_name = serial_data.AbVariableName;

        register_callbacks();
        register_named_values();
    }

    public virtual void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback(string.Format("InternalInterstitial.{0}.Activate", Identifier), on_activate_clicked);
        DefaultCallbackRegistry.Instance.register_callback(string.Format("InternalInterstitial.{0}.Dismiss", Identifier), on_dismiss_clicked);
    }

    public virtual void register_named_values()
    {
        m_dismiss_button_active = NamedValueRegistry.Root.set_bool(string.Format("InternalInterstitial.{0}.DismissButtonActive", Identifier), false);
    }

    public override bool can_show()
    {
        if (!base.can_show())
        {
            return false;
        }

        return true;
    }

    public override void show(string placement_alias, string placement_id)
    {
        // Don't display banners over interstitials
        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.disable_banner();
        // The flag is reset on every show, so a button activated during an earlier showing does
        // not start active.
        m_dismiss_button_active.set_value(false);
        m_interstitial_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_interstitial_resource_id).GetComponent<DialogBase>();

        // Returning before base.show means a failed open draws no new cooldown and saves no show
        // time.
        if (m_interstitial_dialog == null)
        {
            dismiss();
            return;
        }

        // The end of the interstitial is tied to the dialog's destruction rather than to a
        // particular button.
        m_interstitial_dialog.on_destroy_event += on_destroy_listener;

        CoroutineManager.Instance.start_coroutine(m_coroutine_object, "display_dismiss_button_coroutine", display_dismiss_button_coroutine());

        base.show(placement_alias, placement_id);
    }

    IEnumerator display_dismiss_button_coroutine()
    {
        yield return DISMISS_BUTTON_DELAY;

        m_dismiss_button_active.set_value(true);
    }

    public void on_dismiss_clicked(int index, GameObject button)
    {
        // Dismiss clicks are ignored until the coroutine has set the flag, five seconds after
        // show.
        if (m_dismiss_button_active == null)
        {
            return;
        }

        if (m_interstitial_dialog == null)
        {
            return;
        }

        if (m_dismiss_button_active.get_value())
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_interstitial_dialog.gameObject);

            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
        }
    }

    /// <summary>
    /// Unlike dismiss, activation closes the dialog without waiting for the delay. Overrides call
    /// this first and then add their own action.
    /// </summary>
    protected virtual void on_activate_clicked(int index, GameObject button)
    {
        if (m_interstitial_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_interstitial_dialog.gameObject);
        }

        MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
    }

    private void on_destroy_listener(DialogBase obj)
    {
        dismiss();
    }

    public override void debug_force_dismiss()
    {
        if (m_interstitial_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_interstitial_dialog.gameObject);
            MonoBehaviourSingleton<AdSystemCoinDozer>.Instance.enable_banner(false);
        }
    }

}
