// Stand-in for NGUI's UITable (not in the repo): lays its (active) children out in a table whose columns and
// rows are as wide and high as their largest child (measured from the children's widgets), plus padding;
// on Start and whenever repositionNow is set; then calls onReposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }
    /// Children per row; 0 puts all of them in one row.
    public int columns;
    public Direction direction = Direction.Down;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// Space around each cell.
    public Vector2 padding = Vector2.zero;
    public bool keepWithinPanel;
    /// Called after each Reposition.
    public Action onReposition;
    /// Set to lay the children out on the next Update.
    public bool repositionNow;

    private void Start() { Reposition(); }
    private void Update() { if (repositionNow) Reposition(); }

    /// The rectangle (min and max corner, relative to the child) that the child's widgets cover.
    private static void Measure(Transform child, out Vector2 min, out Vector2 max)
    {
        min = new Vector2(float.MaxValue, float.MaxValue);
        max = new Vector2(float.MinValue, float.MinValue);
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector3 offset = w.transform.position - child.position;
            foreach (Vector3 c in w.localCorners)
            {
                float x = offset.x + c.x, y = offset.y + c.y;
                if (x < min.x) min.x = x;
                if (y < min.y) min.y = y;
                if (x > max.x) max.x = x;
                if (y > max.y) max.y = y;
            }
        }
        if (min.x > max.x) { min = Vector2.zero; max = Vector2.zero; }
    }

    /// Puts each child in its cell now.
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> children = GetChildList();
        int n = children.Count;
        int cols = columns > 0 ? columns : Math.Max(n, 1);
        int rows = (n + cols - 1) / cols;
        var mins = new Vector2[n];
        var maxs = new Vector2[n];
        var widths = new float[cols];
        var heights = new float[Math.Max(rows, 1)];
        for (int i = 0; i < n; i++)
        {
            Measure(children[i], out mins[i], out maxs[i]);
            widths[i % cols] = Math.Max(widths[i % cols], maxs[i].x - mins[i].x);
            heights[i / cols] = Math.Max(heights[i / cols], maxs[i].y - mins[i].y);
        }
        for (int i = 0; i < n; i++)
        {
            int col = i % cols, row = i / cols;
            float x = padding.x;
            for (int c = 0; c < col; c++) x += widths[c] + 2f * padding.x;
            float y = padding.y;
            for (int r = 0; r < row; r++) y += heights[r] + 2f * padding.y;
            Transform t = children[i];
            float px = x - mins[i].x;
            float py = direction == Direction.Down ? -y - maxs[i].y : y - mins[i].y;
            t.localPosition = new Vector3(px, py, t.localPosition.z);
        }
        onReposition?.Invoke();
    }
}
