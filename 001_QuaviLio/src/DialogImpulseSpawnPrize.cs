/*
 * Shows a purchase dialog for an item chosen elsewhere (ImpulseSpawnPremiumItem.ItemToSpawn).
 * Awake registers a purchase callback and two named values, fills them with the cost and the
 * item's display name, and shows the item in a rotating display. The purchase button reaches
 * on_purchase_spawn_receiver through the callback registry. That method closes the dialog after a
 * successful purchase, or opens a not-enough-currency dialog.
 */
using UnityEngine;

public class DialogImpulseSpawnPrize : MonoBehaviour,
									   ICallbackProvider,
									   INamedValueProvider
{
	// PUBLIC/INTERNAL INTERFACE

	public DialogImpulseSpawnPrize()
	{}

	public  void		register_callbacks(bool for_validation=false)
	{
		DefaultCallbackRegistry.Instance.register_callback("ImpulseSpawn.on_purchase_spawn_receiver", new CallbackRegistryDelegate(on_purchase_spawn_receiver));
	}

    public void         register_named_values()
    {
        m_premium_currency_cost = NamedValueRegistry.Root.set_int("ImpulseSpawnPrize.PremiumCurrencyCost", 0);
        m_item_name = NamedValueRegistry.Root.set_string("ImpulseSpawnPrize.ItemName", string.Empty);
    }

    // INTERNAL

    [SerializeField] RotatingObject			m_rotating_object_component		= null;

    NamedValueString	m_item_name			= null;
    NamedValueInt		m_premium_currency_cost	= null;

    // LIFECYCLE

    void		Awake()
    {
        ItemCollectable collectable = ImpulseSpawnPremiumItem.ItemToSpawn;

        // Must run before the set_value calls below, because register_named_values is what assigns
        // m_premium_currency_cost and m_item_name.
        register_callbacks();
        register_named_values();

        m_premium_currency_cost.set_value(ABVariables.PREMIUM_CURRENCY_COST_IMPULSE_SPAWN.Value);
        m_item_name.set_value(collectable.DisplayName);

        m_rotating_object_component.create_display_object(collectable.gameObject);
    }

    // CALLBACKS

	void		on_purchase_spawn_receiver(int index, GameObject button)
	{
        // With no item chosen, the dialog just closes and nothing is bought.
        if (ImpulseSpawnPremiumItem.ItemToSpawn == null)
        {
            DialogManager.Instance.close_parent_dialog(button);
            return;
        }

		// The dialog closes only when purchase_item reports success.
		if (BonusItemsManager.Instance.purchase_item("PuzzlePiece", "ImpulseSpawn"))
		{
			DialogManager.Instance.close_parent_dialog(button);
		}
		else
		{
			PremiumItem purchased_item = BonusItemsManager.Instance.get_item("PuzzlePiece");
			// The cost passed here is read from BonusItemsManager's item, not from the named value
			// set in Awake.
			NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "ImpulseSpawn", purchased_item.PremiumCurrencyCost, false);
		}
	}
}
