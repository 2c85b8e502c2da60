namespace QUARONEX.LibViewer.Controls
{
    partial class MapViewerTreeControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            this.MapControl = null;
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapViewerTreeControl));
            _tree = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv();
            treeColumnDescr = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            treeColumnCount = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            _nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            _nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            _nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            _nodeTextBoxCount = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            SuspendLayout();
            // 
            // _tree
            // 
            _tree.AllowDrop = true;
            _tree.BackColor = System.Drawing.SystemColors.Window;
            _tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _tree.Columns.Add(treeColumnDescr);
            _tree.Columns.Add(treeColumnCount);
            _tree.CurrentNode = null;
            _tree.Cursor = System.Windows.Forms.Cursors.Default;
            _tree.DefaultToolTipProvider = null;
            _tree.DisplayDraggingNodes = true;
            resources.ApplyResources(_tree, "_tree");
            _tree.DragDropMarkColor = System.Drawing.Color.Black;
            _tree.FullRowSelect = true;
            _tree.LineColor = System.Drawing.SystemColors.ControlDark;
            _tree.Name = "_tree";
            _tree.NodeControls.Add(_nodeCheckBox);
            _tree.NodeControls.Add(_nodeStateIcon);
            _tree.NodeControls.Add(_nodeTextBox);
            _tree.NodeControls.Add(_nodeTextBoxCount);
            _tree.RowHeight = 24;
            _tree.SelectedNode = null;
            _tree.SelectionMode = QUARONEX.LibGo.WinForms.TreeViewAdv.TreeSelectionMode.Multi;
            _tree.ShiftFirstNode = true;
            _tree.UseColumns = true;
            // 
            // treeColumnDescr
            // 
            resources.ApplyResources(treeColumnDescr, "treeColumnDescr");
            treeColumnDescr.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // treeColumnCount
            // 
            resources.ApplyResources(treeColumnCount, "treeColumnCount");
            treeColumnCount.SortOrder = System.Windows.Forms.SortOrder.None;
            treeColumnCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // _nodeCheckBox
            // 
            _nodeCheckBox.DataPropertyName = "CheckState";
            _nodeCheckBox.EditEnabled = true;
            _nodeCheckBox.LeftMargin = 0;
            _nodeCheckBox.ParentColumn = treeColumnDescr;
            _nodeCheckBox.ThreeState = true;
            // 
            // _nodeStateIcon
            // 
            _nodeStateIcon.DataPropertyName = "NodeIcon";
            _nodeStateIcon.LeftMargin = 1;
            _nodeStateIcon.ParentColumn = treeColumnDescr;
            _nodeStateIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.AlwaysScale;
            // 
            // _nodeTextBox
            // 
            _nodeTextBox.DataPropertyName = "Name";
            _nodeTextBox.EditEnabled = true;
            _nodeTextBox.IncrementalSearchEnabled = true;
            _nodeTextBox.LeftMargin = 3;
            _nodeTextBox.ParentColumn = treeColumnDescr;
            _nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // _nodeTextBoxCount
            // 
            _nodeTextBoxCount.DataPropertyName = "SelectionCount";
            _nodeTextBoxCount.IncrementalSearchEnabled = true;
            _nodeTextBoxCount.LeftMargin = 3;
            _nodeTextBoxCount.ParentColumn = treeColumnCount;
            _nodeTextBoxCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            _nodeTextBoxCount.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // MapViewerTreeControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            Controls.Add(_tree);
            Name = "MapViewerTreeControl";
            ResumeLayout(false);
        }

        #endregion
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv _tree;
        public QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv Tree
        {
            get
            {
                return this._tree;
            }
        }
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumnDescr;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumnCount;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox _nodeCheckBox;
        public QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox NodeCheckBox
        {
            get
            {
                return this._nodeCheckBox;
            }
        }
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon;
        public QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon NodeStateIcon
        {
            get
            {
                return this._nodeStateIcon;
            }
        }
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox;
        public QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox NodeTextBox
        {
            get
            {
                return this._nodeTextBox;
            }
        }
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBoxCount;

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int LayerColumnSize
        {
            get
            {
                return (int)(treeColumnDescr.Width / QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling);
            }
            set
            {
                treeColumnDescr.Width = (int)(QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling * value);
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int SelectionCountColumnSize
        {
            get
            {
                return (int)(treeColumnCount.Width / QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling);
            }
            set
            {
                treeColumnCount.Width = (int)(QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling * value);
            }
        }
    }
}
