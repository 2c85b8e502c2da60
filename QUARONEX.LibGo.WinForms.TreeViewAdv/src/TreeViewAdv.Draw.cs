/*
 * Lays out and paints the tree. The scroll bars are sized from the row count and the content
 * width. GetRowLayout splits each row into node-control rectangles, and that same layout serves
 * painting, hit testing, editor placement and control bounds. Scroll changes go through Repaint,
 * which sets repaintOnly while invalidating so OnInvalidated leaves the rows alone; any other
 * invalidation marks the rows dirty for EnsureRows to rebuild. OnPaint draws the visible rows
 * clipped below the header, then the drop mark, then the column headers and the corner between
 * both bars.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Input;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public partial class TreeViewAdv
    {
        private VScrollBar vScrollBar;
        private HScrollBar hScrollBar;
        /// <summary>
        /// Guards UpdateScrollBars against re-entry while bar bounds, values and visibility are
        /// being changed.
        /// </summary>
        private bool updatingScrollBars;
        /// <summary>
        /// viewWidth and viewHeight are the client size less any visible scroll bar, and
        /// UpdateScrollBars sets them. contentWidth is the measured width of the rows before it is
        /// compared with the view.
        /// </summary>
        private int viewWidth;
        private int viewHeight;
        private int contentWidth;

        /// <summary>
        /// Set while only repainting, so that the rows are not laid out anew (scrolling, focus).
        /// </summary>
        private bool repaintOnly;

        private void InitializeScrollBars()
        {
            // The vertical bar's value is a row index, not pixels, so SmallChange 1 makes one
            // arrow click scroll one row.
            vScrollBar = new VScrollBar { Visible = false, TabStop = false, SmallChange = 1, Cursor = Cursors.Default };
            hScrollBar = new HScrollBar { Visible = false, TabStop = false, Cursor = Cursors.Default };
            // Scrolling only moves the view, so Repaint keeps the row list from being rebuilt.
            vScrollBar.ValueChanged += (sender, e) => Repaint();
            hScrollBar.ValueChanged += (sender, e) =>
            {
                // A horizontal scroll moves the row controls away from under an open editor, so
                // the editor is closed first and its text is kept.
                EndEdit(true);
                Repaint();
            };
            Controls.Add(vScrollBar);
            Controls.Add(hScrollBar);
        }

        private void Repaint()
        {
            // Invalidate raises OnInvalidated synchronously, so resetting the flag right after the
            // call is enough. The finally keeps an exception from leaving every later invalidation
            // treated as repaint-only.
            repaintOnly = true;
            try
            {
                Invalidate();
            }
            finally
            {
                repaintOnly = false;
            }
        }

        #region Geometry
        /// <summary>
        /// The height is one line of the font plus 6 DPI-scaled pixels. It is zero without columns,
        /// so every header offset drops out.
        /// </summary>
        internal int ColumnHeaderHeight => UseColumns ? Font.Height + ScaleByDpi(6) : 0;

        /// <summary>
        /// Clamped so a view shorter than the header gives 0 rather than a negative height.
        /// </summary>
        internal int RowAreaHeight => Math.Max(0, viewHeight - ColumnHeaderHeight);

        /// <summary>
        /// Width of the rows: all visible columns, or the widest shown row, and at least the view.
        /// </summary>
        internal int ContentWidth => Math.Max(viewWidth, contentWidth);

        /// <summary>
        /// The vertical bar's value is the index of the top row. A hidden bar means all rows fit,
        /// so the top row is 0.
        /// </summary>
        internal int FirstVisibleRow
        {
            get => vScrollBar.Visible ? vScrollBar.Value : 0;
            set
            {
                EnsureRows();
                // The largest top row still leaves a full page on screen; for example, 50 rows
                // with a page of 20 clamps to 0..30. EnsureRows runs first so rows.Count is
                // current.
                value = Math.Clamp(value, 0, Math.Max(0, rows.Count - Math.Max(1, rowLayout.PageRowCount)));
                // Maximum is raised first because a scroll bar rejects a value above its maximum.
                if (vScrollBar.Maximum < value)
                    vScrollBar.Maximum = value;
                vScrollBar.Value = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int VerticalScrollPosition
        {
            get => FirstVisibleRow;
            set => FirstVisibleRow = value;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int HorizontalScrollPosition
        {
            get => hScrollBar.Visible ? hScrollBar.Value : 0;
            set
            {
                EnsureRows();
                // Clamped to the pixels by which the content exceeds the view; for example,
                // content 800 and view 500 gives 0..300.
                value = Math.Clamp(value, 0, Math.Max(0, contentWidth - viewWidth));
                if (hScrollBar.Maximum < value)
                    hScrollBar.Maximum = value;
                hScrollBar.Value = value;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            UpdateView();
            base.OnSizeChanged(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            UpdateView();
            base.OnFontChanged(e);
        }

        /// <summary>
        /// Decides which bars to show and sets their ranges. The vertical bar is tested first
        /// against the full height, and its width is then taken from the view. The content is then
        /// measured against that narrower view. A horizontal bar takes height, which can make the
        /// vertical bar necessary after all, so a second check covers that case.
        /// </summary>
        private void UpdateScrollBars()
        {
            if (updatingScrollBars)
                return;
            updatingScrollBars = true;
            try
            {
                var client = ClientSize;
                int rowHeight = rowLayout.PreferredRowHeight, header = ColumnHeaderHeight;
                int barWidth = SystemInformation.VerticalScrollBarWidth, barHeight = SystemInformation.HorizontalScrollBarHeight;

                viewWidth = client.Width;
                viewHeight = client.Height;
                // For example, 30 rows of 20 pixels need 600, while a 500-pixel client with a
                // 24-pixel header leaves 476, so the vertical bar shows.
                bool vertical = rows.Count * rowHeight > client.Height - header;
                if (vertical)
                    viewWidth -= barWidth;
                // Measured after viewWidth has lost the vertical bar, so the horizontal test
                // compares against the width actually left.
                contentWidth = MeasureContentWidth();
                bool horizontal = contentWidth > viewWidth;
                if (horizontal)
                {
                    viewHeight -= barHeight;
                    // If the rows no longer fit in the height the horizontal bar left, the
                    // vertical bar is added now and narrows the view.
                    if (!vertical && rows.Count * rowHeight > viewHeight - header)
                    {
                        vertical = true;
                        viewWidth -= barWidth;
                    }
                }

                // Counts the whole rows that fit below the header, at least 1; for example, a
                // 476-pixel row area with 20-pixel rows gives 23.
                int page = Math.Max(1, (viewHeight - header) / Math.Max(1, rowHeight));
                // Both bars are placed even when hidden. The vertical bar ends at the top of the
                // horizontal one, leaving the corner that OnPaint fills.
                vScrollBar.Bounds = new Rectangle(client.Width - barWidth, 0, barWidth, Math.Max(0, viewHeight));
                hScrollBar.Bounds = new Rectangle(0, client.Height - barHeight, Math.Max(0, viewWidth), barHeight);
                if (vertical)
                {
                    // Maximum is the last row index and LargeChange is the page, so the user can
                    // reach at most rows.Count - page, the same limit the clamp enforces. A hidden
                    // bar's value is reset to 0.
                    vScrollBar.Maximum = Math.Max(0, rows.Count - 1);
                    vScrollBar.LargeChange = page;
                    vScrollBar.Value = Math.Clamp(vScrollBar.Value, 0, Math.Max(0, rows.Count - page));
                }
                else
                    vScrollBar.Value = 0;

                if (horizontal)
                {
                    // The same scheme in pixels: Maximum contentWidth - 1 with LargeChange
                    // viewWidth lets the user reach contentWidth - viewWidth, the last offset that
                    // still fills the view.
                    hScrollBar.Maximum = Math.Max(0, contentWidth - 1);
                    hScrollBar.LargeChange = Math.Max(1, viewWidth);
                    // An arrow click scrolls one indent level sideways.
                    hScrollBar.SmallChange = Indent;
                    hScrollBar.Value = Math.Clamp(hScrollBar.Value, 0, Math.Max(0, contentWidth - viewWidth));
                }
                else
                    hScrollBar.Value = 0;

                // Visibility is set last, after the ranges and values are in place.
                vScrollBar.Visible = vertical;
                hScrollBar.Visible = horizontal;
            }
            finally
            {
                updatingScrollBars = false;
            }
        }

        /// <summary>
        /// Without columns only the rows of the current page are measured, so the horizontal range
        /// follows what is shown.
        /// </summary>
        private int MeasureContentWidth()
        {
            // With visible columns, the content width is exactly their summed widths, whatever the
            // rows hold.
            if (UseColumns && Columns.Any(c => c.IsVisible))
                return Columns.Where(c => c.IsVisible).Sum(c => c.Width);

            // Measures the page from the top row plus one row below it; for example, top row 10
            // with a page of 20 measures rows 10 through 30.
            int width = 0, first = vScrollBar.Value, page = Math.Max(1, RowAreaHeight / Math.Max(1, rowLayout.PreferredRowHeight));
            if (rows.Count == 0)
                return 0;
            using (var graphics = CreateMeasureGraphics())
            {
                var context = CreateDrawContext(graphics);
                // Math.Min keeps the start inside the list when the stored top row lies past the
                // end.
                for (int row = Math.Min(first, rows.Count - 1); row < Math.Min(rows.Count, first + page + 1); row++)
                {
                    // The very wide row rectangle lets controls take their measured width without
                    // being cut to the row. Half of int.MaxValue leaves room to add x without
                    // overflow.
                    foreach (var info in GetRowLayout(rows[row], new Rectangle(0, 0, int.MaxValue / 2, rowLayout.PreferredRowHeight), context))
                        width = Math.Max(width, info.Bounds.Right);
                }
            }
            // Adds 2 scaled pixels of slack after the rightmost control.
            return width + ScaleByDpi(2);
        }

        private Graphics CreateMeasureGraphics()
        {
            // Before the control has a window, a screen graphics from
            // Graphics.FromHwnd(IntPtr.Zero) still allows text measurement. Callers dispose the
            // result.
            return IsHandleCreated ? CreateGraphics() : Graphics.FromHwnd(IntPtr.Zero);
        }

        private DrawContext CreateDrawContext(Graphics graphics)
        {
            // Callers fill in Bounds and the selection and focus flags per row or per control.
            return new DrawContext
            {
                Graphics = graphics,
                Font = Font,
                Enabled = Enabled,
                CurrentEditorOwner = editorOwner,
            };
        }

        /// <summary>
        /// Client rectangle of a row, scrolled.
        /// </summary>
        internal Rectangle GetRowRectangle(int row)
        {
            var bounds = rowLayout.GetRowBounds(row);
            // Layout bounds are in content coordinates. Shifting by the horizontal offset, and by
            // the header height minus the scrolled rows, gives client coordinates. For example,
            // with 20-pixel rows, top row 10 and a 24-pixel header, a row at y 240 ends at 240 +
            // 24 - 200 = 64.
            bounds.Offset(-HorizontalScrollPosition, ColumnHeaderHeight - FirstVisibleRow * rowLayout.PreferredRowHeight);
            return bounds;
        }

        /// <summary>
        /// Pairs a node control with its rectangle in one row. A default value has a null Control,
        /// which callers read as "not found".
        /// </summary>
        internal readonly struct NodeControlInfo(NodeControl control, Rectangle bounds)
        {
            public NodeControl Control { get; } = control;
            public Rectangle Bounds { get; } = bounds;
        }

        /// <summary>
        /// The controls of one row from left to right: in the first column the indent and the
        /// expand box, then each visible node control after its LeftMargin. Within a column a text
        /// control takes the rest of the column; without columns it takes its text's width.
        /// </summary>
        internal IEnumerable<NodeControlInfo> GetRowLayout(TreeNodeAdv node, Rectangle rowRect, DrawContext context)
        {
            // Without visible columns, the whole row is one span with a null column, so every
            // control lands in it.
            var columns = UseColumns ? Columns.Where(c => c.IsVisible).ToList() : new List<TreeColumn>();
            var spans = columns.Count == 0
                ? new List<(TreeColumn column, int x, int width)> { (null, rowRect.X, rowRect.Width) }
                : new List<(TreeColumn column, int x, int width)>();
            int left = rowRect.X;
            foreach (var column in columns)
            {
                spans.Add((column, left, column.Width));
                left += column.Width;
            }

            for (int i = 0; i < spans.Count; i++)
            {
                // x walks right through the span as controls are placed. right is the span's end,
                // which no control may pass.
                var (column, x, width) = spans[i];
                int right = x + width;
                if (i == 0)
                {
                    // Only the first span is indented. Level 1 starts at the span's edge; for
                    // example, Level 3 with Indent 19 starts 38 pixels in.
                    x += (node.Level - 1) * Indent;
                    if (ShowPlusMinus)
                    {
                        // The expand box takes one indent, narrowed to what is left of the span so
                        // it never reaches past the first column.
                        yield return new NodeControlInfo(plusMinus, new Rectangle(x, rowRect.Y, Math.Max(0, Math.Min(Indent, right - x)), rowRect.Height));
                        x += Indent;
                    }
                }

                foreach (var control in NodeControls)
                {
                    // A control whose ParentColumn is hidden or not in Columns is skipped below. A
                    // control with no ParentColumn goes into the first visible column.
                    var controlColumn = control.ParentColumn != null && columns.Contains(control.ParentColumn) ? control.ParentColumn : null;
                    if (columns.Count > 0 && (control.ParentColumn != null && controlColumn == null || (controlColumn ?? columns[0]) != column))
                        continue;
                    if (!control.IsVisible(node))
                        continue;

                    x += control.LeftMargin;
                    var measureContext = context;
                    measureContext.Bounds = new Rectangle(x, rowRect.Y, 0, rowRect.Height);
                    var size = control.MeasureSize(node, measureContext);
                    // In a column, a text control fills the rest of the column. Other controls,
                    // and text without columns, take their measured width. Every width is clamped
                    // to the space left: a span ending at 60 with x at 20 leaves 40.
                    int controlWidth = column != null && control is BaseTextControl ? right - x : size.Width;
                    controlWidth = Math.Max(0, Math.Min(controlWidth, right - x));
                    yield return new NodeControlInfo(control, new Rectangle(x, rowRect.Y, controlWidth, rowRect.Height));
                    x += controlWidth;
                }
            }
        }

        internal Rectangle GetControlBounds(TreeNodeAdv node, NodeControl control)
        {
            // A node that is not among the shown rows has Row below 0 and gets no bounds.
            int row = node.Row;
            if (row < 0)
                return Rectangle.Empty;
            using (var graphics = CreateMeasureGraphics())
            {
                // Lays out just that one row and takes the first entry for the control. A default
                // entry means the control was hidden or skipped in that row.
                var info = GetRowLayout(node, GetRowRectangle(row), CreateDrawContext(graphics)).FirstOrDefault(i => i.Control == control);
                return info.Control == null ? Rectangle.Empty : info.Bounds;
            }
        }

        internal TreeNodeAdv GetNodeAt(Point point)
        {
            EnsureRows();
            int header = ColumnHeaderHeight;
            // Points over the header, the scroll bars or the corner between them give no node.
            if (point.Y < header || point.Y >= viewHeight || point.X < 0 || point.X >= viewWidth)
                return null;
            // The header height is removed from Y before the point goes to the row layout, and the
            // top row is added to the row index it returns.
            return GetRowNode(FirstVisibleRow + rowLayout.GetRowAt(new Point(point.X, point.Y - header)));
        }

        /// <summary>
        /// The column under a header point, and whether the point is on its right edge.
        /// </summary>
        internal (TreeColumn column, bool atEdge) GetColumnAt(Point point)
        {
            // A right edge counts within 3 scaled pixels on either side, and it is tested before
            // the body, so a press just inside a column's end starts a resize. For example, with
            // widths 100 and 80 and no scroll, X 103 hits the first column's edge and X 104 hits
            // the second column.
            int x = -HorizontalScrollPosition, edge = ScaleByDpi(3);
            foreach (var column in Columns.Where(c => c.IsVisible))
            {
                int right = x + column.Width;
                if (Math.Abs(point.X - right) <= edge)
                    return (column, true);
                if (point.X >= x && point.X < right)
                    return (column, false);
                x = right;
            }
            return (null, false);
        }

        /// <summary>
        /// Index in Columns before which a column dropped at x goes.
        /// </summary>
        internal int GetColumnInsertIndex(int x)
        {
            // A drop left of a visible column's middle goes before it. Hidden columns are skipped
            // but keep their place in the index.
            int left = -HorizontalScrollPosition;
            for (int i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                if (!column.IsVisible)
                    continue;
                // For example, with widths 100 and 80: x 40 gives 0, x 120 gives 1 and x 150 gives
                // 2, the end.
                if (x < left + column.Width / 2)
                    return i;
                left += column.Width;
            }
            return Columns.Count;
        }
        #endregion

        #region Painting
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            // Any invalidation not raised through Repaint marks the rows for rebuilding by the
            // next EnsureRows.
            if (!repaintOnly)
                rowsDirty = true;
            base.OnInvalidated(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Rebuilds the rows here if they were invalidated, so painting works on current rows.
            EnsureRows();
            var graphics = e.Graphics;
            int header = ColumnHeaderHeight;
            var rowArea = new Rectangle(0, header, viewWidth, RowAreaHeight);
            var context = CreateDrawContext(graphics);

            // Clipping to the row area keeps rows and the drop mark out of the header and off the
            // scroll bars.
            graphics.SetClip(rowArea);
            for (int row = FirstVisibleRow; row < rows.Count; row++)
            {
                var rowRect = GetRowRectangle(row);
                if (rowRect.Y >= rowArea.Bottom)
                    break;
                // Rows outside the damaged strip are not drawn, though the loop still walks down
                // to the bottom of the view.
                if (rowRect.Bottom >= e.ClipRectangle.Top && rowRect.Top <= e.ClipRectangle.Bottom)
                    DrawRow(rows[row], rowRect, context);
            }
            DrawDragFeedback(graphics);
            graphics.ResetClip();

            // The headers are drawn after the clip is reset, over the top strip.
            if (UseColumns)
                DrawColumnHeaders(graphics, header);
            // With both bars visible, the square between them belongs to neither, so it is filled
            // with the control color.
            if (vScrollBar.Visible && hScrollBar.Visible)
                graphics.FillRectangle(SystemBrushes.Control, vScrollBar.Left, hScrollBar.Top, vScrollBar.Width, hScrollBar.Height);
            base.OnPaint(e);
        }

        private void DrawRow(TreeNodeAdv node, Rectangle rowRect, DrawContext context)
        {
            var graphics = context.Graphics;
            bool selected = node.IsSelected, focused = Focused;
            var visibleRow = new Rectangle(0, rowRect.Y, viewWidth, rowRect.Height);
            // Full-row selection fills the whole visible width, and uses the highlight color only
            // while the tree has focus.
            if (selected && FullRowSelect)
                graphics.FillRectangle(focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, visibleRow);

            // Controls read DrawSelection to pick their selection look: none, full row, or active
            // or inactive according to focus.
            context.DrawSelection = !selected ? DrawSelectionMode.None
                : FullRowSelect ? DrawSelectionMode.FullRowSelect
                : focused ? DrawSelectionMode.Active : DrawSelectionMode.Inactive;
            // Only the current node draws focus, and only while the tree is focused.
            context.DrawFocus = focused && node == currentNode;

            if (ShowLines && ShowPlusMinus)
                DrawLines(graphics, node, rowRect);

            var focusBounds = Rectangle.Empty;
            foreach (var info in GetRowLayout(node, rowRect, context))
            {
                context.Bounds = info.Bounds;
                info.Control.Draw(node, context);
                // The focus frame covers the union of the text controls' rectangles. With full-row
                // select, or with no text control, it frames the visible row instead.
                if (info.Control is BaseTextControl)
                    focusBounds = focusBounds.IsEmpty ? info.Bounds : Rectangle.Union(focusBounds, info.Bounds);
            }

            if (context.DrawFocus)
                ControlPaint.DrawFocusRectangle(graphics, FullRowSelect || focusBounds.IsEmpty ? visibleRow : focusBounds);
        }

        /// <summary>
        /// Dotted lines from each node to its parent's line, and on through the rows of parents
        /// that have a later sibling.
        /// </summary>
        private void DrawLines(Graphics graphics, TreeNodeAdv node, Rectangle rowRect)
        {
            // half puts each level's line at the middle of its indent cell, where the expand box
            // sits.
            int treeLeft = rowRect.X, half = Indent / 2, middleY = rowRect.Y + rowRect.Height / 2;
            using (var pen = new Pen(LineColor) { DashStyle = DashStyle.Dot })
            {
                int x = treeLeft + (node.Level - 1) * Indent + half;
                // The first top-level node starts its line at mid-row, so nothing runs above it. A
                // node without a next sibling stops at mid-row, ending its branch.
                bool topmost = node.Parent == Root && node.Index == 0;
                graphics.DrawLine(pen, x, topmost ? middleY : rowRect.Y, x, node.NextNode != null ? rowRect.Bottom : middleY);
                graphics.DrawLine(pen, x, middleY, x + half, middleY);

                // An ancestor with a later sibling has that sibling in a lower row, so the
                // ancestor's line passes through this row.
                for (var parent = node.Parent; parent != null && parent != Root; parent = parent.Parent)
                {
                    if (parent.NextNode != null)
                    {
                        int parentX = treeLeft + (parent.Level - 1) * Indent + half;
                        graphics.DrawLine(pen, parentX, rowRect.Y, parentX, rowRect.Bottom);
                    }
                }
            }
        }

        private void DrawColumnHeaders(Graphics graphics, int header)
        {
            int x = -HorizontalScrollPosition;
            // The strip is filled across the view width first, so the space right of the last
            // column is not left blank.
            graphics.FillRectangle(SystemBrushes.Control, 0, 0, viewWidth, header);
            foreach (var column in Columns.Where(c => c.IsVisible))
            {
                var bounds = new Rectangle(x, 0, column.Width, header);
                // Draws a separator on each column's last pixel, inset 2 pixels from the top and 3
                // from the bottom.
                graphics.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Y + 2, bounds.Right - 1, bounds.Bottom - 3);

                // Room for the sort glyph is taken from the text only when the column is sorted.
                int glyph = column.SortOrder == SortOrder.None ? 0 : ScaleByDpi(10);
                // 4 scaled pixels of padding on each side; for example, at unscaled values a
                // sorted 100-pixel column leaves 100 - 8 - 10 = 82 for text.
                var textBounds = new Rectangle(bounds.X + ScaleByDpi(4), bounds.Y, Math.Max(0, bounds.Width - ScaleByDpi(8) - glyph), bounds.Height);
                TextRenderer.DrawText(graphics, column.Header, Font, textBounds, SystemColors.ControlText,
                    TextHelper.TranslateAligmentToFlag(column.TextAlign) | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis
                    | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix);

                if (glyph > 0)
                {
                    // gx is the glyph's left edge, gy the header's middle and h half the glyph's
                    // height; the triangle is 2h wide.
                    int gx = bounds.Right - glyph - ScaleByDpi(2), gy = bounds.Y + bounds.Height / 2, h = ScaleByDpi(3);
                    // Ascending points up with its flat base below; descending points down.
                    var points = column.SortOrder == SortOrder.Ascending
                        ? new[] { new Point(gx, gy + h), new Point(gx + 2 * h, gy + h), new Point(gx + h, gy - h) }
                        : new[] { new Point(gx, gy - h), new Point(gx + 2 * h, gy - h), new Point(gx + h, gy + h) };
                    graphics.FillPolygon(SystemBrushes.ControlDark, points);
                }
                x = bounds.Right;
            }
            graphics.DrawLine(SystemPens.ControlDark, 0, header - 1, viewWidth, header - 1);

            if (Input is ReorderColumnState reorder)
            {
                // While a ReorderColumnState is active, a mark shows where the column would go.
                // Its x is the sum of the visible column widths before the insert index, minus the
                // scroll offset.
                int index = GetColumnInsertIndex(reorder.Location.X), markX = -HorizontalScrollPosition;
                for (int i = 0; i < index && i < Columns.Count; i++)
                    markX += Columns[i].IsVisible ? Columns[i].Width : 0;
                using (var pen = new Pen(DragDropMarkColor, ScaleByDpi(2)))
                    graphics.DrawLine(pen, markX, 0, markX, header);
            }
        }
        #endregion
    }
}
