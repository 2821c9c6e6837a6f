/*
 * Lets the player send feedback together with diagnostics about their game. The screen's widgets
 * are driven through shared named values (processing overlay, spinner, error display, error index,
 * message text) that Awake resets. A send click subscribes to UserFeedback's completion event and
 * sends the typed fields, a generated diagnostic body and the save file path. The completion
 * handler unsubscribes itself and then updates the named values by result code: it closes all
 * dialogs after a delay on success, hides the overlay after a shorter delay when there is no
 * attachment, or shows an error entry otherwise.
 */
using System.Text;
using UnityEngine;

public class ScreenFeedback : MonoBehaviour, ICallbackProvider, INamedValueProvider
{
    #region
    private static NamedValueBool s_processing_display_enabled = null;
    private static NamedValueBool s_spinner_enabled = null;
    private static NamedValueBool s_error_display_enabled = null;
    private static NamedValueInt s_error_position_index = null;
    private static NamedValueString s_display_message = null;
    #endregion

    #region Constants
    /// <summary>
    /// Shown in the processing overlay while a send is in progress.
    /// </summary>
    private const string PROCESSING_DISPLAY_MESSAGE = "Please wait...\nGathering game state info\nto help our teams solve your concerns!";
    /// <summary>
    /// Seconds the overlay stays up after a send that finished without an attachment.
    /// </summary>
    private const float FAILED_DISMISS_PROCESSING_DELAY = 2.0f;
    /// <summary>
    /// Seconds to wait after a successful send before all dialogs are closed.
    /// </summary>
    private const float COMPLETED_DISMISS_DELAY = 3.0f;
    #endregion

    #region Serialized
    [SerializeField]
    private UIInput m_input_body = null;

    [SerializeField]
    private UIInput m_input_email = null;

    [SerializeField]
    private UIInput m_input_subject = null;
    #endregion
    #region Private
    /// <summary>
    /// This is an instance field that starts false, so the block it guards runs once in each
    /// instance's Awake.
    /// </summary>
    private bool s_inited = false;
    #endregion

    /// <summary>
    /// Static so other code can check for the screen without a reference to it. It is true from
    /// Awake until OnDestroy.
    /// </summary>
    public static bool IsShowing
    {
        get;
        private set;
    }

    /// <summary>
    /// Binds the send and error-click handlers to the string keys that the screen's widgets use.
    /// The for_validation argument is not read.
    /// </summary>
    public void register_callbacks(bool for_validation = false)
    {
        DefaultCallbackRegistry.Instance.register_callback("ScreenFeedback.SendClicked", on_send_clicked_listener);
        DefaultCallbackRegistry.Instance.register_callback("ScreenFeedback.ErrorClicked", on_error_message_clicked_listener);
    }

    /// <summary>
    /// Stores handles to the five named values and sets their defaults. Every later state change on
    /// this screen goes through these handles.
    /// </summary>
    public void register_named_values()
    {
        s_processing_display_enabled = NamedValueRegistry.Root.set_bool("ScreenFeedback.ProcessingDisplayEnabled", false);
        s_spinner_enabled = NamedValueRegistry.Root.set_bool("ScreenFeedback.SpinnerEnabled", false);
        s_error_display_enabled = NamedValueRegistry.Root.set_bool("ScreenFeedback.ErrorDisplayEnabled", false);
        s_error_position_index = NamedValueRegistry.Root.set_int("ScreenFeedback.ErrorDisplayIndex", 0);
        s_display_message = NamedValueRegistry.Root.set_string("ScreenFeedback.DisplayMessage", string.Empty);
    }

    private void Awake()
    {
        if (!s_inited)
        {
            register_named_values();

            m_input_subject.defaultText = "Game Feedback";
            m_input_email.defaultText = "user@mail.com";
            m_input_body.defaultText = "Type feedback here...";

            s_inited = true;
        }

        // These resets run on every Awake, so the screen always opens with no overlay or error
        // showing and with empty fields.
        s_error_display_enabled.set_value(false);
        s_processing_display_enabled.set_value(false);

        m_input_subject.value = string.Empty;
        m_input_email.value = string.Empty;
        m_input_body.value = string.Empty;

        // Saves the game when the screen opens. The send later attaches the save file path that
        // SaveStateExporter returns.
        MonoBehaviourSingleton<Main>.Instance.save_game(true);

        register_callbacks();

        IsShowing = true;
    }

    private void OnDestroy()
    {
        IsShowing = false;
    }

    private void on_send_complete_listener(UserFeedback.ErrorCodes error_code)
    {
        // Unsubscribes first so that one send gets one callback. The next click subscribes again.
        UserFeedback.on_send_complete_event -= on_send_complete_listener;

        if (error_code == UserFeedback.ErrorCodes.OK)
        {
            s_spinner_enabled.set_value(false);

            GameHelper.wait_to_call(this, () =>
            {
                s_processing_display_enabled.set_value(false);

                MonoBehaviourSingleton<DialogManager>.Instance.close_all_dialogs();

                StatusMessage.show_message("Message Sent", 3.0f);
            }, COMPLETED_DISMISS_DELAY);
        }
        else if (error_code == UserFeedback.ErrorCodes.WARNING_NO_ATTACHMENT)
        {
            s_spinner_enabled.set_value(false);

            GameHelper.wait_to_call(this, () =>
            {
                s_processing_display_enabled.set_value(false);
            }, FAILED_DISMISS_PROCESSING_DELAY);
        }
        else
        {
            // Set the proper message at this point.
            if (error_code == UserFeedback.ErrorCodes.WARNING_CONNECTION_LACKING)
            {
                s_display_message.set_value(UserFeedback.SEND_RESULT_TEXT_VALUES[UserFeedback.ErrorCodes.WARNING_CONNECTION_LACKING]);
            }

            s_processing_display_enabled.set_value(false);

            // The error code's numeric value selects which error entry the display shows.
            s_error_position_index.set_value((int)error_code);
            s_error_display_enabled.set_value(true);
        }
    }

