/*
 * Shows the extensions in a tree with three-state check boxes and lets the user turn them on or
 * off, editing a working copy of the app's extension states rather than the live ones. The
 * constructor takes the copy, builds the tree from appConfig and binds the check-box column to the
 * copy through a state provider. Keyboard shortcuts and Reset change only the copy. Accept hands
 * it to appConfig and writes it to ExtensionStates.xml in the user folder, while Cancel closes
 * without touching appConfig.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeStatesProvider;

namespace QUARONEX.LibViewer.Forms
{
    public class ExtensionsForm : Form
    {
        #region Variables

        private readonly AppConfig appConfig;
        /// <summary>
        /// Working copy of the states; it reaches appConfig only in btnAccept_Click, so closing any
        /// other way discards every edit.
        /// </summary>
        private readonly ExtensionStates newStates;
        
        #endregion

        #region Constructor

        public ExtensionsForm(AppConfig appConfig)
        {
            this.appConfig = appConfig;
            // The copy must exist before it is handed to the check-state provider further down.
            newStates = this.appConfig.GetStatesCopy();

            InitializeComponent();
            GuiHelpers.FixDpiScalingIssues(this);

            ExtensionHiddenRootNode hiddenRootNode = new ExtensionTreeBuilder(appConfig, false).HiddenRoot;

            treeViewAdv.AutoRowHeight = false;
            treeViewAdv.SetHiddenRootNode(hiddenRootNode, null, null);

            // Check boxes read and write through a provider bound to newStates, so clicking a box
            // in the tree changes only the copy.
            _nodeCheckBox.CheckStates = new ExtensionNodeCheckStateProvider(newStates);

            treeViewAdv.KeyDown += treeViewAdv_KeyDown;
            HelpTopicProvider.ActiveHelp.InitHelpButton(btnShowHelp, this.GetType());
        }

        #endregion

        #region Private Methods

        private void treeViewAdv_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
                return;

            switch (e.KeyCode)
            {
                case Keys.Space:
                case Keys.X:
                    // The selection is copied to an array so both loops index the same nodes in
                    // the same order.
                    INode[] nodes = treeViewAdv.Selection.ToArray();

                    // All states are read before any is written, so each node's new state depends
                    // only on its state before the key press, not on changes made earlier in the
                    // loop.
                    bool[] checks = new bool[nodes.Length];

                    for (int i = 0; i < nodes.Length; ++i)
                        checks[i] = _nodeCheckBox.CheckStates.IsChecked(nodes[i]);

                    for (int i = 0; i < nodes.Length; ++i)
                    {
                        // A node reported as checked becomes Unchecked and any other becomes
                        // Checked, so two Space presses on one checked node leave it checked.
                        _nodeCheckBox.CheckStates.SetCheckState(nodes[i],
                            checks[i] ? CheckState.Unchecked : CheckState.Checked);
                    }

                    // The states were changed outside the tree's own editing, so the view is
                    // redrawn to show them.
                    treeViewAdv.UpdateView();
                    e.Handled = true;
                    break;

                case Keys.Delete:           // Disable extension, but don't apply yet
                    // Cast requires every selected node to be an ExtensionBaseNode.
                    foreach (ExtensionBaseNode node in treeViewAdv.Selection.Cast<ExtensionBaseNode>())
                    {
                        _nodeCheckBox.CheckStates.SetCheckState(node, CheckState.Unchecked);
                    }

                    treeViewAdv.UpdateView();
                    e.Handled = true;
                    break;

                case Keys.Insert:           // Enable extension, but don't apply yet
                    foreach (ExtensionBaseNode node in treeViewAdv.Selection.Cast<ExtensionBaseNode>())
                    {
                        _nodeCheckBox.CheckStates.SetCheckState(node, CheckState.Checked);
                    }

                    treeViewAdv.UpdateView();
                    e.Handled = true;
                    break;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            // The states are accepted before saving, so the file written below holds the edited
            // states.
            appConfig.AcceptExtensionStates(newStates);
            string userFolderPath = appConfig.GetProductSpecificUserFolderPath(true, out bool _);
            appConfig.SaveExtensionStates(PathEx.Combine(userFolderPath, "ExtensionStates.xml"));

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Only Optional and NonEditable entries go back to EnableByDefault; entries of any
            // other type keep their current value in the copy.
            foreach (ExtensionConfig config in appConfig.OptionalExtensions)
            {
                if (config.Type == ExtensionType.Optional ||
                    config.Type == ExtensionType.NonEditable)
                {
                    newStates.SetExtensionEnabled(config.ExtensionName, config.EnableByDefault);
                }
            }

            // Reset edits newStates directly, not through the tree, so the tree must be repainted
            // to show the defaults.
            treeViewAdv.UpdateView();
        }

        #endregion

        #region Dispose Method

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// MultiSameParent allows a multi-selection only among nodes with the same parent, and the
        /// key handlers act on that whole selection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtensionsForm));
            btnAccept = new Button();
            btnCancel = new Button();
            btnReset = new Button();
            btnShowHelp = new Button();
            treeViewAdv = new QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv();
            _nodeCheckBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox();
            _nodeStateIcon = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon();
            _nodeTextBox = new QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox();

            SuspendLayout();

            resources.ApplyResources(btnAccept, "btnAccept");
            btnAccept.Name = "btnAccept";
            btnAccept.UseVisualStyleBackColor = true;
            btnAccept.Click += btnAccept_Click;

            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;

            resources.ApplyResources(btnReset, "btnReset");
            btnReset.Name = "btnReset";
            btnReset.UseVisualStyleBackColor = true;
            btnReset.Click += btnReset_Click;

            resources.ApplyResources(btnShowHelp, "btnShowHelp");
            btnShowHelp.Cursor = Cursors.Hand;
            btnShowHelp.FlatAppearance.BorderSize = 0;
            btnShowHelp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnShowHelp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnShowHelp.Image = ResLibViewerImages.help_unselected;
            btnShowHelp.Name = "btnShowHelp";
            btnShowHelp.TabStop = false;
            btnShowHelp.UseVisualStyleBackColor = false;

            resources.ApplyResources(treeViewAdv, "treeViewAdv");
            treeViewAdv.BackColor = SystemColors.Window;
            treeViewAdv.DefaultToolTipProvider = null;
            treeViewAdv.DisplayDraggingNodes = true;
            treeViewAdv.DragDropMarkColor = Color.Black;
            treeViewAdv.LineColor = SystemColors.ControlDark;
            treeViewAdv.Name = "treeViewAdv";
            treeViewAdv.NodeControls.Add(_nodeCheckBox);
            treeViewAdv.NodeControls.Add(_nodeStateIcon);
            treeViewAdv.NodeControls.Add(_nodeTextBox);
            treeViewAdv.RowHeight = 20;
            treeViewAdv.SelectedNode = null;
            treeViewAdv.SelectionMode = TreeSelectionMode.MultiSameParent;

            _nodeCheckBox.DataPropertyName = "CheckState";
            _nodeCheckBox.EditEnabled = true;
            _nodeCheckBox.LeftMargin = 0;
            _nodeCheckBox.ParentColumn = null;
            _nodeCheckBox.ThreeState = true;
            _nodeCheckBox.VisualizeParent = false;

            _nodeStateIcon.DataPropertyName = "NodeIcon";
            _nodeStateIcon.LeftMargin = 1;
            _nodeStateIcon.ParentColumn = null;
            _nodeStateIcon.ScaleMode = ImageScaleMode.Clip;

            _nodeTextBox.DataPropertyName = "NameEx";
            _nodeTextBox.IncrementalSearchEnabled = true;
            _nodeTextBox.LeftMargin = 3;
            _nodeTextBox.ParentColumn = null;
            _nodeTextBox.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(treeViewAdv);
            Controls.Add(btnShowHelp);
            Controls.Add(btnReset);
            Controls.Add(btnCancel);
            Controls.Add(btnAccept);
            MinimizeBox = false;
            Name = "ExtensionsForm";
            ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private Button btnAccept;
        private Button btnCancel;
        private Button btnReset;
        private Button btnShowHelp;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.TreeViewAdv treeViewAdv;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeCheckBox _nodeCheckBox;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeStateIcon _nodeStateIcon;
        private QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls.NodeTextBox _nodeTextBox;
        #endregion
    }
}
