// Stand-in for NGUI's UIProgressBar (not in the repo): a value in 0..1 (snapped to numberOfSteps when set),
// shown as the fill of the foreground widget, that runs onChange with UIProgressBar.current set when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    /// The bar whose onChange is running.
    public static UIProgressBar current;

    /// The widget that shows the value (a filled sprite takes it as fillAmount).
    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public FillDirection fillDirection = FillDirection.LeftToRight;
    /// More than 1 snaps the value to that many evenly spaced steps (11 gives 0, 0.1 ... 1).
    public int numberOfSteps;
    /// Called when the value changes.
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected float mValue = 1f;

    /// The value, kept within 0..1 and snapped to the steps.
    public float value
    {
        get { return Snap(mValue); }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (before == after) return;
            ForceUpdate();
            OnValueChanged(after);
        }
    }
    public float alpha
    {
        get { return foregroundWidget != null ? foregroundWidget.alpha : 1f; }
        set { if (foregroundWidget != null) foregroundWidget.alpha = value; if (backgroundWidget != null) backgroundWidget.alpha = value; }
    }

    private float Snap(float v)
    {
        if (numberOfSteps > 1) return Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
        return v;
    }
    /// Shows the value on the foreground widget.
    public virtual void ForceUpdate()
    {
        if (foregroundWidget is UIBasicSprite sprite && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = value;
    }
    /// Runs onChange for a new value; UISlider also raises its own event.
    protected virtual void OnValueChanged(float newValue)
    {
        UIProgressBar previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }
}
