/*
 * Shows arrangeable command nodes in a multi-select tree grid where the user can check, rename and
 * reorder them by drag and drop. Initialize must be called after construction: it stores the reset
 * button, wires the node controls and the mouse and key handlers, then binds the root through
 * SetHiddenRootNode. Model events, check changes, drops and label edits all go through
 * SetCustomized, which sets ChangesWereMade, marks the root as custom and changed, and enables the
 * reset button. DragOver decides whether a drop is allowed, using the receiving parent's
 * AllowInsert and an ancestor check. DragDrop then moves the BaseArrangeableNode objects in the
 * model rather than the view rows.
 */
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
namespace QUARONEX.LibViewer.Helpers.ArrangeableCommands
{
    public class ArrangeCommandsControl : QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv
    {
        /// <summary>
        /// Supplied by Initialize. SetHiddenRootNode and SetCustomized both dereference it, so it
        /// must be set before a non-null root is bound.
        /// </summary>
        private Button resetToolbarsButton;
        private HiddenArrangeableRootNode hiddenRootNode;
        /// <summary>
        /// Kept so the handlers can be detached from the previous root's events when another root
        /// is bound. Without this, an old model would keep marking this control as customized.
        /// </summary>
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeModelEvents currentTreeModelEvents;

        private System.ComponentModel.IContainer components;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumnDescr;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumnReqExtension;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn treeColumnReqExtDisabled;
        private NodeCheckBox _nodeCheckBox;
        private NodeStateIcon _nodeStateIcon;
        private NodeTextBox _nodeTextBox;
        private NodeTextBox _nodeTextBoxReqExtensions;
        private NodeTextBox _nodeTextBoxReqExtDisabled;

        public ArrangeCommandsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only ever set to true in this class; nothing here resets it.
        /// </summary>
        public bool ChangesWereMade { get; private set; }

        /// <summary>
        /// The reset button is assigned first because SetHiddenRootNode reads it. The designer
        /// binds the checkbox to "CheckState" as three-state; here it is rebound to "Checked" as
        /// two-state.
        /// </summary>
        public void Initialize(HiddenArrangeableRootNode hiddenRootNode, Button resetToolbarsButton)
        {
            this.resetToolbarsButton = resetToolbarsButton;
            SelectionMode = TreeSelectionMode.Multi;
            AutoRowHeight = false;
            CurrentNodeChanged += _tree_CurrentNodeChanged;
            ShiftFirstNode = false;
            ItemDrag += treeViewAdv_ItemDrag;
            DragOver += treeViewAdv_DragOver;
            DragDrop += treeViewAdv_DragDrop;

            _nodeCheckBox.DataPropertyName = "Checked";
            _nodeCheckBox.ThreeState = false;
            _nodeCheckBox.IsVisibleValueNeeded += _nodeCheckBox_IsVisibleValueNeeded;
            _nodeCheckBox.CheckStateChanged += _nodeCheckBox_CheckStateChanged;
            _nodeTextBox.IsEditEnabledValueNeeded += _nodeTextBox_IsEditEnabledValueNeeded;
            _nodeTextBox.LabelChanged += _nodeTextBox_LabelChanged;
            NodeMouseDoubleClick += _tree_NodeMouseDoubleClick;
            NodeMouseClick += _tree_NodeMouseClick;

            KeyDown += _tree_KeyDown;

            // Passing false means binding the initial root does not count as a user change.
            SetHiddenRootNode(hiddenRootNode, false);

            hiddenRootNode.GetTreeModelEvents();

            SetCurrentNodeByTag(null);
        }

        void treeModelEvents_StructureChanged(object sender, TreeNodeEventArgs e)
        {
            SetCustomized();
        }

        void treeModelEvents_NodesInserted(object sender, TreeChildrenEventArgs e)
        {
            SetCustomized();
        }

        void treeModelEvents_NodesRemoved(object sender, TreeChildrenEventArgs e)
        {
            SetCustomized();
        }

        void treeModelEvents_NodesChanged(object sender, TreeChildrenEventArgs e)
        {
            SetCustomized();
        }

        void _nodeCheckBox_CheckStateChanged(object sender, TreeNodeEventArgs e)
        {
            SetCustomized();
        }

        /// <summary>
        /// Common sink for every kind of edit. Besides flagging this control, it writes
        /// IsCustomToolbars and WasChanged onto the bound root, so a root must already be bound.
        /// </summary>
        private void SetCustomized()
        {
            ChangesWereMade = true;
            hiddenRootNode.IsCustomToolbars = true;
            hiddenRootNode.WasChanged = true;
            resetToolbarsButton.Enabled = true;
        }

