/*
 * Hosts a multi-column TreeViewAdv with description, selection-count and texture columns and keeps
 * their widths fitted to the tree. When the tree is resized, _tree_Resize fixes the texture width
 * and shares out the remaining space. When the description column is resized,
 * TreeColumnDescr_WidthChanged gives the rest to the count column. The ignoreColumnChanges flag
 * stops either handler from triggering the other. oldWidth caches the last laid-out width, and
 * setting it to -1 forces the next layout. Column widths are exposed in DPI-unscaled units, and
 * the count column can be hidden at run time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;

namespace QUARONEX.LibViewer.View3D.Controls
{
    /// <summary>
    /// Layer tree whose description, count and texture columns are kept sized to fill the tree
    /// width.
    /// </summary>
    public class View3DTreeControl : UserControl
    {
        /// <summary>
        /// Set while this class assigns widths, so the WidthChanged they raise is not handled as a
        /// user resize.
        /// </summary>
        private bool ignoreColumnChanges;

        private IContainer components;

        private TreeViewAdv _tree;

        private NodeCheckBox _nodeCheckBox;

        private NodeStateIcon _nodeStateIcon;

        private NodeTextBox _nodeTextBox;

        private NodeTextBox _nodeTextBoxCount;

        private NodeCheckBox _nodeTextureCheckBox;

        private TreeColumn treeColumnDescr;

        private TreeColumn treeColumnCount;

        private TreeColumn treeColumnTexture;

        /// <summary>
        /// -1 matches no real width, so the next _tree_Resize always recomputes the columns.
        /// </summary>
        private int oldWidth = -1;

        /// <summary>
        /// Mirrors both treeColumnCount.IsVisible and whether _nodeTextBoxCount is in NodeControls;
        /// change it only through SetFeatureCountColumnVisible.
        /// </summary>
        private bool countColumnVisible = true;

        public TreeViewAdv Tree => this._tree;

        public NodeCheckBox NodeCheckBox => this._nodeCheckBox;

        public NodeStateIcon NodeStateIcon => this._nodeStateIcon;

        public NodeTextBox NodeTextBox => this._nodeTextBox;

        public NodeCheckBox NodeTextureCheckBox => this._nodeTextureCheckBox;

        public View3DTreeControl()
        {
            this.InitializeComponent();
            // Subscribed after InitializeComponent, so the widths set during initialization do not
            // run these handlers.
            this._tree.Resize += this._tree_Resize;
            this.treeColumnDescr.WidthChanged += this.TreeColumnDescr_WidthChanged;
            this.Disposed += this.OnDisposed;
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            this._tree.Resize -= this._tree_Resize;
            this.treeColumnDescr.WidthChanged -= this.TreeColumnDescr_WidthChanged;
        }

        /// <summary>
        /// The count column, its node control and full-row selection are switched together, then
        /// the layout is forced.
        /// </summary>
        public void SetFeatureCountColumnVisible(bool newCountColumnVisible)
        {
            // Asking for the current state changes nothing and triggers no relayout.
            if (this.countColumnVisible != newCountColumnVisible)
            {
                this.countColumnVisible = newCountColumnVisible;
                if (this.countColumnVisible)
                {
                    this.treeColumnCount.IsVisible = true;
                    // Appended to the end of NodeControls, so after a hide and show it comes after
                    // the texture checkbox in list order.
                    this._tree.NodeControls.Add(this._nodeTextBoxCount);
                    this._tree.FullRowSelect = true;
                }
                else
                {
                    this.treeColumnCount.IsVisible = false;
                    this._tree.NodeControls.Remove(this._nodeTextBoxCount);
                    this._tree.FullRowSelect = false;
                }

                this.oldWidth = -1;
                this._tree_Resize(null, null);
            }
        }

        /// <summary>
        /// Stored in unscaled units: at a scaling of 1.5 a 300 px column reads as 200; truncation
        /// can lose a pixel on a round trip.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int LayerColumnSize
        {
            get
            {
                return (int)(this.treeColumnDescr.Width / Symbology.DpiScaling);
            }
            set
            {
                this.treeColumnDescr.Width = (int)(Symbology.DpiScaling * value);
            }
        }

        /// <summary>
        /// Uses the same unscaled-unit conversion as LayerColumnSize.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SelectionCountColumnSize
        {
            get
            {
                return (int)(this.treeColumnCount.Width / Symbology.DpiScaling);
            }
            set
            {
                this.treeColumnCount.Width = (int)(Symbology.DpiScaling * value);
            }
        }

        /// <summary>
        /// After the description column is resized, the count column takes the rest, at least 20
        /// px. E.g. tree 400, scaling 1: 400 - 30 - 20 = 350, so a description of 250 leaves count
        /// 100.
        /// </summary>
        private void TreeColumnDescr_WidthChanged(object sender, EventArgs e)
        {
            if (!this.ignoreColumnChanges)
            {
                this.ignoreColumnChanges = true;
                try
                {
                    // Uses the same formula as _tree_Resize: tree width minus the texture column
                    // minus a scaled 20 px margin.
                    int availableWidth = (int)(this._tree.Width - (float)this.treeColumnTexture.Width - Symbology.DpiScaling * 20f);
                    // With the count column hidden, nothing is adjusted and the description keeps
                    // the width it was given.
                    if (this.countColumnVisible)
                    {
                        this.treeColumnCount.Width = Math.Max(20, availableWidth - this.treeColumnDescr.Width);
                    }
                }
                finally
                {
                    this.ignoreColumnChanges = false;
                }
            }
        }

        /// <summary>
        /// Forces a relayout even when the tree width has not changed, for example after widths
        /// were set through the size properties.
        /// </summary>
        public void CheckTreeWidth()
        {
            this.oldWidth = -1;
            this._tree_Resize(null, null);
        }

        /// <summary>
        /// The texture column is fixed at 30 scaled px; the description column takes what the count
        /// column leaves, unless it would end up narrower than the count column, then the space is
        /// split evenly. E.g. space 350: count 100 gives description 250; count 200 gives 175 each.
        /// </summary>
        private void _tree_Resize(object sender, EventArgs e)
        {
            // Set before the width check, so that the assignments below do not run
            // TreeColumnDescr_WidthChanged as a user resize.
            this.ignoreColumnChanges = true;
            try
            {
                if (this.oldWidth != this._tree.Width)
                {
                    // An unchanged width does nothing; the early returns still clear the flag in
                    // finally.
                    this.oldWidth = this._tree.Width;
                    // Reapplied on every width change, e.g. 45 at a scaling of 1.5.
                    this.treeColumnTexture.Width = (int)(Symbology.DpiScaling * 30f);
                    int availableWidth = (int)(this._tree.Width - (float)this.treeColumnTexture.Width - Symbology.DpiScaling * 20f);
                    if (this.countColumnVisible)
                    {
                        int descrWidth = Math.Max(20, availableWidth - this.treeColumnCount.Width);
                        if (descrWidth >= this.treeColumnCount.Width)
                        {
                            this.treeColumnDescr.Width = descrWidth;
                            return;
                        }

                        // Both halves are truncated, e.g. an available width of 351 gives 175
                        // each.
                        this.treeColumnDescr.Width = (int)(0.5 * availableWidth);
                        this.treeColumnCount.Width = (int)(0.5 * availableWidth);
                        return;
                    }

                    // With the count column hidden, the description takes all of the available
                    // width.
                    this.treeColumnDescr.Width = availableWidth;
                }
            }
            finally
            {
                this.ignoreColumnChanges = false;
            }
        }

        /// <summary>
        /// The base Dispose raises Disposed, which runs OnDisposed to remove the resize and width
        /// handlers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It adds three columns and ties each node control to one of them through
        /// ParentColumn. It also sets 24 px rows, multi-selection and drag-drop, and binds the
        /// right-aligned count text box to SelectionCount.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(View3DTreeControl));
            this._tree = new TreeViewAdv();
            this.treeColumnDescr = new TreeColumn();
            this.treeColumnCount = new TreeColumn();
            this.treeColumnTexture = new TreeColumn();
            this._nodeCheckBox = new NodeCheckBox();
            this._nodeStateIcon = new NodeStateIcon();
            this._nodeTextBox = new NodeTextBox();
            this._nodeTextBoxCount = new NodeTextBox();
            this._nodeTextureCheckBox = new NodeCheckBox();
            this.SuspendLayout();
            // 
            // _tree
            // 
            this._tree.AllowDrop = true;
            this._tree.BackColor = SystemColors.Window;
            resources.ApplyResources(this._tree, "_tree");
            this._tree.BorderStyle = BorderStyle.None;
            this._tree.Columns.Add(this.treeColumnDescr);
            this._tree.Columns.Add(this.treeColumnCount);
            this._tree.Columns.Add(this.treeColumnTexture);
            this._tree.CurrentNode = null;
            this._tree.Cursor = Cursors.Default;
            this._tree.DefaultToolTipProvider = null;
            this._tree.DisplayDraggingNodes = true;
            this._tree.DragDropMarkColor = Color.Black;
            this._tree.FullRowSelect = true;
            this._tree.LineColor = SystemColors.ControlDark;
            this._tree.Name = "_tree";
            this._tree.NodeControls.Add(this._nodeCheckBox);
            this._tree.NodeControls.Add(this._nodeStateIcon);
            this._tree.NodeControls.Add(this._nodeTextBox);
            this._tree.NodeControls.Add(this._nodeTextBoxCount);
            this._tree.NodeControls.Add(this._nodeTextureCheckBox);
            this._tree.RowHeight = 24;
            this._tree.SelectedNode = null;
            this._tree.SelectionMode = TreeSelectionMode.Multi;
            this._tree.ShiftFirstNode = true;
            this._tree.UseColumns = true;
            // 
            // treeColumnDescr
            // 
            resources.ApplyResources(this.treeColumnDescr, "treeColumnDescr");
            this.treeColumnDescr.SortOrder = SortOrder.None;
            // 
            // treeColumnCount
            // 
            resources.ApplyResources(this.treeColumnCount, "treeColumnCount");
            this.treeColumnCount.SortOrder = SortOrder.None;
            this.treeColumnCount.TextAlign = HorizontalAlignment.Right;
            // 
            // treeColumnTexture
            // 
            resources.ApplyResources(this.treeColumnTexture, "treeColumnTexture");
            this.treeColumnTexture.SortOrder = SortOrder.None;
            // 
            // _nodeCheckBox
            // 
            this._nodeCheckBox.EditEnabled = true;
            this._nodeCheckBox.LeftMargin = 0;
            this._nodeCheckBox.ParentColumn = this.treeColumnDescr;
            // 
            // _nodeStateIcon
            // 
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = this.treeColumnDescr;
            this._nodeStateIcon.ScaleMode = ImageScaleMode.Clip;
            // 
            // _nodeTextBox
            // 
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.EditEnabled = true;
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = this.treeColumnDescr;
            this._nodeTextBox.Trimming = StringTrimming.EllipsisCharacter;
            // 
            // _nodeTextBoxCount
            // 
            this._nodeTextBoxCount.DataPropertyName = "SelectionCount";
            this._nodeTextBoxCount.IncrementalSearchEnabled = true;
            this._nodeTextBoxCount.LeftMargin = 3;
            this._nodeTextBoxCount.ParentColumn = this.treeColumnCount;
            this._nodeTextBoxCount.TextAlign = HorizontalAlignment.Right;
            this._nodeTextBoxCount.Trimming = StringTrimming.EllipsisCharacter;
            // 
            // _nodeTextureCheckBox
            // 
            this._nodeTextureCheckBox.EditEnabled = true;
            this._nodeTextureCheckBox.LeftMargin = 0;
            this._nodeTextureCheckBox.ParentColumn = this.treeColumnTexture;
            // 
            // View3DTreeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this._tree);
            this.Name = "View3DTreeControl";
            this.ResumeLayout(false);
        }
    }
}
