using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using WeifenLuo.WinFormsUI.Docking;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Project;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.ViewerForms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo.WinForms.TreeViewAdv;
using QUARONEX.LibGo.WinForms.TreeViewAdv.Nodes;

namespace QUARONEX.LibViewer
{
    public partial class MultiProfileViewerManager : GuiMapViewerManager
    {
        private readonly MultiProfileViewerForm form;

        public readonly MultiProfileSettings multiProfileSettings;

        public override Form Form => form;

        public MapControl MapControl => form.MapControl;
        public DLine ProfileLine { get; }

        private readonly double unitConversion;
		
		public delegate void MouseMoveEventHandler(object sender, DPoint mapPosition);
		public event MouseMoveEventHandler MouseMoveEvent;
		
        public delegate void CenterMapEventHandler(object sender, DPoint mapPosition);
        public event CenterMapEventHandler CenterMapEvent;
        public bool HasCenterMapEventListener => CenterMapEvent != null;

        private readonly ShapeElement verticalCursor;
        private readonly GroupElement profilePositions;
        public readonly DataTable heightsTable;

        public static MultiProfileViewerManager CreateMultiProfileViewerManager(string mapViewerName, DLine profilePath, List<IManagedRasterLevelsItem> managedRasterLevelsItems, MapViewerManager parentManager = null, string[] names = null)
        {
            // The finest cell size across all rasters is used, each measured in the profile line's
            // reference system. Rasters in another reference system are first given reprojected
            // raster info.
            var resolution = double.MaxValue;
            foreach (var item in managedRasterLevelsItems)
            {
                var rasterInfo = item.RasterInfo;
                
                if (!SpatRefHelpers.IsEqualOrCannotTransform(profilePath.SpatRef, rasterInfo.SpatRef))
                {
                    var forwardTransform = SpatRefHelpers.GetReprojectionTransform(rasterInfo.SpatRef, profilePath.SpatRef);
                    var backwardTransform = SpatRefHelpers.GetReprojectionTransform(profilePath.SpatRef, rasterInfo.SpatRef);
                    rasterInfo = ProjectedRasterReader.CreateTransformedRasterInfo(rasterInfo, rasterInfo.NullableNoDataValue, forwardTransform, backwardTransform, profilePath.SpatRef);
                    // Both transforms are used only to build the transformed raster info and are
                    // disposed straight away.
                    forwardTransform.Dispose();
                    backwardTransform.Dispose();
                }
                resolution = Math.Min(resolution, Math.Min(rasterInfo.CellSize.X, rasterInfo.CellSize.Y));
            }
            // Sampling at half the finest cell size puts at least two samples in each cell along
            // the line. A 10 m cell gives a 5 m spacing. With an empty list the resolution stays
            // at double.MaxValue / 2.
            resolution /= 2.0;
            var densifedProfilePath = profilePath.CreateDensifiedLine(resolution);

            // Both the original line and the densified line are passed on. The original line is
            // kept as ProfileLine.
            return new MultiProfileViewerManager(mapViewerName, profilePath, densifedProfilePath, null, null, managedRasterLevelsItems.ToArray(), parentManager, names);
        }

        public override MapCommands.LastExtentCommand LastExtentCommand => form.lastExtentCommand;
        public override MapCommands.NextExtentCommand NextExtentCommand => form.nextExtentCommand;
        public override MapCommands.ZoomToFullExtentCommand ZoomToFullExtentCommand => form.zoomToFullExtentCommand;

        public override void ShowMessage(string msg, int timeMs = 2000)
        {
            form.ShowMessage(msg, timeMs);
        }

        public override bool IsSingleMapViewer => true;

        #region MapDrawn

        public override void OnMapWasDrawn(MapControl mapControl, long ms, MapRefresh mapRefresh)
        {}

        #endregion

        public void CenterMapAtProfilePosition(double profilePosition)
        {
            var mapPosition = ProfileToMap(profilePosition);
            // Nothing is raised when no one is listening or when the profile position has no map
            // location.
            if (CenterMapEvent != null && mapPosition != null)
                CenterMapEvent(this, new DPoint(mapPosition.Value, ProfileLine.SpatRef));
        }

        #region undoredo redirect

        public override void SetUndoButtonEnabled(bool enabled, string tooltip)
        {
            form.undoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
        }

        public override void SetRedoButtonEnabled(bool enabled, string tooltip)
        {
            form.redoCommand?.SetUndoRedoButtonStatus(enabled, tooltip);
        }

        #endregion//undoredo redirect

        public override void SetActiveControl(MapControl control)
        {
            form.ActiveControl = control;
        }

        public override MapControl AddNewMapViewer()
        {
            // A profile viewer holds exactly one map control, so adding viewers is refused.
            throw new Exception("Cannot add new MapViewer!");
        }

        public override IMapControl GetActiveMapControl() => MapControl;

        /// <summary>
        /// The profile viewer has no project file type and creates no project, so nothing is added
        /// to the recent list.
        /// </summary>
        public override string ProjectExtension => "";

        public override BaseProject CreateProject(string filepath)
        {
            return null;
        }
    }

}
