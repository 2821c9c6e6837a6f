/*
 * Base for shop product components. init registers the purchase callback under the configured
 * name, then registers named values, then refreshes them; this order lets a subclass fill values
 * it has just registered. Subclasses supply the purchase handler and the award logic.
 */
using UnityEngine;

public abstract class ShopProductBase : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
    // inspector vars
    [SerializeField] private ShopProductType m_shop_product_type;
    [SerializeField] private string m_on_purchase_callback_name;

    // properties.
    public ShopProductType ShopProductType { get { return m_shop_product_type; } }

    // init.
    public virtual void init()
    {
        register_callbacks();
        register_named_values();
        refresh_named_values();
    }
    public virtual void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback(m_on_purchase_callback_name, on_attempt_purchase);
    }
    public virtual void register_named_values()
    {
        // Base class leaves empty.
    }

    // awards.
    public abstract void award_product();

    // API.
    public abstract void on_attempt_purchase(int index, GameObject button);
    public virtual void refresh_named_values()
    {
        // Base class leaves empty.
    }
}
