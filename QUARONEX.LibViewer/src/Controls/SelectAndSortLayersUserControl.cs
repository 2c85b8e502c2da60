/*
 * Keeps an ordered list of layers that the user builds by picking from a tree under a root layer,
 * then reorders, reverses or trims. Initialize must run first: it stores the manager, root layer
 * and classifier that the add dialog and the double-click rely on, and can seed the list from the
 * manager's current selection. Each edit changes the shared layers list, rebinds the list box to
 * it, restores a sensible selection, and raises one of three events so the host can react.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes;
using QUARONEX.LibViewer.Layer;


namespace QUARONEX.LibViewer.Controls
{
    public partial class SelectAndSortLayersUserControl : UserControl
    {
        /// <summary>
        /// Backing list bound to the list box; every button handler edits it in place and then
        /// rebinds.
        /// </summary>
        private readonly List<BaseLayer> layers = new List<BaseLayer>();
        private MapViewerManager main;

        private BaseLayer rootLayer;

        private IWrappedNodeClassifier nodeClassifier;

        public SelectAndSortLayersUserControl()
        {
            InitializeComponent();
        }

        public IEnumerable<BaseLayer> Layers => layers;

    

        /// <summary>
        /// Rebuilt from rootLayer and nodeClassifier on each access, so it is usable only after
        /// Initialize.
        /// </summary>
        private RootWrappedObjectNode root => BaseNodeWrapper<BaseLayer>.getWrappedLayersRoot(rootLayer, nodeClassifier, null);

        public event Action LayerAddedEvent;

        public event Action LayerRemovedEvent;

        public event Action LayerReorderedEvent;

        public void Initialize(MapViewerManager main, BaseLayer rootLayer, IWrappedNodeClassifier nodeClassifier, bool addSelectedLayers)
        {
            this.main = main;
            this.rootLayer = rootLayer;
            this.nodeClassifier = nodeClassifier;

            if (addSelectedLayers)
            {
                // Only selectable nodes under the root count, so selected layers outside that tree
                // are dropped; the manager's selection order is kept.
                UniqueList<BaseLayer> possibleLayers = root.NodeAndRealSubNodes.Where(p => p.Selectable).Select(n => n.WrappedObject).OfType<BaseLayer>().ToUniqueList();

                layers.AddRange(this.main.LayerSelection.SelectedLayers.Where(l => possibleLayers.Contains(l)));
                ResetList();

                // Raised inside Initialize, so handlers must be attached before the call to see
                // it.
                if (layers.Count > 0)
                    LayerAddedEvent?.Invoke();

            }
        }

        private void ResetList()
        {
            // Clearing DataSource first forces a rebind, since assigning the same list instance
            // again would not refresh the items.
            listBox1.DataSource = null;
            listBox1.DataSource = layers;
            listBox1.DisplayMember = "Name";
        }

        private void buttonUp_Click(object sender, EventArgs e)
        {
            List<int> indices = new List<int>();
            // Ascending order plus the indices check keep a selected block at the top intact: with
            // 0 and 1 selected, 0 cannot move and 1 finds 0 taken, so both stay; with 2 and 3
            // selected, they move to 1 and 2.
            foreach (int i in listBox1.SelectedIndices.Cast<int>().OrderBy(p => p))
            {
                if (i > 0 && !indices.Contains(i - 1))
                {
                    BaseLayer l = layers[i];
                    int ix = i - 1;
                    layers.RemoveAt(i);
                    layers.Insert(ix, l);
                    indices.Add(ix);
                }
                else
                {
                    indices.Add(i);
                }
            }

            // Rebinding drops the selection, so the recorded final positions are reselected
            // afterwards.
            ResetList();
            listBox1.SelectedIndices.Clear();
            indices.ForEach(listBox1.SelectedIndices.Add);

            LayerReorderedEvent?.Invoke();

        }

        private void buttonDown_Click(object sender, EventArgs e)
        {
            List<int> indices = new List<int>();
            // Mirror of moving up: descending order, so the last item and any item blocked by an
            // already placed neighbour stay where they are.
            foreach (int i in listBox1.SelectedIndices.Cast<int>().OrderByDescending(p => p))
            {
                if (i < layers.Count - 1 && !indices.Contains(i + 1))
                {
                    BaseLayer l = layers[i];
                    int ix = i + 1;
                    layers.RemoveAt(i);
                    layers.Insert(ix, l);
                    indices.Add(ix);
                }
                else
                {
                    indices.Add(i);
                }
            }

            ResetList();
            listBox1.SelectedIndices.Clear();
            indices.ForEach(listBox1.SelectedIndices.Add);

            LayerReorderedEvent?.Invoke();
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            var dlg = new SelectFromTreeForm(ResLibViewerStrings.Select_Layer, root, SelectFromTreeMode.Select);

            if (dlg.ShowDialogEx() == DialogResult.OK)
            {
                // Layers already in the list are skipped, so duplicates never enter it.
                var selected = dlg.SelectedObjects.Cast<BaseLayer>().Where(l => !layers.Contains(l)).ToList();

                if (selected.Count > 0)
                {
                    // Marks where the new entries begin so only they end up selected.
                    int cnt = layers.Count;

                    layers.AddRange(selected);

                    ResetList();

                    listBox1.SelectedIndices.Clear();
                    for (int i = cnt; i < layers.Count; i++)
                    {
                        listBox1.SelectedIndices.Add(i);
                    }

                    LayerAddedEvent?.Invoke();
                }

            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // Snapshot of the selected items taken before the list is changed; the event fires
            // even when nothing was selected.
            foreach (BaseLayer l in listBox1.SelectedItems.Cast<BaseLayer>().ToList())
            {
                layers.Remove(l);
            }

            ResetList();

            LayerRemovedEvent?.Invoke();
        }

        private void buttonInvert_Click(object sender, EventArgs e)
        {
            if (layers.Count > 0)
            {
                List<BaseLayer> selectedLayers = listBox1.SelectedItems.Cast<BaseLayer>().ToList();

                // Materialised before Clear, since a lazy reversed sequence would read the emptied
                // list.
                IEnumerable<BaseLayer> inverted = Layers.Reverse().ToList();

                layers.Clear();
                layers.AddRange(inverted);

                ResetList();

                listBox1.SelectedIndices.Clear();

                // Selection is restored by item, not index, because every position has changed.
                selectedLayers.ForEach(listBox1.SelectedItems.Add);

                LayerReorderedEvent?.Invoke();
            }
        }

        private void listBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Acts only on the first selected layer and hands it the manager's active map control.
            if (listBox1.SelectedItem is BaseLayer l)
                l.OnNodeLabelAltClick(main.GetActiveMapControl());
        }
    }
}
