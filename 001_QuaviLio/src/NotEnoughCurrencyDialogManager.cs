/*
 * Opens and drives the dialog shown when the player lacks primary or premium currency, and
 * publishes its state through named registry values that the dialog content reads. init must run
 * once before anything else; until then open_not_enough_currency_dialog returns at once. init
 * creates those values, registers the dismiss and click handlers by name, loads the saved
 * onboarding display counts and subscribes to video-completion events. Opening chooses one offer
 * button by comparing A/B priority values, opens the dialog by resource id and tells listeners the
 * currency, button and quick-purchase product. A video offer click starts an incentivized video,
 * and its completion adds a fixed amount of currency.
 */
using System;
using System.Collections.Generic;
using Foundation.Tasks;
using UnityEngine;

public class NotEnoughCurrencyDialogManager : MonoBehaviourSingleton<NotEnoughCurrencyDialogManager>
{
    public static event Action<string, CurrencyType, ButtonType, ShopProductType, bool> on_not_enough_currency_dialog_dismissed_event;
    public static event Action<string, CurrencyType, ButtonType, ShopProductType> on_not_enough_currency_dialog_opened_event;

    public enum ButtonType
    {
        Invalid = 0,
        SpinWheelCurrency,
        SlotCurrency,
        SpinWheelVideo,
        /// <summary>
        /// The explicit 5 leaves value 4 unused, and the following members take 6 to 9. These
        /// numeric values also index m_button_resources, so changing them changes which prefab each
        /// button loads.
        /// </summary>
        SpecialOffer = 5,
        QuickIAP,
        FreePrimaryCurrency,
        FreePremiumCurrency,
        FreePrimaryCurrencyVideo,
        FreePremiumCurrencyVideo
    }

    public enum CurrencyType
    {
        Primary,
        Premium
    }

    private const string DIALOG_NAME = "NotEnoughCurrency";
    private const string PRIMARY_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY = "NotEnoughCurrency.PrimaryVideoDisplayCount";
    private const string PREMIUM_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY = "NotEnoughCurrency.PremiumVideoDisplayCount";
    /// <summary>
    /// Currency added by the video-completion listeners: 20 primary or 3 premium per completed
    /// video.
    /// </summary>
    private const int PRIMARY_CURRENCY_VIDEO_OFFER_REWARD_AMOUNT = 20;
    private const int PREMIUM_CURRENCY_VIDEO_OFFER_REWARD_AMOUNT = 3;

    [SerializeField]
    private ResourceID m_not_enough_currency_dialog_id;

    [HideInInspector]
    [SerializeField]
    private List<ResourceID> m_button_resources = new List<ResourceID>();
    private NamedValueString m_dialog_header;
    private NamedValueInt m_active_button;
    private NamedValueObject m_active_button_object;
    private NamedValueInt m_active_currency_type;
    private NamedValueBool m_is_premium_mode;
    private NamedValueInt m_quick_iap_shop_product_type;
    private ResourceBar m_resource_bar;
    private GameObject m_dialog;
    private bool m_has_inited = false;

    /// <summary>
    /// The limits come from A/B variables in init. The display counts are loaded from and written
    /// back to SaveSystem, so they persist across sessions.
    /// </summary>
    public int OnboardingPrimaryOfferLimit { get; set; }
    public int OnboardingPremiumOfferLimit { get; set; }
    public int OnboardingPrimaryOfferDisplays { get; private set; }
    public int OnboardingPremiumOfferDisplays { get; private set; }

    public bool IsDialogOpen
    {
        // m_dialog is cleared by the destroy listener or when an open fails, so this reflects
        // whether the last opened dialog still exists.
        get { return m_dialog != null; }
    }

    public ButtonType ActiveButton
    {
        get { return (ButtonType)m_active_button.get_value(); }
    }

    public ShopProductType QuickIAPProduct
    {
        get { return (ShopProductType)m_quick_iap_shop_product_type.get_value(); }
    }

