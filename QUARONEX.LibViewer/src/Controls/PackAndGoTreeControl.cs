/*
 * A multi-column tree lists pack-and-go layer settings nodes with a check box, two icons, name,
 * description and size, and lets the user change the checks of the selected nodes from the
 * keyboard. InitializeComponent builds the three columns and six node controls. Initialize then
 * sets the title and multi-select and wires the event handlers, and UpdateRootNode loads a hidden
 * root together with a new selection manager. Double-clicking a node's description or settings
 * icon opens a property grid on its settings, and column widths follow the control's width.
 */
using System;
using System.Linq;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.Controls
{
    public class PackAndGoTreeControl : QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv
    {
        /// <summary>
        /// Replaced on each UpdateRootNode call and passed to SetHiddenRootNode; the X and Space
        /// keys read the nodes from this field, while Delete and Insert read the inherited
        /// Selection property.
        /// </summary>
        private WrappedNodeSelectionManager selection;

        private System.ComponentModel.IContainer components;
        private NodeStateIcon _nodeStateIcon;
        private NodeCheckBox _nodeCheckBox;
        private NodeTextBox _nodeTextBox;
        private NodeStateIcon _nodeSettingsIcon;
        private NodeTextBox _nodeTextBoxDescr;
        private NodeTextBox _nodeTextBoxSize;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumn1;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumn2;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumn3;

        public PackAndGoTreeControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each call subscribes every handler again, so this is not meant to be repeated on the
        /// same instance.
        /// </summary>
        public void Initialize(string title)
        {
            Text = title;
            this.SelectionMode = QUARONEX.LibGo.WinForms.TreeViewAdv.TreeSelectionMode.Multi;
            this.AutoRowHeight = false;
            this.CurrentNodeChanged += _tree_CurrentNodeChanged;
            this.ShiftFirstNode = false;
            // Replaces the designer's ThreeState = true, so a click only switches between checked
            // and unchecked.
            _nodeCheckBox.ThreeState = false;
            _nodeTextBox.IsEditEnabledValueNeeded += _nodeTextBox_IsEditEnabledValueNeeded;
            _nodeTextBox.LabelChanged += new System.EventHandler<LabelEventArgs>(this._nodeTextBox_LabelChanged);
            this.NodeMouseDoubleClick += new System.EventHandler<QUARONEX.LibGo.WinForms.TreeViewAdv.TreeNodeAdvMouseEventArgs>(this._tree_NodeMouseDoubleClick);
            this.NodeMouseClick += new System.EventHandler<QUARONEX.LibGo.WinForms.TreeViewAdv.TreeNodeAdvMouseEventArgs>(this._tree_NodeMouseClick);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this._tree_KeyDown);
        }

        public void UpdateRootNode(INode hiddenRootNode)
        {
            // A fresh manager means no selection carries over from the previous tree, and
            // SetCurrentNodeByTag(null) then leaves no current node.
            selection = new WrappedNodeSelectionManager();
            this.SetHiddenRootNode(hiddenRootNode, selection, null);
            this.SetCurrentNodeByTag(null);
        }

        private void _tree_CurrentNodeChanged(object sender, System.EventArgs e)
        {
        }

        private void _tree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (!e.Handled)
            {
                // Each selected node's check is inverted on its own, so two checked nodes and one
                // unchecked node end as two unchecked and one checked. The cast requires every
                // selected item to be a PackAndGoLayerSettingsNode.
                if (e.KeyCode == System.Windows.Forms.Keys.X || e.KeyCode == System.Windows.Forms.Keys.Space)
                {
                    BeginUpdate();
                    try
                    {
                        foreach (PackAndGoLayerSettingsNode node in selection.Cast<PackAndGoLayerSettingsNode>())
                        {
                            var value = node.Checked;
                            node.Checked = !value;
                        }
                    }
                    finally
                    {
                        // Runs in finally, so the redraw batch started by BeginUpdate is closed
                        // even if a cast throws.
                        EndUpdate();
                    }
                    e.Handled = true;
                }

                // Delete unchecks and Insert checks every selected node regardless of its current
                // state; setting Handled stops further key processing.
                if (e.KeyCode == System.Windows.Forms.Keys.Delete)
                {
                    BeginUpdate();
                    try
                    {
                        foreach (PackAndGoLayerSettingsNode node in this.Selection.Cast<PackAndGoLayerSettingsNode>())
                        {
                            node.Checked = false;
                        }
                    }
                    finally
                    {
                        EndUpdate();
                    }
                    e.Handled = true;
                }

                if (e.KeyCode == System.Windows.Forms.Keys.Insert)
                {
                    BeginUpdate();
                    try
                    {
                        foreach (PackAndGoLayerSettingsNode node in this.Selection.Cast<PackAndGoLayerSettingsNode>())
                        {
                            node.Checked = true;
                        }
                    }
                    finally
                    {
                        EndUpdate();
                    }
                    e.Handled = true;
                }
            }
        }

        private void _tree_NodeMouseClick(object sender, QUARONEX.LibGo.WinForms.TreeViewAdv.TreeNodeAdvMouseEventArgs e)
        {
        }

        private void _tree_NodeMouseDoubleClick(object sender, QUARONEX.LibGo.WinForms.TreeViewAdv.TreeNodeAdvMouseEventArgs e)
        {
            // Only the two second-column controls open the dialog, and Handled is set only when
            // the node's settings report properties.
            if (e.Control == _nodeTextBoxDescr || e.Control == _nodeSettingsIcon)
            {
                if (((PackAndGoLayerSettingsNode)e.Node.Tag).PackAndGoLayerSettings.HasProperties)
                {
                    GuiHelpers.ShowDialogEx(new QUARONEX.LibGo.WinForms.Forms.PropertyGridForm(ResLibViewerStrings.Settings, true, true, new[] { ((PackAndGoLayerSettingsNode)e.Node.Tag).PackAndGoLayerSettings.PropBag }));
                    e.Handled = true;
                }
            }
        }

        private void _nodeTextBox_LabelChanged(object sender, LabelEventArgs e)
        {
        }

        private void _nodeTextBox_IsEditEnabledValueNeeded(object sender, NodeControlBoolValueEventArgs e)
        {
            // Always false, so names cannot be edited in place even though the designer enables
            // editing.
            e.Value = false;
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // Width 530 gives w = 500 and columns of 200, 225 and 75; width 80 gives w = 50, and
            // the 25 minimum turns 20, 22 and 7 into 25 each, wider in total than the client area.
            int w = ClientSize.Width - 30;
            treeColumn1.Width = (int)Math.Max(w * 0.4, 25);
            treeColumn2.Width = (int)Math.Max(w * 0.45, 25);
            treeColumn3.Width = (int)Math.Max(w * 0.15, 25);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackAndGoTreeControl));
            this._nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            this.treeColumn1 = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this._nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            this._nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this._nodeTextBoxDescr = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this.treeColumn2 = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this._nodeSettingsIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            this._nodeTextBoxSize = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this.treeColumn3 = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this.SuspendLayout();
            // 
            // _nodeCheckBox
            // 
            this._nodeCheckBox.DataPropertyName = "Checked";
            this._nodeCheckBox.EditEnabled = true;
            this._nodeCheckBox.LeftMargin = 0;
            this._nodeCheckBox.ParentColumn = this.treeColumn1;
            this._nodeCheckBox.ThreeState = true;
            // 
            // treeColumn1
            // 
            resources.ApplyResources(this.treeColumn1, "treeColumn1");
            this.treeColumn1.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // _nodeStateIcon
            // 
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = this.treeColumn1;
            this._nodeStateIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.Clip;
            // 
            // _nodeTextBox
            // 
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.EditEnabled = true;
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = this.treeColumn1;
            this._nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // _nodeTextBoxDescr
            // 
            this._nodeTextBoxDescr.DataPropertyName = "Description";
            this._nodeTextBoxDescr.IncrementalSearchEnabled = true;
            this._nodeTextBoxDescr.LeftMargin = 0;
            this._nodeTextBoxDescr.ParentColumn = this.treeColumn2;
            this._nodeTextBoxDescr.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // treeColumn2
            // 
            resources.ApplyResources(this.treeColumn2, "treeColumn2");
            this.treeColumn2.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // _nodeSettingsIcon
            // 
            this._nodeSettingsIcon.DataPropertyName = "SettingsIcon";
            this._nodeSettingsIcon.LeftMargin = 0;
            this._nodeSettingsIcon.ParentColumn = this.treeColumn2;
            this._nodeSettingsIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.Clip;
            // 
            // _nodeTextBoxSize
            // 
            this._nodeTextBoxSize.DataPropertyName = "PackSize";
            this._nodeTextBoxSize.IncrementalSearchEnabled = true;
            this._nodeTextBoxSize.LeftMargin = 3;
            this._nodeTextBoxSize.ParentColumn = this.treeColumn3;
            this._nodeTextBoxSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._nodeTextBoxSize.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            // 
            // treeColumn3
            // 
            resources.ApplyResources(this.treeColumn3, "treeColumn3");
            this.treeColumn3.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // Control_SelectFromTree
            // 
            this.Columns.Add(this.treeColumn1);
            this.Columns.Add(this.treeColumn2);
            this.Columns.Add(this.treeColumn3);
            this.DisplayDraggingNodes = true;
            this.FullRowSelect = true;
            this.Name = "Control_SelectFromTree";
            this.NodeControls.Add(this._nodeCheckBox);
            this.NodeControls.Add(this._nodeStateIcon);
            this.NodeControls.Add(this._nodeSettingsIcon);
            this.NodeControls.Add(this._nodeTextBox);
            this.NodeControls.Add(this._nodeTextBoxDescr);
            this.NodeControls.Add(this._nodeTextBoxSize);
            this.RowHeight = 24;
            resources.ApplyResources(this, "$this");
            this.UseColumns = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
