using System;
using System.Windows.Forms;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;

namespace QUARONEX.LibGo.WinForms.TreeViewAdv
{
    /// <summary>
    /// A dialog to pick one or more objects from a tree of wrapped objects (e.g. the layer tree).
    /// </summary>
    public partial class SelectFromTreeForm : Form
    {
        private readonly SelectFromTreeMode selectionMode;

        /// <summary>
        /// Single select of exactly one object.
        /// </summary>
        /// <param name="title">the dialog's title</param>
        /// <param name="hiddenRootNode">the root whose children are shown</param>
        /// <param name="selectedObject">an object to preselect</param>
        public SelectFromTreeForm(string title, IWrappedObjectNode hiddenRootNode, object selectedObject = null)
        {
            InitializeComponent();
            selectionMode = SelectFromTreeMode.SingleSelect;
            Text = title;
            _controlSelectFromTree.Initialize(title, hiddenRootNode, selectedObject);
            _controlSelectFromTree.SelectedDoubleClickedEvent += _controlSelectFromTree_SelectedDoubleClickedEvent;
        }

        /// <summary>
        /// Picks between minSelCount and maxSelCount objects (inclusive) in the given mode.
        /// </summary>
        /// <param name="title">the dialog's title</param>
        /// <param name="hiddenRootNode">the root whose children are shown</param>
        /// <param name="selectionMode">single select, multi select or checking</param>
        /// <param name="minSelCount">the fewest objects OK accepts</param>
        /// <param name="maxSelCount">the most objects OK accepts</param>
        /// <param name="selectedObjects">objects to preselect (or precheck)</param>
        public SelectFromTreeForm(string title, IWrappedObjectNode hiddenRootNode, SelectFromTreeMode selectionMode,
                                  int minSelCount = 0, int maxSelCount = int.MaxValue, params object[] selectedObjects)
        {
            InitializeComponent();
            this.selectionMode = selectionMode;
            Text = title;
            _controlSelectFromTree.Initialize(title, hiddenRootNode, selectionMode, minSelCount, maxSelCount, selectedObjects);
            _controlSelectFromTree.SelectedDoubleClickedEvent += _controlSelectFromTree_SelectedDoubleClickedEvent;
        }

        /// <summary>
        /// The objects picked: the preselection until OK accepts a new one.
        /// </summary>
        public object[] SelectedObjects => _controlSelectFromTree.SelectedObjects;

        /// <summary>
        /// The first object picked, or null.
        /// </summary>
        public object SelectedObject => _controlSelectFromTree.SelectedObject;

        private void accept()
        {
            // The dialog stays open while the selection breaks the min/max counts; the control
            // tells the user why.
            if (_controlSelectFromTree.DetermineSelection(true))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            accept();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// In single select a double click picks the node and closes the dialog; in the other modes
        /// it only selects, so several nodes can still be picked.
        /// </summary>
        private void _controlSelectFromTree_SelectedDoubleClickedEvent(object sender, EventArgs e)
        {
            if (selectionMode == SelectFromTreeMode.SingleSelect)
                accept();
        }
    }
}
