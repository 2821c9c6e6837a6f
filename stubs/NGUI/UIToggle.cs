// Stand-in for NGUI's UIToggle (not in the repo): a checkbox or radio button. It holds its state, shows it
// through activeSprite's alpha, turns the other toggles of its group off, flips on OnClick and runs the
// onChange delegates with UIToggle.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
    /// The enabled toggles.
    public static List<UIToggle> list = new List<UIToggle>();
    /// The toggle whose onChange is running.
    public static UIToggle current;

    /// Toggles with the same non-zero group act as radio buttons.
    public int group;
    /// The widget shown while the toggle is on.
    public UIWidget activeSprite;
    /// The state the toggle starts with.
    public bool startsActive;
    /// Whether a toggle of a group may be turned off by a click, leaving none on.
    public bool optionCanBeNone;
    public bool instantTween;
    /// Called when the state changes.
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool m_state;
    private bool m_initialized;

    /// The state; setting it to a new value runs onChange.
    public bool value
    {
        get { return m_initialized ? m_state : startsActive; }
        set { Set(value); }
    }
    public bool isChecked { get { return value; } set { this.value = value; } }

    /// The toggle of the group that is on, or null.
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in list) if (t != null && t.group == group && t.value) return t;
        return null;
    }

    private void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    private void OnDisable() { list.Remove(this); }
    private void Start()
    {
        if (m_initialized) return;
        m_initialized = true;
        m_state = startsActive;
        ShowState();
    }

    /// A click turns the toggle on, or off unless it is the last one of a group that needs one on.
    private void OnClick()
    {
        if (!enabled) return;
        if (m_state && group != 0 && !optionCanBeNone) return;
        value = !value;
    }

    private void Set(bool state)
    {
        if (!m_initialized) { m_initialized = true; m_state = startsActive; }
        if (m_state == state) return;
        if (state && group != 0)
            foreach (UIToggle other in list.ToArray())
                if (other != this && other != null && other.group == group && other.value) other.Set(false);
        m_state = state;
        ShowState();
        UIToggle previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }
    private void ShowState() { if (activeSprite != null) activeSprite.alpha = m_state ? 1f : 0f; }
}
