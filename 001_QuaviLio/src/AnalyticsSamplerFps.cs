using System;
using UnityEngine;

/*==============================================================================
Name            : AnalyticsSamplerFPS
Description     : This is a very bare-bones use of the AnalyticsSampler system that
                  utilizes FpsTracker to store an output file of periodic FPS samples
                  as well as a total-session's average to a locally stored csv file.
Inputs          : N/A 
Outputs         : N/A 
Usage           : - Initializing the AnalyticsSamplerFps after an engine has been instantiated
                    in either a mode or minigame.
References      : N/A
==============================================================================*/


public class AnalyticsSamplerFps : AnalyticsSampler 
{
    const string KEY_FPS = "FPS";
    const string KEY_MIN_FPS = "MinFPS";
    const string KEY_AVG_FPS = "AvgFPS";
    const string KEY_MAX_FPS = "MaxFPS";
    const string KEY_TIMESTAMP = "Timestamp";

    int m_session_num_fps_samples = 0;
    int m_session_fps_accumulator = 0;
    /// <summary>
    /// Starting at Int32.MaxValue and Int32.MinValue lets the first sample's min and max replace
    /// them outright.
    /// </summary>
    int m_session_min_fps = Int32.MaxValue;
    int m_session_max_fps = Int32.MinValue;

    /// <summary>
    /// Defaults to Unity's real time since startup; initialize can swap in another clock.
    /// </summary>
    Func<float> m_timestamp_delegate = () => {
        return Time.realtimeSinceStartup;
    };

    public void initialize(string csv_filename = "FpsSamples.csv", Func<float> timestamp_delgate = null)
    {
        // no point in instantiating it in a release build. 
        if( !Debug.isDebugBuild )
            return;

        // The timing bracket covers only the listener registration below, with an empty label.
        StopwatchHelper.Start(string.Empty);

        Filename = csv_filename;

        if (timestamp_delgate != null)
            m_timestamp_delegate = timestamp_delgate;

        // Listeners are added only in debug builds, so in release builds no rows and no summary
        // are ever written.
        MonoBehaviourSingleton<FpsTracker>.Instance.on_fps_sample_event += on_fps_sample_listener;
        SessionManager.OnApplicationQuitEvent += on_quit_listener;

        StopwatchHelper.Stop(string.Empty);
    }

    void on_fps_sample_listener(int current_fps, int min_fps, int avg_fps, int max_fps)
    {
        m_session_num_fps_samples++;
        // The session average is a mean of the per-sample averages, e.g. samples of 30 and 60 give
        // 45, whatever each sample's frame count.
        m_session_fps_accumulator += avg_fps;
        m_session_min_fps = Mathf.Min(min_fps, m_session_min_fps);
        m_session_max_fps = Mathf.Max(max_fps, m_session_max_fps);

        create_new_sample();
        set_field(KEY_TIMESTAMP, m_timestamp_delegate());
        set_field(KEY_FPS, current_fps);
        set_field(KEY_MIN_FPS, min_fps);
        set_field(KEY_AVG_FPS, avg_fps);
        set_field(KEY_MAX_FPS, max_fps);
        output_csv();
    }

    void on_quit_listener()
    {
        // With no samples there is nothing to summarise and the division below would be by zero.
        if (m_session_num_fps_samples <= 0)
            return;
        
        // write one last sample containing the session summary
        create_new_sample();
        float session_avg = (float)m_session_fps_accumulator / (float)m_session_num_fps_samples;
        // The timestamp column holds text here so the summary row stands apart from the numeric
        // sample rows.
        set_field(KEY_TIMESTAMP, "Total Session"); 
        set_field(KEY_MIN_FPS, m_session_min_fps);
        // The FPS column is left unset in this row; e.g. 91 / 2 = 45.5 rounds to 46.
        set_field(KEY_AVG_FPS, Mathf.RoundToInt(session_avg));
        set_field(KEY_MAX_FPS, m_session_max_fps);
        output_csv();
    }

}
