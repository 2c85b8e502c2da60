/*
 * Shows height profiles of several rasters along one line in a single viewer. The factory picks a
 * sampling step from the finest raster cell, densifies the line and passes both lines to the
 * constructor. The constructor builds the form and root layer, adds one HeightProfileLayer per
 * raster and fills a table of sampled heights. Mouse movement converts the horizontal map
 * coordinate, a distance along the line, back to a map position with ProfileToMap and to
 * interpolated heights with heightAt. It updates the status bar, cursor and markers and raises
 * MouseMoveEvent. Base hooks are redirected to the form's commands and buttons.
 */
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
using QUARONEX.LibGo.Drawing.Vector;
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
using QUARONEX.LibViewer.Rendering;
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

        /// <summary>
        /// Line units per metre, used to scale heights into the map's vertical axis; 1 when no
        /// metric length can be derived.
        /// </summary>
        private readonly double unitConversion;
		
		public delegate void MouseMoveEventHandler(object sender, DPoint mapPosition);
		/// <summary>
		/// Raised with the map point under the pointer, or with null when the pointer is off the
		/// line or leaves the map.
		/// </summary>
		public event MouseMoveEventHandler MouseMoveEvent;
		
        public delegate void CenterMapEventHandler(object sender, DPoint mapPosition);
        public event CenterMapEventHandler CenterMapEvent;
        public bool HasCenterMapEventListener => CenterMapEvent != null;

        /// <summary>
        /// Its geometry is set on each mouse move and cleared on leave.
        /// </summary>
        private readonly ShapeElement verticalCursor;
        private readonly GroupElement profilePositions;
        public readonly DataTable heightsTable;

        public static MultiProfileViewerManager CreateMultiProfileViewerManager(string mapViewerName, DLine profilePath, List<IManagedRasterLevelsItem> managedRasterLevelsItems, MapViewerManager parentManager = null, string[] names = null)
        {
            // Finest cell size over all rasters, measured in the profile's spatial reference;
            // rasters in another one are measured on reprojected raster info.
            var resolution = double.MaxValue;
            foreach (var item in managedRasterLevelsItems)
            {
                var rasterInfo = item.RasterInfo;
                
                if (!SpatRefHelpers.IsEqualOrCannotTransform(profilePath.SpatRef, rasterInfo.SpatRef))
                {
                    var forwardTransform = SpatRefHelpers.GetReprojectionTransform(rasterInfo.SpatRef, profilePath.SpatRef);
                    var backwardTransform = SpatRefHelpers.GetReprojectionTransform(profilePath.SpatRef, rasterInfo.SpatRef);
                    rasterInfo = ProjectedRasterReader.CreateTransformedRasterInfo(rasterInfo, rasterInfo.NullableNoDataValue, forwardTransform, backwardTransform, profilePath.SpatRef);
                    // The transforms are needed only to build the reprojected raster info and are
                    // disposed right after.
                    forwardTransform.Dispose();
                    backwardTransform.Dispose();
                }
                resolution = Math.Min(resolution, Math.Min(rasterInfo.CellSize.X, rasterInfo.CellSize.Y));
            }
            // Sampling every half cell; cells of 10 and 25 units give a step of 5. With an empty
            // list the step stays double.MaxValue / 2.
            resolution /= 2.0;
            var densifiedProfilePath = profilePath.CreateDensifiedLine(resolution);

            // Null settings and lock make the constructor take them from the parent manager.
            return new MultiProfileViewerManager(mapViewerName, profilePath, densifiedProfilePath, null, null, managedRasterLevelsItems.ToArray(), parentManager, names);
        }

        /// <summary>
        /// Opens a profile window with one height profile layer per raster, sampled along the
        /// densified line. The settings and the lock object default to those of the parent
        /// manager (as the other child viewers take them); names default to the raster names.
        /// </summary>
        public MultiProfileViewerManager(string mapViewerName, DLine profileLine, DLine densifiedProfileLine,
            MapViewerManagerSettings mapViewerManagerSettings, object lockObject,
            IManagedRasterLevelsItem[] managedRasterLevelsItems, MapViewerManager parentManager, string[] names)
            : base(mapViewerManagerSettings ?? new MapViewerManagerSettings(parentManager.AppConfig, parentManager, parentManager.LayerCacheManager, false, false, null, true, false, false),
                lockObject ?? parentManager?.LockObject ?? new object())
        {
            ProfileLine = profileLine;
            // Heights are drawn in the line's units (as HeightProfileLayer does), so a line in
            // degrees keeps its proportions.
            unitConversion = 1;
            if (SpatRefHelpers.GetMetricMeasures(profileLine, out _, out double? lengthMeters, false) && lengthMeters > 0)
                unitConversion = profileLine.Length / lengthMeters.Value;

            form = new MultiProfileViewerForm { Text = mapViewerName };
            var rootLayer = new HeightProfileViewLayer(this, ResLibViewerStrings.ProfileView, profileLine);
            // The root layers must exist before form.Init, and MapControl comes from the form, so
            // Init must run before the settings below use it.
            InitializeRootLayers(rootLayer, new MainGraphicsGroup(this), null);
            form.Init(this);

            multiProfileSettings = new MultiProfileSettings(MapControl, unitConversion);
            rootLayer.SetMultiProfileSettings(multiProfileSettings);

            verticalCursor = new ShapeElement("Vertical Cursor", null, Symbology.GetDefaultLineSymbology("Vertical Cursor", System.Drawing.Color.Gray));
            profilePositions = new GroupElement("Profile Positions");
            // Both start without geometry and are filled by OnMapMouseMove.
            GraphicElements.Add(verticalCursor);
            GraphicElements.Add(profilePositions);

            var layers = new HeightProfileLayer[managedRasterLevelsItems.Length];
            for (int i = 0; i < layers.Length; i++)
            {
                // Names missing or past the end of the names array fall back to the raster's own
                // name.
                var name = names != null && i < names.Length ? names[i] : managedRasterLevelsItems[i].Name;
                layers[i] = new HeightProfileLayer(this, name, densifiedProfileLine, managedRasterLevelsItems[i], multiProfileSettings.Exaggeration);
            }
            AddGraphicsLayers(false, layers);

            // One row a sample: the distance along the line, its map position and each raster's
            // height. All layers sample the same line, so their samples share the distances.
            heightsTable = new DataTable(mapViewerName);
            heightsTable.Columns.Add(ResLibViewerStrings.Distance, typeof(double));
            heightsTable.Columns.Add("X", typeof(double));
            heightsTable.Columns.Add("Y", typeof(double));
            for (int j = 0; j < layers.Length; j++)
            {
                // Rasters of the same name get their number, as column names must be unique.
                var columnName = heightsTable.Columns.Contains(layers[j].Name) ? layers[j].Name + " (" + (j + 1) + ")" : layers[j].Name;
                heightsTable.Columns.Add(columnName, typeof(double));
            }
            if (layers.Length > 0)
            {
                for (int i = 0; i < layers[0].ProfilePoints.Length; i++)
                {
                    var row = heightsTable.NewRow();
                    double x = layers[0].ProfilePoints[i].X;
                    row[0] = x;
                    // X and Y stay DBNull when the distance lies off the line.
                    var mapPosition = ProfileToMap(x);
                    if (mapPosition != null)
                    {
                        row[1] = mapPosition.Value.X;
                        row[2] = mapPosition.Value.Y;
                    }
                    for (int j = 0; j < layers.Length; j++)
                    {
                        double h = layers[j].ProfilePoints[i].Y;
                        // double.MinValue marks a sample without data; its cell stays DBNull.
                        if (h != double.MinValue)
                            row[3 + j] = h;
                    }
                    heightsTable.Rows.Add(row);
                }
            }

            // The extent history and undo entries are cleared after the initial zoom, so they
            // start with the full profile view.
            ZoomToFullExtent(MapControl);
            ResetExtentQueue();
            UndoRedoManager.ClearUndoRedos();
        }

        /// <summary>
        /// The map position at the given distance along the profile line, or null off the line.
        /// </summary>
        public DVector2? ProfileToMap(double profilePosition)
        {
            // Walks the segments, summing their lengths until the one containing the distance.
            // Example: points (0,0), (3,4), (3,10) have lengths 5 and 6; position 8 lies 3 into
            // the second segment, giving (3,7). Positions below 0 or beyond 11 give null.
            var points = ProfileLine.Points;
            if (profilePosition < 0 || points.Length == 0)
                return null;
            double distance = 0;
            for (int i = 1; i < points.Length; i++)
            {
                double segmentLength = (points[i] - points[i - 1]).Length();
                if (profilePosition <= distance + segmentLength)
                    return segmentLength > 0 ? points[i - 1] + (points[i] - points[i - 1]) * ((profilePosition - distance) / segmentLength) : points[i - 1];
                distance += segmentLength;
            }
            // Reached for a one-point line, where only position 0 returns that point.
            return profilePosition <= distance ? points[^1] : null;
        }

        /// <summary>
        /// The height of a profile at the distance x, linearly between its samples; null off the
        /// profile or next to a sample without data.
        /// </summary>
        private static double? heightAt(DVector2[] profilePoints, double x)
        {
            // Samples must be sorted by ascending X for the range test and binary search.
            if (profilePoints == null || profilePoints.Length == 0 || x < profilePoints[0].X || x > profilePoints[^1].X)
                return null;
            int lo = 0, hi = profilePoints.Length - 1;
            // The search keeps profilePoints[lo].X <= x <= profilePoints[hi].X until lo and hi are
            // neighbours; a single sample leaves both at 0 and returns its height.
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (profilePoints[mid].X <= x) lo = mid; else hi = mid;
            }
            DVector2 a = profilePoints[lo], b = profilePoints[hi];
            if (a.Y == double.MinValue || b.Y == double.MinValue)
                return null;
            // Example: samples (0,100) and (5,110) give 104 at x = 2; a no-data neighbour gives
            // null instead.
            return b.X > a.X ? a.Y + (b.Y - a.Y) * (x - a.X) / (b.X - a.X) : a.Y;
        }

        /// <summary>
        /// Shows the map position and the heights under the pointer, moves the vertical cursor and
        /// the position markers there and tells the listeners (the main map's cross).
        /// </summary>
        public override void OnMapMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            // No updates while the map is being panned.
            if (mapControl.IsPanning)
                return;
            double x = mapControl.MapInfo.PixelToMapX(e.X);
            double y = mapControl.MapInfo.PixelToMapY(e.Y);
            // Map Y is height × exaggeration × unitConversion, so dividing recovers the height;
            // with exaggeration 2 and conversion 1, map y 200 shows 100.
            double scale = multiProfileSettings.Exaggeration * unitConversion;

            var mapPosition = ProfileToMap(x);
            DPoint mapPoint = mapPosition != null ? new DPoint(mapPosition.Value, ProfileLine.SpatRef) : null;
            form.toolStripStatusLabelXY.Text = mapPoint != null ? MiscViewerHelpers.GetCoordinateString(mapPoint, ViewingSettings.CoordinateDisplayFormat, ViewingSettings.CustomSpatRef) : string.Empty;
            form.toolStripStatusLabelZ.Text = (y / scale).ToString("0.##");

            var heights = new List<string>();
            profilePositions.Elements.Clear();
            foreach (var layer in GraphicsElementLayers.OfType<HeightProfileLayer>())
            {
                var h = heightAt(layer.ProfilePoints, x);
                // Layers without a height at x, or unchecked in the map, get neither a label nor a
                // marker.
                if (h == null || !MapControl.LayerNodeStates.IsChecked(layer))
                    continue;
                heights.Add(layer.Name + ": " + h.Value.ToString("0.##"));
                // The marker includes the layer's VerticalOffset, while the label shows the height
                // without it.
                profilePositions.Elements.Add(new ShapeElement(layer.Name, new DPoint(x, (h.Value + layer.VerticalOffset) * scale), ViewingSettings.SmallCrossSymbology));
            }
            form.toolStripStatusLabelProfileZ.Text = string.Join("  ", heights);

            var extent = mapControl.MapInfo.Extent;
            // The cursor spans the visible extent from bottom to top at the pointer's x.
            verticalCursor.geometry = multiProfileSettings.ShowVerticalCursor
                ? new DLine(System.Collections.Immutable.ImmutableArray.Create(new DVector2(x, extent.Min.Y), new DVector2(x, extent.Max.Y)), null)
                : null;
            // Only graphics are redrawn; the profile layers themselves do not change.
            RefreshMaps(MapRefresh.Graphics);

            MouseMoveEvent?.Invoke(this, mapPoint);
        }

        public override void OnMapMouseLeave(MapControl mapControl, EventArgs e)
        {
            verticalCursor.geometry = null;
            profilePositions.Elements.Clear();
            RefreshMaps(MapRefresh.Graphics);
            MouseMoveEvent?.Invoke(this, null);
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
            // Raised only when someone listens and the distance lies on the line.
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
            // This viewer holds exactly one map control.
            throw new Exception("Cannot add new MapViewer!");
        }

        public override IMapControl GetActiveMapControl() => MapControl;

        /// <summary>
        /// No project file type and no project: CreateProject returns null here.
        /// </summary>
        public override string ProjectExtension => "";

        public override BaseProject CreateProject(string filepath)
        {
            return null;
        }
    }

}
