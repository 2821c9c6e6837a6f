// Stand-in for NGUI's UISlider (not in the repo): a progress bar the player can drag; besides onChange it
// keeps the older NGUI names sliderValue and onValueChange (called with the new value).
using System;

public class UISlider : UIProgressBar
{
    /// Called with the new value when it changes (older NGUI event).
    public event Action<float> onValueChange;

    /// The older NGUI name of value.
    public float sliderValue { get { return value; } set { this.value = value; } }

    protected override void OnValueChanged(float newValue)
    {
        base.OnValueChanged(newValue);
        onValueChange?.Invoke(newValue);
    }
}
