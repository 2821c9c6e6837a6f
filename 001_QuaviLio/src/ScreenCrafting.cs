using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Handles the crafting screen.
/// </summary>
public sealed class ScreenCrafting : MonoBehaviour, IDialogCallbacks
{
    [SerializeField]
    private GameObject m_input_blocker = null;

    [SerializeField]
    private ResourceID m_flyoff_insufficient_resources = ResourceID.NONE;

    public static event Action on_crafting_screen_shown_event;
    public static event Action on_crafting_screen_closed_event;

    #region IDialogCallbacks
    public void on_parameters(Dictionary<DialogParamType, object> param_list)
    {
        // Nothing special.
    }

    public void on_create()
    {
        // Nothing special.
    }

    public void on_destroy()
    {
        // Nothing special.
    }

    public void on_enable()
    {
        // Nothing special.
    }

    public void on_disable()
    {
        // Nothing special.
    }

    public void on_showing()
    {
        // Nothing special.
    }

    public void on_shown()
    {
        // Broadcast.
        if (on_crafting_screen_shown_event != null)
        {
            on_crafting_screen_shown_event();
        }
    }

    public void on_covering()
    {
        // Nothing special.
    }

    public void on_covered()
    {
        // Nothing special.
    }

    public void on_uncovering()
    {
        // Nothing special.
    }

    public void on_uncovered()
    {
        // Nothing special.
    }

    public void on_hiding()
    {
        // Nothing special.
    }

    public void on_hidden()
    {
        // Broadcast.
        if (on_crafting_screen_closed_event != null)
        {
            on_crafting_screen_closed_event();
        }
    }
    #endregion

    /// <summary>
    /// Does pre-startup initializations.
    /// </summary>
    private void Awake()
    {
        // Subscribe to events.
        CraftingChestManager.on_chest_purchased_event += on_chest_purchased_listener;
        CraftingChestManager.on_chest_shown_event += on_chest_shown_listener;
        CraftingChestManager.on_chest_claimed_event += on_chest_claimed_listener;

        CraftingManager.on_trade_gacha_tap_with_insufficient_resources_event += on_trade_gacha_tap_with_insufficient_resources_listener;
        CraftingChestManager.on_chest_tap_with_insufficient_resources_event += on_chest_tap_with_insufficient_resources_listener;
        CraftingBoostOfTheDay.on_boost_tap_with_insufficient_resources_event += on_boost_tap_with_insufficient_resources_listener;

        // Subscribe to existing children events.
        UITable table = GetComponentInChildren<UITable>(true);
        if (table != null)
        {
            table.onReposition += on_reposition_listener;
        }
    }

    /// <summary>
    /// Handles the UITable repositioning of this screen's content.
    /// </summary>
    private void on_reposition_listener()
    {
        // Reset the scrollview position.
        UIScrollView scroll_view = GetComponentInChildren<UIScrollView>();
        if (scroll_view != null)
        {
            scroll_view.ResetPosition();
        }
    }

    /// <summary>
    /// Do things that are done when the GameObject becomes enabled and active.
    /// </summary>
    private void OnEnable()
    {
        // Reposition the content table as a precaution, in case it was not positioned yet.
        UITable table = GetComponentInChildren<UITable>(true);
        if (table != null)
        {
            table.Reposition();
        }
    }

    /// <summary>
    /// Do clean up before destruction.
    /// </summary>
    private void OnDestroy()
    {
        // Unsubscribe from events.
        CraftingChestManager.on_chest_purchased_event -= on_chest_purchased_listener;
        CraftingChestManager.on_chest_shown_event -= on_chest_shown_listener;
        CraftingChestManager.on_chest_claimed_event -= on_chest_claimed_listener;

        CraftingManager.on_trade_gacha_tap_with_insufficient_resources_event -= on_trade_gacha_tap_with_insufficient_resources_listener;
        CraftingChestManager.on_chest_tap_with_insufficient_resources_event -= on_chest_tap_with_insufficient_resources_listener;
        CraftingBoostOfTheDay.on_boost_tap_with_insufficient_resources_event -= on_boost_tap_with_insufficient_resources_listener;
    }

    /// <summary>
    /// Handles the event that occurs when the player purchases a crafting chest.
    /// </summary>
    /// <param name="chest_type">Chest type crafted.</param>
    private void on_chest_purchased_listener(CraftingChestManager.CraftingChestType chest_type)
    {
        // Disable the screen to prevent extra chest purchasing.
        m_input_blocker.SetActive(true);

        // Disable the hardware buttons.
    #if UNITY_ANDROID
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = false;
    #endif
    }

    /// <summary>
    /// Handles the event that occurs when a crafted chest is ready to be shown.
    /// </summary>
    /// <param name="chest_type">Chest type shown.</param>
    private void on_chest_shown_listener(CraftingChestManager.CraftingChestType chest_type)
    {
        // Enable the screen so the user can see what happened.
        m_input_blocker.SetActive(false);
    }
	
    /// <summary>
    /// Handles the event that occurs when the player claims a crafted chest.
    /// </summary>
    /// <param name="chest_type">Chest type claimed.</param>
    private void on_chest_claimed_listener(CraftingChestManager.CraftingChestType chest_type)
    {
		// Enable the hardware buttons again.
        #if UNITY_ANDROID
		MonoBehaviourSingleton<HardwareButtonInputManager>.Instance.AreHardwareButtonsEnabled = true;
        #endif
    }

    /// <summary>
    /// Handles the action when player taps the gacha crafting recipe but don't have enough resources.
    /// </summary>
    private void on_trade_gacha_tap_with_insufficient_resources_listener()
    {
        show_insufficient_resources_flyoff("Need More Goblets");
    }

    /// <summary>
    /// Handles the action when player taps crafting chest but don't have enough resources.
    /// </summary>
    /// <param name="chest_type">Chest type tapped.</param>
    private void on_chest_tap_with_insufficient_resources_listener(CraftingChestManager.CraftingChestType chest_type)
    {
        show_insufficient_resources_flyoff(chest_type == CraftingChestManager.CraftingChestType.GachaKeyChest ? "Need More Goblets" : "Need More Keys");
    }

    /// <summary>
    /// Handles the action when player taps the boost of the day but don't have enough resources.
    /// </summary>
    private void on_boost_tap_with_insufficient_resources_listener()
    {
        show_insufficient_resources_flyoff("Need More Keys");
    }

    /// <summary>
    /// Shows the flyoff message for lacking of resouces.
    /// </summary>
    /// <param name="text">Text to show.</param>
    private void show_insufficient_resources_flyoff(string text)
    {
        Choreography.Options param = new Choreography.Options()
        {
            Text = text
        };

        // Do flyoff message.
        MonoBehaviourSingleton<FlyoffManager>.Instance.show_flyoff(m_flyoff_insufficient_resources, param);

        // Play the sound.
        MonoBehaviourSingleton<Sound>.Instance.play_sfx(Sound.SoundFX.CannotSell);
    }
}