        /// <summary>
        /// Detaches from the old events first, then attaches to the new root's events. A null root
        /// only detaches; the stored root and events object stay as they were.
        /// </summary>
        public void SetHiddenRootNode(HiddenArrangeableRootNode hiddenRootNode, bool setAsChanged)
        {
            if (currentTreeModelEvents != null)
            {
                currentTreeModelEvents.NodesChanged -= treeModelEvents_NodesChanged;
                currentTreeModelEvents.NodesRemoved -= treeModelEvents_NodesRemoved;
                currentTreeModelEvents.NodesInserted -= treeModelEvents_NodesInserted;
                currentTreeModelEvents.StructureChanged -= treeModelEvents_StructureChanged;
            }
            if (hiddenRootNode != null)
            {
                base.SetHiddenRootNode(hiddenRootNode, null, null);
                this.hiddenRootNode = hiddenRootNode;
                currentTreeModelEvents = hiddenRootNode.GetTreeModelEvents();
                currentTreeModelEvents.NodesChanged += treeModelEvents_NodesChanged;
                currentTreeModelEvents.NodesRemoved += treeModelEvents_NodesRemoved;
                currentTreeModelEvents.NodesInserted += treeModelEvents_NodesInserted;
                currentTreeModelEvents.StructureChanged += treeModelEvents_StructureChanged;

                if (setAsChanged) ChangesWereMade = true;

                // Follows whether the new root already holds custom toolbars, so binding a root
                // can disable the button as well as enable it.
                resetToolbarsButton.Enabled = this.hiddenRootNode.IsCustomToolbars;
            }
        }

        /// <summary>
        /// The getter reads only the required-extension column; the setter shows or hides both
        /// extension columns together.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool ExtensionColumnsVisible
        {
            get
            {
                return treeColumnReqExtension.IsVisible;
            }
            set
            {
                treeColumnReqExtension.IsVisible = treeColumnReqExtDisabled.IsVisible = value;
            }
        }

        /// <summary>
        /// Always returns true, so every item drag starts a drag operation.
        /// </summary>
        private bool DetermineSelectionAllowsDragDrop()
        {
            return true;
        }

        private void treeViewAdv_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (DetermineSelectionAllowsDragDrop())
            {
                // Offers Copy and Move, but DragOver only ever grants Move or None.
                DoDragDropSelectedNodes(DragDropEffects.Copy | DragDropEffects.Move
                    );
            }
        }

