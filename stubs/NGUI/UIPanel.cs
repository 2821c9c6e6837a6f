// Stand-in for NGUI's UIPanel and UIDrawCall.Clipping (not in the repo): the container that draws the widgets
// below it; it holds its alpha, depth and clipping values (nothing is drawn or clipped).
using System.Collections.Generic;
using UnityEngine;

public class UIDrawCall
{
    /// How a panel clips its widgets.
    public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}

public class UIPanel : UIRect
{
    /// The enabled panels, in the order they were enabled.
    public static List<UIPanel> list = new List<UIPanel>();

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    /// The clip rectangle: x, y are its centre, z, w its width and height.
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;
    public int sortingOrder;
    public bool widgetsAreStatic;
    public bool cullWhileDragging = true;
    /// How many times Refresh was asked for (the stand-in rebuilds nothing).
    public int refreshCount { get; private set; }

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    /// The clip region moved by the clip offset.
    public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    public float width { get { return mClipRange.z; } }
    public float height { get { return mClipRange.w; } }

    private void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    private void OnDisable() { list.Remove(this); }

    /// Asks the panel to rebuild its draw calls.
    public void Refresh() { refreshCount++; }
    public void RebuildAllDrawCalls() { Refresh(); }
    public void SetDirty() { }
    /// True when a world point lies inside the clip region (always true without clipping).
    public bool IsVisible(Vector3 worldPos)
    {
        if (!hasClipping) return true;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        Vector4 r = finalClipRegion;
        return Mathf.Abs(p.x - r.x) <= r.z * 0.5f && Mathf.Abs(p.y - r.y) <= r.w * 0.5f;
    }
    /// The nearest panel at or above the transform.
    public static UIPanel Find(Transform trans)
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            UIPanel p = t.GetComponent<UIPanel>();
            if (p != null) return p;
        }
        return null;
    }
}
