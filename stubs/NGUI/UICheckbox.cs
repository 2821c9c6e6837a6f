// Stand-in for UICheckbox, the checkbox of the older NGUI (not in the repo): it holds isChecked, shows it
// through checkSprite's alpha, flips on OnClick and calls onStateChange with the new state.
using System;
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
    /// The checkbox whose onStateChange is running.
    public static UICheckbox current;

    /// The widget shown while checked.
    public UIWidget checkSprite;
    public bool startsChecked = true;
    /// Checkboxes under the same object act as radio buttons.
    public Transform radioButtonRoot;
    public bool optionCanBeNone;
    /// Called with the new state when it changes.
    public Action<bool> onStateChange;

    private bool m_checked;
    private bool m_initialized;

    public bool isChecked
    {
        get { return m_initialized ? m_checked : startsChecked; }
        set { Set(value); }
    }

    private void Start()
    {
        if (m_initialized) return;
        m_initialized = true;
        m_checked = startsChecked;
        if (checkSprite != null) checkSprite.alpha = m_checked ? 1f : 0f;
    }

    private void OnClick()
    {
        if (!enabled) return;
        if (m_checked && radioButtonRoot != null && !optionCanBeNone) return;
        isChecked = !isChecked;
    }

    private void Set(bool state)
    {
        if (!m_initialized) { m_initialized = true; m_checked = startsChecked; }
        if (m_checked == state) return;
        if (state && radioButtonRoot != null)
            foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (other != this && other.isChecked) other.Set(false);
        m_checked = state;
        if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
        UICheckbox previous = current;
        current = this;
        try { onStateChange?.Invoke(state); }
        finally { current = previous; }
    }
}
