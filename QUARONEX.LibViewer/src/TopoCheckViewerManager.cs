/*
 * Runs a single-map viewer in a TopoCheckViewerForm that is tied to a parent manager. Its settings
 * are built from the parent's AppConfig and the parent itself, and the base constructor receives
 * the parent's LockObject, so both managers hold the same lock object. The form supplies the
 * extent commands, messages and the active control, and mouse moves write map coordinates into its
 * status label. Adding viewers throws and project support is empty.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.MapCommands;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using System.Collections.Generic;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.TopoCheck;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer
{
    public class TopoCheckViewerManager : GuiMapViewerManager
    {
        private readonly TopoCheckViewerForm form;
        public override Form Form => form;
        public MapControl MapControl => form.MapControl;

        /// <summary>
        /// These are public readonly fields, so the collections can't be replaced, but any code
        /// holding the manager can change their contents.
        /// </summary>
        public readonly List<PolygonLayer> CheckedPolyLayers = new List<PolygonLayer>();

        public readonly UniqueList<string> CheckedLayers = new UniqueList<string>();
        public readonly UniqueList<string> UnCheckedLayers = new UniqueList<string>();

        /// <summary>
        /// The form is assigned first because every form-backed member reads it, and form.Init runs
        /// last, once the root layers exist.
        /// </summary>
        public TopoCheckViewerManager(string mapViewerName, MapViewerManager parentManager)
            : base(new MapViewerManagerSettings(parentManager.AppConfig, parentManager, null, false, true, null, false, false, false), parentManager.LockObject)
        {
            form = new TopoCheckViewerForm { Text = mapViewerName };
            InitializeRootLayers(new MapLayer(this), new MainGraphicsGroup(this), new MainLayerGroup(this));
            form.Init(this);
        }

        public override LastExtentCommand LastExtentCommand => form.lastExtentCommand;
        public override NextExtentCommand NextExtentCommand => form.nextExtentCommand;
        public override ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;
        public override void ShowMessage(string msg, int timeMs = 2000) => form.ShowMessage(msg, timeMs);

        public override bool IsSingleMapViewer => true;

        /// <summary>
        /// This skips work while the map is panning. Otherwise the pixel position becomes map
        /// coordinates in the manager's SpatialReference, formatted by ViewingSettings' display
        /// format and custom spatial reference.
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
        /// Every call throws, so this manager never holds more than its one MapControl.
        /// </summary>
        public override MapControl AddNewMapViewer() { throw new Exception("Cannot add new MapViewer!"); }
        public override IMapControl GetActiveMapControl() => MapControl;
        public override string ProjectExtension => "";
        /// <summary>
        /// A null project and an empty ProjectExtension mean callers must handle null.
        /// </summary>
        public override BaseProject CreateProject(string filepath) => null;
    }
}
