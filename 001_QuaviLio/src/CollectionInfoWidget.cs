/*
 * Drives the info panel for a selected prize. It publishes sell text, sell flags, tier reward
 * text, prizeline spawn costs, affordability and display prefabs as named values that the UI reads
 * by string key. It also registers button callbacks for buying a prizeline spawn or watching a
 * video for one. Awake registers the named values before anything can read them.
 * set_selected_prize_object either publishes prefabs through named values or builds a local
 * display copy. Both the purchase path and the completed-video path end in clear_offer_active,
 * which uses PrizelineID, so that ID must be set before any offer button is pressed.
 */
using UnityEngine;

/// <summary>
/// Responsible for the logic behind the collection info that appears at the bottom of the shelf when a prize is selected.
/// </summary>
public class CollectionInfoWidget : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
    // NamedValues
    private NamedValueBool m_selling_will_lock;
    private NamedValueBool m_can_sell;
    private NamedValueString m_tier_reward_text;
    private NamedValueString m_sell_text;

    /// <summary>
    /// Identifier of the selected collection; it is used as the collection lookup key and in the
    /// purchase source string such as "PrizelineSpawn." plus the ID.
    /// </summary>
    public string PrizelineID { get; set; }
    /// <summary>
    /// This and the following properties forward to named values, so they can be used only after
    /// register_named_values has filled the backing fields in Awake.
    /// </summary>
    public string SellText
    {
        get
        {
            return m_sell_text.get_value();
        }

        set
        {
            m_sell_text.set_value(value);
        }
    }

    public bool SellingWillLock
    {
        get
        {
            return m_selling_will_lock.get_value();
        }

        set
        {
            m_selling_will_lock.set_value(value);
        }
    }

    public string TierRewardText
    {
        get
        {
            return m_tier_reward_text.get_value();
        }

        set
        {
            m_tier_reward_text.set_value(value);
        }
    }

    public bool CanSell
    {
        get
        {
            return m_can_sell.get_value();
        }

        set
        {
            m_can_sell.set_value(value);
        }
    }

    // Prizeline Spawn Values
    private NamedValueInt m_prizeline_spawn_premium_cost;
    private NamedValueInt m_prizeline_spawn_decoy_cost;
    private NamedValueInt m_prizeline_spawn_video_decoy_cost;
    private NamedValueBool m_can_afford_prizeline_spawn;

    /// <summary>
    /// The purchase handler shows this value in the not-enough-currency dialog, while an actual
    /// purchase charges the item's own PremiumCurrencyCost.
    /// </summary>
    public int PrizelineSpawnPremiumCost
    {
        get
        {
            return m_prizeline_spawn_premium_cost.get_value();
        }

        set
        {
            m_prizeline_spawn_premium_cost.set_value(value);
        }
    }

    public int PrizelineSpawnDecoyCost
    {
        get
        {
            return m_prizeline_spawn_decoy_cost.get_value();
        }

        set
        {
            m_prizeline_spawn_decoy_cost.set_value(value);
        }
    }

    public int PrizelineSpawnVideoDecoyCost
    {
        get
        {
            return m_prizeline_spawn_video_decoy_cost.get_value();
        }

        set
        {
            m_prizeline_spawn_video_decoy_cost.set_value(value);
        }
    }

    public bool CanAffordPrizelineSpawn
    {
        get
        {
            return m_can_afford_prizeline_spawn.get_value();
        }

        set
        {
            m_can_afford_prizeline_spawn.set_value(value);
        }
    }

    private NamedValueObject m_prize_trinket;               // Visible prize within the display platform
    private NamedValueObject m_prize_spawn_offer_1;         // Premium offer
    private NamedValueObject m_prize_spawn_offer_2;         // Either Coin Decoy or Video Decoy

    // Graphical Prize
    [SerializeField]
    private Transform m_spawn_point_transform;
    [SerializeField]
    private float m_scale_multiplier;
    [SerializeField]
    private DisplayTransformType m_transform_type = DisplayTransformType.CollectionInfoWidget;
    /// <summary>
    /// The display copy built by the non-refactor path; this widget owns it and destroys it before
    /// building a replacement.
    /// </summary>
    private GameObject m_graphical_prize;

    /// <summary>
    /// Registers the callbacks on pressed for prizeline spawn offer buttons
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        // The purchase handler is bound to the PrizelineSpawnPurchase key, and the video handler
        // below is bound to its own key; buttons reach them through those string keys.
        CallbackRegistryDelegate d = new CallbackRegistryDelegate(on_prizeline_spawn_purchase);
        DefaultCallbackRegistry.Instance.register_callback("CollectionInfoWidgetUI.PrizelineSpawnPurchase", d);

        d = new CallbackRegistryDelegate(on_prizeline_spawn_purchase);
        DefaultCallbackRegistry.Instance.register_callback("CollectionInfoWidgetUI.PrizelineSpawnPurchase", d);

        d = new CallbackRegistryDelegate(on_prizeline_spawn_purchase);
        DefaultCallbackRegistry.Instance.register_callback("CollectionInfoWidgetUI.PrizelineSpawnPurchase", d);

        d = new CallbackRegistryDelegate(on_prizeline_spawn_watch_video);
        DefaultCallbackRegistry.Instance.register_callback("CollectionInfoWidgetUI.PrizelineSpawnWatchVideo", d);
    }

    /// <summary>
    /// Registers the values to the root named value registry
    /// </summary>
    public void register_named_values()
    {
        // Each value starts empty, false or zero until the code that fills the panel sets it
        // through the properties.
        m_sell_text = NamedValueRegistry.Root.set_string("CollectionInfoWidgetUI.SellText", string.Empty);
        m_can_sell = NamedValueRegistry.Root.set_bool("CollectionInfoWidgetUI.CanSell", false);
        m_selling_will_lock = NamedValueRegistry.Root.set_bool("CollectionInfoWidgetUI.SellingWillLock", false);
        m_tier_reward_text = NamedValueRegistry.Root.set_string("CollectionInfoWidgetUI.TierRewardText", string.Empty);

        m_prizeline_spawn_premium_cost = NamedValueRegistry.Root.set_int("CollectionInfoWidgetUI.PrizelineSpawnPremiumCost", 0);
        m_prizeline_spawn_decoy_cost = NamedValueRegistry.Root.set_int("CollectionInfoWidgetUI.PrizelineSpawnDecoyCost", 0);
        m_prizeline_spawn_video_decoy_cost = NamedValueRegistry.Root.set_int("CollectionInfoWidgetUI.PrizelineSpawnVideoDecoyCost", 0);
        m_can_afford_prizeline_spawn = NamedValueRegistry.Root.set_bool("CollectionInfoWidgetUI.CanAffordPrizelineSpawn", false);

        // The three prefab slots start null and are filled only by the refactor path of
        // set_selected_prize_object.
        m_prize_trinket = NamedValueRegistry.Root.set_object("CollectionInfoWidgetUI.PrizeTrinket", null);
        m_prize_spawn_offer_1 = NamedValueRegistry.Root.set_object("CollectionInfoWidgetUI.PrizeSpawnOffer1", null);
        m_prize_spawn_offer_2 = NamedValueRegistry.Root.set_object("CollectionInfoWidgetUI.PrizeSpawnOffer2", null);
    }

    // Use this for initialization
    public void Awake()
    {
        // Named values come first, so the fields exist before any callback or property can touch
        // them.
        register_named_values();
        register_callbacks();
        // The event is static, so the matching removal in OnDestroy keeps a destroyed widget from
        // receiving it.
        IncentiveRewardPrizelineSpawn.on_video_complete_event += on_video_complete_listener;
    }

    private void OnDestroy()
    {
        IncentiveRewardPrizelineSpawn.on_video_complete_event -= on_video_complete_listener;
    }

    /// <summary>
    /// This function will create a duplicate of the prefab source and add it to the spawn point. Then it will set the 
    /// values that are displayed on the offer buttons.
    /// </summary>
    /// <param name="collection"></param>
    /// <param name="prefab_source"></param>
    public void set_selected_prize_object(Collection collection, GameObject prefab_source)
    {
        // On this path nothing is instantiated; prefabs go to named values for the UI to show, and
        // the method returns before the local copy logic.
        if (CollectionsManager.Instance.PrizeLineRefactorEnabled)
        {
            m_prize_trinket.set_value(prefab_source);
            // With a null collection, only the trinket is set and both offer slots keep their
            // previous prefabs.
            if (collection != null)
            {
                // In V2, the second slot uses display prefab 3 when no video offer is active and
                // prefab 2 when one is; without V2 the slots always get prefabs 1 and 2.
                if (ABVariables.PRIZELINE_SPAWN_V2_ENABLED.Value)
                {
                    m_prize_spawn_offer_1.set_value(collection.get_prize_display_prefab(1));
                    if (!CollectionsManagerUI.Instance.IsPrizeBoxVideoOfferActive)
                    {
                        m_prize_spawn_offer_2.set_value(collection.get_prize_display_prefab(3));
                    }
                    else
                    {
                        m_prize_spawn_offer_2.set_value(collection.get_prize_display_prefab(2));
                    }
                }
                else
                {
                    m_prize_spawn_offer_1.set_value(collection.get_prize_display_prefab(1));
                    m_prize_spawn_offer_2.set_value(collection.get_prize_display_prefab(2));
                }
            }
            return;
        }

        // Clearing the old copy first keeps at most one display copy under the spawn point's
        // parent.
        if (m_graphical_prize != null)
        {
            Destroy(m_graphical_prize);
            m_graphical_prize = null;
        }

        if (prefab_source != null)
        {
            // The "as" cast yields null if the clone is not a GameObject, and the null check below
            // then skips setup.
            m_graphical_prize = GameObject.Instantiate(prefab_source) as GameObject;
            if (m_graphical_prize != null)
            {
                // All child rigidbodies become kinematic so physics does not move or drop the
                // display copy.
                Rigidbody[] rigidbodies = m_graphical_prize.GetComponentsInChildren<Rigidbody>();
                if (rigidbodies != null)
                {
                    for (int i = 0; i < rigidbodies.Length; ++i)
                    {
                        rigidbodies[i].isKinematic = true;
                    }
                }

                // The root and all children take the widget's layer, so cameras that cull by layer
                // treat the copy like the widget.
                m_graphical_prize.layer = gameObject.layer;
                NGUITools.SetChildLayer(m_graphical_prize.transform, gameObject.layer);
                // The copy becomes a sibling of the spawn point and takes its local position, so
                // it appears where the spawn point sits.
                m_graphical_prize.transform.parent = m_spawn_point_transform.parent.transform;
                m_graphical_prize.transform.localPosition = m_spawn_point_transform.localPosition;

                // A zero multiplier means no scaling; a multiplier of 1.5 turns a local scale of 2
                // into 3.
                if (!Mathf.Approximately(m_scale_multiplier, 0.0f))
                {
                    m_graphical_prize.transform.localScale *= m_scale_multiplier;
                }

                // The component is optional; if present, it adjusts the copy according to the
                // configured display type.
                DisplayTransformModifiers transform_modifiers = m_graphical_prize.GetComponent<DisplayTransformModifiers>();
                if (transform_modifiers != null)
                {
                    transform_modifiers.apply_transform_modifiers(m_transform_type);
                }
            }
        }
    }

    /// <summary>
    /// This function is the callback function for when the premium offer button from the Prize Sets - prizeline 
    /// page has been pressed. It will set the IsPrizeSpawnOfferActive to false so that user cannot press it again.
    /// At the same time, it will set the IsPrizeBoxOfferPurchased to true so that Cascade can play the animation
    /// for the sale slot.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="button"></param>
    private void on_prizeline_spawn_purchase(int index, GameObject button)
    {
        // ExcludeRares is false here and true on the video path, and the shared static identifier
        // tells the item which prizeline it spawns for.
        PremiumItem item = BonusItemsManager.Instance.get_item("PrizelineSpawn");
        PrizelineSpawnPremiumItem.ExcludeRares = false;
        PrizelineSpawnPremiumItem.CurrentPrizelineIdentifier = PrizelineID;
        string source = "PrizelineSpawn." + PrizelineID;
        // A missing item or one that cannot activate opens the premium-currency dialog and returns
        // without charging or clearing the offer.
        if (item == null || !item.can_activate())
        {
            MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, source, PrizelineSpawnPremiumCost, false, null);
            return;
        }

        // The order is: apply the effects, remove the item's premium cost with its change type and
        // the source, mark the purchase complete, then clear the offer.
        item.apply_effects();
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.remove_amount(PlayerResourceType.PremiumCurrency, item.PremiumCurrencyCost, item.ChangeType, source, item.Identifier);
        item.purchase_completed();
        clear_offer_active();
    }

    private void on_prizeline_spawn_watch_video(int index, GameObject button)
    {
        // When offline, only a three-second message is shown; the static spawn settings stay
        // untouched.
        if (!NetworkStateManager.isConnected)
        {
            StatusMessage.show_message("Internet Connection Required", 3f, false, false);
            return;
        }

        // These statics are set before the video so that the reward sees the no-rares setting and
        // the right prizeline; the offer is cleared later, when the completion event arrives.
        PrizelineSpawnPremiumItem.ExcludeRares = true;
        PrizelineSpawnPremiumItem.CurrentPrizelineIdentifier = PrizelineID;
        MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.PrizelineSpawn, IncentiveRewardType.PrizelineSpawn);
    }

    private void on_video_complete_listener()
    {
        clear_offer_active();
    }

    private void clear_offer_active()
    {
        // Looks up the collection by PrizelineID, then turns off its spawn offer so it cannot be
        // pressed again and raises the purchased flag that the sale slot animation reads.
        Collection collection = CollectionsManager.Instance.find_collection_by_identifier(PrizelineID);
        collection.IsPrizeSpawnOfferActive = false;
        CollectionsManagerUI.Instance.IsPrizeBoxOfferPurchased = true;
    }
}       // End of CollectionInfoWidget class.
