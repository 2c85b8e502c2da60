/*
 * Provides the shared plumbing for toolbar commands that let the user pick layers from a drop-down
 * tree. The drop-down button is either handed in through the constructor or built in
 * AddGuiElements. Either path calls Initialize with this command and subscribes to the manager's
 * node and tree change events, and RemoveGuiElements undoes both. Subclasses supply SelectedLayers
 * and LayerClassifier and may override RootLayer, GetIconDrawer and SelectFromTreeMode. When the
 * layer tree changes, selected layers that have left it are pruned and the button is repainted.
 */
namespace QUARONEX.LibViewer.MapCommands
{
    using QUARONEX.LibViewer.Controls;
    using QUARONEX.LibViewer.Layer;
    using System.Linq;
    using System.Windows.Forms;

    public abstract class BaseSelectLayerCommand : BaseCommand
    {
        /// <summary>
        /// Null whenever no GUI is attached; the event handlers and status updates check it first
        /// and do nothing while it is null.
        /// </summary>
        protected SelectLayerToolStripDropDownButton dropDownButton;

        /// <summary>
        /// A null button leaves GUI setup to AddGuiElements; UpdateStatus runs last so a supplied
        /// button starts with matching Available and Enabled states.
        /// </summary>
        protected BaseSelectLayerCommand(MapViewerManager _main, string name, bool arrangeable, SelectLayerToolStripDropDownButton _dropDownButton, bool alsoWorksIn3D, params string[] requiredExtensions)
            : base(_main, name, null, arrangeable, alsoWorksIn3D, requiredExtensions)
        {
            dropDownButton = _dropDownButton;
            if (dropDownButton != null)
            {
                dropDownButton.Initialize(this);
                main.NodesChangedEvent += new NodesChangedEventHandler(main_NodesChangedEvent);
                main.TreeChangedEvent += new TreeChangedEventHandler(main_TreeChangedEvent);
            }

            UpdateStatus();
        }

        public MapViewerManager Main
        {
            get { return main; }
        }

        public override bool AllowKeyShortCut
        {
            get
            {
                return false;
            }
        }

        public override void AddGuiElements(object parent)
        {
            dropDownButton = new SelectLayerToolStripDropDownButton();
            dropDownButton.AutoSize = false;
            // The base sizes of 131 by 26 are multiplied by the scaling factor and rounded up,
            // e.g. a factor of 1.5 gives 197 by 39 pixels.
            dropDownButton.Width = (int)System.Math.Ceiling(131 * QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling);
            dropDownButton.Height = (int)System.Math.Ceiling(26 * QUARONEX.LibGo.Drawing.Vector.Symbology.DpiScaling);
            dropDownButton.Margin = new Padding(2, 0, 2, 0);
            dropDownButton.ToolTipText = Text;
            dropDownButton.DisplayStyle = ToolStripItemDisplayStyle.None;
            dropDownButton.BackColor = System.Drawing.SystemColors.Window;
            dropDownButton.Initialize(this);

            // Subscribing here covers commands created without a button; parent must be a
            // ToolStrip, otherwise the cast below throws.
            main.NodesChangedEvent += new NodesChangedEventHandler(main_NodesChangedEvent);
            main.TreeChangedEvent += new TreeChangedEventHandler(main_TreeChangedEvent);

            ((ToolStrip)parent).Items.Add(dropDownButton);
        }

        protected override void OnTextChanged()
        {
            base.OnTextChanged();
            if (dropDownButton != null)
            {
                // Falls back to the command text when no separate tooltip is set.
                dropDownButton.ToolTipText = string.IsNullOrEmpty(ToolTipText) ? Text : ToolTipText;
            }
        }

        public override void RemoveGuiElements()
        {
            if (dropDownButton != null)
            {
                // Detaching the drop-down and clearing the field turns later event callbacks into
                // no-ops even if they still arrive.
                dropDownButton.DropDown = null;
                dropDownButton = null;
            }

            // Removing with fresh delegate instances works because delegates compare equal by
            // target and method.
            main.NodesChangedEvent -= new NodesChangedEventHandler(main_NodesChangedEvent);
            main.TreeChangedEvent -= new TreeChangedEventHandler(main_TreeChangedEvent);
        }

        public void Invalidate()
        {
            if (dropDownButton != null)
                dropDownButton.Invalidate();
        }

        public sealed override void UpdateStatus()
        {
            base.UpdateStatus();
            if (dropDownButton != null)
            {
                // Available takes the item out of the strip layout, while Enabled only greys it
                // out.
                dropDownButton.Available = IsVisible;
                dropDownButton.Enabled = IsEnabled;
            }
        }

        /// <summary>
        /// Null stands for no selection; the tree-change handler never stores an empty array here.
        /// </summary>
        public abstract QUARONEX.LibViewer.Layer.BaseLayer[] SelectedLayers
        {
            get;
            set;
        }

        public abstract QUARONEX.LibGo.WinForms.TreeViewAdv.WrappedObjectNodes.IWrappedNodeClassifier LayerClassifier
        {
            get;
        }

        public virtual QUARONEX.LibViewer.Layer.BaseLayer RootLayer
        {
            get
            {
                return main.RootLayer;
            }
        }

        public virtual QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.IIconDrawer GetIconDrawer(QUARONEX.LibViewer.Layer.BaseLayer layer)
        {
            return new QUARONEX.LibGo.WinForms.TreeViewAdv.IconDrawing.NodeIconDrawer<QUARONEX.LibViewer.Layer.BaseLayer>(layer);
        }

        public virtual QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode SelectFromTreeMode
        {
            get
            {
                return QUARONEX.LibGo.WinForms.TreeViewAdv.SelectFromTreeMode.Single;
            }
        }

        private void main_TreeChangedEvent(MapViewerManager manager)
        {
            if (SelectedLayers != null)
            {
                // Layers whose GetTreeModelEvents returns null are treated as gone from the tree
                // and dropped. For example, a selection [A, B] where only B returns null becomes
                // [A], and one where both do becomes null. The setter runs only when something was
                // dropped.
                if (SelectedLayers.Any(l => l.GetTreeModelEvents() == null))
                {
                    BaseLayer[] newSelected = SelectedLayers.Where(l => l.GetTreeModelEvents() != null).ToArray();
                    if (newSelected.Length == 0)
                        newSelected = null;
                    SelectedLayers = newSelected;
                    // Repaints the button through the same path as a node change.
                    main_NodesChangedEvent(manager);
                }
            }
        }

        private void main_NodesChangedEvent(MapViewerManager manager)
        {
            // Repaints are skipped while the button is hidden.
            if (dropDownButton != null && IsVisible)
                dropDownButton.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // GUI elements are removed only when the manager reports that it removed this
                // command.
                if (main.RemoveMapCommand(this))
                {
                    RemoveGuiElements();
                }
            }
        }
    }
}
