// Stand-in for NGUI's UIAnchor (not in the repo): keeps an object at a side of the screen or of a container;
// the stand-in holds the side and offsets (no layout is done).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    /// The camera whose screen the object is anchored to.
    public Camera uiCamera;
    /// The object anchored to instead of the screen.
    public GameObject container;
    public Side side = Side.Center;
    /// Whether the anchor is applied once (then the script disables itself).
    public bool runOnlyOnce = true;
    /// Offset as a fraction of the screen or container size.
    public Vector2 relativeOffset = Vector2.zero;
    /// Offset in pixels.
    public Vector2 pixelOffset = Vector2.zero;
}
