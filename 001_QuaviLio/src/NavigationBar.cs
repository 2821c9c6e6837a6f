/*
 * Hides this navigation bar while a puzzle board is shown with no puzzle boards in it, and shows
 * it again when a hiding event with no puzzle boards follows. The hiding listener is attached only
 * during that hidden period.
 */
using UnityEngine;

public class NavigationBar : MonoBehaviour  {

    private void Awake()
    {
        PuzzleBoardUI.on_puzzle_board_showing_event += on_puzzle_board_showing_listener;
    }

    private void on_puzzle_board_showing_listener(bool contains_puzzle_boards)
    {
        // immidiately hide the navigation bar
        if (gameObject.activeSelf && !contains_puzzle_boards) {

            // The subscription is added before SetActive(false), so it stays in place while the
            // object is inactive and can reactivate it later.
            PuzzleBoardUI.on_puzzle_board_hiding_event += on_puzzle_board_hiding_listener;

            gameObject.SetActive(false);
        }
    }

    private void on_puzzle_board_hiding_listener(bool contains_puzzle_boards)
    {
        if (!contains_puzzle_boards) {
            // The listener removes itself so that later hiding events do nothing until the bar is
            // hidden again.
            PuzzleBoardUI.on_puzzle_board_hiding_event -= on_puzzle_board_hiding_listener;
            gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        PuzzleBoardUI.on_puzzle_board_showing_event -= on_puzzle_board_showing_listener;
        PuzzleBoardUI.on_puzzle_board_hiding_event -= on_puzzle_board_hiding_listener;
    }
}