    /// <summary>
    /// The check differs by platform: on Jackpot it reads the jackpot machine's spins, on Pirates
    /// or on Vanilla's "Casino" machine it reads the SlotMachine mini game's consumables, and every
    /// other case returns false.
    /// </summary>
    private bool SlotSpinsAvailable
    {
        get
        {
            if (Platforms.IsJackpot)
            {
                return MonoBehaviourSingleton<JackpotSlotMachine>.Instance.Spins > 0;
            }
            else if (Platforms.IsPirates || (Platforms.IsVanilla && MachineProxy.CurrentMachineIdentifier == "Casino"))
            {
                return MonoBehaviourSingleton<MiniGameManager>.Instance.get_mini_game_by_name("SlotMachine").ConsumableCount > 0;
            }

            return false;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    public void init()
    {
        StopwatchHelper.Start("");
        // Each set_* call returns a handle to a registry value, and later updates go through these
        // handles. The defaults are the coins header and the FreePrimaryCurrency button.
        m_dialog_header = NamedValueRegistry.Root.set_string("NotEnoughCurrency.Header", "GET MORE COINS");
        m_active_button = NamedValueRegistry.Root.set_int("NotEnoughCurrency.ActiveButton", (int)ButtonType.FreePrimaryCurrency);
        m_active_button_object = NamedValueRegistry.Root.set_object("NotEnoughCurrency.DynamicOffer");
        m_is_premium_mode = NamedValueRegistry.Root.set_bool("NotEnoughCurrency.IsPremiumMode", false);
        m_quick_iap_shop_product_type = NamedValueRegistry.Root.set_int("NotEnoughCurrency.QuickIAP.ShopProductType", (int)ShopProductType.Currency_Primary_2);
        m_active_currency_type = NamedValueRegistry.Root.set_int("NotEnoughCurrency.ActiveCurrencyType", (int)CurrencyType.Primary);

        //register delegates
        DefaultCallbackRegistry.Instance.register_callback("NotEnoughCurrency.on_dialog_dimissed", on_dialog_dimissed);
        // Both handlers are registered under string keys, and those keys are how they are looked
        // up, so a renamed key on either side breaks the link.
        DefaultCallbackRegistry.Instance.register_callback("NotEnoughCurrency.on_button_clicked", on_button_clicked);

        OnboardingPrimaryOfferLimit = ABVariables.INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PRIMARY_CURRENCY_OFFER_LIMIT.Value;
        OnboardingPremiumOfferLimit = ABVariables.INCENT_VIDEO_ONBOARDING_NOT_ENOUGH_PREMIUM_CURRENCY_OFFER_LIMIT.Value;
        OnboardingPrimaryOfferDisplays = SaveSystem.get_int(PRIMARY_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, 0);
        OnboardingPremiumOfferDisplays = SaveSystem.get_int(PREMIUM_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, 0);

        // C# events allow duplicate subscriptions, so calling init a second time would add these
        // listeners again and each completed video would then pay out twice.
        IncentiveRewardNotEnoughCurrencyPrimary.on_video_complete_event += on_add_primary_currency_video_complete_listener;
        IncentiveRewardNotEnoughCurrencyPremium.on_video_complete_event += on_add_premium_currency_video_complete_listener;
        m_has_inited = true;

        StopwatchHelper.Stop("");
    }

    /// <summary>
    /// item_cost only matters when QuickIAP is chosen; the default of -1 turns that choice into
    /// Invalid. iap_only excludes the video, slot and spin-wheel offers as well as the onboarding
    /// video.
    /// </summary>
    public void open_not_enough_currency_dialog(CurrencyType currency_type, string source, int item_cost = -1, bool iap_only = false, ResourceBar resource_bar = null)
    {
        if (!m_has_inited)
        {
            return;
        }

        // These values must be set before the button is chosen, because
        // set_active_button_by_priority reads the premium flag.
        m_active_currency_type.set_value((int)currency_type);
        m_resource_bar = resource_bar;
        m_is_premium_mode.set_value(currency_type == CurrencyType.Premium);

        if (m_is_premium_mode.get_value())
        {
            m_dialog_header.set_value(Platforms.IsVanilla ? "GET MORE DOZER DOLLARS" : "GET MORE GEMS");
        }
        else
        {
            m_dialog_header.set_value("GET MORE COINS");
        }

        // QuickIAP can only win in premium mode, so the product lookup below runs only for
        // premium.
        set_active_button_by_priority(iap_only);

        if (m_active_button.get_value() == (int)ButtonType.QuickIAP)
        {
            set_quick_iap_values(item_cost);
        }

        // If no dialog or no DialogBase comes back, the method returns without subscribing or
        // raising the opened event.
        m_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_not_enough_currency_dialog_id);

        if (m_dialog == null)
        {
            return;
        }
        DialogBase dialog = m_dialog.GetComponent<DialogBase>();
        if (dialog == null)
        {
            m_dialog = null;
            return;
        }
        // The destroy listener clears m_dialog, which keeps IsDialogOpen accurate however the
        // dialog closes.
        dialog.on_destroy_event += on_dialog_destroyed_listener;

        if (on_not_enough_currency_dialog_opened_event != null)
        {
            on_not_enough_currency_dialog_opened_event(DIALOG_NAME, currency_type, (ButtonType)m_active_button.get_value(), (ShopProductType)m_quick_iap_shop_product_type.get_value());
        }
    }

    /// <summary>
    /// Dismisses the resource bar passed to the last open call, if any.
    /// </summary>
    void on_dialog_destroyed_listener(DialogBase dialog)
    {
        if (m_resource_bar != null)
        {
            m_resource_bar.dismiss();
        }

        m_dialog = null;
    }

    public void close()
    {
        if (IsDialogOpen)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_dialog);
        }
    }

    /// <summary>
    /// An index above 0 also closes every dialog and returns to the main screen. The last event
    /// argument tells listeners whether that happened.
    /// </summary>
    public void on_dialog_dimissed(int index, GameObject button)
    {
        MonoBehaviourSingleton<DialogManager>.Instance.close(m_dialog);

        if (index > 0)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close_all_dialogs();
            Menus.set_screen(ScreenType.Main);
        }

        if (on_not_enough_currency_dialog_dismissed_event != null)
        {
            on_not_enough_currency_dialog_dismissed_event(DIALOG_NAME, (CurrencyType)m_active_currency_type.get_value(), (ButtonType)m_active_button.get_value(), (ShopProductType)m_quick_iap_shop_product_type.get_value(), index > 0);
        }
    }

    /// <summary>
    /// A non-positive cost replaces QuickIAP with Invalid and leaves the previous product value in
    /// place. Otherwise the shop picks the premium currency product that covers the cost.
    /// </summary>
    private void set_quick_iap_values(int item_cost)
    {
        if (item_cost <= 0)
        {
            m_active_button.set_value((int)ButtonType.Invalid);
            return;
        }
        ShopProductType selected_product = MonoBehaviourSingleton<ShopManager>.Instance.get_premium_currency_product_to_pay_for(item_cost);
        m_quick_iap_shop_product_type.set_value((int)selected_product);
    }

    /// <summary>
    /// The lowest A/B priority value wins. Each check must beat the current best with a strict
    /// &lt;, so a tie keeps the earlier candidate. Example: offerwall 3, quick IAP 2 and special
    /// offer 2 in premium mode gives QuickIAP. Starting from int.MaxValue, no available offer
    /// leaves Invalid.
    /// </summary>
    private void set_active_button_by_priority(bool iap_only)
    {
        ButtonType active_button = ButtonType.Invalid;
        int priority = int.MaxValue;

        if (MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePremiumAvailable && m_is_premium_mode.get_value() && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_IS_OFFERWALL.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_IS_OFFERWALL.Value;
            active_button = ButtonType.FreePremiumCurrency;
        }
        if (MonoBehaviourSingleton<OfferWallManagerCoinDozer>.Instance.IsFreePrimaryAvailable && !m_is_premium_mode.get_value() && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_TJ_OFFERWALL.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_TJ_OFFERWALL.Value;
            active_button = ButtonType.FreePrimaryCurrency;
        }
        if (m_is_premium_mode.get_value() && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_QUICK_IAP.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_QUICK_IAP.Value;
            active_button = ButtonType.QuickIAP;
        }
        if (MonoBehaviourSingleton<ShopManager>.Instance.IsOfferPackAvailable && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPECIAL_OFFER.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPECIAL_OFFER.Value;
            active_button = ButtonType.SpecialOffer;
        }
        if (!iap_only && MonoBehaviourSingleton<SpinWheelManager>.Instance.CanWatchVideoForSpins && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_VIDEO.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_VIDEO.Value;
            active_button = ButtonType.SpinWheelVideo;
        }

        if (!iap_only && SlotSpinsAvailable && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SLOT_CURRENCY.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SLOT_CURRENCY.Value;
            active_button = ButtonType.SlotCurrency;
        }
        if (!iap_only && MonoBehaviourSingleton<SpinWheelManager>.Instance.IsUnlocked && MonoBehaviourSingleton<PlayerResourceManager>.Instance.has_amount(PlayerResourceType.SpinWheelSpins, 1) && ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_CURRENCY.Value < priority)
        {
            priority = ABVariables.NOT_ENOUGH_CURRENCY_PRIORITY_SPIN_WHEEL_CURRENCY.Value;
            active_button = ButtonType.SpinWheelCurrency;
        }

        // The onboarding video replaces whatever won above, as long as fewer displays than the
        // limit have been shown. Each such open counts one display and saves it right away, e.g.
        // with a limit of 2 only the first two primary dialogs show the video.
        if (!iap_only)
        {
            if (!m_is_premium_mode.get_value() && OnboardingPrimaryOfferDisplays < OnboardingPrimaryOfferLimit)
            {
                OnboardingPrimaryOfferDisplays++;
                SaveSystem.set_int(PRIMARY_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, OnboardingPrimaryOfferDisplays);
                active_button = ButtonType.FreePrimaryCurrencyVideo;
            }
            else if (m_is_premium_mode.get_value() && OnboardingPremiumOfferDisplays < OnboardingPremiumOfferLimit)
            {
                OnboardingPremiumOfferDisplays++;
                SaveSystem.set_int(PREMIUM_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, OnboardingPremiumOfferDisplays);
                active_button = ButtonType.FreePremiumCurrencyVideo;
            }
        }

        // The button's numeric value picks its prefab from m_button_resources, and that prefab is
        // loaded into the dynamic offer value for the dialog to display.
        int active_button_index = (int)active_button;
        m_active_button.set_value(active_button_index);
        if (m_button_resources.is_index_valid(active_button_index))
        {
            m_active_button_object.set_value(MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(m_button_resources[active_button_index]));
        }
        else
        {
            m_active_button_object.set_value(null);
        }
    }

    /// <summary>
    /// index is read as a ButtonType value. Without a network connection only a message is shown.
    /// Of all button types, only the two onboarding video buttons start anything here; every other
    /// value falls through the switch with no effect.
    /// </summary>
    public void on_button_clicked(int index = 0, GameObject button = null)
    {
        if (!NetworkStateManager.isConnected)
        {
            StatusMessage.show_message("Internet Connection Required", 3.0f);
            return;
        }

        switch ((ButtonType)index)
        {
            case ButtonType.FreePrimaryCurrencyVideo:
                MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.NotEnoughCurrency, IncentiveRewardType.NotEnoughCurrencyPrimary);
                break;
            case ButtonType.FreePremiumCurrencyVideo:
                MonoBehaviourSingleton<IncentiveManager>.Instance.show_incentivized(IncentVideoPlacement.NotEnoughCurrency, IncentiveRewardType.NotEnoughCurrencyPremium);
                break;
        }
    }

    /// <summary>
    /// Raised by the incentive reward when a primary video finishes; adds 20 primary currency and
    /// tags the change as an incentive ad.
    /// </summary>
    void on_add_primary_currency_video_complete_listener()
    {
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PrimaryCurrency, PRIMARY_CURRENCY_VIDEO_OFFER_REWARD_AMOUNT, PlayerResourceChangeType.IncentiveAd);
    }

    void on_add_premium_currency_video_complete_listener()
    {
        MonoBehaviourSingleton<PlayerResourceManager>.Instance.add_amount(PlayerResourceType.PremiumCurrency, PREMIUM_CURRENCY_VIDEO_OFFER_REWARD_AMOUNT, PlayerResourceChangeType.IncentiveAd);
    }

    /// <summary>
    /// Calls are compiled in only under DEBUG or UNITY_EDITOR. The method steps ActiveButton with
    /// get_next and reloads the matching prefab the same way the priority selection does.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_goto_next_dynamic_content()
    {
        ButtonType next_button = ActiveButton.get_next();
        int next_button_index = (int)next_button;
        m_active_button.set_value(next_button_index);

        if (m_button_resources.is_index_valid(next_button_index))
        {
            m_active_button_object.set_value(MonoBehaviourSingleton<ResourceManager>.Instance.load_prefab(m_button_resources[next_button_index]));
        }
        else
        {
            m_active_button_object.set_value(null);
        }
    }

    [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_goto_next_quickIAP_product_type()
    {
        ShopProductType next_product = QuickIAPProduct.get_next();
        m_quick_iap_shop_product_type.set_value((int)next_product);
    }

    /// <summary>
    /// Resetting the saved count lets the onboarding video offer appear again, up to the limit.
    /// </summary>
    public void debug_reset_nec_primary_video_onboarding_values()
    {
        OnboardingPrimaryOfferDisplays = 0;
        SaveSystem.set_int(PRIMARY_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, OnboardingPrimaryOfferDisplays);
    }

    public void debug_reset_nec_premium_video_onboarding_values()
    {
        OnboardingPremiumOfferDisplays = 0;
        SaveSystem.set_int(PREMIUM_VIDEO_OFFER_DISPLAY_COUNT_SAVE_KEY, OnboardingPremiumOfferDisplays);
    }
}
