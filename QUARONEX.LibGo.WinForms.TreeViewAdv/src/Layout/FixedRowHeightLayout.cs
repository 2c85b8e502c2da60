using System;
using System.Drawing;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv.Layout
{
    /// <summary>
    /// All rows one height. Row bounds and points are in row coordinates: row 0 at y 0, below the
    /// column header and before vertical scrolling.
    /// </summary>
    internal class FixedRowHeightLayout : IRowLayout
    {
        private readonly TreeViewAdv tree;

        public FixedRowHeightLayout(TreeViewAdv tree, int rowHeight)
        {
            this.tree = tree;
            PreferredRowHeight = rowHeight;
        }

        public int PreferredRowHeight { get; set; }

        public int PageRowCount => Math.Max(0, tree.RowAreaHeight / Math.Max(1, PreferredRowHeight));

        public int CurrentPageSize => Math.Max(0, Math.Min(PageRowCount, tree.RowCount - tree.FirstVisibleRow));

        public Rectangle GetRowBounds(int rowNo)
        {
            return new Rectangle(0, rowNo * PreferredRowHeight, tree.ContentWidth, PreferredRowHeight);
        }

        public int GetRowAt(Point point)
        {
            return point.Y < 0 ? -1 : point.Y / Math.Max(1, PreferredRowHeight);
        }

        public int GetFirstRow(int lastPageRow)
        {
            return Math.Max(0, lastPageRow - PageRowCount + 1);
        }

        public void ClearCache()
        {
        }
    }
}
