/*
 * Binds a UISlider to the master volume. The 11 steps make the slider snap to tenths from 0 to 1,
 * and each change is written to the volume immediately.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class VolumeSlider : MonoBehaviour
{
    private const int NUM_OF_VOLUME_LEVELS = 11;

    UISlider m_volume_slider;

    void Start()
    {
        m_volume_slider = GetComponent<UISlider>();

        m_volume_slider.numberOfSteps = NUM_OF_VOLUME_LEVELS;
        m_volume_slider.value = Sound.Instance.MasterVolume;

        EventDelegate.Add(m_volume_slider.onChange, on_volume_slider_changed_listener);
    }

    private void on_volume_slider_changed_listener()
    {
        Sound.Instance.MasterVolume = m_volume_slider.value;
    }
}
