/*
 * Provides a debug-build frame-rate counter whose visibility, value and colour are EZData
 * properties that UI can bind to. Awake deactivates the object outside debug builds, and Start
 * hides the counter. While it is visible, Update averages per-frame rates over half-second
 * windows, publishes the rounded-up result and colours it red below 10, yellow below 30 and green
 * otherwise.
 */
using UnityEngine;
using EZData;

public class DebugSystem : MonoBehaviour
{
    #region Constants
    private const float    FPS_UPDATE_INTERVAL  = 0.5f;
    private const int      ALERT_LOW_FPS       = 10;
    private const int      WARNING_LOW_FPS     = 30;
    #endregion
    #region Class Variables
    private float              m_time_accumulator  = 0;
    private int                m_frames            = 0;
    private float              m_time_remaining    = FPS_UPDATE_INTERVAL;
    #endregion
    #region Properties
    private readonly Property<bool> _privateFPSCounterVisibleProperty = new Property<bool>();
    public Property<bool> FPSCounterVisibleProperty { get { return _privateFPSCounterVisibleProperty; } }
    public bool FPSCounterVisible { get { return FPSCounterVisibleProperty.GetValue();} set { FPSCounterVisibleProperty.SetValue(value);} }

    private readonly Property<int> _privateFPSCountProperty = new Property<int>();
    public Property<int> FPSCountProperty { get { return _privateFPSCountProperty; } }
    public int FPSCount { get { return FPSCountProperty.GetValue();} set { FPSCountProperty.SetValue(value); } }

    private readonly Property<Color> _privateFPSCounterColorProperty = new Property<Color>();
    public Property<Color> FPSCounterColorProperty { get { return _privateFPSCounterColorProperty; } }
    public Color FPSCounterColor { get { return FPSCounterColorProperty.GetValue();} set { FPSCounterColorProperty.SetValue(value);} }
    #endregion
    #region Unity Overrides
    private void Start()
    {
        m_time_remaining = FPS_UPDATE_INTERVAL;

        //turn off by default
        FPSCounterVisible = false;
    }

    private void Awake()
    {
        // Set the visibility of the FPS counter and Stat Drawer.
        bool isVisible = Debug.isDebugBuild;
        // An inactive object gets no Update calls, so release builds never measure anything.
        gameObject.SetActive(isVisible);
    }

    private void Update()
    {
        // While hidden, the timer and sums are left as they are, and the next window picks them up
        // when the counter is shown again.
        if (!FPSCounterVisible)
            return;

        // calculate FPS and update ui when timer elapses
        m_time_remaining -= Time.deltaTime;
        // Adds one instantaneous rate per frame, scaled by timeScale. At 60 fps with timeScale 1,
        // 30 frames add 60 each, so 1800 / 30 = 60; with timeScale 0.5 the same frames report 30.
        m_time_accumulator += Time.timeScale / Time.deltaTime;
        ++m_frames;

        if (m_time_remaining <= 0.0f)
        {
            // Rounding up means an average of 29.2 becomes 30, which falls in the green band.
            int fps = Mathf.CeilToInt(m_time_accumulator / m_frames);
            FPSCount = fps;

            if (fps < ALERT_LOW_FPS)
            {
                FPSCounterColor = Utility.COLOR_RED;
            }
            else if (fps < WARNING_LOW_FPS)
            {
                FPSCounterColor = Utility.COLOR_YELLOW;
            }
            else
            {
                FPSCounterColor = Utility.COLOR_GREEN;
            }

            //restart timer
            m_time_remaining   = FPS_UPDATE_INTERVAL;
            m_time_accumulator = 0;
            m_frames = 0;
        }
    }
    #endregion
}
