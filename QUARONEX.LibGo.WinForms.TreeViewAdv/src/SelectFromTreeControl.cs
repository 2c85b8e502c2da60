/*
 * A tree view that lets the user pick wrapped objects under a hidden root, either by selecting
 * rows (single or multi) or by ticking check boxes. Initialize must run first: it stores the mode
 * and count limits, hooks event handlers, installs the hidden root with a fresh selection manager,
 * then applies any presets through setSelectedObjects. setSelectedObjects walks the tree
 * depth-first and checks or selects every node whose wrapped object is in the preset list.
 * DetermineSelection reads back the selected or checked objects and enforces the minimum and
 * maximum counts. Only when both are met does it store the objects in SelectedObjects.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel.Design;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Collections;

#endregion

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// a generic form to select from tree objects
    /// </summary>
    public partial class SelectFromTreeControl : TreeViewAdv
    {
        #region Members

        public NodeStateIcon NodeStateIcon => _nodeStateIcon;

        public NodeCheckBox NodeCheckBox => _nodeCheckBox;

        /// <summary>
        /// Set by Initialize; the preset walk and the checked-object lookup in DetermineSelection
        /// both start from its children, never from the root itself.
        /// </summary>
        private IWrappedObjectNode hiddenRootNode;

        /// <summary>
        /// Decides whether presets and results go through the check-state provider (Checking) or
        /// the selection manager (any other mode).
        /// </summary>
        private SelectFromTreeMode selectionMode;

        private WrappedNodeCheckStateProvider nodeCheckStates;

        private WrappedNodeSelectionManager selection;

        /// <summary>
        /// Inclusive lower bound checked by DetermineSelection; for example, min 2 rejects one
        /// object and accepts two.
        /// </summary>
        private int minSelCount;

        /// <summary>
        /// Inclusive upper bound; Initialize forces it to 1 in SingleSelect whatever the caller
        /// passed.
        /// </summary>
        private int maxSelCount;

        /// <summary>
        /// the selected objects
        /// </summary>
        public object[] SelectedObjects
        {
            // Written by setSelectedObjects, which stores an empty array when no usable preset is
            // given, and by a successful DetermineSelection. A failed check leaves it unchanged.
            // It is null until one of them runs.
            get;
            private set;
        }

        public object SelectedObject
        {
            get
            {
                // Yields the first entry, or null when the array is null or empty.
                if (SelectedObjects != null &&
                    SelectedObjects.Length > 0)
                    return SelectedObjects[0];
                return null;
            }
        }
        #endregion

        #region Ctor/Init
        /// <summary>
        /// Default constructor: initializes all components of the control
        /// </summary>
        public SelectFromTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// occurs whenever a node was doubleclicked
        /// </summary>
        public event EventHandler SelectedDoubleClickedEvent;

        /// <summary>
        /// occurs whenever the CurrentNode changed
        /// </summary>
        public event EventHandler CurrentNodeChangedEvent;

        /// <summary>
        /// initializes the control to display only leaves as single select
        /// </summary>
        /// <param name="title">the control's title (as return value of .Text)</param>
        /// <param name="hiddenRootNode"></param>
        /// <param name="selectedObject">an object to select</param>
        public void Initialize(string title,
            IWrappedObjectNode hiddenRootNode,
            object selectedObject = null)
        {
            // Single selection with exactly one object required. A null selectedObject becomes a
            // one-element array holding null, which setSelectedObjects turns into an empty preset.
            Initialize(title, hiddenRootNode,
                SelectFromTreeMode.SingleSelect, 1, 1,
                new[] { selectedObject });
        }

        private bool iconsVisible = true;

        ///<summary> IconsVisible
        ///</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool IconsVisible
        {
            get
            {
                return iconsVisible;
            }
            set
            {
                // The change guard keeps the designer-created icon control from being added twice
                // or removed when it is not present.
                if (value != iconsVisible)
                {
                    if (value)
                    {
                        NodeControls.Add(_nodeStateIcon);
                    }
                    else
                    {
                        NodeControls.Remove(_nodeStateIcon);
                    }
                    iconsVisible = value;
                }
            }
        }

        /// <summary>
        /// initializes the control
        /// </summary>
        /// <param name="title">the control's title (as return value of .Text)</param>
        /// <param name="hiddenRootNode"></param>
        /// <param name="selectionMode"></param>
        /// <param name="minSelCount"></param>
        /// <param name="maxSelCount"></param>
        /// <param name="selectedObjects">an array of objects to preset as selected</param>
        public void Initialize(string title,
            IWrappedObjectNode hiddenRootNode,
            SelectFromTreeMode selectionMode,
            int minSelCount, int maxSelCount,
            params object[] selectedObjects)
        {
            this.Text = title;
            this.hiddenRootNode = hiddenRootNode;
            this.selectionMode = selectionMode;
            this.minSelCount = minSelCount;
            this.maxSelCount = maxSelCount;
            // Checking and multi-select both allow multi-row selection in the base tree; only
            // SingleSelect restricts it to one row.
            this.SelectionMode = (selectionMode == SelectFromTreeMode.SingleSelect) ? TreeSelectionMode.Single : TreeSelectionMode.Multi;
            if (this.selectionMode == SelectFromTreeMode.SingleSelect)
                this.maxSelCount = 1;

            this.AutoRowHeight = false;
            // Each handler is removed before it is added, so calling Initialize again does not
            // subscribe it twice.
            this.CurrentNodeChanged -= _tree_CurrentNodeChanged;
            this.CurrentNodeChanged += new EventHandler(_tree_CurrentNodeChanged);
            this.ShiftFirstNode = false;

            // A new provider per Initialize drops earlier checks. Its constructor flag is true
            // only in Checking mode, and it is shared with the check box control.
            this.nodeCheckStates = new WrappedNodeCheckStateProvider((this.selectionMode == SelectFromTreeMode.Checking));
            this._nodeCheckBox.CheckStates = nodeCheckStates;
            // Two-state checking replaces the three-state setting the designer applied.
            this._nodeCheckBox.ThreeState = false;
            this._nodeCheckBox.VisualizeParent = false;
            this._nodeTextBox.IsEditEnabledValueNeeded -= _nodeTextBox_IsEditEnabledValueNeeded;
            this._nodeTextBox.IsEditEnabledValueNeeded += _nodeTextBox_IsEditEnabledValueNeeded;
            this._nodeTextBox.LabelChanged -= _nodeTextBox_LabelChanged;
            this._nodeTextBox.LabelChanged += _nodeTextBox_LabelChanged;
            this.NodeMouseDoubleClick -= _tree_NodeMouseDoubleClick;
            this.NodeMouseDoubleClick += _tree_NodeMouseDoubleClick;
            this.NodeMouseClick -= _tree_NodeMouseClick;
            this.NodeMouseClick += _tree_NodeMouseClick;
            this.KeyDown -= _tree_KeyDown;
            this.KeyDown += _tree_KeyDown;


            // A fresh selection manager replaces any earlier one. It is handed to
            // SetHiddenRootNode together with the root and a new expand-state provider.
            this.selection = new WrappedNodeSelectionManager();
            SetHiddenRootNode(hiddenRootNode, selection, new WrappedObjectNodeExpandStateProvider());

            // Clears the current node by passing a null tag, then applies the presets.
            SetCurrentNodeByTag(null);
            this.setSelectedObjects(selectedObjects);
        }

        /// <summary>
        /// sets the selection
        /// </summary>
        /// <param name="_selectedObjects"></param>
        public void setSelectedObjects(params object[] _selectedObjects)
        {
            // A null array, an empty array or a single null element all produce an empty array.
            // With two or more elements the array is kept as given, nulls included. Example:
            // (null) gives empty; (a, null) keeps length 2.
            this.SelectedObjects = (_selectedObjects != null && (_selectedObjects.Length > 1 || (_selectedObjects.Length == 1 && _selectedObjects[0] != null)))
                                       ? _selectedObjects
                                       : new object[] { };

            // All marking happens between BeginUpdate and EndUpdate, and the finally block ensures
            // EndUpdate runs even after a logged exception.
            this.BeginUpdate();
            try
            {
                // Old checks or selection are cleared first, so presets replace the previous state
                // instead of adding to it.
                if (this.selectionMode == SelectFromTreeMode.Checking)
                {
                    this.nodeCheckStates.ClearStates();
                }
                else
                {
                    this.selection.ClearSelection();
                }

                if (this.SelectedObjects.Length > 0)
                {
                    // Nulls are dropped and duplicates collapse, so the tree walk tests each node
                    // against distinct non-null objects.
                    UniqueList<object> selectedObjectsSet = new UniqueList<object>();
                    foreach (object obj in SelectedObjects)
                    {
                        if (obj != null)
                        {
                            selectedObjectsSet.Add(obj);
                        }
                    }

                    selectWrappedNodes(hiddenRootNode.Children, selectedObjectsSet);

                    // After marking, the view scrolls to the base tree's selected node, if there
                    // is one.
                    var node = this.SelectedNode;
                    if (node != null)
                    {
                        ScrollTo(node);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; SelectedObjects still holds the preset
                // array even if marking stopped partway.
                GlobalLog.LogError(ex);
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Depth-first walk over every node below the given list. Each item is cast to
        /// IWrappedObjectNode, so a node of another type throws InvalidCastException, which
        /// setSelectedObjects logs.
        /// </summary>
        private void selectWrappedNodes(IEnumerable<INode> nodes, UniqueList<object> uniqueList)
        {
            foreach (IWrappedObjectNode node in nodes.Cast<IWrappedObjectNode>())
            {
                // A node is marked only if it is selectable and wraps a non-null object found in
                // the set. Every matching node is marked, so an object wrapped by several nodes
                // marks each of them.
                if (node.Selectable && node.WrappedObject != null && uniqueList.Contains(node.WrappedObject))
                {
                    if (this.selectionMode == SelectFromTreeMode.Checking)
                    {
                        this.nodeCheckStates.SetChecked(node, true);
                    }
                    else
                    {
                        this.selection.Select(node);
                    }
                }

                // The walk descends into every non-leaf whether or not the node itself matched, so
                // a parent and its children can both be marked.
                if (!node.IsLeaf)
                {
                    selectWrappedNodes(node.Children, uniqueList);
                }
            }
        }
        #endregion

        #region event handling methods
        /// <summary>
        /// Re-raises the base event with this control as sender and null event arguments.
        /// </summary>
        private void _tree_CurrentNodeChanged(object sender, EventArgs e)
        {
            if (CurrentNodeChangedEvent != null)
                CurrentNodeChangedEvent(this, null);
        }

        /// <summary>
        /// Shortcuts work only in Checking mode and only if no earlier handler set Handled. X or
        /// Space flips the check of each selectable node held by the private selection manager.
        /// Delete and Insert set Unchecked or Checked on selectable nodes of the base Selection,
        /// through the check box provider that Initialize set to nodeCheckStates.
        /// </summary>
        private void _tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled && (this.selectionMode == SelectFromTreeMode.Checking))
            {
                // check / uncheck
                if ((e.KeyCode == Keys.X) || (e.KeyCode == Keys.Space))
                {

                    this.BeginUpdate();
                    try
                    {
                        foreach (IWrappedObjectNode node in this.selection.Cast<IWrappedObjectNode>())
                        {
                            if (node.Selectable)
                            {
                                this.nodeCheckStates.SetChecked(node, !this.nodeCheckStates.IsChecked(node));
                            }
                        }
                    }
                    finally
                    {
                        this.EndUpdate();
                    }
                    // Marking the key handled stops it from reaching later handlers.
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Delete)
                {
                    this.BeginUpdate();
                    try
                    {
                        foreach (IWrappedObjectNode node in this.Selection.Cast<IWrappedObjectNode>())
                        {
                            if (node.Selectable)
                            {
                                this._nodeCheckBox.CheckStates.SetCheckState(node, CheckState.Unchecked);
                            }
                        }
                    }
                    finally
                    {
                        this.EndUpdate();
                    }

                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Insert)
                {

                    this.BeginUpdate();
                    try
                    {
                        foreach (IWrappedObjectNode node in this.Selection.Cast<IWrappedObjectNode>())
                        {
                            if (node.Selectable)
                            {
                                this._nodeCheckBox.CheckStates.SetCheckState(node, CheckState.Checked);
                            }
                        }
                    }
                    finally
                    {
                        this.EndUpdate();
                    }

                    e.Handled = true;
                }
            }
        }

        private void _tree_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
        }

        /// <summary>
        /// Raises the double-click event with null event arguments. Callers read the chosen objects
        /// separately, for example through DetermineSelection.
        /// </summary>
        private void _tree_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (SelectedDoubleClickedEvent != null)
                SelectedDoubleClickedEvent(this, null);
        }

        private void _nodeTextBox_LabelChanged(object sender, LabelEventArgs e)
        {
        }

        /// <summary>
        /// Reports false for every node, so label editing stays off despite the designer enabling
        /// it.
        /// </summary>
        private void _nodeTextBox_IsEditEnabledValueNeeded(object sender, NodeControlBoolValueEventArgs e)
        {
            e.Value = false;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// determines, whether the selection matches the minSelCount/maxSelCount requirements
        /// </summary>
        /// <returns>true if match successful, else false</returns>
        public bool DetermineSelection(bool showMessage = true)
        {
            // Returns true and stores the objects only when their count lies within the limits.
            // Otherwise it builds a message, shows it only if showMessage is true, and returns
            // false. Example: multi-select with min 2 and max 5 accepts three objects; one object
            // fails with the not-enough message.
            string resultsMessage = null;
            object[] selections;
            if (this.selectionMode != SelectFromTreeMode.Checking)
            {
                // Non-checking modes count the selection manager's objects; Checking counts
                // checked objects found under the hidden root's children.
                selections = this.selection.GetSelectedObjects();
                if (selections.Length < minSelCount)
                {
                    // SingleSelect uses a message without a count; other modes include the minimum
                    // in theirs.
                    if (this.selectionMode == SelectFromTreeMode.SingleSelect)
                    {
                        resultsMessage = ResLibGoStrings.No_object_selected_;
                    }
                    else
                    {
                        resultsMessage =
                            string.Format(
                                ResLibGoStrings.Not_enough_objects_selected__Minimum__0___, minSelCount);
                    }
                }
                else if (selections.Length > maxSelCount)
                {
                    resultsMessage =
                        string.Format(
                            ResLibGoStrings.Too_many_objects_selected__Maximum__0___,
                            maxSelCount);
                }
            }
            else
            {
                selections = this.nodeCheckStates.GetCheckedObjects(this.hiddenRootNode.Children);
                if (selections.Length < minSelCount)
                {
                    resultsMessage = string.Format(ResLibGoStrings.Not_enough_objects_checked__Minimum__0___, minSelCount);
                }
                else if (selections.Length > maxSelCount)
                {
                    resultsMessage = string.Format(ResLibGoStrings.Too_many_objects_checked__Maximum__0___, maxSelCount);
                }
            }

            if (resultsMessage != null)
            {
                if (showMessage)
                    MessageBoxEx.Show(this, resultsMessage, Text, MessageBoxExButtons.OK,
                                      MessageBoxExIcon.Hand);
                return false;
            }
            // Only a passing check reaches this point, so SelectedObjects always holds a count
            // within the limits after it returns true.
            SelectedObjects = selections;
            return true;
        }
        #endregion
    }
}
