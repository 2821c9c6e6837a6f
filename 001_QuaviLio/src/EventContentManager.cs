/*
 * Runs a time-limited event whose four dates, enabled flag and bundle type come from ABVariables
 * values. init loads saved data, reads those remote values, registers the named values, listens
 * for app resume and starts a one-second repeating timer that Update ticks. Each tick runs
 * check_for_phase_change, which moves CurrentPhase through Inactive, ManualDownload, Preview,
 * Active and Claim. The CurrentPhase setter publishes the new phase and runs update_phase.
 * hook_up_events subscribes the save, machine, download and load listeners, but only after the
 * dates are valid and in order and the player is unlocked. Subclasses supply content loading,
 * visibility, save/load and end-of-event handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses must implement content loading, save/load, visibility and tutorial checks. The named
/// values registered here are what this class exposes to the rest of the game.
/// </summary>
public abstract class EventContentManager : MonoBehaviour, INamedValueProvider
{
    #region Properties

    public abstract bool IsCurrentEventContentAvailable { get; }

    public DateTime PreviewStartDate { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public DateTime ClaimEndDate { get; set; }

    public AssetBundleType AssetBundle { get; set; }

    /// <summary>
    /// Setting true retries hook_up_events, so enabling at runtime can start the subscriptions.
    /// Setting false does not remove them. load_event_data_from_leanplum writes m_is_enabled
    /// directly and so skips this hook.
    /// </summary>
    public Boolean IsEnabled
    {
        get { return m_is_enabled; }
        set
        {
            m_is_enabled = value;
            if (value == true)
            {
                hook_up_events();
            }
        }
    }

    public Boolean IsPhaseActive { get { return CurrentPhase == EventContentPhase.Active; } }
    /// <summary>
    /// Assigning the current value does nothing, so update_phase runs only on a real transition.
    /// register_named_values must have run first, because the setter writes m_current_phase_value.
    /// </summary>
    public EventContentPhase CurrentPhase
    {
        get { return m_current_phase; }
        protected set
        {
            if (m_current_phase == value)
            {
                return;
            }

            m_current_phase = value;
            m_current_phase_value.set_value((Int32)value);
            update_phase();
        }
    }

    /// <summary>
    /// Each read asks AssetBundleManager whether the bundle is on disk and stores the answer in the
    /// named value. It returns false until register_named_values has run.
    /// </summary>
    public virtual Boolean IsCurrentAssetBundleDownloaded
    {
        get
        {
            if (m_event_content_downloaded == null)
            {
                return false;
            }

            m_event_content_downloaded.set_value(AssetBundleManager.is_available_on_disk(AssetBundle));
            return m_event_content_downloaded.get_value();
        }
    }

    /// <summary>
    /// Works like IsCurrentAssetBundleDownloaded, but refreshes the in-progress flag from
    /// AssetBundleManager on each read.
    /// </summary>
    public virtual Boolean IsCurrentAssetBundleDownloadInProgress
    {
        get
        {
            if (m_is_download_in_progress == null)
            {
                return false;
            }

            m_is_download_in_progress.set_value(AssetBundleManager.is_download_in_progress(AssetBundle));
            return m_is_download_in_progress.get_value();
        }
    }

    /// <summary>
    /// Reads the remote int, falling back to the serialized m_unlock_level, which defaults to 1.
    /// </summary>
    public Int32 UnlockLevel { get { return ABVariables.get_int(m_unlock_level_leanplum_id, m_unlock_level); } }

    public virtual Boolean IsUnlocked { get { return IsEnabled && StateScript.IsNewPlayer == false && MonoBehaviourSingleton<Progression>.Instance.CurrentLevel >= UnlockLevel; } }

    /// <summary>
    /// Both date bounds are inclusive. With StartDate at 12:00 and EndDate at 18:00, an unlocked
    /// player gets AssetBundle from 12:00 through 18:00 and Invalid outside that window.
    /// </summary>
    public AssetBundleType ActiveAssetBundle
    {
        get
        {
            if (IsUnlocked && GCDateTime.Now >= StartDate && GCDateTime.Now <= EndDate)
            {
                return AssetBundle;
            }

            return AssetBundleType.Invalid;
        }
    }

    public Boolean IsFakeDownloadErrorEnabled { get { return m_fake_download_failure; } }
    #endregion

    #region Variables

    // Defaults
    [SerializeField] protected Int32 m_unlock_level = 1;

    // Datatypes
    [SerializeField] protected String m_unique_event_name;
    [SerializeField] protected String m_event_user_attribute_key;
    [SerializeField] protected ResourceID m_manual_download_dialog_resource_id;

    [SerializeField] protected String m_unlock_level_leanplum_id;
    [SerializeField] protected String m_event_content_enabled_leanplum_id;
    [SerializeField] protected String m_event_content_bundle_type_leanplum_id;
    [SerializeField] protected String m_event_preview_start_date_leanplum_id;
    [SerializeField] protected String m_event_start_date_leanplum_id;
    [SerializeField] protected String m_event_end_date_leanplum_id;
    [SerializeField] protected String m_event_claim_end_date_leanplum_id;

    // Internal Data
    private EventContentPhase m_current_phase;
    protected Boolean m_is_enabled;
    /// <summary>
    /// Changed only by toggle_fake_download_failure and read through IsFakeDownloadErrorEnabled.
    /// </summary>
    protected Boolean m_fake_download_failure;
    /// <summary>
    /// Once true, hook_up_events returns at once, so the listeners are not added twice.
    /// </summary>
    protected Boolean m_hooked_up_events;
    /// <summary>
    /// Captured in init after load and before the remote values can replace AssetBundle, so it
    /// holds the bundle type from saved data.
    /// </summary>
    protected AssetBundleType m_old_asset_bundle = AssetBundleType.Invalid;

    // Timer
    private Timer m_phase_timer;

    // Dialogs
    protected GameObject m_preview_dialog;
    protected GameObject m_manual_download_dialog;

    // NamedValues
    protected NamedValueInt m_current_phase_value;
    protected NamedValueString m_phase_time_remaining;
    protected NamedValueInt m_event_content_active_asset_bundle;

    protected NamedValueBool m_event_content_downloaded;
    protected NamedValueBool m_show_manual_download_button;
    protected NamedValueBool m_is_download_in_progress;
    protected NamedValueInt m_download_progress;
    protected NamedValueString m_download_fail_reason;
    protected NamedValueString m_download_fail_description;
    protected NamedValueBool m_download_has_failed;

    // User Attribute String
    private String m_current_event_user_attribute = String.Empty;
    #endregion

    /// <summary>
    /// The phases are cast to Int32 for the CurrentPhase named value and for get_event_data, so
    /// their order gives the published numbers: Inactive 0 through ManualDownload 4.
    /// </summary>
    public enum EventContentPhase
    {
        Inactive,
        Preview,
        Active,
        Claim,
        ManualDownload
    }

    #region Methods
    //--------------------------------------
    // General Methods
    //--------------------------------------

    public virtual void init()
    {
        StopwatchHelper.Start(String.Empty);

        load();
        m_old_asset_bundle = AssetBundle;

        load_event_data_from_leanplum();

        // Register Data
        register_named_values();

        m_event_content_active_asset_bundle.set_value((Int32)ActiveAssetBundle);

        SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
        hook_up_events();

        // Nothing fires until Update calls m_phase_timer.update, so phase checks run about once a
        // second only while this component receives Update calls.
        m_phase_timer = new Timer(null, null);
        m_phase_timer.init_repeating_timer(1.0f, on_phase_timer_update_listener);
        StopwatchHelper.Stop(String.Empty);
    }

    public void load_event_data_from_leanplum()
    {
        // Enabled and the bundle type are taken only on these platforms, and only when the remote
        // index is a defined AssetBundleType value. If the value is missing, the default of -1 is
        // used, and the current values are kept unless -1 is itself defined.
        if (Platforms.IsVanilla || Platforms.IsJackpot)
        {
            Int32 asset_bundle_index = ABVariables.get_int(m_event_content_bundle_type_leanplum_id, -1);
            if (Enum.IsDefined(typeof(AssetBundleType), asset_bundle_index))
            {
                m_is_enabled = ABVariables.get_bool(m_event_content_enabled_leanplum_id);
                AssetBundle = (AssetBundleType)ABVariables.get_int(m_event_content_bundle_type_leanplum_id, -1);
            }
        }

        String preview_start_date_string = ABVariables.get_string(m_event_preview_start_date_leanplum_id, null);
        DateTime preview_start_date;
        // A missing (null) or unparsable string makes TryParse fail and leaves DateTime.MinValue.
        // hook_up_events treats that as an event with no schedule.
        if (DateTime.TryParse(preview_start_date_string, out preview_start_date) == false)
        {
        }

        String start_date_string = ABVariables.get_string(m_event_start_date_leanplum_id, null);
        DateTime start_date;
        if (DateTime.TryParse(start_date_string, out start_date) == false)
        {
        }

        String end_date_string = ABVariables.get_string(m_event_end_date_leanplum_id, null);
        DateTime end_date;
        if (DateTime.TryParse(end_date_string, out end_date) == false)
        {
        }

        String claim_end_date_string = ABVariables.get_string(m_event_claim_end_date_leanplum_id, null);
        DateTime claim_end_date;
        if (DateTime.TryParse(claim_end_date_string, out claim_end_date) == false)
        {
        }

        // All four dates are always assigned here, replacing whatever load set, even when parsing
        // failed.
        PreviewStartDate = preview_start_date;
        StartDate = start_date;
        EndDate = end_date;
        ClaimEndDate = claim_end_date;
    }

    /// <summary>
    /// Returns the phase number. For Preview, Active and Claim it also returns the milliseconds
    /// until the phase ends and the milliseconds since it began. For example, in Active with
    /// EndDate two hours away, the second entry is 7,200,000. Inactive and ManualDownload return
    /// only the phase.
    /// </summary>
    public List<object> get_event_data()
    {
        List<object> event_data = new List<object>();
        event_data.Add((Int32)CurrentPhase);

        DateTime time_now = GCDateTime.Now;
        switch (CurrentPhase)
        {
            case EventContentPhase.Preview:
                event_data.Add((Int32)(StartDate - time_now).TotalMilliseconds);
                event_data.Add((Int32)(time_now - PreviewStartDate).TotalMilliseconds);
                break;
            case EventContentPhase.Active:
                event_data.Add((Int32)(EndDate - time_now).TotalMilliseconds);
                event_data.Add((Int32)(time_now - StartDate).TotalMilliseconds);
                break;
            case EventContentPhase.Claim:
                event_data.Add((Int32)(ClaimEndDate - time_now).TotalMilliseconds);
                event_data.Add((Int32)(time_now - EndDate).TotalMilliseconds);
                break;
        }

        return event_data;
    }

    //--------------------------------------
    // Methods
    //--------------------------------------

    protected virtual void on_machine_loaded_listener(Machine machine, String load_type)
    {
        try_show_event_started_ftue(machine.MachineNameEnum);
    }

    public virtual void update_active_asset_bundle()
    {
        m_event_content_active_asset_bundle.set_value((Int32)ActiveAssetBundle);
    }
    #endregion

    #region External Event Listeners
    /// <summary>
    /// A new session refreshes the active bundle, since time may have crossed a date boundary. If
    /// the bundle is now on disk, the download UI flags are cleared and content is loaded for a
    /// running event that doesn't have it yet.
    /// </summary>
    protected void on_application_resume_listener(Boolean is_new_session)
    {
        if (is_new_session == true)
        {
            update_active_asset_bundle();
        }

        if (IsCurrentAssetBundleDownloaded == true)
        {
            m_show_manual_download_button.set_value(false);
            m_is_download_in_progress.set_value(false);

            if (CurrentPhase != EventContentPhase.Inactive && IsCurrentEventContentAvailable == false)
            {
                get_event_content(AssetBundle);
                update_event_visibility();
            }
        }

        // Retried on every resume because the unlock state or time may now meet the conditions in
        // hook_up_events.
        hook_up_events();
    }

    protected virtual void on_phase_timer_update_listener()
    {
        // Phase checks wait while the download system isn't ready, unless the bundle is already on
        // disk.
        if (DownloadManager.Instance.IsSystemReady == false && IsCurrentAssetBundleDownloaded == false)
        {
            return;
        }

        check_for_phase_change();
    }

    // Stuff that goes here is the stuff that can get delayed 
    protected virtual void hook_up_events()
    {
        // Requires not yet hooked, an unlocked player and all four dates parsed. For example, a
        // missing ClaimEndDate keeps everything unsubscribed.
        if (m_hooked_up_events == true || IsUnlocked == false || PreviewStartDate == DateTime.MinValue ||
            StartDate == DateTime.MinValue || EndDate == DateTime.MinValue || ClaimEndDate == DateTime.MinValue)
        {
            return;
        }

        // The dates must be strictly increasing: PreviewStartDate < StartDate < EndDate <
        // ClaimEndDate. Equal dates also abort.
        if (PreviewStartDate >= StartDate) { return; }
        if (StartDate >= EndDate) { return; }
        if (EndDate >= ClaimEndDate) { return; }

        // The flag is set before the subscriptions, so any later call returns early at the first
        // check.
        m_hooked_up_events = true;

        add_current_asset_bundle_to_auto_download();

        Main.on_before_save_event += on_before_save_listener;
        MachineProxy.on_post_machine_set_event += on_machine_loaded_listener;

        DownloadManager.on_bundle_download_failed_event += on_bundle_download_failed_listener;
        DownloadManager.on_bundle_download_succeeded_event += on_bundle_download_succeeded_listener;

        DownloadManager.on_bundle_load_failed_event += on_bundle_load_failed_listener;
        DownloadManager.on_bundle_load_succeeded_event += on_bundle_load_succeeded_listener;
    }

    protected void on_before_save_listener()
    {
        save();
    }
    #endregion

    #region Methods
    /// <summary>
    /// An outdated copy is deleted first so the new version can be fetched. The bundle is queued
    /// only from one day before PreviewStartDate until ClaimEndDate, and only when it isn't on
    /// disk. With preview at noon on day 10, queuing becomes possible from noon on day 9.
    /// </summary>
    protected virtual void add_current_asset_bundle_to_auto_download()
    {
        if (AssetBundleManager.has_new_version(AssetBundle))
        {
            AssetBundleManager.delete_asset_bundle(AssetBundle);
        }

        DateTime current_time = GCDateTime.Now;
        if (PreviewStartDate.AddDays(-1) <= current_time && current_time < ClaimEndDate && IsCurrentAssetBundleDownloaded == false)
        {
            AssetBundleManager.add_bundle_to_auto_download_list(AssetBundle);
        }
    }

    /// <summary>
    /// The phase blocks are separate ifs, not else-ifs, so one tick can advance several steps. For
    /// example, ManualDownload can become Preview and then Active in the same call if the bundle
    /// has arrived and StartDate has passed. Each assignment runs update_phase at once.
    /// </summary>
    protected virtual void check_for_phase_change()
    {
        // A player who isn't unlocked is forced back to Inactive on every tick.
        if (IsUnlocked == false)
        {
            CurrentPhase = EventContentPhase.Inactive;
            return;
        }

        DateTime time_now = GCDateTime.Now;
        if (CurrentPhase == EventContentPhase.Inactive)
        {
            // Between PreviewStartDate and EndDate the phase becomes Preview if the bundle is on
            // disk, or ManualDownload if it isn't and no download is running. While a download
            // runs it stays Inactive until a later tick.
            if (PreviewStartDate <= time_now && time_now < EndDate)
            {
                if (IsCurrentAssetBundleDownloaded == true)
                {
                    CurrentPhase = EventContentPhase.Preview;
                }
                else if (IsCurrentAssetBundleDownloadInProgress == false)
                {
                    CurrentPhase = EventContentPhase.ManualDownload;
                }
            }
            else if (EndDate <= time_now && time_now < ClaimEndDate)
            {
                CurrentPhase = EventContentPhase.Claim;
            }
        }

        if (CurrentPhase == EventContentPhase.ManualDownload)
        {
            if (IsCurrentAssetBundleDownloaded == true)
            {
                CurrentPhase = EventContentPhase.Preview;
            }
            else if (IsCurrentAssetBundleDownloadInProgress == true)
            {
                // Publishes progress as a whole percent: 0.374 rounds to 37.
                m_download_progress.set_value(Mathf.RoundToInt(AssetBundleManager.get_download_progress(AssetBundle) * 100f));
            }
            else
            {
                show_event_content_manual_download();
            }
        }

        if (CurrentPhase == EventContentPhase.Preview)
        {
            m_phase_time_remaining.set_value(DateTimeUtilities.get_formatted_time_remaining(time_now, StartDate, true));

            // Moves on as soon as ActiveAssetBundle is valid, which means StartDate has been
            // reached.
            if (ActiveAssetBundle != AssetBundleType.Invalid)
            {
                CurrentPhase = EventContentPhase.Active;
            }
        }

        if (CurrentPhase == EventContentPhase.Active)
        {
            m_phase_time_remaining.set_value(DateTimeUtilities.get_formatted_time_remaining(time_now, EndDate, true));

            // This compare is strict, so at exactly EndDate the phase stays Active, matching the
            // inclusive bound in ActiveAssetBundle.
            if (time_now > EndDate)
            {
                CurrentPhase = EventContentPhase.Claim;
            }
        }

        if (CurrentPhase == EventContentPhase.Claim)
        {
            m_phase_time_remaining.set_value(DateTimeUtilities.get_formatted_time_remaining(time_now, ClaimEndDate, true));

            // After ClaimEndDate the event returns to Inactive, which runs process_event_over
            // through update_phase.
            if (time_now > ClaimEndDate)
            {
                CurrentPhase = EventContentPhase.Inactive;
            }
        }

        // The attribute is the bundle name while content is available and the event isn't
        // Inactive, and the text Inactive otherwise. It is sent to ABTestManager only when it
        // changes, as a dictionary with this single key.
        String next_user_attribute = IsCurrentEventContentAvailable && CurrentPhase != EventContentPhase.Inactive ?
                AssetBundle.ToString() : EventContentPhase.Inactive.ToString();
        if (m_current_event_user_attribute != next_user_attribute)
        {
            m_current_event_user_attribute = next_user_attribute;
            Singleton<ABTestManager>.Instance.user_attributes = new Dictionary<String, object> { { m_event_user_attribute_key, m_current_event_user_attribute } };
        }
    }

    /// <summary>
    /// Every phase except Inactive requests the bundle content, ManualDownload included. Claim
    /// shows the event-over tutorial instead of refreshing visibility and the active bundle.
    /// </summary>
    protected virtual void update_phase()
    {
        if (CurrentPhase == EventContentPhase.Inactive)
        {
            process_event_over();
        }
        else
        {
            get_event_content(AssetBundle);
        }

        if (CurrentPhase == EventContentPhase.Active)
        {
            process_event_started();
        }

        if (CurrentPhase == EventContentPhase.Claim)
        {
            try_show_event_over_ftue(MachineProxy.CurrentMachine.MachineNameEnum);
        }
        else
        {
            update_event_visibility();
            update_active_asset_bundle();


        }
    }

    protected virtual void process_event_started()
    {
        // Closes the preview dialog if a subclass has stored one.
        if (m_preview_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_preview_dialog);
        }

        // Retried here so a late start still gets its listeners and auto-download.
        hook_up_events();
        try_show_event_started_ftue(MachineProxy.CurrentMachine.MachineNameEnum);
    }

    protected abstract void process_event_over();

    protected void show_event_content_manual_download()
    {
        // Calls hook_up_events so the listeners and auto-download are in place while the manual
        // download is offered. The button flag is written only when it is still false.
        hook_up_events();

        if (m_show_manual_download_button.get_value() == false)
        {
            m_show_manual_download_button.set_value(true);
        }
    }
    #endregion

    #region Asset Bundle Download Event Listeners
    protected void on_bundle_download_failed_listener(String bundle_id, DownloadManager.ErrorStatus error_status)
    {
        // Download events arrive for every bundle, so any id that doesn't match this event's
        // bundle is ignored.
        if (AssetBundleManager.do_asset_bundle_type_and_id_match(bundle_id, AssetBundle) == false)
        {
            return;
        }

        StartCoroutine(show_failed_download(error_status));
    }

    protected void on_bundle_download_succeeded_listener(String bundle_id)
    {
        if (AssetBundleManager.do_asset_bundle_type_and_id_match(bundle_id, AssetBundle) == false)
        {
            return;
        }

        // A finished download only updates progress. The button and in-progress flags are cleared
        // when the bundle loads.
        m_download_progress.set_value(Mathf.RoundToInt(AssetBundleManager.get_download_progress(AssetBundle) * 100f));
    }
    #endregion

    #region Failed Popup
    /// <summary>
    /// Sets the reason and a description chosen by error status. After waiting to the end of the
    /// frame, it sets the failed flag and opens the manual download dialog. The dialog reference is
    /// stored so a later successful load can close it.
    /// </summary>
    protected IEnumerator show_failed_download(DownloadManager.ErrorStatus error_status)
    {
        m_download_fail_reason.set_value(error_status.ToString());

        switch (error_status)
        {
            case DownloadManager.ErrorStatus.DISK_ERROR:
                m_download_fail_description.set_value("Unable to write to disk");
                break;
            case DownloadManager.ErrorStatus.LOW_SPACE:
                m_download_fail_description.set_value("Your device storage is full, free up more space.");
                break;
            case DownloadManager.ErrorStatus.ROLE_CHANGE:
                m_download_fail_description.set_value("Make sure your app is fully updated");
                break;
            default:
                m_download_fail_description.set_value("Be sure to have a strong internet connection when downloading");
                break;
        }

        yield return new WaitForEndOfFrame();

        m_download_has_failed.set_value(true);
        m_manual_download_dialog = MonoBehaviourSingleton<DialogManager>.Instance.open_from_id(m_manual_download_dialog_resource_id, null);
    }
    #endregion

    #region Asset Bundle Load Event Listener
    protected void on_bundle_load_failed_listener(String bundle_id)
    {
        if (AssetBundleManager.do_asset_bundle_type_and_id_match(bundle_id, AssetBundle) == false)
        {
            return;
        }

        // A load failure is reported as DEFAULT_ERROR, and the bundle is removed from disk.
        StartCoroutine(show_failed_download(DownloadManager.ErrorStatus.DEFAULT_ERROR));
        AssetBundleManager.delete_asset_bundle(AssetBundle);
    }

    protected virtual void on_bundle_load_succeeded_listener(String bundle_id, AssetBundle bundle)
    {
        if (AssetBundleManager.do_asset_bundle_type_and_id_match(bundle_id, AssetBundle) == false)
        {
            return;
        }

        // Clears the manual-download UI and closes the failure dialog if one was opened.
        m_show_manual_download_button.set_value(false);
        m_is_download_in_progress.set_value(false);

        if (m_manual_download_dialog != null)
        {
            MonoBehaviourSingleton<DialogManager>.Instance.close(m_manual_download_dialog);
        }

        // Loads content only if the event is running and the content isn't already available.
        if (IsCurrentEventContentAvailable == false && CurrentPhase != EventContentPhase.Inactive)
        {
            get_event_content(AssetBundle);
            update_event_visibility();
        }
    }

    protected abstract void get_event_content(AssetBundleType asset_bundle_type);
    #endregion

    #region Save/Load
    public abstract void load();
    protected abstract void save();
    #endregion

    #region Visible UI Elements
    protected abstract void update_event_visibility();
    #endregion

    #region FTUE
    public abstract Boolean should_show_event_over_tutorial(MachineNames machine);
    public abstract Boolean should_show_event_tutorial(MachineNames machine);
    #endregion

    #region Named Values
    /// <summary>
    /// Each key is prefixed with m_unique_event_name, so an event named Winter gets
    /// Winter.CurrentPhase, Winter.ActiveTheme and so on. These fields stay null until this runs,
    /// and the named-value fields are written without null checks in several places.
    /// </summary>
    public virtual void register_named_values()
    {
        m_current_phase_value = NamedValueRegistry.Root.set_int(String.Format("{0}.CurrentPhase", m_unique_event_name), 0);
        m_event_content_active_asset_bundle = NamedValueRegistry.Root.set_int(String.Format("{0}.ActiveTheme", m_unique_event_name), 0);
        m_phase_time_remaining = NamedValueRegistry.Root.set_string(String.Format("{0}.TimeRemaining", m_unique_event_name), String.Empty);

        m_event_content_downloaded = NamedValueRegistry.Root.set_bool(String.Format("{0}.IsDownloaded", m_unique_event_name), false);
        m_is_download_in_progress = NamedValueRegistry.Root.set_bool(String.Format("{0}.IsDownloadInProgress", m_unique_event_name), false);
        m_download_progress = NamedValueRegistry.Root.set_int(String.Format("{0}.DownloadProgress", m_unique_event_name), 0);
        m_show_manual_download_button = NamedValueRegistry.Root.set_bool(String.Format("{0}.ShowManualDownload", m_unique_event_name), false);

        m_download_fail_reason = NamedValueRegistry.Root.set_string(String.Format("{0}.DownloadFailReason", m_unique_event_name), DownloadManager.ErrorStatus.DEFAULT_ERROR.ToString());
        m_download_fail_description = NamedValueRegistry.Root.set_string(String.Format("{0}.DownloadFailDescription", m_unique_event_name), "Unknown Error");
        m_download_has_failed = NamedValueRegistry.Root.set_bool(String.Format("{0}.DownloadHasFailed", m_unique_event_name), false);
    }

    public virtual void try_show_event_started_ftue(MachineNames machine_name)
    {
    }

    public virtual void try_show_event_over_ftue(MachineNames machine_name)
    {
    }
    #endregion

    #region Unity Methods
    private void Update()
    {
        // Before init the timer is null, so Update does nothing.
        if (m_phase_timer != null)
        {
            m_phase_timer.update();
        }
    }
    #endregion

    #region Debugging
    // Call this method to set the phase 
    // and the other phases XX minutes before/after based on whatever phase you're currently in
    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_set_current_phase_timer_to_remaining_minutes(Single minutes_remaining)
    {
        // Calls exist only in builds defining DEBUG or UNITY_EDITOR. From Inactive with 5 minutes,
        // preview starts in 5, start in 65, end in 125 and claim end in 185 minutes. In the later
        // phases only the dates still ahead are moved.
        if (CurrentPhase == EventContentPhase.Inactive)
        {
            PreviewStartDate = GCDateTime.Now.AddMinutes(minutes_remaining);
            StartDate = GCDateTime.Now.AddMinutes(minutes_remaining + 60);
            EndDate = GCDateTime.Now.AddMinutes(minutes_remaining + 120);
            ClaimEndDate = GCDateTime.Now.AddMinutes(minutes_remaining + 180);
        }
        else if (CurrentPhase == EventContentPhase.Preview)
        {
            StartDate = GCDateTime.Now.AddMinutes(minutes_remaining);
            EndDate = GCDateTime.Now.AddMinutes(minutes_remaining + 60);
            ClaimEndDate = GCDateTime.Now.AddMinutes(minutes_remaining + 120);
        }
        else if (CurrentPhase == EventContentPhase.Active)
        {
            EndDate = GCDateTime.Now.AddMinutes(minutes_remaining);
            ClaimEndDate = GCDateTime.Now.AddMinutes(minutes_remaining + 180);
        }
        else if (CurrentPhase == EventContentPhase.Claim)
        {
            ClaimEndDate = GCDateTime.Now.AddMinutes(minutes_remaining);
        }

        // Republishes the active bundle right away; the phase itself changes on the next timer
        // tick.
        update_active_asset_bundle();
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void toggle_fake_download_failure()
    {
        // Flips the flag that IsFakeDownloadErrorEnabled reports; nothing else in this class reads
        // it.
        m_fake_download_failure = !m_fake_download_failure;
    }
    #endregion
}
