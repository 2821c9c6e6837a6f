using System;
using UnityEngine;

/// <summary>
/// Impulse save offer dialog.  Listens for accept or close messages.
/// </summary>
public class ImpulseSaveDialog : MonoBehaviour
{
    public static event Action on_dialog_resolved_event;
    [SerializeField] private RotatingObject m_rotating_object_component;
    private ImpulseSavePremiumItem m_impulse_save_premium_item;

    private void Awake()
    {
        // Callbacks are registered by string key, so these names must match the dialog's button
        // bindings.
        DefaultCallbackRegistry.Instance.register_callback("ImpulseSave.on_confirm_button_clicked_receiver", on_confirm_button_clicked_receiver);
        DefaultCallbackRegistry.Instance.register_callback("ImpulseSave.on_close_button_clicked_receiver", on_close_button_clicked_receiver);

        // The ImpulseSaveDialog is created before the machine is created, so this class does not have access to the 
        // machine required for instantiate the object. This can probably be worked around, but for now we just
        // have to Find the object.
        m_impulse_save_premium_item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item(ImpulseSavePremiumItem.IDENTIFIER) as ImpulseSavePremiumItem;
        // Publishes the cost once at Awake; later cost changes are not reflected.
        NamedValueRegistry.Root.set_int("ImpulseSave.Cost", m_impulse_save_premium_item.PremiumCurrencyCost);

        m_rotating_object_component.create_display_object(ImpulseSavePremiumItem.ItemToSave);
    }

    private void OnEnable()
    {
        // While the dialog is open no new gutter loss can replace the item being offered.
        ImpulseSavePremiumItem.AllowNewItemsToBeSaved = false;
    }

    private void OnDisable()
    {
        ImpulseSavePremiumItem.AllowNewItemsToBeSaved = true;
    }

    // Dismisses the dialog.
    private void on_confirm_button_clicked_receiver(int index, GameObject button)
    {
        // With nothing to save the dialog just closes, without raising the resolved event.
        if (ImpulseSavePremiumItem.ItemToSave == null || ImpulseSavePremiumItem.ItemToSave.IsEmpty)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(gameObject);
            return;
        }

        // On success the timer is told first so it drops the active test, then the dialog closes.
        if (MonoBehaviourSingleton<BonusItemsManager>.Instance.purchase_item(ImpulseSavePremiumItem.IDENTIFIER, ImpulseSavePremiumItem.IDENTIFIER))
        {
            if (on_dialog_resolved_event != null)
            {
                on_dialog_resolved_event();
            }
            MonoBehaviourSingleton<DialogManager>.Instance.close(gameObject);
        }
        else
        {
            PremiumItem impulse_save_premium_item = MonoBehaviourSingleton<BonusItemsManager>.Instance.get_item("ImpulseSave");
            // On failure the dialog stays open behind the currency prompt.
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "ImpulseSave", impulse_save_premium_item.PremiumCurrencyCost, true);
        }
    }

    // Dismisses the dialog.
    private void on_close_button_clicked_receiver(int index, GameObject button)
    {
        if (m_impulse_save_premium_item != null)
        {
            // Closing without buying discards the saved item.
            m_impulse_save_premium_item.reset_saved_item();
        }


        if (on_dialog_resolved_event != null)
        {
            on_dialog_resolved_event();
        }
        MonoBehaviourSingleton<DialogManager>.Instance.close(gameObject);
    }
}
