/*
 * In debug builds only, sets a quick debug button label for whichever scratch-off, welcome-back or
 * interstitial is currently showing, and clears it when that closes. Awake returns before
 * subscribing in other builds, so nothing here reacts there. The actions passed with each label
 * are empty lambdas.
 */
using UnityEngine;

public class WidgetDebugContextButton : MonoBehaviour
{
    /// <summary>
    /// Values are turned into button text through EnumExtensions.to_formatted_string.
    /// </summary>
    private enum ContextButtons
    {
        Disabled,
        SkipTutorials,
        SkipScratchOff,
        SkipWelcomeBack,
        SkipInterstitial
    }

    /// <summary>
    /// Holds the interstitial between its show and dismiss events.
    /// </summary>
    private InternalInterstitial m_current_interstitial = null;
         
    public void Awake()
    {
        if (!UnityEngine.Debug.isDebugBuild)
            return;

        // The welcome-back dialog may already be up before Awake subscribes to its event, so the
        // label is set straight away.
        if (DialogWelcomeBack.IsDisplayed == true)
            DebugMenuQuickContextButton.Instance.set_quick_button_action(EnumExtensions.to_formatted_string(ContextButtons.SkipWelcomeBack), () => {});

        // Register for scratch off start event
        ScratchOffManager.on_scratch_off_display_started_event += on_scratch_off_display_listener;

        // Register for scratch off end event
        ScratchOffManager.on_scratch_off_played_event += on_scratch_off_played_listener;

        // Register for welcome back event
        DialogWelcomeBack.on_welcome_back_displayed_event += on_welcome_back_displayed_listener;

        // Register for welcome back dismissal
        DialogWelcomeBack.on_welcome_back_dismissed_event += on_welcome_back_dismissed_listener;

        InternalInterstitial.on_show_event += on_show_listener;
        InternalInterstitial.on_dismiss_event += on_dismiss_listener;
    }

    private void on_scratch_off_display_listener()
    {
        DebugMenuQuickContextButton.Instance.set_quick_button_action(EnumExtensions.to_formatted_string(ContextButtons.SkipScratchOff), () => { });
    }

    /// <summary>
    /// first_play is ignored; clearing removes whatever action the quick button currently holds.
    /// </summary>
    private void on_scratch_off_played_listener(bool first_play)
    {
        DebugMenuQuickContextButton.Instance.clear_quick_button();
    }

    private void on_welcome_back_displayed_listener(string dialog_name, DialogWelcomeBack.ActiveItem active_item)
    {
        DebugMenuQuickContextButton.Instance.set_quick_button_action(EnumExtensions.to_formatted_string(ContextButtons.SkipWelcomeBack), () => { });
    }

    private void on_welcome_back_dismissed_listener()
    {
        DebugMenuQuickContextButton.Instance.clear_quick_button();
    }

    private void on_show_listener(InternalInterstitial interstitial)
    {
        m_current_interstitial = interstitial;
        DebugMenuQuickContextButton.Instance.set_quick_button_action(EnumExtensions.to_formatted_string(ContextButtons.SkipInterstitial), () => { });
    }

    private void on_dismiss_listener(InternalInterstitial interstitial)
    {
        m_current_interstitial = null;
        DebugMenuQuickContextButton.Instance.clear_quick_button();
    }

    /// <summary>
    /// Sets the static skip flag first, then removes the quick button action.
    /// </summary>
    private void skip_tutorials()
    {
        TutorialManager.TutorialsSkipped = true;
        DebugMenuQuickContextButton.Instance.clear_quick_button();
    }
}
