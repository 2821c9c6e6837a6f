// Stand-in for NGUI's UIWidget (not in the repo): a rectangle of the UI with a colour, alpha, depth, size and
// pivot; it holds these values (nothing is drawn) and can size its BoxCollider to itself.
using UnityEngine;

public class UIWidget : UIRect
{
    /// The point of the rectangle that sits on the transform's position.
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    /// Which side follows the other when the size changes.
    public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    /// Whether the size keeps the aspect ratio, and which side leads.
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    /// Width divided by height, used when keepAspectRatio is not Free.
    public float aspectRatio = 1f;
    /// When true, ResizeCollider runs on every size change.
    public bool autoResizeBoxCollider;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    /// The pivot as a fraction of the size: (0,0) bottom left, (1,1) top right.
    public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }
    public int width
    {
        get { return mWidth; }
        set
        {
            mWidth = value < 0 ? 0 : value;
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }
    public int height
    {
        get { return mHeight; }
        set
        {
            mHeight = value < 0 ? 0 : value;
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
            if (autoResizeBoxCollider) ResizeCollider();
        }
    }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    public void SetDimensions(int w, int h) { mWidth = w; mHeight = h; if (autoResizeBoxCollider) ResizeCollider(); }
    /// The texture the widget draws with (none for a plain widget).
    public virtual Texture mainTexture { get { return null; } set { } }
    public virtual Material material { get { return null; } set { } }
    /// True while the widget is enabled, active and not fully transparent.
    public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy && finalAlpha > 0.001f; } }
    /// The local corners: bottom left, top left, top right, bottom right.
    public Vector3[] localCorners
    {
        get
        {
            Vector2 o = pivotOffset;
            float x0 = -o.x * mWidth, y0 = -o.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
        }
    }

    public static Vector2 GetPivotOffset(Pivot pv)
    {
        float x = (pv == Pivot.TopLeft || pv == Pivot.Left || pv == Pivot.BottomLeft) ? 0f : (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) ? 1f : 0.5f;
        float y = (pv == Pivot.BottomLeft || pv == Pivot.Bottom || pv == Pivot.BottomRight) ? 0f : (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) ? 1f : 0.5f;
        return new Vector2(x, y);
    }

    /// Rounds the position to whole pixels; sprites and textures also take their source's size.
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
    }

    /// Gives the BoxCollider on this object the widget's size and centre.
    public void ResizeCollider()
    {
        var box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector2 o = pivotOffset;
        box.center = new Vector3((0.5f - o.x) * mWidth, (0.5f - o.y) * mHeight, box.center.z);
        box.size = new Vector3(mWidth, mHeight, box.size.z);
    }
}
