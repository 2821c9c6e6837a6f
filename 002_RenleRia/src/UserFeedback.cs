using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using UnityEngine;
using DalraTec.ABTests;

/// <summary>
/// Singleton controller to send an email from a UI dialog
/// </summary>
public class UserFeedback : Singleton<UserFeedback>
{
    public enum ErrorCodes
    {
        /// <summary>
        /// -1 keeps Valid apart from the error codes, which start at 0.
        /// </summary>
        Valid = -1,

        InvalidSubject,
        InvalidSenderEmail,
        InvalidFeedbackBody,

        SendFailed,

        // The feedback screen's results: the warnings follow the errors, and OK is a send without error.
        WARNING_NO_ATTACHMENT,
        WARNING_CONNECTION_LACKING,
        OK = Valid
    }

    /// <summary>
    /// The text the feedback screen shows for a send result.
    /// </summary>
    public static readonly Dictionary<ErrorCodes, string> SEND_RESULT_TEXT_VALUES = new Dictionary<ErrorCodes, string>
    {
        { ErrorCodes.WARNING_CONNECTION_LACKING, "No internet connection. Please try again later." }
    };

    public const string FILE_NAME_GAME_SAVE = "SaveState";
    public const string FILE_NAME_ABV = "ABVariables.json";
    public const string FILE_NAME_ABV_CACHED = "ABVariables.Cached.json";
    private const string NUM_EMAIL_SENT_SAVE_KEY = "ScreenSendFeedback::NumEmailSent";

    public const string GENERIC_EMAIL = "user@mail.com";
    public const string GENERIC_SUBJECT = "Game Feedback";
    public const string GENERIC_BODY = "Type feedback here...";

    public const string SEPARATOR = "\n\n--------------------\n\n";
    private static readonly YieldInstruction MAIL_DISPOSAL_DELAY = new WaitForSeconds(2.0f);

    /// <summary>
    /// Editor only where can can specify an email to send feedback to.
    /// </summary>
    public string TargetEditorEmail { get; set; }

    /// <summary>
    /// Allow a developer to specify a target email for the feedback.
    /// </summary>
    public string TargetDeveloperEmail { get; set; }

    public string ABVFilePath
    {
        get
        {
            cache_abv_filepaths();
            return m_file_path_abv;
        }
    }

    /// <summary>
    /// The file path for the downloaded ab variables JSON.
    /// </summary>
    public string CachedABVFilePath
    {
        get
        {
            cache_abv_filepaths();
            return m_file_path_abv_cached;
        }
    }

    /// <summary>
    /// Reports whether feedback is available based on A/B
    /// </summary>
    public bool IsAvailable
    {
        get
        {
            // fails if there is no feedback recipient
            if (string.IsNullOrEmpty(ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value))
            {
                return false;
            }

            // fails if there is no feedback sender email
            if (string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_EMAIL.Value))
            {
                return false;
            }

            // fails if there is no feedback sender host
            if (string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_HOST.Value))
            {
                return false;
            }