        private void treeViewAdv_DragDrop(object sender, DragEventArgs e)
        {
            this.BeginUpdate();
            try
            {
                // The data format name must match the one DragOver checks.
                DraggedNodes dragModel = e.Data.GetData("DraggedNodes") as DraggedNodes;
                if (dragModel != null && dragModel.Nodes != null && dragModel.Nodes.Length > 0)
                {
                    SetCustomized();
                    TreeNodeAdv[] dragNodes = dragModel.Nodes;

                    var indices = new List<int>();

                    // Computes a layer index for each dragged node and sorts the nodes by it, so
                    // they are reinserted in their former relative order whatever the selection
                    // order. For example, selecting C and then A yields A, C. The same scratch
                    // list is passed to every call.
                    var dragIndices = new LayerGlobalIndex[dragNodes.Length];
                    for (int i = 0; i < dragNodes.Length; i++)
                    {
                        dragIndices[i] = LayerGlobalIndex.ComputeLayerIndex((BaseArrangeableNode)dragNodes[i].Tag, indices);
                    }
                    Array.Sort(dragIndices, dragNodes);


                    var dropPosition = DropPosition;
                    var dropNodeLayer = dropPosition.Node.Tag as BaseArrangeableNode;
                    // An Inside drop appends each dragged node to the end of the target's children
                    // and expands the target. The return still runs EndUpdate in the finally
                    // block.
                    if (dropPosition.Position == NodePosition.Inside)
                    {
                        foreach (TreeNodeAdv dragNode in dragNodes)
                        {
                            (dragNode.Tag as BaseArrangeableNode).RemoveFromParent();
                            dropNodeLayer.SubNodes.Add(dragNode.Tag as BaseArrangeableNode);
                        }
                        DropPosition.Node.IsExpanded = true;
                        return;
                    }

                    var dropParentNodeLayer = dropNodeLayer.ParentNode;
                    // The nodes go in front of the target. For After this is the drop node's next
                    // sibling, which is null when the drop node is last.
                    var dropTargetLayer = (dropPosition.Position == NodePosition.After)
                        ? dropNodeLayer.NextNode
                        : dropNodeLayer;
                    // A target that is itself dragged gives way to the next sibling that is not.
                    var draggedLayers = dragNodes.Select(n => n.Tag as BaseArrangeableNode).ToList();
                    while (dropTargetLayer != null && draggedLayers.Contains(dropTargetLayer))
                    {
                        dropTargetLayer = dropTargetLayer.NextNode;
                    }

                    // All dragged nodes are removed before the index is looked up, because
                    // removing them shifts positions. The target is never among the dragged nodes.
                    foreach (TreeNodeAdv dragNode in dragNodes)
                    {
                        (dragNode.Tag as BaseArrangeableNode).RemoveFromParent();
                    }
                    // Example: siblings A, B, C, D; drag B and D and drop After A. The target B is
                    // dragged, so it gives way to C. Removing B and D leaves A, C, so IndexOf(C)
                    // is 1. B is inserted at 1 and D at 2, giving A, B, D, C. An index of -1 makes
                    // every node append.
                    var dropIndex = dropParentNodeLayer.SubNodes.IndexOf(dropTargetLayer);
                    foreach (TreeNodeAdv dragNode in dragNodes)
                    {
                        var dragNodeLayer = dragNode.Tag as BaseArrangeableNode;

                        if (dropIndex == -1)
                        {
                            dropParentNodeLayer.SubNodes.Add(dragNodeLayer);
                        }
                        else
                        {
                            dropParentNodeLayer.SubNodes.Insert(dropIndex, dragNodeLayer);
                            // Advancing the index keeps the dragged nodes contiguous and in sorted
                            // order.
                            dropIndex++;
                        }
                    }
                }
            }
            finally
            {
                // Pairs BeginUpdate even on the early return or an exception.
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Grants Move only when nodes are being dragged, a drop node exists, the receiving parent
        /// accepts all dragged layers, and no dragged node is the receiving parent or one of its
        /// ancestors. Any exception yields None.
        /// </summary>
        private void treeViewAdv_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent("DraggedNodes"))
                {
                    if (DropPosition.Node != null)
                    {
                        DraggedNodes nodes = e.Data.GetData("DraggedNodes") as DraggedNodes;
                        if (nodes != null && nodes.Nodes != null && nodes.Nodes.Length > 0)
                        {
                            TreeNodeAdv[] dragNodes = nodes.Nodes;
                            IEnumerable<BaseArrangeableNode> dragLayers = dragNodes.Select(n => n.Tag as BaseArrangeableNode);
                            TreeNodeAdv dropParentNode = DropPosition.Node;
                            // For Before and After drops, the receiving parent is the drop node's
                            // parent rather than the drop node itself.
                            if (DropPosition.Position != NodePosition.Inside)
                            {
                                dropParentNode = dropParentNode.Parent;
                            }
                            var dropParentLayer = dropParentNode.Tag as BaseArrangeableNode;
                            if (!dropParentLayer.AllowInsert(dragLayers))
                            {
                                e.Effect = DragDropEffects.None;
                                return;
                            }

                            foreach (TreeNodeAdv dragNode in dragNodes)
                            {
                                if (!CheckNodeParent(dropParentNode, dragNode))
                                {
                                    e.Effect = DragDropEffects.None;
                                    return;
                                }
                            }

                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                        return;
                    }
                }
                e.Effect = DragDropEffects.None;
            }
            catch
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Walks up from parent to the root and returns false if node lies on that chain, which
        /// would place a node inside itself. Example: dropping X Inside its grandchild G checks G,
        /// then G's parent, then X, and returns false.
        /// </summary>
        private bool CheckNodeParent(TreeNodeAdv parent, TreeNodeAdv node)
        {
            while (parent != null)
            {
                if (node == parent)
                    return false;
                else
                    parent = parent.Parent;
            }
            return true;
        }

        void _nodeCheckBox_IsVisibleValueNeeded(object sender, NodeControlBoolValueEventArgs e)
        {
            // Hides the check box on ArrangeableToolStripPanel rows.
            e.Value = !(e.Node.Tag is ArrangeableToolStripPanel);
        }

        private void _tree_CurrentNodeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Space flips Checked on every selected item and redraws the view. The key is marked
        /// handled so it is not processed again.
        /// </summary>
        void _tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled && (e.KeyCode == Keys.Space))
            {
                foreach (BaseArrangeableNode node in Selection.Cast<BaseArrangeableNode>())
                {
                    node.Checked = !node.Checked;
                }
                UpdateView();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A right-click is marked handled and shows the clicked node's own context menu at the
        /// click location.
        /// </summary>
        void _tree_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                e.Handled = true;
                (e.Node.Tag as BaseArrangeableNode).ShowContextMenu(this, e.Location);
            }
        }

        private void _tree_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
        }

        /// <summary>
        /// Writes the edited label into the model through SetName, then counts the edit as a
        /// customization.
        /// </summary>
        void _nodeTextBox_LabelChanged(object sender, QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.LabelEventArgs e)
        {
            (e.Subject as BaseArrangeableNode).SetName(e.NewLabel);
            SetCustomized();
        }

        void _nodeTextBox_IsEditEnabledValueNeeded(object sender, QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeControlBoolValueEventArgs e)
        {
            // Only ArrangeableToolStrip and ArrangleableSplitButton rows can be renamed.
            e.Value = e.Node.Tag is ArrangeableToolStrip || e.Node.Tag is ArrangleableSplitButton;
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three columns: command, required extension and its state. The check box, state
        /// icon and name box all share the command column, in that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeColumnDescr = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this.treeColumnReqExtension = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this.treeColumnReqExtDisabled = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeColumn();
            this._nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            this._nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            this._nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this._nodeTextBoxReqExtensions = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this._nodeTextBoxReqExtDisabled = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();
            this.AllowDrop = true;
            this.DefaultToolTipProvider = null;
            this.DisplayDraggingNodes = true;
            this.DragDropMarkColor = System.Drawing.Color.Black;
            this.LineColor = System.Drawing.SystemColors.ControlDark;
            this.RowHeight = 24;
            this.UseColumns = true;
            this.Columns.Add(this.treeColumnDescr);
            this.Columns.Add(this.treeColumnReqExtension);
            this.Columns.Add(this.treeColumnReqExtDisabled);
            this.treeColumnDescr.Width = 450;
            this.treeColumnDescr.Header = ResLibViewerStrings.Command;
            this.treeColumnDescr.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnReqExtension.Width = 300;
            this.treeColumnReqExtension.Header = ResLibViewerStrings.Required_Extension;
            this.treeColumnReqExtension.SortOrder = System.Windows.Forms.SortOrder.None;
            this.treeColumnReqExtDisabled.Width = 80;
            this.treeColumnReqExtDisabled.Header = ResLibViewerStrings.RequiredExtension_State;
            this.treeColumnReqExtDisabled.SortOrder = System.Windows.Forms.SortOrder.None;
            this.NodeControls.Add(this._nodeCheckBox);
            this.NodeControls.Add(this._nodeStateIcon);
            this.NodeControls.Add(this._nodeTextBox);
            this.NodeControls.Add(this._nodeTextBoxReqExtensions);
            this.NodeControls.Add(this._nodeTextBoxReqExtDisabled);
            this._nodeCheckBox.DataPropertyName = "CheckState";
            this._nodeCheckBox.EditEnabled = true;
            this._nodeCheckBox.LeftMargin = 0;
            this._nodeCheckBox.ParentColumn = this.treeColumnDescr;
            this._nodeCheckBox.ThreeState = true;
            this._nodeStateIcon.DataPropertyName = "NodeIcon";
            this._nodeStateIcon.LeftMargin = 1;
            this._nodeStateIcon.ParentColumn = this.treeColumnDescr;
            this._nodeStateIcon.ScaleMode = QUARONEX.LibGo.WinForms.TreeViewAdv.ImageScaleMode.Clip;
            this._nodeTextBox.DataPropertyName = "Name";
            this._nodeTextBox.EditEnabled = true;
            this._nodeTextBox.IncrementalSearchEnabled = true;
            this._nodeTextBox.LeftMargin = 3;
            this._nodeTextBox.ParentColumn = this.treeColumnDescr;
            this._nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this._nodeTextBoxReqExtensions.DataPropertyName = "RequiredExtensionText";
            this._nodeTextBoxReqExtensions.EditEnabled = false;
            this._nodeTextBoxReqExtensions.IncrementalSearchEnabled = false;
            this._nodeTextBoxReqExtensions.ParentColumn = this.treeColumnReqExtension;
            this._nodeTextBoxReqExtensions.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this._nodeTextBoxReqExtDisabled.DataPropertyName = "RequiredExtensionDisabledText";
            this._nodeTextBoxReqExtDisabled.EditEnabled = false;
            this._nodeTextBoxReqExtDisabled.IncrementalSearchEnabled = false;
            this._nodeTextBoxReqExtDisabled.ParentColumn = this.treeColumnReqExtDisabled;
            this._nodeTextBoxReqExtDisabled.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
            this.Name = "Control_SelectFromTree";
            this.Size = new System.Drawing.Size(309, 258);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
