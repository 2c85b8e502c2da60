/*
 * Turns mouse, keyboard, label-editing and drag-and-drop events into tree actions. CreateMouseArgs
 * maps each mouse event to a node, the node control under the pointer and that control's bounds.
 * The hit control sees a press first, then the current input state does. ChangeInput picks that
 * state from the modifier keys, while a header press replaces it with a column state until that
 * state hands back. Label editing places a node control's editor over its bounds, and EndEdit
 * removes it and applies the text. Dragging keeps the dragged nodes and drop position that
 * painting shows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Input;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    public partial class TreeViewAdv
    {
        private readonly ToolTip toolTip = new ToolTip();
        private readonly System.Windows.Forms.Timer editTimer = new System.Windows.Forms.Timer();
        private string toolTipText;
        private Control currentEditor;
        /// <summary>
        /// The node control whose editor is open; draw contexts receive it as CurrentEditorOwner.
        /// </summary>
        private NodeTextBox editorOwner;
        /// <summary>
        /// Holds a pending edit until editTimer ticks.
        /// </summary>
        private NodeTextBox delayedEditOwner;
        private TreeNodeAdv delayedEditNode;
        private string searchText = string.Empty;
        /// <summary>
        /// Time of the last search key; a gap of more than one second restarts searchText.
        /// </summary>
        private DateTime lastSearchKey;
        /// <summary>
        /// Set only while DoDragDropSelectedNodes runs the drag; DrawDragFeedback labels the drop
        /// mark with these nodes.
        /// </summary>
        private TreeNodeAdv[] draggedNodes;
        /// <summary>
        /// Last drag position in client coordinates, where the dragged label is drawn.
        /// </summary>
        private Point dragPoint;
        /// <summary>
        /// Effect chosen by the DragEnter and DragOver handlers; None hides the drop mark.
        /// </summary>
        private DragDropEffects dragEffect;

        /// <summary>
        /// Where dragged nodes would drop, updated before DragEnter and DragOver handlers run and
        /// kept for DragDrop handlers; Node is null away from the rows.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public DropPosition DropPosition { get; private set; }

        /// <summary>
        /// The node whose label is being edited, or null.
        /// </summary>
        internal TreeNodeAdv EditedNode { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer and tooltip are not child controls, so they are disposed here.
                editTimer.Dispose();
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Picks the input state for the modifier keys held; a column state always ends here.
        /// </summary>
        internal void ChangeInput()
        {
            // Shift wins over Control. Each branch replaces the state only when its exact type
            // differs, so a matching state object survives repeated calls, but a column state is
            // always replaced.
            var keys = ModifierKeys;
            if ((keys & Keys.Shift) != 0)
            {
                if (Input is ColumnState || Input.GetType() != typeof(InputWithShift))
                    Input = new InputWithShift(this);
            }
            else if ((keys & Keys.Control) != 0)
            {
                if (Input is ColumnState || Input.GetType() != typeof(InputWithControl))
                    Input = new InputWithControl(this);
            }
            else if (Input is ColumnState || Input.GetType() != typeof(NormalInputState))
                Input = new NormalInputState(this);
        }

        private TreeNodeAdvMouseEventArgs CreateMouseArgs(MouseEventArgs e)
        {
            // Brings the rows up to date before the hit test, since an invalidation may have left
            // them stale.
            EnsureRows();
            // ViewLocation is the point in content coordinates; for example, Y 50 with a 24-pixel
            // header, top row 10 and 20-pixel rows gives 50 - 24 + 200 = 226.
            var args = new TreeNodeAdvMouseEventArgs(e)
            {
                ModifierKeys = ModifierKeys,
                ViewLocation = new Point(e.X + HorizontalScrollPosition, e.Y - ColumnHeaderHeight + FirstVisibleRow * rowLayout.PreferredRowHeight),
                Node = GetNodeAt(e.Location),
            };
            if (args.Node != null)
            {
                using (var graphics = CreateMeasureGraphics())
                {
                    // Uses the same layout as painting to find the control under the pointer. A
                    // point in the indent, or past the last control, leaves Control null.
                    var info = GetRowLayout(args.Node, GetRowRectangle(args.Node.Row), CreateDrawContext(graphics))
                        .FirstOrDefault(i => i.Bounds.Contains(e.Location));
                    args.Control = info.Control;
                    args.ControlBounds = info.Bounds;
                }
            }
            return args;
        }

        #region Mouse
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focuses the tree first, then commits any open edit, so a press anywhere ends editing
            // and keeps its text.
            if (!Focused)
                Focus();
            EndEdit(true);

            // A left press on a header edge starts a resize, and elsewhere on a header starts a
            // ClickColumnState. Other buttons on the header do nothing.
            if (UseColumns && e.Y < ColumnHeaderHeight)
            {
                var (column, atEdge) = GetColumnAt(e.Location);
                if (column != null && e.Button == MouseButtons.Left)
                    Input = atEdge ? new ResizeColumnState(this, column, e.Location) : new ClickColumnState(this, column, e.Location);
            }
            else
            {
                // Refreshing the state first ends any column state left over and matches the
                // modifiers held at the press.
                ChangeInput();
                var args = CreateMouseArgs(e);
                // The control under the pointer gets the press first; setting Handled keeps the
                // input state from acting on it.
                if (args.Node != null && args.Control != null)
                    args.Control.MouseDown(args);
                if (!args.Handled)
                    Input.MouseDown(args);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A state that returns true owns the move, as during a resize. Otherwise a header edge
            // shows the split cursor and the tooltip follows the pointer.
            if (!Input.MouseMove(e))
            {
                if (UseColumns && e.Y < ColumnHeaderHeight && GetColumnAt(e.Location).atEdge)
                    Cursor.Current = Cursors.VSplit;
                UpdateToolTip(e);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            var args = CreateMouseArgs(e);
            // A column state gets the release wherever it happens, without NodeMouseClick, because
            // it must end its drag.
            if (Input is ColumnState)
                Input.MouseUp(args);
            else
            {
                // NodeMouseClick handlers can set Handled to keep the input state from acting on
                // the release.
                if (args.Node != null)
                    NodeMouseClick?.Invoke(this, args);
                if (!args.Handled)
                    Input.MouseUp(args);
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var args = CreateMouseArgs(e);
            // Ignored during a column drag. Otherwise the control, then NodeMouseDoubleClick, then
            // the input state get the double click, each only if no earlier one set Handled.
            if (args.Node != null && !(Input is ColumnState))
            {
                args.Control?.MouseDoubleClick(args);
                if (!args.Handled)
                    NodeMouseDoubleClick?.Invoke(this, args);
                if (!args.Handled)
                    Input.MouseDoubleClick(args);
            }
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            EndEdit(true);
            // Delta comes in 120-unit notches; for example, one notch up with 3 wheel lines moves
            // the top row up 3. A partial notch gives 0, and the setter clamps at the ends.
            FirstVisibleRow -= e.Delta / 120 * Math.Max(1, SystemInformation.MouseWheelScrollLines);
            base.OnMouseWheel(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Forgetting the text makes the next hover set the tooltip again.
            toolTipText = null;
            toolTip.SetToolTip(this, null);
            base.OnMouseLeave(e);
        }

        private void UpdateToolTip(MouseEventArgs e)
        {
            if (!ShowNodeToolTips)
                return;
            var args = CreateMouseArgs(e);
            var text = args.Control?.GetToolTip(args.Node);
            // The tooltip is reset only when its text changes, so it is not restarted on every
            // move over the same control.
            if (text != toolTipText)
            {
                toolTipText = text;
                toolTip.SetToolTip(this, string.IsNullOrEmpty(text) ? null : text);
            }
        }
        #endregion

        #region Keyboard
        protected override bool IsInputKey(Keys keyData)
        {
            // These keys reach OnKeyDown instead of being treated as dialog navigation keys.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// KeyDown handlers run first; the tree's own keys only act on what they left unhandled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled)
            {
                // Refreshing the state lets a press of Shift or Control switch states before the
                // state handles the key.
                ChangeInput();
                Input.KeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Releasing a modifier returns to the matching state. A column state is left alone, so
            // releasing a key does not end its drag.
            if (!(Input is ColumnState))
                ChangeInput();
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Control characters such as Backspace, Tab and Enter are not searched.
            if (!e.Handled && UseNodeSearch && !char.IsControl(e.KeyChar) && IncrementalSearch(e.KeyChar))
                e.Handled = true;
        }

        /// <summary>
        /// Keys typed within a second of each other form one search text. A repeated first key
        /// moves on to the next match.
        /// </summary>
        private bool IncrementalSearch(char key)
        {
            var controls = NodeControls.OfType<BaseTextControl>().Where(c => c.IncrementalSearchEnabled).ToList();
            if (controls.Count == 0 || RowCount == 0)
                return false;

            var now = DateTime.Now;
            // For example, typing a then b within a second searches "ab", while a pause of more
            // than 1000 ms starts over from the next key.
            if ((now - lastSearchKey).TotalMilliseconds > 1000)
                searchText = string.Empty;
            lastSearchKey = now;
            searchText += key;

            // A one-character search starts after the current node; a longer text starts at the
            // current node, which stays put while it still matches. With no current node, the
            // search starts at row 0.
            int start = currentNode?.Row ?? -1;
            if (searchText.Length == 1 || start < 0)
                start++;
            for (int i = 0; i < rows.Count; i++)
            {
                // The modulo wraps past the last row to the top, so each row is checked once.
                var node = rows[(start + i) % rows.Count];
                if (controls.Any(c => c.GetLabel(node).StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)))
                {
                    CurrentNode = node;
                    SelectOnly(node);
                    SelectionStart = node;
                    ScrollTo(node);
                    break;
                }
            }
            // The key counts as handled even without a match.
            return true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // A focus change only changes colors, so the rows are repainted, not rebuilt.
            Repaint();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Repaint();
            base.OnLostFocus(e);
        }
        #endregion

        #region Label editing
        internal void BeginEditDelayed(NodeTextBox owner, TreeNodeAdv node)
        {
            // A new delayed edit replaces any pending one.
            CancelDelayedEdit();
            if (!owner.CanEdit(node))
                return;
            delayedEditOwner = owner;
            delayedEditNode = node;
            // Waits the system double-click time, and at least 1 because a timer interval must be
            // positive.
            editTimer.Interval = Math.Max(1, SystemInformation.DoubleClickTime);
            // Unsubscribing first keeps the handler attached only once, however often this runs.
            editTimer.Tick -= EditTimer_Tick;
            editTimer.Tick += EditTimer_Tick;
            editTimer.Start();
        }

        internal void CancelDelayedEdit()
        {
            editTimer.Stop();
            delayedEditOwner = null;
            delayedEditNode = null;
        }

        private void EditTimer_Tick(object sender, EventArgs e)
        {
            var owner = delayedEditOwner;
            var node = delayedEditNode;
            // Cleared before editing so the timer does not tick again. The edit starts only if the
            // node is still current, so moving to another node in the meantime drops it.
            CancelDelayedEdit();
            if (owner != null && node == currentNode)
                BeginEdit(owner, node);
        }

        /// <summary>
        /// Edits the current node's first editable text.
        /// </summary>
        internal void BeginEditCurrentNode()
        {
            if (currentNode == null)
                return;
            // Takes the first text box that is visible for the node and allows editing; if there
            // is none, nothing happens.
            var owner = NodeControls.OfType<NodeTextBox>().FirstOrDefault(c => c.IsVisible(currentNode) && c.CanEdit(currentNode));
            if (owner != null)
                BeginEdit(owner, currentNode);
        }

        internal void BeginEdit(NodeTextBox owner, TreeNodeAdv node)
        {
            // Commits any open editor before a new one opens.
            EndEdit(true);
            if (!owner.CanEdit(node))
                return;
            // Scrolls the node into view so the control has bounds; empty bounds, such as a
            // control hidden in that row, stop the edit.
            ScrollTo(node);
            var bounds = GetControlBounds(node, owner);
            if (bounds.IsEmpty)
                return;

            var editor = owner.CreateEditor(node);
            // The width is at least 80 scaled pixels but no wider than the view right of the
            // control, and never under 20. For example, a 50-wide control at X 300 in a 500 view
            // gets min(80, 200) = 80.
            int width = Math.Min(Math.Max(bounds.Width, ScaleByDpi(80)), Math.Max(ScaleByDpi(20), viewWidth - bounds.X));
            // Centered vertically in the row at the editor's own height.
            editor.Bounds = new Rectangle(bounds.X, bounds.Y + (bounds.Height - editor.Height) / 2, width, editor.Height);
            // Set before the repaint so draw contexts know which control's editor is open.
            EditedNode = node;
            editorOwner = owner;
            currentEditor = editor;
            editor.KeyDown += Editor_KeyDown;
            editor.Leave += Editor_Leave;
            Controls.Add(editor);
            editor.Focus();
            (editor as TextBoxBase)?.SelectAll();
            Repaint();
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                // SuppressKeyPress keeps Enter and Escape from reaching the text box as
                // characters.
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == Keys.Enter);
            }
        }

        private void Editor_Leave(object sender, EventArgs e)
        {
            // Leaving the editor, for example by clicking elsewhere, keeps the text.
            EndEdit(true);
        }

        /// <summary>
        /// Closes an open editor, first handing its text to the node control when applyChanges is
        /// set.
        /// </summary>
        internal void EndEdit(bool applyChanges)
        {
            var editor = currentEditor;
            if (editor == null)
                return;
            var node = EditedNode;
            var owner = editorOwner;
            // The fields are cleared before applying, so a nested EndEdit call returns at once.
            currentEditor = null;
            editorOwner = null;
            EditedNode = null;

            // Read before the editor is removed. Focus goes back to the tree only if the editor
            // had it, so focus moved elsewhere is not taken back.
            bool hadFocus = editor.ContainsFocus;
            try
            {
                // The text is applied only while looking up the node's Tag still finds this same
                // node.
                if (applyChanges && FindNodeByTag(node.Tag) == node)
                {
                    // Changing and Changed bracket the change, with finally so Changed is raised
                    // even if ApplyChanges throws.
                    OnTreeViewChanging();
                    try
                    {
                        owner.ApplyChanges(node, editor);
                    }
                    finally
                    {
                        OnTreeViewChanged();
                    }
                }
            }
            finally
            {
                // Cleanup runs even if applying throws: the handlers are detached, the editor is
                // removed and disposed, and the view is updated.
                editor.KeyDown -= Editor_KeyDown;
                editor.Leave -= Editor_Leave;
                Controls.Remove(editor);
                editor.Dispose();
                if (hadFocus)
                    Focus();
                UpdateView();
            }
        }
        #endregion

        #region Drag and drop
        /// <summary>
        /// Raises ItemDrag with the selected model nodes as the item.
        /// </summary>
        internal void OnItemDrag(MouseButtons button)
        {
            var tags = Selection.ToArray();
            // No event is raised when nothing is selected.
            if (tags.Length > 0)
                ItemDrag?.Invoke(this, new ItemDragEventArgs(button, tags));
        }

        /// <summary>
        /// Drags the selected nodes: as DraggedNodes for drops within this program and, for other
        /// programs, as the XML of their model nodes.
        /// </summary>
        public void DoDragDropSelectedNodes(DragDropEffects allowedEffects)
        {
            var nodes = SelectedNodes.Where(n => n != null).ToArray();
            if (nodes.Length == 0)
                return;

            var data = new DataObject();
            // Sets two formats: the DraggedNodes object, and the XML only when ToXml returns some.
            data.SetData(DraggedNodes.Format, new DraggedNodes(nodes));
            var xml = DraggedNodesXml.ToXml(nodes);
            if (xml != null)
                data.SetData(DraggedNodesXml.Format, xml);

            // DoDragDrop runs until the drop or cancel. The finally clears the nodes and the drop
            // mark even if it throws.
            draggedNodes = nodes;
            try
            {
                DoDragDrop(data, allowedEffects);
            }
            finally
            {
                draggedNodes = null;
                EndDragFeedback();
            }
        }

        /// <summary>
        /// On a group node the middle half of the row drops inside it; elsewhere the upper and
        /// lower half drop before and after.
        /// </summary>
        private DropPosition GetDropPosition(Point point)
        {
            var node = GetNodeAt(point);
            if (node == null)
                return default;

            var rowRect = GetRowRectangle(node.Row);
            // fraction is the pointer's place in the row, 0 at the top. For example, Y 10 in a
            // 20-pixel row gives 0.5, which is After for a leaf and Inside for a node with
            // children.
            float fraction = (point.Y - rowRect.Y) / (float)Math.Max(1, rowRect.Height);
            NodePosition position;
            if (node.IsLeaf)
                position = fraction < 0.5f ? NodePosition.Before : NodePosition.After;
            else
                position = fraction < 0.25f ? NodePosition.Before : fraction > 0.75f ? NodePosition.After : NodePosition.Inside;
            return new DropPosition { Node = node, Position = position };
        }

        private void UpdateDragFeedback(DragEventArgs e)
        {
            dragPoint = PointToClient(new Point(e.X, e.Y));
            int rowHeight = rowLayout.PreferredRowHeight;
            // Hovering within half a row of the row area's top or bottom scrolls one row, so long
            // lists can be dragged over; the setter clamps at the ends.
            if (dragPoint.Y < ColumnHeaderHeight + rowHeight / 2)
                FirstVisibleRow--;
            else if (dragPoint.Y > viewHeight - rowHeight / 2)
                FirstVisibleRow++;
            // Computed after scrolling so it matches the rows now shown.
            DropPosition = GetDropPosition(dragPoint);
        }

        private void EndDragFeedback()
        {
            DropPosition = default;
            dragEffect = DragDropEffects.None;
            Repaint();
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            UpdateDragFeedback(drgevent);
            // DropPosition is set before the base raises DragEnter, so handlers can read it to
            // choose Effect, which is kept for drawing.
            base.OnDragEnter(drgevent);
            dragEffect = drgevent.Effect;
            Repaint();
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            UpdateDragFeedback(drgevent);
            // Same order as DragEnter: position first, then handlers, then the effect they chose.
            base.OnDragOver(drgevent);
            dragEffect = drgevent.Effect;
            Repaint();
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            // Clears the mark after the handlers have run.
            EndDragFeedback();
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // DragDrop handlers still see DropPosition, because the mark is cleared only
            // afterwards.
            base.OnDragDrop(drgevent);
            EndDragFeedback();
        }

        /// <summary>
        /// The drop mark: a frame around the row for Inside, a line above or below it otherwise.
        /// </summary>
        private void DrawDragFeedback(Graphics graphics)
        {
            var node = DropPosition.Node;
            // Nothing is drawn when the pointer is off the rows, the handlers refused the drop, or
            // the node is not shown.
            if (node == null || dragEffect == DragDropEffects.None || node.Row < 0)
                return;

            var rowRect = GetRowRectangle(node.Row);
            // The mark starts one indent past where the node's expand box begins and runs to the
            // view's right edge, at least one indent wide.
            int x = rowRect.X + node.Level * Indent, width = Math.Max(Indent, viewWidth - x - 1);
            using (var pen = new Pen(DragDropMarkColor, ScaleByDpi(2)))
            {
                if (DropPosition.Position == NodePosition.Inside)
                    graphics.DrawRectangle(pen, x, rowRect.Y + 1, width, rowRect.Height - 2);
                else
                {
                    int y = DropPosition.Position == NodePosition.Before ? rowRect.Y + 1 : rowRect.Bottom - 1;
                    graphics.DrawLine(pen, x, y, x + width, y);
                }
            }

            if (DisplayDraggingNodes && draggedNodes != null)
            {
                var textControl = NodeControls.OfType<BaseTextControl>().FirstOrDefault();
                // Uses the first node's label from the first text control, or ToString without
                // one; for example, three nodes show "Name (+2)".
                var label = textControl != null ? textControl.GetLabel(draggedNodes[0]) : draggedNodes[0].ToString();
                if (draggedNodes.Length > 1)
                    label += " (+" + (draggedNodes.Length - 1) + ")";
                // Drawn beside the pointer, one indent to the right.
                TextRenderer.DrawText(graphics, label, Font, new Point(dragPoint.X + Indent, dragPoint.Y), SystemColors.GrayText);
            }
        }
        #endregion
    }
}
