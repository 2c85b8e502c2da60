/*
 * Dialog that lists a flat set of objects as checkable rows under a hidden root so the user can
 * tick several of them. The constructor wraps each item in a node and labels it by an optional
 * property or by ToString. It hands the root and the pre-selected items to the tree control in
 * checking mode, then sizes the window from the widest label and the item count. OK asks the
 * control to determine the selection before closing, and SelectedObjects reads the result
 * afterwards. The all, none and invert buttons set check states on the control directly and then
 * refresh it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// A little dialog, which allows for selecting multiple objects from a tree view
    /// </summary>
    public partial class MultiSelectFromTreeForm : Form
    {
        public MultiSelectFromTreeForm(string title, string description, System.Collections.ICollection items,
                                                      System.Collections.IList preSelectedItems,
                                                      string displaymember = null, string acceptButtonText = null, string helpTopic = null)
        {
            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);
            // set title
            Text = title;

            // initialize tree view
            var maxWidth = 0;
            var root = new RootWrappedObjectNode(new object());
            foreach (var item in items)
            {
                // The label comes from the property named by displaymember when that property
                // exists and returns non-null. Otherwise it falls back to ToString, so a
                // misspelled member name fails silently.
                var displayname = (string.IsNullOrEmpty(displaymember) ? null : item.GetType().GetProperty(displaymember)?.GetValue(item)?.ToString()) ??
                                  item.ToString();
                root.SubNodes.Add(new WrappedObjectNode(item, displayname, false, true, null));
                // Tracks the widest label in the tree's font, which sets the form width below.
                maxWidth = Math.Max(maxWidth, TextRenderer.MeasureText(displayname, _controlSelectFromTree.Font).Width);
            }

            // select pre-selected items

                _controlSelectFromTree.Initialize(title, root, SelectFromTreeMode.Checking, 0, int.MaxValue,
                preSelectedItems?.Cast<object>().ToArray());
            _controlSelectFromTree.RowHeight = 16;
            // Adjust title
            if (title != null)
            {
                Text = title;
                label1.Text = title+":";
            }

            if (!string.IsNullOrWhiteSpace(acceptButtonText))
            {
                button_OK.Text = acceptButtonText;
            }

            // Adjust description
            if (description != null)
            {
                // A description replaces the title-based label text set above.
                label1.Text = description;
            }

            // Adjust for more items and adjust size (40 is a magic number)
            Width = maxWidth + 40 * (int) GuiHelpers.DpiScaling;
            // Height grows by 17 per item from 135 and is capped at 700 before DPI scaling: 10
            // items give 305, and 40 items give 815, capped to 700.
            Height = (int) GuiHelpers.DpiScaling*Math.Min(135 + root.SubNodes.Count * 17, 700);
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, helpTopic, null);
        }

        /// <summary>
        /// Gets all objects that are selected in the select from tree view.
        /// </summary>
        public List<object> SelectedObjects => _controlSelectFromTree.SelectedObjects.ToList();

        /// <summary>
        /// OK-Click: Accepting the selection and closing the dialog
        /// </summary>
        private void button_OK_Click(object sender, EventArgs e)
        {
            // Closes only when the control accepts the selection; otherwise the dialog stays open.
            if (_controlSelectFromTree.DetermineSelection(true))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_all_Click(object sender, EventArgs e)
        {
            // Acts only on the rows currently selected in the tree, not on every item, keyed by
            // the node object held in each row's Tag.
            foreach (
                var node in _controlSelectFromTree.SelectedNodes.Select(p => p.Tag))
            {
                _controlSelectFromTree.NodeCheckBox.CheckStates.SetCheckState(node,
                                                                              CheckState.Checked);
            }
            _controlSelectFromTree.Refresh();
        }

        private void button_none_Click(object sender, EventArgs e)
        {
            foreach (
                var node in _controlSelectFromTree.SelectedNodes.Select(p => p.Tag))
            {
                _controlSelectFromTree.NodeCheckBox.CheckStates.SetCheckState(node,
                    CheckState.Unchecked);
            }
            _controlSelectFromTree.Refresh();
        }

        private void button_inv_Click(object sender, EventArgs e)
        {
            // Unlike all and none, invert walks every child of the hidden root, so it flips all
            // items whether or not they are selected. Any state other than Checked becomes
            // Checked.
            foreach (
                var node in _controlSelectFromTree.HiddenRootNode.Children)
            {
                _controlSelectFromTree.NodeCheckBox.CheckStates.SetCheckState(node,
                    _controlSelectFromTree.NodeCheckBox.CheckStates.GetCheckState(node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            }
            _controlSelectFromTree.Refresh();
        }
    }
}
