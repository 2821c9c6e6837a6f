// Stand-in for NGUI's UIButton (not in the repo): a button whose click runs the delegates of its onClick list (set
// on the prefab, e.g. a script's method by name), with UIButton.current set while they run.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    /// The button whose onClick is running.
    public static UIButton current;

    /// What a click runs.
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// Whether the button takes clicks.
    public bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
