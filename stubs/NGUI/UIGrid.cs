// Stand-in for NGUI's UIGrid (not in the repo): lays its (active) children out in cells of cellWidth by
// cellHeight, in rows (Horizontal) or columns (Vertical) of at most maxPerLine, on Start and whenever
// repositionNow is set; then calls onReposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    /// The point of the whole block of cells that sits on this object.
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// Cells per row (Horizontal) or column (Vertical); 0 puts all in one line.
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    /// Inactive children get no cell.
    public bool hideInactive = true;
    public bool keepWithinPanel;
    /// The order used with Sorting.Custom.
    public Comparison<Transform> onCustomSort;
    /// Called after each Reposition.
    public Action onReposition;
    /// Set to lay the children out on the next Update.
    public bool repositionNow;

    private void Start() { Reposition(); }
    private void Update() { if (repositionNow) Reposition(); }

    /// The children that get a cell, in layout order.
    public List<Transform> GetChildList()
    {
        var children = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        if (sorting == Sorting.Alphabetic) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) children.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) children.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) children.Sort(onCustomSort);
        return children;
    }

    /// Puts each child in its cell now: the first at (0,0), the next one cellWidth to the right (or
    /// cellHeight down), a new line after maxPerLine cells.
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> children = GetChildList();
        int columns = 0, rows = 0;
        var cells = new List<(int x, int y)>();
        for (int i = 0; i < children.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int pos = maxPerLine > 0 ? i % maxPerLine : i;
            int x = arrangement == Arrangement.Vertical ? line : pos;
            int y = arrangement == Arrangement.Vertical ? pos : line;
            cells.Add((x, y));
            columns = Math.Max(columns, x + 1);
            rows = Math.Max(rows, y + 1);
        }
        Vector2 po = UIWidget.GetPivotOffset(pivot);
        float dx = -po.x * (columns - 1) * cellWidth;
        float dy = (1f - po.y) * (rows - 1) * cellHeight;
        for (int i = 0; i < children.Count; i++)
        {
            Transform t = children[i];
            t.localPosition = new Vector3(cells[i].x * cellWidth + dx, -cells[i].y * cellHeight + dy, t.localPosition.z);
        }
        onReposition?.Invoke();
    }
}
