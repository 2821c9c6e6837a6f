/*
 * Measures frame rate from real time. Each Update counts a frame. Once more than m_update_interval
 * seconds have passed, the count becomes a rate, that rate is folded into a running mean, and the
 * mean sets the lowest value seen. Awake sets the first interval start.
 */
using System;
using UnityEngine;

/**
* Helper script to incrementally count the FPS of our app
*/
public class FPSCounter : MonoBehaviour
{
    /// <summary>
    /// LowestFPS stays at Single.MaxValue until this many samples have been averaged.
    /// </summary>
    const int MIN_SAMPLE_COUNT_FOR_LOWEST = 10;

    private int m_count = 0;
    private int m_frames = 0;
    private float m_last_interval;
    private float m_fps;

    private float m_current_avg_fps = 0;
    public float FPS { get { return m_fps; } }
    public float AverageFPS { get { return m_current_avg_fps; } }

    private float m_update_interval = 0.2f;
    private float m_lowest_fps = Single.MaxValue;

    public float LowestFPS {  get { return m_lowest_fps; } }
    private void Update()
    {
        m_frames++;

        float timeNow = Time.realtimeSinceStartup;
        if ( timeNow > m_last_interval + m_update_interval )
        {
            // E.g. 12 frames over 0.2 s gives 60.
            m_fps =  m_frames / (timeNow - m_last_interval );
            m_last_interval = timeNow;
            m_frames = 0;

            // Incremental mean: with the average at 60 after one sample and a new reading of 40,
            // the count becomes 2 and the average becomes 60 + (40 - 60) / 2 = 50.
            m_current_avg_fps = m_current_avg_fps + ( m_fps - m_current_avg_fps ) / ( ++m_count );

            if (m_count >= MIN_SAMPLE_COUNT_FOR_LOWEST && m_current_avg_fps < m_lowest_fps)
            {
                m_lowest_fps = m_current_avg_fps;
            }
        }
    }

    private void Awake()
    {
        m_last_interval = Time.realtimeSinceStartup;
    }
}
