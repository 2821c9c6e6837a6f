/*
 * Runs the options menu. Start sets up the volume slider from the master volume and the
 * notification and optional Game Center checkboxes from their current settings, then attaches the
 * checkbox listeners at the end of the frame. Buttons switch screens, show more games, or open the
 * privacy or terms pages once internet access is confirmed, and flag a new session for when the
 * app resumes.
 */
using UnityEngine;
using System.Collections;

public class OptionsScreen : MonoBehaviour 
{
    #region Constants
    private const float LOGOUT_REQUEST_TIMEOUT_IN_SECONDS = 15.0f;
    private const float LOGOUT_REQUEST_TIMEOUT_COROUTINE_YIELD_TIME = 0.5f;
    /// <summary>
    /// The slider snaps to this many positions.
    /// </summary>
    private const int NUM_OF_VOLUME_LEVELS = 11;
    #endregion

    #region Class Variables
    [SerializeField] private UISlider m_volume_slider = null;
    [SerializeField] private UICheckbox m_notification_checkbox = null;
    [SerializeField] private UICheckbox m_game_center_checkbox = null;
    #endregion

    #region Unity Overrides
    private void Awake()
    {

    }
    
    private void Start()
    {
        m_volume_slider.numberOfSteps = NUM_OF_VOLUME_LEVELS;

        // The slider is set before its listener is attached, so the starting value is not written
        // back to Sound.
        update_volume_slider_value(MonoBehaviourSingleton<Sound>.Instance.MasterVolume);

        m_volume_slider.onValueChange += on_volume_slider_changed_listener;
        // The box is checked when NotificationsEnabled is false.
        m_notification_checkbox.isChecked = !NotificationsManager.Instance.NotificationsEnabled;

        if(m_game_center_checkbox != null)
        {
            m_game_center_checkbox.isChecked        = GameCenterScript.GameCenterEnabled; 
        }

        // Both checkbox listeners toggle a setting instead of reading the new state, so they are
        // attached only after the starting isChecked values have been assigned.
        StartCoroutine(add_checkbox_listeners_next_frame_coroutine());

    }

    private IEnumerator add_checkbox_listeners_next_frame_coroutine()
    {
        yield return new WaitForEndOfFrame();

        m_notification_checkbox.onStateChange   += on_notification_checkbox_changed_listener;
        // The Game Center checkbox is optional, so both its setup and its listener are skipped
        // when it is unassigned.
        if(m_game_center_checkbox != null)
        {
            m_game_center_checkbox.onStateChange    += on_game_center_checkbox_changed_listener;
        }
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void validity_checks()
    {
        if (m_volume_slider == null)            Debug.LogError("m_volume_slider is null", this);
        if (m_notification_checkbox == null)    Debug.LogError("m_notification_checkbox is null", this);
        if (m_game_center_checkbox == null)     Debug.LogError("m_game_center_checkbox is null", this);
    }
    #endregion

    //OnClick functions
    public void on_more_games_button_click()
    {
        AdSystem.show_more_games(AdSystem.MoreGamesPlacement.Menu);
    }

    // Called when back button is clicked.
    public void on_back_button_click()
    {
        Menus.set_screen(ScreenType.Main, false);
    }

    // Called when the privacy button is clicked.
    public void on_privacy_button_click()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // A three-second message explains why the page did not open.
            StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
            return;
        }

        // Set before OpenURL hands control to the browser, so coming back starts a new session.
        SessionManager.start_new_session_on_resume = true;
        Application.OpenURL(URLData.PrivacyPolicyURL);
    }

    // Called when the terms of service button is clicked.
    public void on_terms_of_service_button_click()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            StatusMessage.show_message("Internet Connection Required", 3.0f, false, false);
            return;
        }

        SessionManager.start_new_session_on_resume = true;
        Application.OpenURL(URLData.TermsOfServiceURL);
    }

    // Called when the special coins button is clicked.
    public void on_special_coins_button_click()
    {
        Menus.set_screen(ScreenType.Info, false);
    }

    //value change listeners
    private void on_volume_slider_changed_listener(float slider_value)
    {
        MonoBehaviourSingleton<Sound>.Instance.MasterVolume = slider_value;
        // Passes the value on to Sound first, then writes it back into the slider.
        update_volume_slider_value(slider_value);
    }

    private void update_volume_slider_value(float slider_value)
    {
        m_volume_slider.sliderValue = slider_value;
    }

    private void on_notification_checkbox_changed_listener(bool check_box_state)
    {
        //on means player opted in, NotificationsEnabled == Opted Out, so they are reversed
        NotificationsManager.Instance.NotificationsEnabled = !NotificationsManager.Instance.NotificationsEnabled;
    }

    private void on_game_center_checkbox_changed_listener(bool check_box_state)
    {
        // Also a pure toggle, so each event flips the Game Center state once.
        MonoBehaviourSingleton<GameCenterScript>.Instance.toggle_game_center_enabled_state();
    }
}
