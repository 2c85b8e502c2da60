/*
 * A tree control that mirrors a model of INode objects as TreeNodeAdv nodes and draws the expanded
 * ones as rows. SetHiddenRootNode builds the whole mirror eagerly through CreateNode and
 * subscribes to the model's events, which then patch the mirror in place. Every change ends in
 * UpdateView, which only marks the rows dirty and repaints; EnsureRows flattens the expanded nodes
 * into the rows list lazily, on the next read. Selection and expand state are held by providers
 * keyed by the INode, not by the mirror. BeginUpdate and EndUpdate calls must be paired to batch
 * repaints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Input;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Layout;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// Tree with columns over a model of INode objects. The hidden root node is not shown; its
    /// children are the top rows. The tree follows the model through the root's TreeModelEvents,
    /// and keeps selection and expand states in providers shared with the model.
    /// </summary>
    public partial class TreeViewAdv : Control
    {
        /// <summary>
        /// Keyed by reference, so two model nodes that compare equal still get separate mirrors.
        /// CreateNode fills it, ForgetNode removes from it, and SetHiddenRootNode clears it.
        /// </summary>
        private readonly Dictionary<INode, TreeNodeAdv> nodesByTag = new Dictionary<INode, TreeNodeAdv>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// Holds the visible nodes in display order, and a node's index here is its row; only
        /// EnsureRows rebuilds it.
        /// </summary>
        private readonly List<TreeNodeAdv> rows = new List<TreeNodeAdv>();
        private readonly FixedRowHeightLayout rowLayout;
        private readonly NodePlusMinus plusMinus;
        private TreeModelEvents modelEvents;
        private TreeNodeAdv currentNode;
        /// <summary>
        /// Goes up by one on each rebuild of rows. A node whose own stamp differs got no row in the
        /// latest build, so its stored row is stale.
        /// </summary>
        private int rowGeneration;
        /// <summary>
        /// Starts true so that the first read of the rows builds them.
        /// </summary>
        private bool rowsDirty = true;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; while it is above zero, UpdateView marks the rows
        /// dirty but does not invalidate.
        /// </summary>
        private int updateCount;
        private bool useColumns;
        private bool fullRowSelect;
        private bool showLines = true;
        private bool showPlusMinus = true;
        private bool autoRowHeight;
        private int rowHeight = 16;
        private Color lineColor = SystemColors.ControlDark;
        private BorderStyle borderStyle = BorderStyle.Fixed3D;

        public TreeViewAdv()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                     | ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.StandardDoubleClick, true);
            BackColor = SystemColors.Window;
            Columns = new TreeColumnCollection(this);
            NodeControls = new NodeControlsCollection(this);
            plusMinus = new NodePlusMinus { Tree = this };
            // The height passed here is replaced with ActualRowHeight every time EnsureRows runs.
            rowLayout = new FixedRowHeightLayout(this, 16);
            Input = new NormalInputState(this);
            // Must come before SetHiddenRootNode, which sets vScrollBar.Value.
            InitializeScrollBars();
            // Gives the tree a root and default providers, so Root, Selection and ExpandStates are
            // never null after construction.
            SetHiddenRootNode(new DummyHiddenRootNode(), null, null);
        }

        #region Events
        public event EventHandler SelectionChanged;
        public event EventHandler CurrentNodeChanged;
        public event EventHandler<TreeViewAdvEventArgs> Expanded;
        public event EventHandler<TreeViewAdvEventArgs> Collapsed;
        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseClick;
        public event EventHandler<TreeNodeAdvMouseEventArgs> NodeMouseDoubleClick;
        public event ItemDragEventHandler ItemDrag;
        public event EventHandler<TreeColumnEventArgs> ColumnClicked;

        /// <summary>
        /// Raised in pairs around a change the user makes to the model through the tree (a check
        /// box click, an edited label), so that listeners can hold their own updates meanwhile.
        /// </summary>
        public event EventHandler TreeViewChanging;
        public event EventHandler TreeViewChanged;

        internal void OnTreeViewChanging()
        {
            TreeViewChanging?.Invoke(this, EventArgs.Empty);
        }

        internal void OnTreeViewChanged()
        {
            TreeViewChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void OnColumnClicked(TreeColumn column)
        {
            ColumnClicked?.Invoke(this, new TreeColumnEventArgs(column));
        }
        #endregion

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TreeColumnCollection Columns { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NodeControlsCollection NodeControls { get; }

        internal InputState Input { get; set; }

        /// <summary>
        /// The node shown for the hidden root; never a row itself.
        /// </summary>
        [Browsable(false)]
        public TreeNodeAdv Root { get; private set; }

        [Browsable(false)]
        public INode HiddenRootNode { get; private set; }

        [Browsable(false)]
        public ISelectionManager Selection { get; private set; }

        [Browsable(false)]
        public INodeExpandStateProvider ExpandStates { get; private set; }

        /// <summary>
        /// Each read returns a new wrapper over the current Selection provider.
        /// </summary>
        [Browsable(false)]
        public SelectedTreeNodes SelectedNodes => new SelectedTreeNodes(this, Selection);

        /// <summary>
        /// Every node below the root in row order, whether shown or under a collapsed parent.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<TreeNodeAdv> AllNodes
        {
            get
            {
                // Children are pushed in reverse so they pop in order, which gives pre-order.
                // Example: root children A and B, where A has A1; pushes B, then A; pops A and
                // pushes A1; pops A1, then B, giving A, A1, B.
                var stack = new Stack<TreeNodeAdv>();
                for (int i = Root.children.Count - 1; i >= 0; i--)
                    stack.Push(Root.children[i]);
                while (stack.Count > 0)
                {
                    var node = stack.Pop();
                    yield return node;
                    for (int i = node.children.Count - 1; i >= 0; i--)
                        stack.Push(node.children[i]);
                }
            }
        }

        [DefaultValue(TreeSelectionMode.Single)]
        public TreeSelectionMode SelectionMode { get; set; } = TreeSelectionMode.Single;

        /// <summary>
        /// A Shift selection takes only the nodes of the selection start's parent.
        /// </summary>
        [DefaultValue(false)]
        public bool ShiftSelectSameParentOnly { get; set; }

        /// <summary>
        /// A Shift selection reaches from the first selected row instead of from the node last
        /// clicked without Shift.
        /// </summary>
        [DefaultValue(false)]
        public bool ShiftFirstNode { get; set; }

        /// <summary>
        /// Anchor of a Shift selection.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNodeAdv SelectionStart { get; set; }

        [DefaultValue(false)]
        public bool UseColumns
        {
            get => useColumns;
            set
            {
                useColumns = value;
                UpdateView();
            }
        }

        [DefaultValue(false)]
        public bool AllowColumnReorder { get; set; }

        [DefaultValue(false)]
        public bool FullRowSelect
        {
            get => fullRowSelect;
            set
            {
                fullRowSelect = value;
                UpdateView();
            }
        }

        [DefaultValue(true)]
        public bool ShowLines
        {
            get => showLines;
            set
            {
                showLines = value;
                UpdateView();
            }
        }

        [DefaultValue(true)]
        public bool ShowPlusMinus
        {
            get => showPlusMinus;
            set
            {
                showPlusMinus = value;
                UpdateView();
            }
        }

        public Color LineColor
        {
            get => lineColor;
            set
            {
                lineColor = value;
                UpdateView();
            }
        }

        [DefaultValue(16)]
        public int RowHeight
        {
            get => rowHeight;
            set
            {
                // Zero or a negative value throws, and the stored height stays unchanged.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value));
                rowHeight = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Rows take the height of the font instead of RowHeight.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoRowHeight
        {
            get => autoRowHeight;
            set
            {
                autoRowHeight = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Example: a font height of 13 at 96 DPI gives 13 + 4 = 17; at 144 DPI, ScaleByDpi(4) is
        /// 6, which gives 19.
        /// </summary>
        internal int ActualRowHeight => AutoRowHeight ? Font.Height + ScaleByDpi(4) : rowHeight;

        [DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle
        {
            get => borderStyle;
            set
            {
                // Only a real change calls UpdateStyles, which reads CreateParams again so the new
                // border applies to a window that already exists.
                if (borderStyle != value)
                {
                    borderStyle = value;
                    UpdateStyles();
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // These are the Win32 style bits for a thin border and a sunken client edge;
                // BorderStyle.None adds neither.
                const int WS_BORDER = 0x00800000;
                const int WS_EX_CLIENTEDGE = 0x00000200;
                var cp = base.CreateParams;
                if (borderStyle == BorderStyle.FixedSingle)
                    cp.Style |= WS_BORDER;
                else if (borderStyle == BorderStyle.Fixed3D)
                    cp.ExStyle |= WS_EX_CLIENTEDGE;
                return cp;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolTipProvider DefaultToolTipProvider { get; set; }

        [DefaultValue(false)]
        public bool ShowNodeToolTips { get; set; }

        /// <summary>
        /// Typing searches the labels of the text controls that have IncrementalSearchEnabled.
        /// </summary>
        [DefaultValue(true)]
        public bool UseNodeSearch { get; set; } = true;

        /// <summary>
        /// While own nodes are dragged over the tree, their labels are drawn at the mouse.
        /// </summary>
        [DefaultValue(false)]
        public bool DisplayDraggingNodes { get; set; }

        public Color DragDropMarkColor { get; set; } = Color.Black;

        /// <summary>
        /// Width of one level of indentation and of the expand box.
        /// </summary>
        internal int Indent => ScaleByDpi(16);

        internal int ScaleByDpi(int pixels)
        {
            // Multiplies before dividing so the integer result truncates only once. Example: 16 at
            // 120 DPI gives 1920 / 96 = 20, and at 144 DPI gives 24.
            return pixels * DeviceDpi / 96;
        }
        #endregion

        #region Model
        /// <summary>
        /// Shows the tree below hiddenRootNode. Without a selection manager or expand state
        /// provider the tree keeps its own.
        /// </summary>
        public void SetHiddenRootNode(INode hiddenRootNode, ISelectionManager selectionManager, INodeExpandStateProvider expandStateProvider)
        {
            // Any open editor is ended before the mirror nodes it may belong to are discarded.
            EndEdit(false);
            // Detaches from the previous model, so its later events no longer reach this tree.
            if (modelEvents != null)
            {
                modelEvents.NodesInserted -= Model_NodesInserted;
                modelEvents.NodesRemoved -= Model_NodesRemoved;
                modelEvents.NodesChanged -= Model_NodesChanged;
                modelEvents.StructureChanged -= Model_StructureChanged;
            }

            // A null argument falls back to a fresh default, so the tree then owns that state by
            // itself.
            HiddenRootNode = hiddenRootNode ?? new DummyHiddenRootNode();
            Selection = selectionManager ?? new SimpleSelectionManager();
            ExpandStates = expandStateProvider ?? new NodeExpandStateProvider();

            // Cleared before rebuilding; CreateNode then walks the entire new model, collapsed
            // parts included.
            nodesByTag.Clear();
            Root = CreateNode(null, HiddenRootNode);
            // The current node and the Shift anchor are dropped without raising
            // CurrentNodeChanged.
            currentNode = null;
            SelectionStart = null;

            modelEvents = HiddenRootNode.GetTreeModelEvents();
            if (modelEvents != null)
            {
                modelEvents.NodesInserted += Model_NodesInserted;
                modelEvents.NodesRemoved += Model_NodesRemoved;
                modelEvents.NodesChanged += Model_NodesChanged;
                modelEvents.StructureChanged += Model_StructureChanged;
            }
            // Scrolls back to the top, because row positions from the old model no longer apply.
            vScrollBar.Value = 0;
            UpdateView();
        }

        private TreeNodeAdv CreateNode(TreeNodeAdv parent, INode tag)
        {
            var node = new TreeNodeAdv(this, parent, tag);
            // If one tag occurs twice in the model, the mirror created last wins this entry.
            nodesByTag[tag] = node;
            // Recursion depth equals the depth of the model, and expand state plays no part in it.
            foreach (var child in tag.Children)
                node.children.Add(CreateNode(node, child));
            return node;
        }

        /// <summary>
        /// Forgets node and its subtree; a current node or selection start inside it is dropped.
        /// </summary>
        private void ForgetNode(TreeNodeAdv node)
        {
            // Children are forgotten first, so the whole subtree leaves the map.
            foreach (var child in node.children)
                ForgetNode(child);
            // An entry is removed only while it still points at this mirror; a newer mirror that
            // was registered for the same tag keeps its entry.
            if (nodesByTag.TryGetValue(node.Tag, out var known) && known == node)
                nodesByTag.Remove(node.Tag);
            if (EditedNode == node)
                EndEdit(false);
            if (SelectionStart == node)
                SelectionStart = null;
            if (currentNode == node)
            {
                currentNode = null;
                // Unlike SetHiddenRootNode, losing the current node here does raise the event.
                CurrentNodeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Model_NodesInserted(object sender, TreeChildrenEventArgs e)
        {
            // Nothing happens when the parent has no mirror or the child already has one, so a
            // repeated insert event adds no duplicate.
            if (nodesByTag.TryGetValue(e.Node, out var parent) && !nodesByTag.ContainsKey(e.Child))
            {
                // The index is clamped: with 3 children, index 7 inserts at 3 (the end), and -1
                // inserts at 0.
                parent.children.Insert(Math.Clamp(e.Index, 0, parent.children.Count), CreateNode(parent, e.Child));
                UpdateView();
            }
        }

        private void Model_NodesRemoved(object sender, TreeChildrenEventArgs e)
        {
            // The root has no parent, so it is never removed here. Selection state in the provider
            // is left as it is.
            if (nodesByTag.TryGetValue(e.Child, out var node) && node.Parent != null)
            {
                node.Parent.children.Remove(node);
                ForgetNode(node);
                UpdateView();
            }
        }

        private void Model_NodesChanged(object sender, TreeChildrenEventArgs e)
        {
            // Nothing structural changes, so a repaint is enough; labels and states are read from
            // the model while drawing.
            UpdateView();
        }

        /// <summary>
        /// Rebuilds the rows below the node that changed; an unknown node rebuilds the whole tree.
        /// </summary>
        private void Model_StructureChanged(object sender, TreeNodeEventArgs e)
        {
            // An unknown node falls back to the root and rebuilds everything.
            if (!nodesByTag.TryGetValue(e.Node, out var node))
                node = Root;
            // The changed node's own mirror is kept, so its identity and its place in the parent
            // stay; only its subtree is replaced from the model.
            foreach (var child in node.children)
                ForgetNode(child);
            node.children.Clear();
            foreach (var child in node.Tag.Children)
                node.children.Add(CreateNode(node, child));
            UpdateView();
        }

        public TreeNodeAdv FindNodeByTag(INode tag)
        {
            // Checks for null first, since a Dictionary lookup throws on a null key.
            return tag != null && nodesByTag.TryGetValue(tag, out var node) ? node : null;
        }
        #endregion

        #region Current node, selection, expanding
        /// <summary>
        /// The node with the keyboard focus; setting it raises CurrentNodeChanged.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNodeAdv CurrentNode
        {
            get => currentNode;
            set
            {
                // Compares by reference; the event is raised only on a change, after the repaint
                // has been requested.
                if (currentNode != value)
                {
                    currentNode = value;
                    UpdateView();
                    CurrentNodeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Makes the node of tag current without raising CurrentNodeChanged, so that trees showing
        /// one model can follow each other; null or an unknown tag leaves no current node.
        /// </summary>
        public void SetCurrentNodeByTag(INode tag)
        {
            // No equality check and no event here. An unknown tag leaves currentNode null.
            currentNode = FindNodeByTag(tag);
            UpdateView();
        }

        /// <summary>
        /// The first selected node; setting it selects only that node and makes it current.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNodeAdv SelectedNode
        {
            get => SelectedNodes.GetFirst();
            set
            {
                // Setting null clears the selection but leaves CurrentNode and SelectionStart as
                // they are.
                if (value == null)
                    ClearSelection();
                else
                {
                    SelectOnly(value);
                    SelectionStart = value;
                    CurrentNode = value;
                }
            }
        }

        public void ClearSelection()
        {
            // The count check avoids raising SelectionChanged when nothing was selected.
            if (Selection.Count > 0)
            {
                Selection.ClearSelection(this);
                OnSelectionChanged();
            }
        }

        private void OnSelectionChanged()
        {
            UpdateView();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void SetSelected(TreeNodeAdv node, bool value)
        {
            bool changed;
            if (value)
            {
                changed = false;
                var first = SelectedNodes.GetFirst();
                // Others are cleared in Single mode, or in MultiSameParent when the first selected
                // node has another parent. Example: in Single mode with A selected, selecting B
                // clears A and then selects B.
                if (first != null && first != node && (SelectionMode == TreeSelectionMode.Single
                    || (SelectionMode == TreeSelectionMode.MultiSameParent && first.Parent != node.Parent)))
                {
                    Selection.ClearSelection(this);
                    changed = true;
                }
                // Uses |= so that a clear already done still counts as a change even when Select
                // reports none.
                changed |= Selection.Select(node.Tag, this);
            }
            else
                changed = Selection.Unselect(node.Tag, this);

            if (changed)
                OnSelectionChanged();
        }

        /// <summary>
        /// Selects node alone, raising SelectionChanged once if anything changed.
        /// </summary>
        internal void SelectOnly(TreeNodeAdv node)
        {
            // Leaves early when node is already the only selection, so no event is raised.
            if (Selection.Count == 1 && Selection.IsSelected(node.Tag))
                return;
            Selection.ClearSelection(this);
            Selection.Select(node.Tag, this);
            OnSelectionChanged();
        }

        /// <summary>
        /// Selects the rows from the Shift anchor to node, keeping to the anchor's parent when
        /// ShiftSelectSameParentOnly or MultiSameParent asks for it.
        /// </summary>
        internal void SelectRange(TreeNodeAdv node)
        {
            var anchor = SelectionStart;
            if (ShiftFirstNode)
                anchor = SelectedNodes.Where(n => n.Row >= 0).OrderBy(n => n.Row).FirstOrDefault() ?? anchor;
            // A missing anchor, or one without a row, makes the range just the clicked node.
            if (anchor == null || anchor.Row < 0)
                anchor = node;

            int from = Math.Min(anchor.Row, node.Row), to = Math.Max(anchor.Row, node.Row);
            var sameParentOnly = ShiftSelectSameParentOnly || SelectionMode == TreeSelectionMode.MultiSameParent;
            Selection.ClearSelection(this);
            // Example: anchor at row 2 and node at row 5 select rows 2 to 5, and with the
            // same-parent rule only those that share the anchor's parent.
            for (int row = from; row <= to; row++)
            {
                var rowNode = rows[row];
                if (!sameParentOnly || rowNode.Parent == anchor.Parent)
                    Selection.Select(rowNode.Tag, this);
            }
            // Stored so that later Shift clicks extend from the same anchor.
            SelectionStart = anchor;
            OnSelectionChanged();
        }

        internal void SetExpanded(TreeNodeAdv node, bool value)
        {
            // The root, leaves and states that already match are ignored.
            if (node.Parent == null || node.IsLeaf || node.IsExpanded == value)
                return;

            ExpandStates.SetExpanded(node.Tag, value);
            // If the state still differs after the provider was asked, the provider kept the old
            // value, and no repaint or event follows.
            if (node.IsExpanded != value)
                return;

            UpdateView();
            if (value)
                Expanded?.Invoke(this, new TreeViewAdvEventArgs(node));
            else
                Collapsed?.Invoke(this, new TreeViewAdvEventArgs(node));
        }
        #endregion

        #region Rows and scrolling
        internal int RowCount
        {
            get
            {
                EnsureRows();
                return rows.Count;
            }
        }

        internal TreeNodeAdv GetRowNode(int row)
        {
            EnsureRows();
            return row >= 0 && row < rows.Count ? rows[row] : null;
        }

        internal int GetRow(TreeNodeAdv node)
        {
            EnsureRows();
            // A node that got no row in the latest build reports -1 instead of its stale index.
            return node.rowGeneration == rowGeneration ? node.row : -1;
        }

        private void EnsureRows()
        {
            if (!rowsDirty)
                return;
            // The flag is cleared before the rebuild, and the generation goes up so that nodes
            // which drop out keep an old stamp.
            rowsDirty = false;
            rowGeneration++;
            rows.Clear();
            // Taken at each rebuild, so changes to AutoRowHeight, the font or the DPI reach the
            // layout here.
            rowLayout.PreferredRowHeight = ActualRowHeight;
            AddRows(Root);
            // Runs after rows holds the new count.
            UpdateScrollBars();
        }

        /// <summary>
        /// Recurses only into expanded nodes. Example: A, expanded with A1 and A2, and B, collapsed
        /// with B1, give A=0, A1=1, A2=2 and B=3; B1 keeps an old stamp and reads as -1.
        /// </summary>
        private void AddRows(TreeNodeAdv parent)
        {
            foreach (var node in parent.children)
            {
                node.row = rows.Count;
                node.rowGeneration = rowGeneration;
                rows.Add(node);
                if (node.IsExpanded)
                    AddRows(node);
            }
        }

        /// <summary>
        /// Marks the rows for a new layout and repaints; state read from the model is read anew.
        /// </summary>
        public void UpdateView()
        {
            // Marks the rows dirty even during an update; the actual rebuild waits for the next
            // read of the rows.
            rowsDirty = true;
            if (updateCount == 0)
                Invalidate();
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            // An unmatched EndUpdate is ignored; the outermost one repaints.
            if (updateCount > 0 && --updateCount == 0)
                UpdateView();
        }

        /// <summary>
        /// Expands the node's parents and scrolls it into view.
        /// </summary>
        public void ScrollTo(TreeNodeAdv node)
        {
            // Each ancestor below the root is set to expanded; the loop stops at the root, whose
            // Parent is null.
            for (var parent = node.Parent; parent?.Parent != null; parent = parent.Parent)
                parent.IsExpanded = true;

            int row = node.Row;
            // The row can still be -1 if the node did not end up visible.
            if (row < 0)
                return;
            // A row above the view becomes the top row. A row past the page goes to
            // rowLayout.GetFirstRow. Example: with a first row of 10 and 20 rows per page, row 35
            // scrolls and row 25 does not. Max(1, …) still counts the first row as shown when no
            // whole row fits.
            if (row < FirstVisibleRow)
                FirstVisibleRow = row;
            else if (row >= FirstVisibleRow + Math.Max(1, PageRowCount))
                FirstVisibleRow = rowLayout.GetFirstRow(row);
        }

        internal int PageRowCount
        {
            get
            {
                EnsureRows();
                return rowLayout.PageRowCount;
            }
        }

        internal static double Dist(Point p1, Point p2)
        {
            // Euclidean distance, computed with int products; for example, (0,0) and (3,4) give 5.
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }
        #endregion
    }
}
