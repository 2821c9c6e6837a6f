/*
 * Shows one timed boost in a scrollable list and keeps its display values current. Awake registers
 * a shared purchase callback and creates one named value per field, keyed by the inherited
 * m_widget_identifier. Awake must run before populate or refresh, because both read these fields.
 * populate binds a SortableActiveBoost or hides the widget, then calls refresh, which copies the
 * boost's state into the named values. The purchase callback acts on whichever widget sits on the
 * clicked object: it checks premium currency, charges it, triggers the boost and shows a flyoff.
 */
using UnityEngine;

public class WidgetActiveBoost : WidgetScrollable
{
    /// <summary>
    /// Awake fills {0} with m_widget_identifier, so each widget gets its own keys; the trailing
    /// comments give the stored type.
    /// </summary>
    private const string IS_ACTIVE_FORMAT = "ActiveBoosts.{0}.IsActive";                                // bool
    private const string INFO_TEXT_FORMAT = "ActiveBoosts.{0}.InfoText";                                // string
    private const string DISPLAY_NAME_FORMAT = "ActiveBoosts.{0}.DisplayName";                          // string
    private const string TIME_REMAINING_FORMAT = "ActiveBoosts.{0}.TimeRemaining";                      // string
    private const string COST_PREMIUM_FORMAT = "ActiveBoosts.{0}.Cost.Premium";                         // string
    private const string IS_AFFORDABLE_FORMAT = "ActiveBoosts.{0}.IsAffordable";                         // bool
    private const string CAN_PURCHASE_FORMAT = "ActiveBoosts.{0}.CanPurchase";                          // bool
    private const string DISPLAY_DURATION_FORMAT = "ActiveBoosts.{0}.DisplayDuration";                  // string
    private const string SPRITE_NAME_FORMAT = "ActiveBoosts.{0}.SpriteName";                            // string

    // Data
    private NamedValueBool m_is_active;
    private NamedValueString m_info_text;
    private NamedValueString m_display_name;
    private NamedValueString m_time_remaining;
    private NamedValueString m_cost_premium;
    private NamedValueBool m_is_affordable;
    private NamedValueBool m_can_purchase;
    private NamedValueString m_display_duration;
    private NamedValueString m_sprite_name;

    /// <summary>
    /// Holds the item from the last populate; refresh does nothing while it is null.
    /// </summary>
    private SortableActiveBoost m_sortable_active_boost;

    [SerializeField]
    private TweenColor m_tween_label_timer;                                                             // On off state based on active boost
    [SerializeField]
    private ResourceID m_time_extended_flyoff;
    [SerializeField]
    private string m_fly_off_text = "Time Extended!";

    /// <summary>
    /// purchase_premium reads this property on the clicked widget to find the boost to buy.
    /// </summary>
    public override ISortable Data
    {
        get
        {
            return m_sortable_active_boost;
        }
    }

    public override void populate(object data)
    {
        // Stops any coroutines running on this component before it is bound to new data.
        StopAllCoroutines();

        // `as` gives null for any other type, which the check below treats as nothing to show.
        m_sortable_active_boost = data as SortableActiveBoost;

        // Nothing to setup, disable this widget until we have something to display
        if (m_sortable_active_boost == null || m_sortable_active_boost.TimedBoost == null)
        {
            // Returning here leaves the named values from the previous binding as they were.
            NGUITools.SetActive(gameObject, false);
            return;
        }

        // Enable this widget, which we know has valid data to display
        NGUITools.SetActive(gameObject, true);

        // Always purchaseable the first time it is displayed if it is currently active
        m_can_purchase.set_value(m_sortable_active_boost.TimedBoost.IsActive && m_sortable_active_boost.TimedBoost.UserExtendable);

        // populate has just reset the purchase flag to the boost's current state, so refresh's
        // sticky OR starts from fresh data and not from an earlier binding.
        refresh();
    }

