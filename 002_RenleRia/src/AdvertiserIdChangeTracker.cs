using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class AdvertiserIdChangeTracker : Singleton<AdvertiserIdChangeTracker>
{
    /// <summary>
    /// These PlayerPrefs keys are what stored data is read back under, so renaming either one loses
    /// the saved history for existing installs.
    /// </summary>
    private const string LAST_ADVERTISER_ID_SAVE_KEY = "CyleBex.UserIDs.LastAdvertiserID";
    private const string ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY = "CyleBex.UserIDs.AdvertiserIDChangeDateHistory";
    private const int MAX_NUM_HISTORY = 10;



    // INSTANCE MEMBERS //////////////////////////////////////////////////////
    private CircularBuffer<string> m_change_history = null;
    private string m_last_advertiser_id = string.Empty;


    /// <summary>
    /// Reads are empty, not null, before initialize has built the buffer.
    /// </summary>
    public IEnumerable<string> ChangeHistory => m_change_history ?? Enumerable.Empty<string>();



    // SINGLETON INTERFACE ///////////////////////////////////////////////////
    public void initialize()
    {
        string save_data = PlayerPrefs.GetString(ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY);
        // RemoveEmptyEntries means a missing or empty pref gives an empty history instead of one
        // blank entry.
        string[] split_data = save_data.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        string[] subset_data;
        // Entries are stored oldest first, so the newest ten are kept. With 13 stored entries,
        // copying starts at index 3.
        if (split_data.Length > MAX_NUM_HISTORY) // We're an old user who previously had too many entries in the change log, chop to the most recent
        {
            subset_data = new string[MAX_NUM_HISTORY];
            Array.Copy(split_data, split_data.Length - MAX_NUM_HISTORY, subset_data, 0, MAX_NUM_HISTORY);
        }
        else
            subset_data = split_data;
        m_change_history = new CircularBuffer<string>(MAX_NUM_HISTORY, subset_data);

        // On first launch this is empty, so the first id obtained always differs from it and is
        // logged.
        m_last_advertiser_id = PlayerPrefs.GetString(LAST_ADVERTISER_ID_SAVE_KEY, string.Empty);


        // The listeners are attached after the saved state is loaded, so a change is always
        // compared against the stored last id.
        DeviceUtilities.OnAdvertiserIDObtained += this.on_advertiser_id_obtained_listener;

        // Does not trigger when new id is obtained on first launch, but we don't care since there was no previous id to change
        SessionManager.OnApplicationResumeEvent += this.on_application_resume_listener;
    }



    // INSTANCE METHODS //////////////////////////////////////////////////////
    private void on_advertiser_id_obtained_listener(string id)
    {
        this.handle_advertiser_id_change(id);
    }

    private void on_application_resume_listener(bool should_start_new_session)
    {
        // Before an id has been obtained, AdvertiserID is not read on resume.
        if (!DeviceUtilities.IsAdvertiserIDObtained)
            return;
        this.handle_advertiser_id_change(DeviceUtilities.AdvertiserID);
    }

    private void handle_advertiser_id_change(string id)
    {
        // Re-obtaining the same id on resume adds no history entry.
        if (id == m_last_advertiser_id)
            return; // Same id, no need to act

        m_last_advertiser_id = id;
        PlayerPrefs.SetString(LAST_ADVERTISER_ID_SAVE_KEY, m_last_advertiser_id);

        // The round-trip "o" format keeps the local time offset. Entries are joined with '|' for
        // saving, so an id containing '|' would be split apart when it is loaded again.
        string entry = DateTime.Now.ToString("o") + " : " + m_last_advertiser_id;
        // The buffer holds at most MAX_NUM_HISTORY entries; what happens when it is full depends
        // on CircularBuffer.Add.
        m_change_history.Add(entry);

        string[] history_to_save = m_change_history.ToArray();
        string save_data = string.Join("|", history_to_save);

        PlayerPrefs.SetString(ADVERTISER_ID_CHANGE_HISTORY_SAVE_KEY, save_data);
    }
}
