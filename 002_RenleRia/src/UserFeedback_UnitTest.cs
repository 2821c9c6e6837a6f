/*
 * Exercises the UserFeedback singleton through a test harness: whether sending is available given
 * mail-server settings and a failure limit, input checks in send_feedback reported through a
 * static completion event, mail construction with attachments, the system-info text, the written
 * A/B variable files and recipient-address routing. setup writes two A/B variable JSON files into
 * the save directory, which test_save_ab_variables checks and test_create_mail_message expects as
 * attachments. Every test talks to the one shared singleton and to process-wide A/B overrides, so
 * tests that set overrides or target emails clear them before returning and later tests start from
 * the defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

using UnitTest;
using UnityEngine;

/// <summary>
/// Methods tagged UnitTestMethod are the test entry points; setup and shutdown are the harness
/// hooks around them.
/// </summary>
public class UserFeedback_UnitTest : TestCase
{
    /// <summary>
    /// Multiline pattern that flags a line whose text ends at a colon followed only by whitespace,
    /// meaning a label printed with no value. For example "Version:  " matches, while "Version:
    /// 1.2" does not, because after the optional spaces the lookahead finds '1' where it requires
    /// the end of the line.
    /// </summary>
    private const string SYSTEM_INFO_VALIDATION = @"^.*:(\s)*(?!.)";



    // TEST_CASE MEMBERS //////////////////////////////////////////////////////
    private bool m_received_response = false;



    // TEST_CASE INTERFACE ////////////////////////////////////////////////////
    public override void setup()
    {
        // Writes the dashboard A/B values; test_save_ab_variables asserts this file is non-empty
        // and test_create_mail_message expects it among the attachments.
        Singleton<UserFeedback>.Instance.save_ab_variables(SaveStateExporter.get_save_file_directory() + "/ABVariables.json", ABTestManager.VariableValueType.Dashboard);
        // The locally cached values go to their own file, which is checked the same way.
        Singleton<UserFeedback>.Instance.save_ab_variables(SaveStateExporter.get_save_file_directory() + "/ABVariables.Cached.json", ABTestManager.VariableValueType.Local);
    }

    public override void shutdown()
    {
        Singleton<UserFeedback>.Instance.clear_files();
    }

    [UnitTestMethod]
    public void test_is_available()
    {
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        // The reads need the mail server that the A/B defaults leave unset (placeholders), then no failed send
        // allowed, then one.
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.SenderHost", "smtp.studio.example");
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.SenderUserName", "feedback");
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.SenderPassword", "password");
        // With all three mail settings present and no failures recorded, sending is expected to be
        // available.
        Assert.isTrue(Singleton<UserFeedback>.Instance.IsAvailable);
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.FailLimit", 0);
        // A limit of 0 is expected to block sending even though nothing has failed yet.
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        // The repeated reads expect IsAvailable to be a pure read whose answer does not shift from
        // one call to the next.
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        // Raising the limit to 1, still with no failures, is expected to restore availability.
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.FailLimit", 1);
        Assert.isTrue(Singleton<UserFeedback>.Instance.IsAvailable);

        // AsyncCompletedEventArgs takes error, cancelled and user state; a cancelled completion
        // with no error is expected to count as one failure, reaching the limit of 1 and turning
        // availability off.
        Singleton<UserFeedback>.Instance.send_completed_callback(new object(), new AsyncCompletedEventArgs(null, true, null));
        Assert.isFalse(Singleton<UserFeedback>.Instance.IsAvailable);
        // A completion that is neither cancelled nor in error is expected to make sending
        // available again under the same limit of 1.
        Singleton<UserFeedback>.Instance.send_completed_callback(new object(), new AsyncCompletedEventArgs(null, false, null));
        Assert.isTrue(Singleton<UserFeedback>.Instance.IsAvailable);
        // Drops the server and limit overrides so later tests see the defaults again.
        PresetABVarsForUnitTests.clear_ab_var_overrides();
    }

    [UnitTestMethod]
    public void test_send_feedback_fail()
    {
        // The completion event is static and fires before send_feedback returns, which is why
        // m_received_response can be asserted on the very next line; each group of calls swaps in
        // a listener that checks one error code.
        UserFeedback.on_send_complete_event += this.on_send_complete_listener_sender;
        // All three fields empty still yields the sender code, so the sender is validated before
        // subject and body.
        Singleton<UserFeedback>.Instance.send_feedback(string.Empty, string.Empty, string.Empty);
        Assert.isTrue(m_received_response);
        m_received_response = false;
        // Even this address is expected to yield the sender code.
        Singleton<UserFeedback>.Instance.send_feedback("user@mail.com", string.Empty, string.Empty);
        Assert.isTrue(m_received_response);
        m_received_response = false;
        Singleton<UserFeedback>.Instance.send_feedback("bob", string.Empty, string.Empty);
        Assert.isTrue(m_received_response);
        m_received_response = false;

        Singleton<UserFeedback>.Instance.send_feedback("bob.whatever", string.Empty, string.Empty); // No @ symbol
        Assert.isTrue(m_received_response);
        m_received_response = false;

        Singleton<UserFeedback>.Instance.send_feedback("bo b.wh  ate ver@", string.Empty, string.Empty); // Spaces in email address
        Assert.isTrue(m_received_response);
        m_received_response = false;
        // Unsubscribing before the next group keeps this listener from also firing and failing its
        // code check on a different error.
        UserFeedback.on_send_complete_event -= this.on_send_complete_listener_sender;


        UserFeedback.on_send_complete_event += this.on_send_complete_listener_subject;
        // A valid sender with both subject and body empty yields the subject code, so the subject
        // is checked before the body.
        Singleton<UserFeedback>.Instance.send_feedback("bob@whatever.com", string.Empty, string.Empty); // No subject
        Assert.isTrue(m_received_response);
        m_received_response = false;


        Singleton<UserFeedback>.Instance.send_feedback("bob@whatever.com", "    ", string.Empty); // Invalid subject (blank)
        Assert.isTrue(m_received_response);
        m_received_response = false;
        UserFeedback.on_send_complete_event -= this.on_send_complete_listener_subject;


        UserFeedback.on_send_complete_event += this.on_send_complete_listener_body;
        Singleton<UserFeedback>.Instance.send_feedback("bob@whatever.com", "subject_line", "  "); // No email body
        Assert.isTrue(m_received_response);
        m_received_response = false;

        // Body text that is only the input field's prompt, even after leading spaces, counts as no
        // body.
        Singleton<UserFeedback>.Instance.send_feedback("bob@whatever.com", "subject_line", "  Type feedback here..."); // No invalid email body (placeholder content)
        Assert.isTrue(m_received_response);
        m_received_response = false;
        UserFeedback.on_send_complete_event -= this.on_send_complete_listener_body;
    }

    /// <summary>
    /// Sender problems arrive as ErrorCodes value 1; the listeners compare integer values, so
    /// renumbering the enum changes what these tests expect.
    /// </summary>
    private void on_send_complete_listener_sender(UserFeedback.ErrorCodes code)
    {
        Assert.isEqual(1, (int)code);
        m_received_response = true;
    }

    private void on_send_complete_listener_subject(UserFeedback.ErrorCodes code)
    {
        // Subject problems arrive as value 0.
        Assert.isEqual(0, (int)code);
        m_received_response = true;
    }

    private void on_send_complete_listener_body(UserFeedback.ErrorCodes code)
    {
        // Body problems arrive as value 2.
        Assert.isEqual(2, (int)code);
        m_received_response = true;
    }

    [UnitTestMethod]
    public void test_create_mail_message()
    {
        // Expected attachment count: 3 here plus one added below gives 4, and passing one extra
        // path makes it 5.
        int base_file_count = 3;
        string email_address = "bob@bob.bob";
        string subject_content = "Unit Test Subject";
        string email_body_content = "This is the stuff being sent in the Unit Test message";
        string expected_mail_address = "steve@steve.steve";
        // A mail needs a recipient address: the A/B default's placeholder, which test_get_target_email_address
        // expects; cleared at the end.
        PresetABVarsForUnitTests.set_ab_var_override("Feedback.RecipientEmail", "feedback@studio.example");

        // Called without the optional file list; the second call below passes one.
        MailMessage mail_message = Singleton<UserFeedback>.Instance.create_mail_message(email_address, subject_content, email_body_content);
        Assert.isTrue(mail_message.Subject.Contains(subject_content));
        Assert.isTrue(mail_message.Subject.Contains(AppInfo.Instance.ProductNameSuffix + AppInfo.Instance.ProductName));
        Assert.isEqual(expected_mail_address, mail_message.From.Address);
        Assert.isTrue(mail_message.Body.Contains(email_body_content));

        var current_attachments = mail_message.Attachments.ToList();
        // Attachments are matched by unwrapping each ContentStream to its FileStream and comparing
        // the file path, so these checks need file-backed attachments at these exact paths.
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_directory() + "/ABVariables.json")));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_directory() + "/ABVariables.Cached.json")));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_path("CoinDozerSave"))));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(Path.Combine(DownloadManager.Instance.CacheDirectory, "manifest.json"))));
        ++base_file_count; // +1 because we have system info in there
        Assert.isEqual(base_file_count, current_attachments.Count);

        mail_message.Attachments.Dispose(); // clean up file locks
        mail_message.Dispose();


        // Written into the save directory and removed at the end so no stray file is left for
        // other tests.
        string new_file_path = SaveStateExporter.get_save_file_directory() + "/unit_test_file.txt";
        try
        {
            File.WriteAllText(new_file_path, "Here is a custom file to attach");
        }
        catch (Exception)
        {
            // Turns an IO exception into a test failure with a message rather than an unhandled
            // error.
            Assert.isTrue(false, "Failed to write out test file for new attachment test in UserFeedback.");
        }
        mail_message = Singleton<UserFeedback>.Instance.create_mail_message(email_address, subject_content, email_body_content, new List<string>{ new_file_path });
        current_attachments = mail_message.Attachments.ToList();
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_directory() + "/ABVariables.json")));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_directory() + "/ABVariables.Cached.json")));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(SaveStateExporter.get_save_file_path("CoinDozerSave"))));
        Assert.isTrue(current_attachments.Exists(x => ((new StreamReader(x.ContentStream).BaseStream) as FileStream).Name.Equals(new_file_path))); // Our new file to test
        // The custom path adds exactly one attachment on top of the default set: 4 + 1 = 5.
        Assert.isEqual(base_file_count + 1, current_attachments.Count);

        mail_message.Attachments.Dispose(); // clean up file locks
        mail_message.Dispose();
        // Deleted only after disposal, since a file still open as an attachment stream can block
        // deletion.
        File.Delete(new_file_path);
        PresetABVarsForUnitTests.clear_ab_var_overrides();
    }

    [UnitTestMethod]
    public void test_fetch_system_info()
    {
        string sys_info = Singleton<UserFeedback>.Instance.fetch_system_info();
        // Collects every label that has no value, exempting the one header "AdvertiserID Change
        // History:", which is allowed to end at its colon.
        var bad_results = Regex.Matches(sys_info, SYSTEM_INFO_VALIDATION, RegexOptions.Multiline).OfType<Match>().Select(m => m.Value).Where(m => !m.Equals("AdvertiserID Change History:")).ToList();
        // On failure the offending lines are serialized to JSON as the assertion message, so the
        // empty fields show up in the report.
        Assert.isEqual(0, bad_results.Count, bad_results.Count > 0 ? bad_results.to_json() : string.Empty);

        // Each label must appear somewhere in the text; with the check above, each present label
        // other than the header must also carry a value.
        Assert.isTrue (sys_info.Contains("vendor_id:"));
        Assert.isTrue (sys_info.Contains("device_id:"));
        Assert.isTrue (sys_info.Contains("user_guid_id:"));
        Assert.isTrue (sys_info.Contains("Version:"));
        Assert.isTrue (sys_info.Contains("Revision:"));
        Assert.isTrue (sys_info.Contains("Device Model:"));
        Assert.isTrue (sys_info.Contains("Device Name:"));
        Assert.isTrue (sys_info.Contains("Device Type:"));
        Assert.isTrue (sys_info.Contains("Device Time:"));
        Assert.isTrue (sys_info.Contains("Network Time(Projected):"));
        Assert.isTrue (sys_info.Contains("Graphics Device ID:"));
        Assert.isTrue (sys_info.Contains("Graphics Device Name:"));
        Assert.isTrue (sys_info.Contains("Graphics Device Name:"));
        Assert.isTrue (sys_info.Contains("Graphics Device Type:"));
        Assert.isTrue (sys_info.Contains("Graphics Device Vendor:"));
        Assert.isTrue (sys_info.Contains("Graphics Memory Size:"));
        Assert.isTrue (sys_info.Contains("Graphics Memory Size:"));
        Assert.isTrue (sys_info.Contains("Graphics Multi Threaded:"));
        Assert.isTrue (sys_info.Contains("Graphics Shader Level:"));
        Assert.isTrue (sys_info.Contains("Max Texture Size:"));
        Assert.isTrue (sys_info.Contains("Operating System:"));
        Assert.isTrue (sys_info.Contains("Processor Count:"));
        Assert.isTrue (sys_info.Contains("Processor Frequency:"));
        Assert.isTrue (sys_info.Contains("Processor Type:"));
        Assert.isTrue (sys_info.Contains("Supports Accelerometer:"));
        Assert.isTrue (sys_info.Contains("System Memory Size:"));
        Assert.isTrue (sys_info.Contains("Data Path:"));
        Assert.isTrue (sys_info.Contains("IsAdTrackingEnabled:"));
    }

    [UnitTestMethod]
    public void test_save_ab_variables()
    {
        string variable_path = SaveStateExporter.get_save_file_directory() + "/ABVariables.json";
        string cached_variables_path = SaveStateExporter.get_save_file_directory() + "/ABVariables.Cached.json";

        FileInfo file_info = new FileInfo(variable_path);
        // Existence plus a positive length shows setup wrote content, not just an empty file.
        Assert.isTrue(file_info.Exists && file_info.Length > 0);

        file_info = new FileInfo(cached_variables_path);
        Assert.isTrue(file_info.Exists && file_info.Length > 0);
    }

    [UnitTestMethod]
    public void test_get_target_email_address()
    {
        // These assertions rely on the default recipient resolving to this string.
        string kExpectedDefaultAddress = "default_email";
        string unknown_subject_line = "email_subject";
        string known_subject_line = "email@studio.example";
        string invalid_address = "email @studio.example";
        string modded_address = "Email@Studio.example";

        string expected_editor_address = "editor_address";
        string expected_developer_address = "developer_address";

        // A subject that is not an email address falls back to the default recipient.
        string result_address = Singleton<UserFeedback>.Instance.get_target_email(unknown_subject_line);
        Assert.isEqual(kExpectedDefaultAddress, result_address);

        // A subject that is a well-formed address is used as the recipient itself.
        result_address = Singleton<UserFeedback>.Instance.get_target_email(known_subject_line);
        Assert.isEqual(known_subject_line, result_address);

        // A space inside makes the address invalid, so it falls back to the default.
        result_address = Singleton<UserFeedback>.Instance.get_target_email(invalid_address);
        Assert.isEqual(kExpectedDefaultAddress, result_address);

        // Mixed-case addresses are accepted and returned lowercased.
        result_address = Singleton<UserFeedback>.Instance.get_target_email(modded_address);
        Assert.isEqual(modded_address.ToLower(), result_address);

        // Set known editor and developer emails
        Singleton<UserFeedback>.Instance.TargetEditorEmail = expected_editor_address;
        Singleton<UserFeedback>.Instance.TargetDeveloperEmail = expected_developer_address;


        // An address-shaped subject still wins over the editor and developer overrides.
        result_address = Singleton<UserFeedback>.Instance.get_target_email(known_subject_line);
        Assert.isEqual(known_subject_line, result_address);


        // A debug build or an available QA toolkit decides whether the developer address applies
        // outside the editor.
        bool is_debug_or_qa = Debug.isDebugBuild;
        if (!is_debug_or_qa)
            is_debug_or_qa = Singleton<QAToolkit>.Instance.IsAvailable;

        // Unknown subject line case
        result_address = Singleton<UserFeedback>.Instance.get_target_email(unknown_subject_line);
        // Precedence for subjects that are not addresses: editor address when running in the
        // editor, then developer address in debug or QA builds, then the default.
        if (Application.isEditor)
            Assert.isEqual(expected_editor_address, result_address); // Should be pointed to editor
        else if (is_debug_or_qa)
            Assert.isEqual(expected_developer_address, result_address); // Should be pointed to dev
        else
            Assert.isEqual(kExpectedDefaultAddress, result_address); // Should be pointed to live


        // With the editor address empty, the editor case drops to the next rule; Unity reports
        // isDebugBuild as true in the editor, so an editor run expects the developer address here.
        Singleton<UserFeedback>.Instance.TargetEditorEmail = string.Empty;
        result_address = Singleton<UserFeedback>.Instance.get_target_email(unknown_subject_line);
        if (is_debug_or_qa)
            Assert.isEqual(expected_developer_address, result_address); // Should be pointed to dev
        else
            Assert.isEqual(kExpectedDefaultAddress, result_address); // Should be pointed to live


        // Clearing both overrides keeps later tests on the shared singleton from being routed to
        // these test addresses.
        Singleton<UserFeedback>.Instance.TargetDeveloperEmail = string.Empty;
    }
}
