// Stand-in for NGUI's UIGrid (not in the repo): lays its (active) children out in cells of cellWidth by
// cellHeight, in rows (Horizontal) or columns (Vertical) of at most maxPerLine, on Start and whenever
// repositionNow is set; then calls onReposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public Arrangement arrangement = Arrangement.Horizontal;
    /// The point of the whole block of cells that sits on this object.
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    /// Cells per row (Horizontal) or column (Vertical); 0 puts all in one line.
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly;
    public bool keepWithinPanel;
    /// Called after each Reposition.
    public Action onReposition;
    /// Set to lay the children out on the next Update.
    public bool repositionNow;

    private void Start() { Reposition(); }
    private void Update() { if (repositionNow) Reposition(); }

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
