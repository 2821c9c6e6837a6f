/*
 * Mute toggle, checked when the master volume is about 0. Checking sets the volume to 0, and
 * unchecking sets it to 1, not to any earlier level.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class VolumeCheckbox : MonoBehaviour
{
    UIToggle m_volume_toggle;

    void Start()
    {
        m_volume_toggle = GetComponent<UIToggle>();

        m_volume_toggle.value = Mathf.Approximately(Sound.Instance.MasterVolume, 0.0f);

        EventDelegate.Add(m_volume_toggle.onChange, on_checkbox_changed_listener);
    }

    private void on_checkbox_changed_listener()
    {
        var current_value = UIToggle.current.value;

        Sound.Instance.MasterVolume = current_value ? 0.0f : 1.0f;
    }
}
