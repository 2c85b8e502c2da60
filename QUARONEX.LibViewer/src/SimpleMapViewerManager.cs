/*
 * Hosts one map viewer in a SimpleMapViewerForm and hands the viewer-manager duties to that form:
 * extent commands, messages and the active control all come from it, and mouse moves over the map
 * update its coordinate label. The constructor builds the form before anything reads it, then sets
 * up the root layers, then passes itself to form.Init. Extra viewers throw and projects come back
 * null.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer
{
    public class SimpleMapViewerManager : GuiMapViewerManager
    {
        private readonly SimpleMapViewerForm form;
        public override Form Form => form;
        public MapControl MapControl => form.MapControl;

        /// <summary>
        /// The base constructor gets a fresh object here, where TopoCheckViewerManager passes its
        /// parent's LockObject, so this manager shares that argument with no other manager.
        /// </summary>
        public SimpleMapViewerManager(string mapViewerName,
             MapViewerManagerSettings mapViewerManagerSettings, string helpTopic = null, bool disableToc = false)
            : base(mapViewerManagerSettings, new object())
        {
            form = new SimpleMapViewerForm { Text = mapViewerName };
            InitializeRootLayers(new MapLayer(this), new MainGraphicsGroup(this), new MainLayerGroup(this));
            form.Init(this, helpTopic, disableToc);
        }
        public void AddToolStripItem(ToolStripItem item) => form.AddToolStripItem(item);

        public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;
        public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;
        public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;
        public override void ShowMessage(string msg, int timeMs = 2000) => form.ShowMessage(msg, timeMs);

        public override bool IsSingleMapViewer => true;

        /// <summary>
        /// While panning, the label keeps its last coordinate. Otherwise e.X, e.Y go through
        /// DPixelToMap into map units, are tagged with SpatialReference and are formatted as
        /// ViewingSettings say.
        /// </summary>
        public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            if (mapControl.IsPanning)
                return;

            DPoint pt = new DPoint(mapControl.MapInfo.DPixelToMap(e.X, e.Y), SpatialReference);
            form.toolStripStatusLabelXY.Text = MiscViewerHelpers.GetCoordinateString(pt, ViewingSettings.CoordinateDisplayFormat, ViewingSettings.CustomSpatRef);
        }
        public override void SetActiveControl(MapControl control) { form.ActiveControl = control; }
        /// <summary>
        /// Every call throws, so callers must not ask this manager for a second viewer.
        /// </summary>
        public override MapControl AddNewMapViewer() { throw new Exception("Cannot add new MapViewer!"); }
        public override IMapControl GetActiveMapControl() { return MapControl; }
        public override string ProjectExtension { get { return ""; } }
        /// <summary>
        /// Callers of CreateProject must handle null, and ProjectExtension gives them an empty
        /// string.
        /// </summary>
        public override BaseProject CreateProject(string filepath) { return null; }
    }
}
