using UnityEngine;

public class ExitScreen : MonoBehaviour
{
    // Callback on the Yes button.
    public void on_yes_button_click()
    {
        // Quitting is handed to the menus script rather than done here.
        MonoBehaviourSingleton<Menus>.Instance.user_is_quitting(0, gameObject);
    }

    //----------------------------------------------------------------------------------------------------
    // Called when more games button is clicked.
    public void on_more_games_button_click()
    {
        // The Exit placement keeps this entry point apart from the options menu one.
        AdSystem.show_more_games(AdSystem.MoreGamesPlacement.Exit);
    }
}
