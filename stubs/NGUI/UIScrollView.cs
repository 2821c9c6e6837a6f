// Stand-in for NGUI's UIScrollView (not in the repo): a panel whose content the player drags. The stand-in
// holds the settings and the drag amount; ResetPosition puts the content back where it started.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits;
    public bool smoothDragStart = true;
    public bool iOSDragEmulation = true;
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
    public Action onDragStarted;
    public Action onDragFinished;
    public Action onMomentumMove;
    public Action onStoppedMoving;
    /// The speed the content still moves with after a drag.
    public Vector3 currentMomentum = Vector3.zero;

    private Vector2 m_drag_amount = Vector2.zero;
    private bool m_start_recorded;
    private Vector3 m_start_position;
    private Vector2 m_start_clip_offset;

    /// The panel of the scroll view.
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    /// True while the content is being dragged.
    public bool isDragging { get; private set; }
    /// The drag position last set, 0..1 on each axis.
    public Vector2 dragAmount { get { return m_drag_amount; } }
    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

    private void Awake() { RecordStart(); }
    private void RecordStart()
    {
        if (m_start_recorded) return;
        m_start_recorded = true;
        m_start_position = transform.localPosition;
        UIPanel p = panel;
        m_start_clip_offset = p != null ? p.clipOffset : Vector2.zero;
    }

    /// Sets where the content is dragged to (0..1 on each axis).
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        RecordStart();
        m_drag_amount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
        if (updateScrollbars) UpdateScrollbars(false);
    }
    /// Puts the content back where it started and stops it moving.
    public void ResetPosition()
    {
        RecordStart();
        currentMomentum = Vector3.zero;
        transform.localPosition = m_start_position;
        UIPanel p = panel;
        if (p != null) p.clipOffset = m_start_clip_offset;
        SetDragAmount(0f, 0f, false);
    }
    /// Moves the content by the offset (the panel's clip region follows so the view stays in place).
    public void MoveRelative(Vector3 relative)
    {
        RecordStart();
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset = p.clipOffset - new Vector2(relative.x, relative.y);
    }
    public void MoveAbsolute(Vector3 absolute) { MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero)); }
    /// Shows the drag amount on the scroll bars.
    public void UpdateScrollbars() { UpdateScrollbars(true); }
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (horizontalScrollBar != null) horizontalScrollBar.value = m_drag_amount.x;
        if (verticalScrollBar != null) verticalScrollBar.value = m_drag_amount.y;
    }
    public void UpdatePosition() { }
    public void InvalidateBounds() { }
    public bool RestrictWithinBounds(bool instant) { return false; }
    public void DisableSpring() { }
}
