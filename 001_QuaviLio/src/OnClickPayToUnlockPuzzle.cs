/*
 * Lets the player spend premium currency on a dialog button to unlock a puzzle board. The dialog
 * system first calls on_parameters with the completion callback, the cost and an optional board
 * resource, and OnClick later reads those fields. If the player can afford the cost, OnClick fires
 * the callback, plays a sound, unwinds the dialogs to the puzzle scroll, reopens the board to
 * build an analytics tag, and then removes the currency. If not, it opens the not-enough-currency
 * dialog and closes its own dialog. The other dialog lifecycle hooks are empty.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Handles the options dialog on click to allow the player to pay dozer dollars
/// to unlock a puzzle board in the carnivalverse
/// </summary>
public class OnClickPayToUnlockPuzzle : OnClickBase, IDialogCallbacks
{
    /// <summary>
    /// close_up_to_dialog keeps the dialog with this name open, so the board reopens on top of the
    /// puzzle scroll.
    /// </summary>
    private const string TOP_LEVEL_PUZZLE_BOARD_DIALOG_NAME = "PuzzleCarnivalScrollBase";

    private Action m_purchase_complete_callback;
    private int m_dozer_dollar_cost;

    // used for analytics
    private ResourceID m_puzzle_board_ui;
    public void OnClick()
    {
        // spend dozer dollar
        if (PlayerResourceManager.Instance.has_amount(PlayerResourceType.PremiumCurrency, m_dozer_dollar_cost))
        {
            // invoke the MEG event
            m_purchase_complete_callback();

            // sfx
            Sound.Instance.play_sfx(Sound.SoundFX.TierUpgrade);

            // Stays null when no board resource was passed or the opened dialog has no
            // PuzzleBoardUI, and is then passed to remove_amount as null.
            string analytics_tag = null;

            DialogManager.Instance.close_up_to_dialog(TOP_LEVEL_PUZZLE_BOARD_DIALOG_NAME);
            if (m_puzzle_board_ui != null)
            {
                var puzzle_scroll = DialogManager.Instance.open_from_id(m_puzzle_board_ui);

                var board = puzzle_scroll.GetComponent<PuzzleBoardUI>();
                if (board != null)
                {
                    // For a BoardName of "Forest", the tag is "UnlockForest".
                    analytics_tag = "Unlock" + board.BoardName;
                }
            }

            // spend the currency 
            PlayerResourceManager.Instance.remove_amount(PlayerResourceType.PremiumCurrency, m_dozer_dollar_cost, PlayerResourceChangeType.UnlockPuzzleBoard, null, analytics_tag);
        }
        else
        {
            NotEnoughCurrencyDialogManager.Instance.open_not_enough_currency_dialog(NotEnoughCurrencyDialogManager.CurrencyType.Premium, "UnlockPuzzle", m_dozer_dollar_cost);

            // The dialog that holds this button is closed after the shortage dialog opens; if
            // find_dialog_base returns null, the dialog stays open.
            DialogBase dialog_base = DialogBase.find_dialog_base(gameObject);
            if (dialog_base != null)
            {
                DialogManager.Instance.close(dialog_base.gameObject);
            }
        }
    }

    /// <summary>
    /// passes the callback for the event to be fired after a successful purchase
    /// </summary>
    /// <param name="param_list"></param>
    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
    {
        object param;

        // A field is set only when its key is present and its value has the expected type;
        // otherwise it keeps its earlier value.
        if (param_list.TryGetValue(DialogParamType.FeatureUnlockedWithDozerDollarCallback, out param) && param is Action)
        {
            m_purchase_complete_callback = param as Action;
        }

        if (param_list.TryGetValue(DialogParamType.DozerDollarCost, out param) && param is int)
        {
            m_dozer_dollar_cost = (int)param;
        }

        if (param_list.TryGetValue(DialogParamType.PuzzleBoardUI, out param) && param is ResourceID)
        {
            m_puzzle_board_ui = (ResourceID)param;
        }
    }

    void IDialogCallbacks.on_create()
    {
    }

    void IDialogCallbacks.on_destroy()
    {
    }

    void IDialogCallbacks.on_enable()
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
