using System.Windows.Forms;

using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.NodeControls;
using QUARONEX.LibViewer.Controls;
using QUARONEX.LibViewer.Helpers;

namespace QUARONEX.LibViewer.ViewerForms
{
    /// <summary>
    /// Content of a 2D map window: the layer tree (table of contents) on the left of a split
    /// container and the map control on the right. The tree can be moved into its own dock window
    /// (TOCIsSeparate), which then takes the tree control away from this form.
    /// </summary>
    public class MapViewerForm : UserControl
    {
        private readonly SplitContainer splitContainer;
        private bool tocIsSeparate;

        public MapViewerForm(DockableMapViewerForm dockableMapViewerForm)
        {
            splitContainer = new SplitContainer();
            MapViewerTreeControl = new MapViewerTreeControl();
            MapControl = new MapControl();

            SuspendLayout();
            splitContainer.SuspendLayout();

            splitContainer.Dock = DockStyle.Fill;
            splitContainer.BorderStyle = BorderStyle.Fixed3D;
            splitContainer.FixedPanel = FixedPanel.Panel1;
            splitContainer.Name = "splitContainer";

            MapViewerTreeControl.Dock = DockStyle.Fill;
            MapViewerTreeControl.Name = "mapViewerTreeControl";
            splitContainer.Panel1.Controls.Add(MapViewerTreeControl);

            MapControl.Dock = DockStyle.Fill;
            MapControl.AllowDrop = true;
            MapControl.Name = "mapControl";
            splitContainer.Panel2.Controls.Add(MapControl);

            AutoScaleMode = AutoScaleMode.Dpi;
            Size = new System.Drawing.Size(800, 600);
            Controls.Add(splitContainer);
            Name = "MapViewerForm";

            splitContainer.ResumeLayout(false);
            ResumeLayout(false);

            TOCSize = 182;
            MapViewerTreeControl.Initialize(MapControl);
        }

        public MapControl MapControl { get; }

        public MapViewerTreeControl MapViewerTreeControl { get; }

        public TreeViewAdv TreeViewAdv => MapViewerTreeControl.Tree;

        public NodeCheckBox NodeCheckBox => MapViewerTreeControl.NodeCheckBox;

        public NodeStateIcon NodeStateIcon => MapViewerTreeControl.NodeStateIcon;

        public NodeTextBox NodeTextBox => MapViewerTreeControl.NodeTextBox;

        /// <summary>
        /// True while the tree is shown in its own dock window; the tree panel of this form is then
        /// collapsed. Set back to false, the tree control returns into this form.
        /// </summary>
        public bool TOCIsSeparate
        {
            get => tocIsSeparate;
            set
            {
                tocIsSeparate = value;
                if (value)
                    splitContainer.Panel1Collapsed = true;
                else
                {
                    if (MapViewerTreeControl.Parent != splitContainer.Panel1)
                    {
                        MapViewerTreeControl.Parent?.Controls.Remove(MapViewerTreeControl);
                        MapViewerTreeControl.Dock = DockStyle.Fill;
                        splitContainer.Panel1.Controls.Add(MapViewerTreeControl);
                    }
                    splitContainer.Panel1Collapsed = false;
                }
            }
        }

        /// <summary>
        /// Whether the tree panel beside the map is shown.
        /// </summary>
        public bool TOCVisible
        {
            get => !splitContainer.Panel1Collapsed;
            set => splitContainer.Panel1Collapsed = !value;
        }

        /// <summary>
        /// Width of the tree panel in unscaled (96 dpi) pixels.
        /// </summary>
        public int TOCSize
        {
            get => (int)(splitContainer.SplitterDistance / Symbology.DpiScaling);
            set => splitContainer.SplitterDistance = (int)(value * Symbology.DpiScaling);
        }

        /// <summary>
        /// Applies the viewer settings that shape this window: the selected-features count column
        /// of the tree is shown when the setting includes 2D maps.
        /// </summary>
        public void UpdateGui()
        {
            var setting = MapControl.Main.OtherSettings.SelectedFeaturesCountColumn;
            MapViewerTreeControl.SetFeatureCountColumnVisible(setting == ViewerSettingEnum.Only2D || setting == ViewerSettingEnum.Both);
        }
    }
}
