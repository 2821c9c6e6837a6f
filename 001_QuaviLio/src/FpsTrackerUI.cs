/*
 * Mirrors the readings of the FpsTracker singleton into three named values in the root
 * NamedValueRegistry: the latest frame count, a colour for the current performance level, and a
 * visibility flag. Start registers the values before it subscribes to the tracker events, so both
 * listeners find their fields already set. Outside debug builds the object deactivates itself. The
 * visibility flag starts false and is read and written through IsFPSCounterVisible.
 */
using UnityEngine;

public class FpsTrackerUI : MonoBehaviourSingleton<FpsTrackerUI>, INamedValueProvider
{
    private NamedValue<ComparableColor> m_counter_color;
    private NamedValueBool m_visible;
    private NamedValueInt m_count;

    private ComparableColor m_comparable_color_green;
    private ComparableColor m_comparable_color_yellow;
    private ComparableColor m_comparable_color_red;

    public bool IsFPSCounterVisible
    {
        // Both accessors tolerate a call before Start has registered the value: the getter reports
        // false and the setter does nothing.
        get { return m_visible != null && m_visible.get_value(); }
        set { if (m_visible != null) m_visible.set_value(value); }
    }

    public void register_named_values()
    {
        m_counter_color = NamedValueRegistry.Root.set_named_value<ComparableColor>("FPSCounterColor");
        m_visible = NamedValueRegistry.Root.set_bool("FPSCounterVisible", false);
        m_count = NamedValueRegistry.Root.set_int("FPSCount", 0);
    }

    private void Awake()
    {
        Instance = this;
        // Wrapped once here, so each level change reuses the same three instances.
        m_comparable_color_green    = new ComparableColor(Utility.COLOR_GREEN);
        m_comparable_color_yellow   = new ComparableColor(Utility.COLOR_YELLOW);
        m_comparable_color_red      = new ComparableColor(Utility.COLOR_RED);
    }

    private void Start()
    {
        // Deactivating does not end this method, so in a non-debug build the values are still
        // registered and the listeners still subscribed.
        gameObject.SetActive(Debug.isDebugBuild);
        register_named_values();
        m_visible.set_value(false);

        MonoBehaviourSingleton<FpsTracker>.Instance.on_fps_update_event         += on_fps_update_listener;
        MonoBehaviourSingleton<FpsTracker>.Instance.on_fps_level_update_event   += on_fps_state_update_listener;
    }

    private void on_fps_update_listener(int fps)
    {
        m_count.set_value(fps);
    }

    private void on_fps_state_update_listener(FpsTracker.FpsLevel fps_state)
    {
        // A level other than High, Medium or Low leaves the colour as it was.
        switch (fps_state)
        {
        case FpsTracker.FpsLevel.High:
            m_counter_color.set_value(m_comparable_color_green);
            break;
        case FpsTracker.FpsLevel.Medium:
            m_counter_color.set_value(m_comparable_color_yellow);
            break;
        case FpsTracker.FpsLevel.Low:
            m_counter_color.set_value(m_comparable_color_red);
            break;
        }
    }
}