            // fails if there is no feedback sender password
            if (string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_PASSWORD.Value))
            {
                return false;
            }

            // fails if there is no feedback sender user name
            if (string.IsNullOrEmpty(ABVariables.FEEDBACK_SENDER_USER_NAME.Value))
            {
                return false;
            }

            // fails if there is no feedback sender port of 0 or less
            if (0 >= ABVariables.FEEDBACK_SENDER_PORT.Value)
            {
                return false;
            }

            // fails if the email failure count has exceed the limit
            if (m_fail_count >= ABVariables.FEEDBACK_FAIL_LIMIT.Value)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Keeps a count of the number of emails send successfully. This is persistent and will be saved to disk.
    /// </summary>
    public int NumEmailSent
    {
        get
        {
            return SaveSystem.get_int(NUM_EMAIL_SENT_SAVE_KEY, 0);
        }

        private set
        {
            SaveSystem.set_int(NUM_EMAIL_SENT_SAVE_KEY, value);
        }
    }

    /// <summary>
    /// Event raised when the send is complete.
    /// </summary>
    public static event Action<ErrorCodes> on_send_complete_event = null;

    /// <summary>
    /// Whether the text has the shape of an email address, by the same loose check send_feedback makes:
    /// non-empty, no spaces, a '@' and a '.', and not the placeholder address in any case.
    /// </summary>
    public static bool is_email_format_valid(string email)
    {
        if (string.IsNullOrEmpty(email) || email.Contains(" "))
        {
            return false;
        }

        return email.ToLower() != GENERIC_EMAIL && email.Contains(".") && email.Contains("@");
    }


    private int m_fail_count;

    private bool m_is_sending;

    private string m_sender_email;
    private string m_feedback_subject;
    private string m_feedback_body;
    private string m_error_string;

    private List<string> m_extra_filepaths;

    private string m_file_path_abv;
    private string m_file_path_abv_cached;

    /// <summary>
    /// The feedback screen's form: the screen's own report follows the player's text, after the separator; a blank or
    /// untouched text goes to the checks alone, so that it is refused.
    /// </summary>
    public void send_feedback(string sender_email, string subject_text, string body_text, string report_text, string[] additional_file_paths)
    {
        string text = body_text.Trim();
        bool is_blank = string.IsNullOrEmpty(text) || text.ToLower() == GENERIC_BODY.ToLower();
        send_feedback(sender_email, subject_text, is_blank ? text : body_text + SEPARATOR + report_text, new List<string>(additional_file_paths));
    }

    /// <summary>
    /// Starts the email sending process.
    /// </summary>
    /// <param name="sender_email">Email of the user.</param>
    /// <param name="subject_text">The email subject to be sent.</param>
    /// <param name="body_text">The email body to be sent.</param>
    /// <param name="additional_file_paths">Additional files to accompany the feedback email.</param>
    public void send_feedback(string sender_email, string subject_text, string body_text, List<string> additional_file_paths = null)
    {
        // bail if we are already sending
        if (m_is_sending)
        {
            return;
        }

        // valid email expected
        m_sender_email = sender_email.Trim();
        // The address must be non-empty, contain no spaces, contain '.' and '@', and differ from
        // the placeholder in any case. This is a loose shape check, not full address validation.
        if (string.IsNullOrEmpty(m_sender_email) || m_sender_email.Contains(" ") || m_sender_email.ToLower() == GENERIC_EMAIL || !m_sender_email.Contains(".") || !m_sender_email.Contains("@"))
        {
            // Input errors raise the completion event but do not add to the failure count.
            handle_send_finished(ErrorCodes.InvalidSenderEmail);
            return;
        }

        // valid subject expected
        m_feedback_subject = subject_text.Trim();

        if (string.IsNullOrEmpty(m_feedback_subject))
        {
            handle_send_finished(ErrorCodes.InvalidSubject);
            return;
        }

        // valid body expected
        m_feedback_body = body_text.Trim();
        // The placeholder text is rejected regardless of case, so an untouched input box fails.
        if (string.IsNullOrEmpty(m_feedback_body) || m_feedback_body.ToLower() == GENERIC_BODY.ToLower())
        {
            handle_send_finished(ErrorCodes.InvalidFeedbackBody);
            return;
        }

        // set additional filepaths
        m_extra_filepaths = additional_file_paths;

        // create ab variables files
        save_ab_variables(ABVFilePath, ABTestManager.VariableValueType.Dashboard);
        // Both files are written before the coroutine starts, attached in create_mail_message, and
        // deleted by clear_files after the send.
        save_ab_variables(CachedABVFilePath, ABTestManager.VariableValueType.Local);

        // Runs under the key "send_feedback_message" on the shared coroutine manager.
        CoroutineManager.Instance.start_coroutine(this, "send_feedback_message", send_coroutine());
    }

    /// <summary>
    /// Retrieves a summary of system diagnostic info for email sending.
    /// </summary>
    /// <returns>Diagnostic information in string form.</returns>
    public string fetch_system_info()
    {
        var builder = new StringBuilder(1024);
        var ids = UserIDs.get_all_available_ids();
        foreach (var mid in ids)
        {
            builder.AppendLine(string.Format("{0}: {1}", mid.Key, mid.Value));
        }
        builder.AppendLine("AdvertiserID Change History:");
        var adIdChanges = Singleton<AdvertiserIdChangeTracker>.Instance.ChangeHistory;
        foreach (var adid in adIdChanges)
        {
            builder.AppendLine(string.Format("   {0}", adid));
        }

        // The session token is only written while logged in with no token renewal pending.
        if (AccountsManager.Instance.IsLoggedIn && !AccountsManager.Instance.RenewTokenPending)
        {
            builder.AppendLine(string.Format("GC SessionToken: {0}", AccountsManager.Instance.SessionToken));
        }

        builder.AppendLine("Version: " + AppInfo.Instance.Version);
        builder.AppendLine("Revision: " + AppInfo.Instance.Revision);

        if (AccountsManager.Instance.IsLoggedIn && !AccountsManager.Instance.RenewTokenPending)
        {
            var gcHeaderFile = GCCloudSaveManager.get_header();

            foreach (var entry in gcHeaderFile)
            {
                // Only the first header entry of each save type is reported, and empty lists are
                // skipped.
                if (!entry.Value.is_null_or_empty())
                {
                    builder.AppendLine("Cloud Save Type: " + entry.Value[0].SaveType);
                    // Timestamp is taken as seconds since the Unix epoch.
                    builder.AppendLine("  Save Timestamp (Last Posted): " + DateTimeUtilities.UNIX_EPOCH.AddSeconds(entry.Value[0].Timestamp));
                    builder.AppendLine("  Save ID (Last Posted): " + entry.Value[0].SaveId);
                    builder.AppendLine("  Save AppVersion (Last Posted): " + entry.Value[0].AppVersion);
                }
            }
        }

        builder.AppendLine("Device Model: " + SystemInfo.deviceModel);
        builder.AppendLine("Device Name: " + SystemInfo.deviceName);
        builder.AppendLine("Device Type: " + SystemInfo.deviceType);
        builder.AppendLine(string.Format("Device Time: {0:dd.MM.yyyy HH:mm:ss zzz}", DateTime.UtcNow));
        builder.AppendLine(string.Format("Network Time(Projected): {0:dd.MM.yyyy HH:mm:ss zzz}", NetworkTime.ProjectedDate));
        if (GCDateTime.IsEnabled)
        {
            builder.AppendLine(string.Format("Override File Time: {0:dd.MM.yyyy HH:mm:ss zzz}", GCDateTime.UtcNow));
            builder.AppendLine(string.Format("Override File Network Time: {0:dd.MM.yyyy HH:mm:ss zzz}", GCDateTime.NetworkProjectedDate));
        }

        builder.AppendLine("Graphics Device ID: " + SystemInfo.graphicsDeviceID);
        builder.AppendLine("Graphics Device Name: " + SystemInfo.graphicsDeviceName);
        builder.AppendLine("Graphics Device Type: " + SystemInfo.graphicsDeviceType);
        builder.AppendLine("Graphics Device Vendor: " + SystemInfo.graphicsDeviceVendor);
        builder.AppendLine("Graphics Memory Size: " + SystemInfo.graphicsMemorySize);
        builder.AppendLine("Graphics Multi Threaded: " + SystemInfo.graphicsMultiThreaded);
        builder.AppendLine("Graphics Shader Level: " + SystemInfo.graphicsShaderLevel);
        builder.AppendLine("Max Texture Size: " + SystemInfo.maxTextureSize);
        builder.AppendLine("Operating System: " + SystemInfo.operatingSystem);
        builder.AppendLine("Processor Count: " + SystemInfo.processorCount);
        builder.AppendLine("Processor Frequency: " + SystemInfo.processorFrequency);
        builder.AppendLine("Processor Type: " + SystemInfo.processorType);
        builder.AppendLine("Supports Accelerometer: " + SystemInfo.supportsAccelerometer);
        builder.AppendLine("System Memory Size: " + SystemInfo.systemMemorySize);
        builder.AppendLine("Data Path: " + Application.dataPath);
        builder.AppendLine("IsAdTrackingEnabled: " + DeviceUtilities.IsAdTrackingEnabled);
        builder.AppendLine("External Available Space: " + DeviceUtilities.get_available_space(DeviceUtilities.get_external_storage_path()) + "b");
        builder.AppendLine("External Total Space: " + DeviceUtilities.get_total_space(DeviceUtilities.get_external_storage_path()) + "b");
        builder.AppendLine("Internal Available Space: " + DeviceUtilities.get_available_space(DeviceUtilities.get_internal_storage_path()) + "b");
        builder.AppendLine("Internal Total Space: " + DeviceUtilities.get_total_space(DeviceUtilities.get_internal_storage_path()) + "b");

        builder.AppendLine("\nDLC");
        builder.AppendLine("\tCurrent Manifest Version: " + DownloadManager.Instance.CurrentManifestVersion);
        builder.AppendLine("\nCache Directory Files");
        // A missing or unreadable cache directory leaves only the heading in the report.
        try
        {
            DirectoryInfo dir = new DirectoryInfo(DownloadManager.Instance.CacheDirectory);
            FileInfo[] FileArray = dir.GetFiles();
            foreach (FileInfo file in FileArray)
            {
                builder.AppendLine("\t\t" + file.Name + " - " + file.Length + "b");
            }
        }
        catch (Exception)
        {
        }
        // Trim drops the trailing newline left by AppendLine.
        return builder.ToString().Trim();
    }

    /// <summary>
    /// User text comes first, then the separator, then the diagnostics.
    /// </summary>
    private string fetch_body_text()
    {
        // formatting the message now
        var builder = new StringBuilder(8192);
        builder.Append(m_feedback_body);
        builder.Append(SEPARATOR);
        builder.Append(fetch_system_info());

        return builder.ToString().Trim();
    }

    public void save_ab_variables(string file_path, ABTestManager.VariableValueType value_type = ABTestManager.VariableValueType.Local)
    {
        List<string> abv_json;
        ABTestManager.VariableValueType vt = value_type;

        abv_json = ABTestManager.get_all_variables_as_json(Int32.MaxValue, vt);

        // No variables means no file, and add_file later skips missing files.
        if (abv_json.Count == 0)
        {
            return;
        }

        // Only the first JSON entry is written.
        string ugly_json = abv_json[0];
        string beauty_json = JSONFormatter.format(ugly_json, "    ");

        if (string.IsNullOrEmpty(beauty_json))
        {
            return;
        }

        // always save the ab variables in UTF8
        try
        {
            // Overwrites any earlier file. Write errors are ignored, so the attachment is simply
            // left out.
            File.WriteAllText(file_path, beauty_json);
        }
        catch (Exception)
        {
        }
    }

    private void add_file(string file_name, MailMessage mail)
    {
        // bail if it doesn't exist
        if (!File.Exists(file_name))
        {
            return;
        }

        // apply file info to the attachment
        Attachment attachment = new Attachment(file_name, MediaTypeNames.Application.Octet);
        ContentDisposition disposition = attachment.ContentDisposition;
        // Copies the file's timestamps onto the attachment header.
        disposition.CreationDate = System.IO.File.GetCreationTime(file_name);
        disposition.ModificationDate = System.IO.File.GetLastWriteTime(file_name);
        disposition.ReadDate = System.IO.File.GetLastAccessTime(file_name);

        // add to outgoing email
        mail.Attachments.Add(attachment);
    }

    private IEnumerator send_coroutine()
    {
        // create mail message
        MailMessage mail = create_mail_message();
        // create_mail_message has already counted this failure, and m_is_sending was never set.
        if (null == mail)
        {
            // bail on feedback failure
            handle_send_finished(ErrorCodes.SendFailed);
            yield break;
        }

        // flag sending process this is on
        m_is_sending = true;
        // Gives one frame with the sending flag set before the SMTP client is built.
        yield return null;

        try
        {
            // setup smtp client
            SmtpClient SmtpServer = new SmtpClient();
            SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
            SmtpServer.Host = ABVariables.FEEDBACK_SENDER_HOST.Value;
            SmtpServer.Port = ABVariables.FEEDBACK_SENDER_PORT.Value;
            SmtpServer.Credentials = new NetworkCredential(ABVariables.FEEDBACK_SENDER_USER_NAME.Value, ABVariables.FEEDBACK_SENDER_PASSWORD.Value);
            SmtpServer.EnableSsl = true;
            SmtpServer.SendCompleted += new SendCompletedEventHandler(send_completed_callback);
            // This callback is process-wide, so it applies to every TLS connection the app makes
            // from here on, and it accepts a certificate only when there are no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
            string userState = "send_message";
            SmtpServer.SendAsync(mail, userState);
        }
        catch (Exception exception)
        {
            // A throw during client setup or SendAsync means no callback will come, so the flag is
            // cleared here.
            m_fail_count += 1;
            m_error_string = exception.Message;
            m_is_sending = false;
        }

        // Waits for send_completed_callback to clear the flag. If SendAsync threw, the flag is
        // already false and this loop is skipped.
        while (m_is_sending)
        {
            yield return null;
        }

        // determine send error or not
        handle_send_finished(string.IsNullOrEmpty(m_error_string) ? ErrorCodes.Valid : ErrorCodes.SendFailed);

        // delayed cleanup of mail message and attachments (seems smtp client send async might have a race condition?)
        yield return MAIL_DISPOSAL_DELAY;
        mail.Attachments.Dispose();
        mail.Dispose();
        mail = null;

        // clear the temporary files
        clear_files();

        // count the number of finished emails sent, this is a debugging tool to check for possible spam or exploits
        NumEmailSent += 1;
    }

    /// <summary>
    /// Builds a message from the arguments without touching any send in progress. The fields are
    /// cleared again afterwards. Returns null and adds a failure when building throws. The caller
    /// owns disposal of the returned message.
    /// </summary>
    public MailMessage create_mail_message(string sender, string subject, string body, List<string> extra_filepaths = null) // no extra files unless given
    {
        m_sender_email = sender;
        m_feedback_subject = subject;
        m_feedback_body = body;
        m_extra_filepaths = extra_filepaths;
        MailMessage mail = create_mail_message();
        m_sender_email = string.Empty;
        m_feedback_subject = string.Empty;
        m_feedback_body = string.Empty;
        m_extra_filepaths = null;
        return mail;
    }

    private MailMessage create_mail_message()
    {
        MailMessage mail = new MailMessage();

        // subject message
        string short_email = m_sender_email;

        int index_sub_dalratec = short_email.IndexOf('@');
        if (index_sub_dalratec > 0)
        {
            short_email = short_email.Substring(0, index_sub_dalratec);
        }
        short_email = short_email.ToUpper();

        try
        {
            // recipient
            mail.From = new MailAddress(ABVariables.FEEDBACK_SENDER_EMAIL.Value);
            mail.To.Add(get_target_email(m_feedback_subject));

            mail.Subject = string.Format("{0}{1}::{2} || {3}", AppInfo.Instance.ProductNameSuffix, AppInfo.Instance.ProductName, short_email, m_feedback_subject);

            mail.Body = fetch_body_text();

            add_file(SaveStateExporter.get_save_file_path("CoinDozerSave"), mail);
            add_file(ABVFilePath, mail);
            add_file(CachedABVFilePath, mail);
            add_file(ErrorDisplay.SaveFilePath, mail);
            add_file(Path.Combine(DownloadManager.Instance.CacheDirectory, "manifest.json"), mail);

            // A null or empty extra list adds nothing.
            if (!m_extra_filepaths.is_null_or_empty())
            {
                foreach (string filepath in m_extra_filepaths)
                {
                    add_file(filepath, mail);
                }
            }
        }
        catch (Exception)
        {
            // abort and record failure
            m_fail_count += 1;
            return null;
        }

        return mail;
    }

    public string get_target_email(string feedback_subject)
    {
        string recipient = ABVariables.FEEDBACK_RECIPIENT_EMAIL.Value;

        var subject_lower = feedback_subject.ToLower();
        // Counts as a developer in a debug build or when the QA toolkit is available.
        bool is_developer = UnityEngine.Debug.isDebugBuild;
        if (!is_developer)
        {
            is_developer = Singleton<QAToolkit>.Instance.IsAvailable;
        }

        // check to see if the subject has a target email
        if (!subject_lower.Contains(" ") && subject_lower.EndsWith("@studio.example"))
        {
            recipient = subject_lower;
        }
        // otherwise, check for target email from the editor
        else if (Application.isEditor && !string.IsNullOrEmpty(TargetEditorEmail))
        {
            recipient = TargetEditorEmail;
        }
        // otherwise, check for target email from a developer
        else if (is_developer && !string.IsNullOrEmpty(TargetDeveloperEmail))
        {
            recipient = TargetDeveloperEmail;
        }
        return recipient;
    }

    public void clear_files()
    {
        // remove existing ab variables
        if (File.Exists(ABVFilePath))
        {
            try
            {
                File.Delete(ABVFilePath);
            }
            catch (Exception)
            {
            }
        }
        // remove existing cached ab variables
        if (File.Exists(CachedABVFilePath))
        {
            try
            {
                File.Delete(CachedABVFilePath);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Listeners get exactly one code per send_feedback call that gets past the busy check.
    /// </summary>
    private void handle_send_finished(ErrorCodes error)
    {
        if (null != on_send_complete_event)
        {
            on_send_complete_event(error);
        }
    }

    public void send_completed_callback(object sender, AsyncCompletedEventArgs e)
    {
        // This is the "send_message" state string passed to SendAsync.
        string token = (string)e.UserState;

        if (e.Error != null)
        {
            m_error_string = string.Format("UserFeedback: send_completed_callback: {0}] {1}", token, e.Error.ToString());
            m_fail_count += 1;
        }
        else if (e.Cancelled)
        {
            m_error_string = string.Format("UserFeedback: send_completed_callback: [{0}] Send canceled", token);
            m_fail_count += 1;
        }
        else
        {
            // success
            m_error_string = string.Empty;
            // Resetting on success lets IsAvailable turn true again after earlier failures.
            m_fail_count = 0;
        }

        // flag that send is done
        m_is_sending = false;
    }

    private void cache_abv_filepaths()
    {
        // Both paths are set together, so checking one is enough. They are built once and reused.
        if (string.IsNullOrEmpty(m_file_path_abv_cached))
        {
            var filepath = SaveStateExporter.get_save_file_directory();
            m_file_path_abv = filepath + "/" + FILE_NAME_ABV;
            m_file_path_abv_cached = filepath + "/" + FILE_NAME_ABV_CACHED;
        }
    }
}
