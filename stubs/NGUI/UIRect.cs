// Stand-in for NGUI's UIRect (not in the repo): the base of widgets and panels; it caches the transform and
// carries an alpha that children multiply into their own (finalAlpha).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// The transform of this object (NGUI caches it).
    public Transform cachedTransform { get { return transform; } }
    public GameObject cachedGameObject { get { return gameObject; } }
    /// This rectangle's own alpha (0..1).
    public abstract float alpha { get; set; }
    /// The alpha of this rectangle multiplied by the alphas of the rectangles above it.
    public virtual float finalAlpha
    {
        get
        {
            float a = alpha;
            Transform t = transform != null ? transform.parent : null;
            UIRect parent = t != null ? t.gameObject.GetComponentInParent<UIRect>() : null;
            return parent != null ? a * parent.finalAlpha : a;
        }
    }
    /// The panel that draws this rectangle: the nearest UIPanel up the tree.
    public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }
    /// NGUI would rebuild the geometry; the stand-in draws nothing.
    public virtual void MarkAsChanged() { }
    public virtual void Invalidate(bool includeChildren) { }
    public virtual void ParentHasChanged() { }
}