    public override void refresh()
    {
        if (m_sortable_active_boost == null)
        {
            return;
        }

        TimedBoostBase timed_boost = m_sortable_active_boost.TimedBoost;
        if (timed_boost == null)
        {
            return;
        }

        // Tween label color
        if (timed_boost.IsActive != m_is_active.get_value())
        {
            // The tween plays only when the active state differs from the stored one. m_is_active
            // starts true in Awake, so a first boost that is active plays nothing, while an
            // inactive one plays forward once.
            if (timed_boost.IsActive)
            {
                // Reverse the tween preview (making it truly in its ON state)
                m_tween_label_timer.PlayReverse();
            }
            else
            {
                // Forward tween the preview (making it truly in its OFF state)
                m_tween_label_timer.PlayForward();
            }
        }

        // Stored after the comparison above so that the next refresh compares against this state.
        m_is_active.set_value(timed_boost.IsActive);
        // Sticky while UserExtendable is true. If the boost was active at populate, the flag is
        // true; when the boost later expires, false OR true stays true, so it can still be
        // extended. With UserExtendable false the flag is always false. Only populate can clear
        // it.
        m_can_purchase.set_value((m_can_purchase.get_value() || timed_boost.IsActive) && timed_boost.UserExtendable);
        m_info_text.set_value(timed_boost.InfoText);

        m_display_name.set_value(timed_boost.DisplayName);
        m_time_remaining.set_value(DateTimeUtilities.get_formatted_time_span(timed_boost.SecondsRemaining));
        m_cost_premium.set_value(timed_boost.DisplayCostPremium);
        // Affordability is rechecked against the live premium balance on every refresh;
        // purchase_premium checks the balance again on its own.
        m_is_affordable.set_value(MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, timed_boost.CostPremium));
        m_display_duration.set_value(timed_boost.DisplayDefaultDuration);
        m_sprite_name.set_value(timed_boost.SpriteName);
    }

    /// <summary>
    /// Unity calls this before populate can be reached, which matters because populate and refresh
    /// dereference the named-value fields created here.
    /// </summary>
    protected virtual void Awake()
    {
        // Register named values
        DefaultCallbackRegistry.Instance.register_callback("ActiveBoosts.purchase_premium", new CallbackRegistryDelegate(purchase_premium));
        m_is_active = NamedValueRegistry.Root.set_bool(string.Format(IS_ACTIVE_FORMAT, m_widget_identifier), true); // Default to true so that the tween does not have Errors
        m_info_text = NamedValueRegistry.Root.set_string(string.Format(INFO_TEXT_FORMAT, m_widget_identifier), string.Empty);
        m_display_name = NamedValueRegistry.Root.set_string(string.Format(DISPLAY_NAME_FORMAT, m_widget_identifier), string.Empty);
        m_time_remaining = NamedValueRegistry.Root.set_string(string.Format(TIME_REMAINING_FORMAT, m_widget_identifier), string.Empty);
        m_cost_premium = NamedValueRegistry.Root.set_string(string.Format(COST_PREMIUM_FORMAT, m_widget_identifier), string.Empty);
        m_is_affordable = NamedValueRegistry.Root.set_bool(string.Format(IS_AFFORDABLE_FORMAT, m_widget_identifier), false);
        m_can_purchase = NamedValueRegistry.Root.set_bool(string.Format(CAN_PURCHASE_FORMAT, m_widget_identifier), false);
        m_display_duration = NamedValueRegistry.Root.set_string(string.Format(DISPLAY_DURATION_FORMAT, m_widget_identifier), string.Empty);
        m_sprite_name = NamedValueRegistry.Root.set_string(string.Format(SPRITE_NAME_FORMAT, m_widget_identifier), string.Empty);
    }

    /// <summary>
    /// index_in is not used. The widget is taken from object_in, so the boost bought is the clicked
    /// widget's boost, while the flyoff settings come from this instance. A missing widget, missing
    /// data or missing boost returns without any message.
    /// </summary>
    private void purchase_premium(int index_in, GameObject object_in)
    {
        // Extracting the Data, which is the ActiveBoost for this Widget
        WidgetActiveBoost widget_active_boost = object_in.GetComponent<WidgetActiveBoost>();
        if (widget_active_boost == null)
        {
            return;
        }

        SortableActiveBoost sortable_active_boost = widget_active_boost.Data as SortableActiveBoost;
        if (sortable_active_boost == null)
        {
            return;
        }

        TimedBoostBase purchased_boost = sortable_active_boost.TimedBoost;
        if (purchased_boost == null)
        {
            return;
        }

        int cost = purchased_boost.CostPremium;

        if (!MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.PremiumCurrency, cost))
        {
            // No currency is removed on this path; the dialog is given the cost and a source tag.
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "PurchaseBoost", cost);
            return;
        }
        else
        {
            // Remove the currency
            MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, cost, PlayerResourceChangeType.BoostPurchase);

            // Trigger the purchased boost, which should extend
            purchased_boost.trigger();

            // Display congrats option on successful purchase
            show_purchase_sucessful_flyoff();
        }
    }

    /// <summary>
    /// Uses this component's serialized flyoff resource and text, then plays the sell sound.
    /// </summary>
    private void show_purchase_sucessful_flyoff()
    {
        Choreography.Options options = new Choreography.Options()
        {
            Text = m_fly_off_text,
        };

        MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(m_time_extended_flyoff, options);
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.Sell);
    }
}
