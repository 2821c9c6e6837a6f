// Stand-in for NGUI's UIWidgetContainer (not in the repo): the marker base of scripts that contain widgets
// (toggles, sliders, grids, tables).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
    /// The children that a grid or table lays out: the active ones, in their order under this object.
    protected List<Transform> GetChildList()
    {
        var children = new List<Transform>();
        foreach (Transform t in transform)
            if (t.gameObject.activeSelf) children.Add(t);
        return children;
    }
}