    private void on_send_clicked_listener(int index_in, GameObject object_in)
    {
        // Subscribes before sending so the handler is in place for the completion event.
        UserFeedback.on_send_complete_event += on_send_complete_listener;

        s_processing_display_enabled.set_value(true);
        s_spinner_enabled.set_value(true);

        s_display_message.set_value(PROCESSING_DISPLAY_MESSAGE);

        // Fetch a usable file path to the save file.
        string save_file_path = SaveStateExporter.get_save_file_path("CoinDozerSave");

        // Spaces are removed from the whole email address, not only from its ends. The subject and
        // body are only trimmed.
        Singleton<UserFeedback>.Instance.send_feedback(
            m_input_email.value.Trim().Replace(" ", string.Empty),
            m_input_subject.value.Trim(),
            m_input_body.value.Trim(),
            fetch_body_text(),
            new string[] { save_file_path }
        );
    }

    private void on_error_message_clicked_listener(int index_in, GameObject object_in)
    {
        s_error_display_enabled.set_value(false);
    }

    /// <summary>
    /// Returns an empty string when the body is empty or still equals the placeholder text.
    /// Otherwise it joins four sections: global metrics JSON, game info, premium currency history
    /// and the progression snapshot, separated by HTML break markers.
    /// </summary>
    private string fetch_body_text()
    {
        if (string.IsNullOrEmpty(m_input_body.value) || m_input_body.value == "Type feedback here...")
        {
            return string.Empty;
        }

        // The 8192 is only the starting capacity, and the builder grows past it as needed.
        StringBuilder body_text = new StringBuilder(8192);

        // Global data.
        {
            body_text.AppendLine("Global Data:");
            body_text.Append(JSONFormatter.format(Singleton<Metrics>.Instance.GlobalEventDataJsonString, "    "));
        }
        
        body_text.Append("<br/>--------------------<br/><br/>");

        // Game info (collections, daily quests).
        body_text.Append(fetch_game_info());

        body_text.Append("<br/>--------------------<br/><br/>");

        // Currency/Premium history.
        body_text.Append(fetch_currency_premium_history());

        body_text.Append("<br/>--------------------<br/><br/>");

        // Progression snapshot.
        body_text.Append(JSONFormatter.format(CoinDozerMetricsHandler.build_progression_snapshot()["ProgressionSnapshot"], "    "));

        return body_text.ToString().Trim();
    }    

    private string fetch_game_info()
    {
        StringBuilder info_text = new StringBuilder(1024);

        // Collections.
        info_text.Append("\nCollection Info:");

        foreach (Collection targetCollection in MonoBehaviourSingleton<CollectionsManager>.Instance.Collections)
        {
            info_text.AppendLine(string.Format("\n{0}-{1} - {2}/{3}, ", targetCollection.MachineName, targetCollection.DisplayName, targetCollection.Tier, targetCollection.TierLimit));

            // Reads exactly four prize tiers for each collection and casts i to
            // CollectionPrizeTier. Each collection therefore needs at least four ItemPrefabs.
            for (int i = 0; i < 4; i++)
            {
                info_text.AppendFormat("   {0}: {1}", targetCollection.ItemPrefabs[i].ItemId, targetCollection.get_prize_count((CollectionPrizeTier)i));
            }
        }

        // Daily quest history.
        info_text.AppendLine("\n\nDaily Quest History:");
        info_text.AppendLine("Active Tier: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.ActiveTier);
        info_text.AppendLine("Reward Claimed: " + MonoBehaviourSingleton<DailyQuestManager>.Instance.AreRewardsClaimed);
        // The format gives day.month.year then a 24-hour time, for example 05.03.2024 14:07:09.
        info_text.AppendLine(string.Format("Expire Date: {0:dd.MM.yyyy HH:mm:ss}", MonoBehaviourSingleton<DailyQuestManager>.Instance.ExpiryDate));

        foreach (string target_record in MonoBehaviourSingleton<DailyQuestManager>.Instance.DailyQuestHistory)
        {
            // Empty or null records are skipped, so gaps in the history add no blank lines.
            if (!string.IsNullOrEmpty(target_record))
            {
                info_text.AppendLine(target_record);
            }
        }

        return info_text.ToString().Trim();
    }

    private string fetch_currency_premium_history()
    {
        StringBuilder trans_text = new StringBuilder(1024);

        // Currency/Premium history.
        trans_text.AppendLine("Currency Premium History:");

        foreach (string target_record in Statistics.PremiumCurrencyHistory)
        {
            if (!string.IsNullOrEmpty(target_record))
            {
                trans_text.AppendLine(target_record);
            }
        }

        return trans_text.ToString().Trim();
    }
}
