/*
 * Shows the points or swaths of a satellite orbit target layer in a read-only grid, and keeps the
 * grid, a shared Selection and a map highlight in step. In show-all mode the grid's selection is
 * the shared selection. In show-selected mode the grid lists a copy of the shared selection, and
 * its own selection only marks a subset that is drawn as a highlight on the map. Map picks, grid
 * clicks and menu commands go through the selection helper or AdjustSelection and end in
 * SelectionChanged, which redraws the highlight and the count label unless SuspendSelectionChanges
 * is set. The handlers use the item list and the shared Selection that LoadItems sets, and Close
 * removes what the constructor added to the map.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Helpers;
using QUARONEX.LibViewer.Extensions.SatOrbProp.Layer;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.MapTools;
using QUARONEX.LibViewer.View3D.Animation;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Helpers;
using FlightPoint = QUARONEX.LibViewer.Helpers.FlightPoint;
using FlightLineInterpolation = QUARONEX.LibViewer.Helpers.FlightLineInterpolation;

namespace QUARONEX.LibViewer.Extensions.SatOrbProp.Forms;

public partial class SopLayerAttributeTableForm : UserControl
{
    /// <summary>
    /// Map graphic that draws the rows highlighted in show-selected mode. The constructor adds it
    /// to the map, SelectionChanged replaces its geometry, and Close removes it.
    /// </summary>
    private readonly ShapeElement highlightedPointsShapeElement;
    /// <summary>
    /// Map pick tool bound to the toolbar select button. It reports both single clicks and dragged
    /// extents.
    /// </summary>
    private readonly ExtentTool selectTool;
    private readonly SopTargetLayer sopTargetLayer;
    /// <summary>
    /// True for the points table and false for the swaths table. It chooses the title, help topic,
    /// hit-test and highlight geometry, export call, target shape type and which menu items are
    /// offered.
    /// </summary>
    private readonly bool isPoints;
    /// <summary>
    /// Every row handed to LoadItems. It is the grid source in show-all mode and the pool that map
    /// picks search.
    /// </summary>
    private SortedBindingList<SopLayerPoint> allSopPoints;
    /// <summary>
    /// Copy of the shared selection, used as the grid source in show-selected mode. It is rebuilt
    /// each time that mode is entered or the shared selection changes while in it.
    /// </summary>
    private SortedBindingList<SopLayerPoint> selectedSopPoints;
    /// <summary>
    /// Shared selection passed in by LoadItems. In show-selected mode it is changed directly, not
    /// through the grid helper.
    /// </summary>
    private Selection<SopLayerPoint> selection;
    private readonly DataGridViewSelectionHelper<SopLayerPoint> selectionHelper;

    /// <summary>
    /// Set during bulk changes to the grid or the radio buttons so that SelectionChanged and the
    /// radio handler do nothing. Each place that sets it clears it in a finally block and then
    /// calls SelectionChanged once itself.
    /// </summary>
    internal bool SuspendSelectionChanges;

    /// <summary>
    /// Every map access goes through the layer, so sopTargetLayer must be assigned before main is
    /// first used.
    /// </summary>
    private MapViewerManager main => sopTargetLayer.Main;
    public SopLayerAttributeTableForm(SopTargetLayer sopTargetLayer, bool isPoints)
    {
        // Must run first, because the fields below wire handlers onto the designer's controls.
        InitializeComponent();

        this.isPoints = isPoints;
        // Uses the parameter, because the field is not assigned yet.
        Text = sopTargetLayer.Name + " " +
               (this.isPoints ? ResLibViewerExtSatOrbPropStrings.Points : ResLibViewerExtSatOrbPropStrings.Swaths);

        // Has to come before the next line, which reaches main through this field.
        this.sopTargetLayer = sopTargetLayer;
        highlightedPointsShapeElement = new ShapeElement("Highlighted Sop Points", null, main.ViewingSettings.HighlightSymbology);
        main.GraphicElements.Add(highlightedPointsShapeElement);

        selectTool = new ExtentTool(main, toolStripButton_Select, null);
        selectTool.PointClicked += SelectTool_PointClicked;
        selectTool.ExtentChanged += SelectTool_OnExtentChanged;

        selectionHelper = new DataGridViewSelectionHelper<SopLayerPoint>(dataGridView1);
        selectionHelper.SelectionChanged += selectionHelper_SelectionChanged;

        this.FixDpiScalingIssues();
        HelpTopicProvider.ActiveHelp.InitHelpButton(buttonHelp, isPoints ? @"SatOrbProbPointsTableHelp" : @"SatOrbProbSwathsTableHelp", null);
    }
    private void selectionHelper_SelectionChanged(object sender, EventArgs e)
    {
        // Map selection is refreshed only in show-all mode. There the grid selection is the shared
        // selection, while in show-selected mode only the highlight changes.
        SelectionChanged(false, radioButtonShowAll.Checked);
    }
    public void LoadItems(IEnumerable<SopLayerPoint> points, Selection<SopLayerPoint> selection)
    {
        // Suppresses the refresh that SetItems and checking radioButtonShowAll would otherwise
        // trigger, including the radio handler.
        SuspendSelectionChanges = true;
        try
        {
            allSopPoints = new SortedBindingList<SopLayerPoint>(points.ToList());
            this.selection = selection;

            selectionHelper.SetItems(allSopPoints, this.selection);
            dataGridView1.ClearSelection();

            // Always starts in show-all mode. Because of the suspension, this does not rebuild the
            // items a second time.
            radioButtonShowAll.Checked = true;
            dataGridView1.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;

            Focus();
        }
        finally
        {
            SuspendSelectionChanges = false;
            // Runs in finally, so the label and highlight update even if loading throws. The map
            // selection is redrawn only when the incoming selection already holds something.
            SelectionChanged(scrollToFirstSelected: true, doSelectionMapRefresh: this.selection.Count > 0);
        }
    }
    public void Close()
    {
        main.GraphicElements.Remove(highlightedPointsShapeElement);
        // A null selection makes the comparison false, so only composition and graphics are
        // refreshed.
        main.RefreshMaps(MapRefresh.MapComposition | 
                         MapRefresh.Graphics | 
                         ((selection?.Count > 0) ? MapRefresh.Selection : 0));

        selectTool.Deactivate();

        // Unhooked before disposing, so that disposal cannot call back into this form.
        selectionHelper.SelectionChanged -= selectionHelper_SelectionChanged;
        selectionHelper.Dispose();
    }
    /// <summary>
    /// Does nothing while SuspendSelectionChanges is set. Otherwise it rebuilds the highlight,
    /// refreshes the map and rewrites the count label.
    /// </summary>
    public void SelectionChanged(bool scrollToFirstSelected, bool doSelectionMapRefresh)
    {
        if (!SuspendSelectionChanges)
        {
            if (scrollToFirstSelected)
            {
                selectionHelper.ScrollToFirstSelected();
            }

            // Geometry highlighted nodes
            DGeometry selectionGeometry = null;
            // The highlight exists only in show-selected mode with at least one marked row.
            // Otherwise the geometry is set to null, which clears any earlier highlight.
            if (!radioButtonShowAll.Checked && selectionHelper.Selection.Count != 0)
            {
                // Points use the coverage-area flag and swaths use the left/right swath flag. Each
                // marked row contributes one geometry to the collection.
                selectionGeometry = new DGeometryCollection(selectionHelper.Selection.Select(p => p.GetSelectionGeometry(isPoints ? sopTargetLayer.ShowCoverageArea : sopTargetLayer.ShowPotentialSwathLeftRight)).ToImmutableArray(), main.SpatialReference, false);
            }
            highlightedPointsShapeElement.geometry = selectionGeometry;
        
            main.RefreshMaps(doSelectionMapRefresh ? MapRefresh.Graphics | MapRefresh.Selection : MapRefresh.Graphics);

            if (radioButtonShowAll.Checked)
            {
                // Shows the total and the selected count. In this mode the helper's selection is
                // the shared selection.
                label_featurecount.Text = string.Format(ResLibViewerStrings.__0__Features____1__selected_, allSopPoints.Count, selectionHelper.Selection.Count);
            }
            else
            {
                // Shows the total, the size of the shown copy and the number highlighted within
                // it.
                label_featurecount.Text = string.Format(ResLibViewerStrings.__0__Features____1__selected____2__highlighted_, allSopPoints.Count, selectedSopPoints.Count, selectionHelper.Selection.Count);
            }
        }
    }
    private void dataGridView1_RowHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // The row's bound item is a SopLayerPoint, so no lookup through the list is needed.
        DVector2 vector = ((SopLayerPoint)dataGridView1.Rows[e.RowIndex].DataBoundItem).MapPosition.Vec2;
        main.ZoomTo(ref vector, main.GetActiveOrFirstLinkedMapControl());
    }

    // Select Button
    private void SelectTool_OnExtentChanged(object sender, Extent extent)
    {
        // Hit-test geometry: points always use the plain geometry, while swaths use the left/right
        // variant when the layer shows it. A row without geometry counts as a miss.
        IEnumerable<SopLayerPoint> newSel = allSopPoints.Where(p => p.GetGeometry(!isPoints && sopTargetLayer.ShowPotentialSwathLeftRight)?.HitTest(extent) ?? false);
        var add = CurrentKeyState.IsControlPressed();
        // Tracing the flags: no key gives add=false and remove=false; Ctrl alone gives true and
        // true; Shift alone gives false and true; Ctrl with Shift gives true and false.
        var removeIfSelected = add ^ CurrentKeyState.IsShiftPressed();
        AdjustSelection(add, removeIfSelected, newSel, true);
    }
    private void SelectTool_PointClicked(object sender, MapControl mapControl, DVector2 position)
    {
        // Click tolerance is the map control's minimum cell size times the snap distance in
        // pixels; for example 0.5 × 8 gives 4 map units.
        IEnumerable<SopLayerPoint> newSel = allSopPoints.Where(p => p.GetGeometry(!isPoints && sopTargetLayer.ShowPotentialSwathLeftRight)?.HitTest(position, mapControl.MapInfo.MinCellSize * main.FeatureEditingSettings.SnapDistPixel) ?? false);

        var add = CurrentKeyState.IsControlPressed();
        var removeIfSelected = add ^ CurrentKeyState.IsShiftPressed();
        AdjustSelection(add, removeIfSelected, newSel, true);
    }
    /// <summary>
    /// In show-all mode the grid helper updates the shared selection itself. In show-selected mode
    /// the shared selection is changed directly, and the grid is then refilled with the new copy.
    /// </summary>
    private void AdjustSelection(bool add, bool removeIfSelected, IEnumerable<SopLayerPoint> newSel, bool scrollToFirstSelected = false)
    {
        if (radioButtonShowAll.Checked)
        {
            selectionHelper.SetSelectedRows(add, removeIfSelected, newSel, scrollToFirstSelected);
        }
        else
        {
            SuspendSelectionChanges = true;
            bool changed;
            try
            {
                // A positive return value is taken to mean that something changed. Without a
                // change, the grid and map stay as they are.
                changed = selection.SetSelection(add, removeIfSelected, newSel) > 0;
                if (changed)
                {
                    selectedSopPoints = new SortedBindingList<SopLayerPoint>(selection.ToList());
                    // A fresh, empty Selection is used, so no row of the new copy starts
                    // highlighted.
                    selectionHelper.SetItems(selectedSopPoints, new Selection<SopLayerPoint>());
                }
            }
            finally
            {
                SuspendSelectionChanges = false;
            }

            if (changed)
            {
                // Map selection is refreshed here because the shared selection itself changed.
                SelectionChanged(false, true);
            }
        }
    }
    /// <summary>
    /// Wired only to radioButtonShowAll. Since the two radio buttons switch together, this handler
    /// runs when either one is chosen.
    /// </summary>
    private void radioButtonShow_CheckedChanged(object sender, EventArgs e)
    {
        if (!SuspendSelectionChanges)
        {
            if (radioButtonShowAll.Checked)
            {
                dataGridView1.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            }
            else
            {
                // Uses a distinct selection colour so a highlight is not mistaken for the shared
                // selection.
                dataGridView1.DefaultCellStyle.SelectionBackColor = Color.SeaGreen;
            }

            SuspendSelectionChanges = true;
            try
            {
                if (radioButtonShowAll.Checked)
                {
                    selectionHelper.SetItems(allSopPoints, selection);
                }
                else
                {
                    // Takes a snapshot of the shared selection, with nothing highlighted at first.
                    selectedSopPoints = new SortedBindingList<SopLayerPoint>(selection.ToList());
                    selectionHelper.SetItems(selectedSopPoints, new Selection<SopLayerPoint>());
                }
            }
            finally
            {
                SuspendSelectionChanges = false;
            }

            // Scrolls to the first selected row only when returning to show-all mode. The map
            // selection itself is unchanged by a mode switch.
            SelectionChanged(radioButtonShowAll.Checked, false);
        }
    }
    private void resetSelectionToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Rebuilds the show-selected copy from the shared selection, which also drops the current
        // highlight. The menu offers this only in show-selected mode from a row-header click.
        radioButtonShow_CheckedChanged(null, null);
    }
    private void removeFromSelectionToolStripMenuItem_Click(object sender, EventArgs e)
    {

        SuspendSelectionChanges = true;
        try
        {
            // Copied before ClearSelection, which would otherwise empty the list being iterated.
            List<SopLayerPoint> toRemove = selectionHelper.Selection.ToList();
            selectionHelper.Selection.ClearSelection();

            // Highlighted rows leave both the shared selection and the shown copy. The final call
            // then refreshes the map selection too.
            selection.RemoveFromSelection(toRemove);
            toRemove.ForEach(r => selectedSopPoints.Remove(r));
        }
        finally
        {
            SuspendSelectionChanges = false;
        }
        SelectionChanged(false, true);
    }
    private void align3DViewerToSatellitePositionToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            // The menu enables this only for exactly one selected row.
            SopLayerPoint p = selectionHelper.Selection.OnlyOneOrDefault();
            DVector3 targetPos = sopTargetLayer.Point3D;

            var session = main.View3dExtension.Session;
            ViewerControl viewer = session.Viewer;
            const double timeScale = 1.0;
            // A two-point flight from the current 3D camera to the satellite, which is reached at
            // time 1.0.
            FlightLineInterpolation fi = new(new[]
            {
                viewer.GetCurrentCockpit(0),
                generateFlightPoint(p, targetPos, timeScale,
                    main.View3dExtension.Session.Transform)
            }, true);

            FlightAnimator fa = new(session,
                new FlightAnimationSettings(), sopTargetLayer, fi, true, true, false, false, false);

            fa.StartAnimation();
            fa.UpdateWorld(timeScale);
            session.DockableView3DForm?.ActivateEx();
            viewer.RequestRender();
        }
        catch (Exception ex)
        {
            ex.LogError();
        }
    }
    private void animateFlyoverIn3DViewerToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            // Ordered by satellite and time, so each path's points are contiguous and in time
            // order.
            SopLayerPoint[] points = getOrderedSelectedPoints();
            DVector3 targetPos = sopTargetLayer.Point3D;

            var session = main.View3dExtension.Session;
            ViewerControl viewer = session.Viewer;
            generateFlightPoints(targetPos, points, main.View3dExtension.Session.Transform, out FlightPoint[] flightPoints, out FlightAnimationSettings fas);
            FlightLineInterpolation fi = new(flightPoints, true);

            FlightAnimator fa = new(session,
                fas, sopTargetLayer, fi, true, true, false, false, false);

            fa.StartAnimation();
            session.DockableView3DForm?.ActivateEx();
            viewer.RequestRender();
        }
        catch (Exception ex)
        {
            ex.LogError();
        }
    }
    private void createViewPointToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            SopLayerPoint p = selectionHelper.Selection.OnlyOneOrDefault();
            DVector3 targetPos = sopTargetLayer.Point3D;

            // The name carries the satellite and UTC time so several view points can be told
            // apart.
            string name = $"{ResLibViewerStrings.ViewPoint} {p.SatelliteName} {p.Time_UTC}";

            // Time 0 is used because only the camera pose is copied into the layer.
            FlightPoint point = generateFlightPoint(p, targetPos, 0, main.View3dExtension.Session.Transform);
            ViewPointLayer layer = new(main, name, new DPoint(point.Position, main.SpatialReference), null)
            {
                Height = point.Height,
                UsePixelFieldOfView = point.UsePixelFieldOfView,
                FieldOfView = point.FieldOfView,
                PixelFieldOfView = point.PixelFieldOfView,
                Pitch = point.Pitch,
                Yaw = point.Yaw
            };

            main.AddGraphicsLayers(layer);
        }
        catch (Exception ex)
        {
            ex.LogError();
        }
    }
    private void createFlightlineToolStripMenuItem_Click(object sender, EventArgs e)
    {
        try
        {
            SopLayerPoint[] points = getOrderedSelectedPoints();
            DVector3 targetPos = sopTargetLayer.Point3D;

            // Builds one label per run of consecutive points sharing the same path object. For
            // example, points of path A at t1 and t2, then of path B at t3, give "A  t1 - t2" and
            // "B  t3 - t3".
            List<string> pathsWithTime = new();
            SopLayerPath currentPath = null;
            SopLayerPoint first = null;
            for (int i = 0; i < points.Length; i++)
            {
                SopLayerPoint p = points[i];
                if (!ReferenceEquals(currentPath, p.GetPath()))
                {
                    if (first != null)
                    {
                        pathsWithTime.Add(
                            $"{first.SatelliteName}  {first.Time_UTC} - {points[i - 1].Time_UTC}");
                    }

                    first = p;
                    currentPath = p.GetPath();
                }
            }
            // Closes the last run, which the loop never reaches because no further path change
            // follows it.
            pathsWithTime.Add($"{first.SatelliteName}  {first.Time_UTC} - {points.Last().Time_UTC}");

            string name = ResLibViewerStrings.FlightLine + " " + string.Join(@", ", pathsWithTime);

            generateFlightPoints(targetPos, points, main.View3dExtension.Session.Transform, out FlightPoint[] flightPoints, out FlightAnimationSettings fas);

            // Both builders are sized to the number of flight points, and the loop fills every
            // slot before MoveToImmutable.
            ImmutableArrayFixedSizeBuilder<DVector2> allVec2Points =
                new(flightPoints.Length);
            ImmutableArrayFixedSizeBuilder<double> allZPoints = new(flightPoints.Length);
            for (int i = 0; i < allZPoints.Length; i++)
            {
                allVec2Points[i] = flightPoints[i].Position.getVec2();
                allZPoints[i] = flightPoints[i].Position.Z;
            }

            var geometry = DPolyline.Create(DLine.Create(allVec2Points.MoveToImmutable(),
                allZPoints.MoveToImmutable(), main.SpatialReference));

            // The line's look-at point and time scale come from the settings that
            // generateFlightPoints returns.
            FlightLineLayer layer = new(main, name, geometry, flightPoints,
                true, true, true, false,
                null,
                new DPoint(fas.LookAtLocation, main.SpatialReference))
            {
                UseLookAtLocation = fas.UseLookAtLocation, 
                TimeScale = fas.TimeScale
            };

            main.AddGraphicsLayers(layer);
        }
        catch (Exception ex)
        {
            ex.LogError();
        }
    }
    private SopLayerPoint[] getOrderedSelectedPoints()
    {
        // Sorting by satellite name and then Julian day puts each satellite's points together in
        // time order. generateFlightPoints relies on each group's first and last entries being its
        // earliest and latest times.
        return selectionHelper.Selection
            .OrderBy(p => p.SatelliteName)
           .ThenBy(p => p.SopPoint.TimeJulian.JulianDays).ToArray();
    }
    /// <summary>
    /// A view point at the satellite (its map position at its height above the ellipsoid) that
    /// looks at the target, with the default field of view. Look and right are taken in meters,
    /// so the angles hold in a geographic map too; looking straight down, right is east.
    /// </summary>
    private static FlightPoint generateFlightPoint(SopLayerPoint p, DVector3 targetPos, double time, View3D.Helpers.CoordTransformation.GlobalCoordTransform transform)
    {
        DVector3 satPos = new DVector3(p.MapPosition.Vec2.X, p.MapPosition.Vec2.Y, p.SopPoint.Height_above_Ell);
        DVector3 vLook = (targetPos - satPos) * transform.ScaleToMeter;
        // (Y, −X, 0) is horizontal and perpendicular to the look vector; for example, a look of
        // (0, 1, −1) toward north and down gives a right vector of (1, 0, 0), east. Looking
        // straight down has no horizontal part, so east is used directly.
        DVector3 vRight = vLook.X == 0 && vLook.Y == 0 ? new DVector3(1, 0, 0) : new DVector3(vLook.Y, -vLook.X, 0);
        // A default FlightPoint is built only to read the standard field-of-view values.
        FlightPoint defaults = new FlightPoint();
        return FlightPoint.CreateFlightPoint(time, satPos, vLook, vRight, false, defaults.FieldOfView, defaults.PixelFieldOfView);
    }
    private static void generateFlightPoints(DVector3 targetPos, SopLayerPoint[] points, View3D.Helpers.CoordTransformation.GlobalCoordTransform transform, out FlightPoint[] flightPoints, out FlightAnimationSettings flightAnimationSettings)
    {
        // Every point belongs to exactly one path group, so the running index fills the array
        // exactly.
        flightPoints = new FlightPoint[points.Length];
        const float gap = 10f;

        Dictionary<SopLayerPath, List<SopLayerPoint>> pointsPerPath =
            points.GroupBy(p => p.GetPath()).ToDictionary(g => g.Key, g => g.ToList());

        int index = 0;
        double durationCounter = 0;
        foreach (KeyValuePair<SopLayerPath, List<SopLayerPoint>> pathPoints in pointsPerPath)
        {
            double firstJulian = pathPoints.Value[0].SopPoint.TimeJulian.GetJulianDateInSecond();
            double lastJulian = pathPoints.Value[^1].SopPoint.TimeJulian.GetJulianDateInSecond();
            for (int i = 0; i < pathPoints.Value.Count; i++)
            {
                // Each point's time is its offset from its path's first point, plus the total time
                // already used. For example, path A at 0, 60 and 120 s gives 0, 60 and 120, and
                // the counter becomes 130; path B at +0 and +30 s then gives 130 and 160.
                flightPoints[index++] = generateFlightPoint(pathPoints.Value[i], targetPos, durationCounter + (pathPoints.Value[i].SopPoint.TimeJulian.GetJulianDateInSecond() - firstJulian), transform);
            }
            // Adds a 10-second gap between paths so consecutive paths never share a timestamp.
            durationCounter += (lastJulian - firstJulian) + gap;
        }

        flightAnimationSettings = new FlightAnimationSettings
        {
            UseLookAtLocation = true,
            LookAtLocation = targetPos,
            TimeScale = gap
        };
    }
    private void button_options_Click(object sender, EventArgs e)
    {
        // From the options button, the reset and remove items stay hidden.
        ShowContextMenu(false);
    }
    private void dataGridView1_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        // RowIndex −1 is the column header row. The menu opens only on a right click of a row
        // header whose row is in the helper's selection.
        if (e.Button == MouseButtons.Right && e.RowIndex != -1 && selectionHelper.Selection.Contains(selectionHelper.Items[e.RowIndex]))
        {
            ShowContextMenu(true);
        }
    }
    /// <summary>
    /// Available hides an item entirely, while Enabled only greys it out. consideredSingle means
    /// exactly one row is selected, and allSeveral means two or more.
    /// </summary>
    private void ShowContextMenu(bool showReselect)
    {
        bool someSelection = selectionHelper.Selection.Count != 0;
        bool consideredSingle = selectionHelper.Selection.Count == 1;
        bool allSeveral = someSelection && !consideredSingle;
        // Camera moves are offered only when the 3D viewer is open and not in a VR stereo mode.
        bool isViewer3dAvailableAndNoVr = main.Is3dViewerOpen 
             && !main.View3dExtension.Session.Prop.StereoTechnique.IsVR();

        resetSelectionToolStripMenuItem.Available = showReselect && radioButtonShowSelected.Checked;
        resetSelectionToolStripMenuItem.Enabled = selectionHelper.Selection.Count > 0;
        removeFromSelectionToolStripMenuItem.Available = showReselect && radioButtonShowSelected.Checked;
        removeFromSelectionToolStripMenuItem.Enabled = selectionHelper.Selection.Count > 0;

        exportSelectedToolStripMenuItem.Enabled = someSelection
            && main.AppConfig.IsExtensionEnabled("AddData");

        showSkyMapForSelectedToolStripMenuItem.Enabled = someSelection;

        selectAllPointsFromThisPathToolStripMenuItem.Available = isPoints;
        selectAllPointsFromThisPathToolStripMenuItem.Enabled = consideredSingle;

        restrictTimeToThisPathToolStripMenuItem.Enabled = consideredSingle
            && main.AppConfig.IsExtensionEnabled("AddData");

        setViewshedToolStripMenuItem.Enabled = consideredSingle
            && main.AppConfig.IsExtensionEnabled("AddData")
            && main.AppConfig.IsExtensionEnabled("BasicGraphicsEditTools")
            && main.AppConfig.IsExtensionEnabled("ViewshedVisualization");

        setLightingForThisPointToolStripMenuItem.Enabled = consideredSingle;

        createViewPointToolStripMenuItem.Available = main.View3dExtensionEnabled;
        createViewPointToolStripMenuItem.Enabled = consideredSingle && main.Is3dViewerOpen;
        createFlightlineToolStripMenuItem.Available = main.View3dExtensionEnabled
            && main.AppConfig.IsExtensionEnabled("AddData");
        // Flight lines need at least two points, and only from the points table.
        createFlightlineToolStripMenuItem.Enabled = isPoints && allSeveral && main.Is3dViewerOpen;

        align3DViewerToSatellitePositionToolStripMenuItem.Available = main.View3dExtensionEnabled;
        align3DViewerToSatellitePositionToolStripMenuItem.Enabled = consideredSingle && isViewer3dAvailableAndNoVr;
        animateFlyoverIn3DViewerToolStripMenuItem.Available = main.View3dExtensionEnabled ;
        animateFlyoverIn3DViewerToolStripMenuItem.Enabled = isPoints && isViewer3dAvailableAndNoVr && allSeveral;

        addAsFeatureToolStripMenuItem.Available = main.AppConfig.IsExtensionEnabled("BasicFeatureEditTools");
        addAsFeatureToolStripMenuItem.Enabled = isValidTargetLayer();

        // The menu opens only if at least one item is available; separators are recomputed first.
        if (contextMenuStripOptions.Items.OfType<ToolStripMenuItem>().Any(p => p.Available))
        {
            // The strip's own visibility is left alone: Show below opens it at the cursor.
            SeparatorVisibilityManager.UpdateSeparatorVisibilities(contextMenuStripOptions, false);
            contextMenuStripOptions.Show(Cursor.Position);
        }
    }
    private bool isValidTargetLayer()
    {
        // If there is no edited layer, the null check makes the result false before the field and
        // shape checks are reached. Points need a Point layer and swaths need a Polyline layer.
        return (sopTargetLayer.Main.EditedFeatureLayer?.Editing ?? false)
               && SopLayerPoint.LayerHasAllFields(sopTargetLayer.Main.EditedFeatureLayer) && (
                   isPoints && sopTargetLayer.Main.EditedFeatureLayer.ShapeType == GeometryType.Point ||
                   !isPoints && sopTargetLayer.Main.EditedFeatureLayer.ShapeType == GeometryType.Polyline);
    }
    private void exportSelectedToolStripMenuItem_Click(object sender, EventArgs e)
    {
        List<SopLayerPoint> selectedPoints = selectionHelper.Selection.ToList();
        if (isPoints)
        {
            sopTargetLayer.PromptExport(selectedPoints, null, false, sopTargetLayer.ShowCoverageArea, false);
        }
        else
        {
            // Each swath row is passed as a SopLayerPath, together with the layer's left/right
            // swath flag.
            sopTargetLayer.PromptExport(null, selectedPoints.Cast<SopLayerPath>(), true, false, sopTargetLayer.ShowPotentialSwathLeftRight);
        }
    }
    private void showSkyMapForSelectedToolStripMenuItem_Click(object sender, EventArgs e)
    {
        sopTargetLayer.CreateSkyMap(selectionHelper.Selection.ToList());
    }
    private void selectAllPointsFromThisPathToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var lastSel = selectionHelper.Selection.OnlyOneOrDefault();
        var path = lastSel.GetPath();
        // Matches rows by reference to the same path object, and replaces the selection rather
        // than adding to it.
        var newSel = selectionHelper.Items.Where(p => ReferenceEquals(p.GetPath(), path));
        selectionHelper.SetSelectedRows(false, false, newSel, true);
    }
    private void restrictTimeToThisPathToolStripMenuItem_Click(object sender, EventArgs e)
    {
        var lastSel = selectionHelper.Selection.OnlyOneOrDefault();
        var path = lastSel.GetPath();

        // The tick count passed to Trim is one time step: 10,000 ticks per millisecond × 1000 ×
        // the step in seconds; for example, a 60 s step gives 600,000,000. Before Trim, a 60 s
        // step and a path from 10:00:30 to 10:20:30 give 09:59:30 and 10:21:30.
        DateTime start = (path.Points[0].SopPoint.Time - TimeSpan.FromSeconds(sopTargetLayer.TimeStepSeconds)).Trim(
            (long)(10000 * sopTargetLayer.TimeStepSeconds * 1000));
        DateTime end = (path.Points[^1].SopPoint.Time + TimeSpan.FromSeconds(sopTargetLayer.TimeStepSeconds)).Trim(
            (long)(10000 * sopTargetLayer.TimeStepSeconds * 1000)).AddSeconds(
            sopTargetLayer.TimeStepSeconds);

        main.BeginUpdate();
        try
        {
            // The time range is switched to Fixed before the dates are set. Each change goes
            // through undo, and the whole sequence sits inside BeginUpdate and EndUpdate.
            sopTargetLayer.ChangePropertyWithUndo(nameof(SopTargetLayer.TimeRange),
                SopTargetLayer.SopTimeRange.Fixed);
            sopTargetLayer.ChangePropertyWithUndo(nameof(SopTargetLayer.StartDateUtc),
                start);
            sopTargetLayer.ChangePropertyWithUndo(nameof(SopTargetLayer.EndDateUtc),
                end);
            sopTargetLayer.UpdatePropertyVisibility();
            sopTargetLayer.Main.RefreshMaps(sopTargetLayer.UsedDrawPhases);
        }
        finally
        {
            main.EndUpdate();
        }
    }
    private void addAsFeatureToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Checked again at click time, because Enabled was computed when the menu opened.
        if (isValidTargetLayer())
        {
            main.BeginUpdate();
            try
            {
                List<SopLayerPoint> selectedPoints = selectionHelper.Selection.ToList();
                foreach (SopLayerPoint p in selectedPoints)
                {
                    // Each selected row becomes one new feature, with its attributes and plain
                    // geometry set inside a single edit. If one row throws, the rest are skipped,
                    // the error is logged, and features already added stay.
                    FeatureRow feature = sopTargetLayer.Main.EditedFeatureLayer.CreateAndAttachNewFeature(true);
                    feature.BeginEdit();
                    p.FillFeatureAttributes(feature);
                    feature.Geometry = p.GetGeometry(false);
                    feature.EndEdit();
                }
            }
            catch (Exception ex)
            {
                ex.LogError();
            }
            finally
            {
                main.EndUpdate();
            }
        }
    }
    private void setLightingForThisPointToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Runs only when the root layer is a MapLayer, because the light settings are set on it.
        MapLayer root = main.RootLayer as MapLayer;
        if (root != null)
        {
            SopLayerPoint p = selectionHelper.Selection.OnlyOneOrDefault();
            main.SuspendDrawing();
            try
            {
                main.ConfirmDemLayerSet();

                root.LightDirectionFromDateTime = true;
                // The light direction follows the point's rounded time.
                root.LightDirectionDate = p.RoundedTime;

                // shadows
                IMapControl imapViewer = main.GetActiveMapControl();
                // A 2D map control switches on its own shadows, while a 3D viewer switches them on
                // through its session.
                if (imapViewer is MapControl mapControl)
                {
                    mapControl.Shadows = true;
                }
                else
                {
                    ViewerControl viewerControl = imapViewer as ViewerControl;
                    viewerControl?.Session.SetShadows(true);
                }

                root.PropValueEdited(null);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
    }
    private void toolStripButtonClearSelection_Click(object sender, EventArgs e)
    {
        // Clears through the helper, so its SelectionChanged event updates the map and label.
        selectionHelper.ClearSelectedRows();
    }
    private void setViewshedToolStripMenuItem_Click(object sender, EventArgs e)
    {
        main.SuspendDrawing();
        try
        {
            SopLayerPoint p = selectionHelper.Selection.OnlyOneOrDefault();

            // No visible and used as ViewShedPoint:
            // iterate through all PointLayers to switch it off
            foreach (MapControl mapControl in main.MapControls.OfType<MapControl>())
            {
                // No visible point layers which were used for view shed analysis
                foreach (PointLayer usedViewShedLayer in
                         main.EnumerateLayers<PointLayer>(f =>
                             f.UseForViewShed && mapControl.LayerNodeStates.IsFullyChecked(f)))
                {
                    mapControl.LayerNodeStates.SetChecked(usedViewShedLayer, false);
                }
            }
            // Create a new viewshed node at this position
            GraphicsViewShedTool.AddNewLayer(main, p.MapPosition.Vec2, p.SopPoint.Height_above_Ell,
                    false, true, false).SetName(p.SatelliteName + " " + p.Time_UTC);
        }
        catch (Exception ex)
        {
            ex.LogError();
        }
        finally
        {
            main.ResumeDrawing();
        }
    }
    private void contentToolStripMenuItem_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGridView1.ColumnCount; i++)
        {
            // Fits each column to its cell contents, ignoring the header text.
            dataGridView1.AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.AllCellsExceptHeader);
        }
    }
    private void headerToolStripMenuItem_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGridView1.ColumnCount; i++)
        {
            // Fits each column to its header text only.
            dataGridView1.AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.ColumnHeader);
        }
    }
    private void contentHeaderToolStripMenuItem_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < dataGridView1.ColumnCount; i++)
        {
            // Fits each column to both the header and all cells.
            dataGridView1.AutoResizeColumn(i, DataGridViewAutoSizeColumnMode.AllCells);
        }
    }
}
