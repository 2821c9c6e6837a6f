/*
 * Keeps the puzzle scroll panel centered on collected pieces and, every frame, lets
 * PuzzleManagerUI open a board stored during a screen change. On create it names each board's lock
 * value and subscribes to the piece-collected event; on destroy it removes that subscription.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ensures that the ScrollingPanel fetched in on_create is present.
/// </summary>
[RequireComponent(typeof(ScrollingPanel))]
public class PuzzleScrollPanelUI : MonoBehaviour, IDialogCallbacks
{
    ScrollingPanel m_scrolling_panel;

    void Update()
    {
        PuzzleManagerUI.Instance.load_new_screen_if_available();
    }

    void IDialogCallbacks.on_create()
    {
        m_scrolling_panel = gameObject.GetComponent<ScrollingPanel>();
        for (int i = 0; i < PuzzleManager.Instance.CurrentNumBoards; i++)
        {
            PuzzleBoard board = PuzzleManager.Instance.get_board_by_index(i);
            if (board != null)
            {
                // Each lock value is named after its board, for example "Beach.Locked".
                board.set_is_locked_value(board.Identifier + ".Locked");
            }
        }

        PuzzleManagerUI.Instance.piece_collected_scrolling_event += piece_collected_scrolling_listener;
    }

    void IDialogCallbacks.on_destroy()
    {
        PuzzleManagerUI.Instance.piece_collected_scrolling_event -= piece_collected_scrolling_listener;
    }

    void IDialogCallbacks.on_enable()
    {
        // The target is not cleared here, so each enable centers the panel on it again.
        if (!string.IsNullOrEmpty(PuzzleManagerUI.Instance.ScrollingPanelTarget))
        {
            m_scrolling_panel.jump_to_target(PuzzleManagerUI.Instance.ScrollingPanelTarget, ScrollingPanel.SeekMode.center);
        }
    }

    void piece_collected_scrolling_listener(PuzzlePiece piece)
    {
        if (!string.IsNullOrEmpty(piece.ScrollingPanelTarget))
        {
            // Centers only on pieces that have a marker name; for other pieces the panel stays
            // where it is.
            m_scrolling_panel.jump_to_target(piece.ScrollingPanelTarget, ScrollingPanel.SeekMode.center);
        }
    }

    void IDialogCallbacks.on_parameters(Dictionary<DialogParamType, object> param_list)
    {
    } // on_parameters

    void IDialogCallbacks.on_disable()
    {
    } // on_disable

    void IDialogCallbacks.on_showing() { }

    void IDialogCallbacks.on_shown() { }

    void IDialogCallbacks.on_covering() { }

    void IDialogCallbacks.on_covered() { }

    void IDialogCallbacks.on_uncovering() { }

    void IDialogCallbacks.on_uncovered() { }

    void IDialogCallbacks.on_hiding() { }

    void IDialogCallbacks.on_hidden() { }
}
