/*
 * Lets the user cut features of the layer being edited by sketching an area, a line or a single
 * point on the map. GeometrySketched applies the finished sketch to the selected features, or to
 * every feature when nothing is selected: it subtracts an area, keeps an intersection, splits
 * along a line or splits lines at a point. While the user sketches, mouse and key handlers call
 * checkShapeType so that Ctrl and the settings can switch between area and line cutting. They also
 * call clearMeasurements, which removes the preview labels and restarts a 300 ms timer; when the
 * timer fires, computeMeasurements labels the parts the cut would produce. The static methods at
 * the end clip polygons of the same layer against each other, with no sketch involved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibViewer.FeatureEditConstraints;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Settings;
namespace QUARONEX.LibViewer.MapTools
{
    public class CutTool : BaseSketchTool
    {
        /// <summary>
        /// Captured from main.EditedFeatureLayer on activation. GetStatus deactivates the tool once
        /// this is null, is no longer editing, or is no longer the edited layer.
        /// </summary>
        private FeatureLayer layer;
        /// <summary>
        /// Debounce timer for the area preview. clearMeasurements restarts it and each tick runs
        /// computeMeasurements, which stops it first, so the labels are rebuilt once per pause
        /// rather than on every mouse move.
        /// </summary>
        private readonly Timer timer = new();
        /// <summary>
        /// Preview labels this tool added to main.GraphicElements. Whenever this list is cleared,
        /// each element is also removed from the map graphics, so no stale label stays on screen.
        /// </summary>
        private readonly List<LabelElement> partLabelElements = new();
        /// <summary>
        /// Symbology for the preview area labels, built in the constructor from the combined sketch
        /// symbology with its label alignment changed.
        /// </summary>
        private Symbology labelElementSymbology;
        /// <summary>
        /// Supplies the entries of the right-click context menu shown by OnMouseDown.
        /// </summary>
        private readonly FeatureEditToolContext featureEditToolContext = new();

        public CutTool(
        MapViewerManager _main,
        bool arrangeable,
        ToolStripItem _button,
        ToolStripMenuItem _menuItem)
        : base(
        _main,
        ResLibViewerStrings.Cut,
        ResLibViewerImages.Cut,
        arrangeable,
        _button,
        _menuItem,
        true,
        GeometryType.MultiPolygon,
        false,
        false,
        true,
        SnappingOption.Always,
        SnappingOption.Always,
        SnappingOption.Never,
        false,
        new[] { "AdvancedFeatureEditTools" })
        {
            Category = ResLibViewerStrings.Feature_Editing;
            labelElementSymbology = main.FeatureEditingSettings.CombinedSketchSymbology.CreateCopy();
            // The labeling settings are read, given centered alignment and written back, so each
            // area label is drawn centered on its label point instead of offset from it.
            var labelSettings = LabelingSettings.Create(labelElementSymbology.Labeling);
            labelSettings.Alignment = ContentAlignment.MiddleCenter;
            labelElementSymbology.Labeling = labelSettings.GetLabeling();

            // With 300 ms, area labels appear only after the pointer and keys have been idle for
            // 300 ms since the last call to clearMeasurements.
            timer.Interval = 300;
            timer.Tick += timer_Tick;
        }

        private void timer_Tick(object? sender, EventArgs e)
        {
            computeMeasurements();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // The timer is disposed only on explicit disposal, not from a finalizer path.
                timer.Dispose();
            }
        }

        protected override Symbology? getFillSymbology()
        {
            return main.FeatureEditingSettings.CutFillSymbology;
        }

        protected override Symbology? getLineSymbology()
        {
            return main.FeatureEditingSettings.CutLineSymbology;
        }

        protected override void ActivateInternal()
        {
            // The edited layer is fixed here and used by all later handlers; switching the edited
            // layer afterwards is caught in GetStatus.
            layer = main.EditedFeatureLayer;
            base.ActivateInternal();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            // Stopping the timer keeps a pending tick from adding labels after the tool is no
            // longer active.
            timer.Stop();
            foreach (var element in partLabelElements)
            {
                main.GraphicElements.Remove(element);
            }

            partLabelElements.Clear();
            // Redraws the graphics so the removed labels disappear right away.
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Ctrl toggles between area and line cutting, and ControlKeyCutsArea chooses which of the
        /// two is the default. For example, with ControlKeyCutsArea true, no key gives Polyline and
        /// Ctrl gives MultiPolygon; with it false, the results are reversed. Without a layer, the
        /// result is always MultiPolygon.
        /// </summary>
        protected GeometryType DetermineShapeType()
        {
            if (layer == null)
            {
                return GeometryType.MultiPolygon;
            }
            else if (CurrentKeyState.IsControlPressed())
            {
                if (main.FeatureEditingSettings.ControlKeyCutsArea)
                {
                    return GeometryType.MultiPolygon;
                }
                else
                {
                    return GeometryType.Polyline;
                }
            }
            else
            {
                if (main.FeatureEditingSettings.ControlKeyCutsArea)
                {
                    return GeometryType.Polyline;
                }
                else
                {
                    return GeometryType.MultiPolygon;
                }
            }
        }

        protected override SketchToolMode DetermineMode(DrawMapInfo mapInfo, DVector3 pos)
        {
            // The mode is CutFrom for every map and position.
            return SketchToolMode.CutFrom;
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // The step count is read before the base handler runs, so the check below sees the
            // sketch as it was at the moment of the click.
            var stepCount = sketch.StepCount;
            base.OnMouseDown(mapControl, e);

            // The context menu opens only on a right-click with no sketch step placed yet, on a
            // non-Z-aware polygon layer that has a selection and has CheckOverlaps off.
            if (e.Button == MouseButtons.Right &&
                layer.ShapeType == GeometryType.MultiPolygon &&
                !layer.ZAware &&
                layer.SelectedFeatures.Count > 0 &&
                stepCount == 0 &&
                !layer.CheckOverlaps)
            {
                var menuStrip = new LargeIconContextMenuStrip();
                featureEditToolContext.FillContextMenu(menuStrip, new[] { layer });
                menuStrip.Show(mapControl, e.X, e.Y);
                menuStrip.DisposeContextMenuWhenClosed();
            }
        }

        /// <summary>
        /// Lets point sketches reach GeometrySketched, where the DPoint branch splits polyline
        /// features at that point.
        /// </summary>
        public override bool AllowFallbackPointGeometry => true;

        protected override void GeometrySketched(DGeometry? geometry)
        {
            // A null sketch changes nothing and skips the cleanup in the finally block as well.
            if (geometry != null)
            {
                DLine? cutLine = null;
                // A line cut on a polygon layer uses only the first line for SplitPolygon. A
                // sketch with several lines is rejected with an error before any feature is
                // touched.
                if (geometry is DPolyline cutPl && layer.ShapeType == GeometryType.MultiPolygon)
                {
                    cutLine = cutPl.Lines[0];
                    if (cutPl.Lines.Length > 1)
                    {
                        MessageBoxEx.Show(ResLibViewerStrings.Edited_geometry_is_not_valid, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        return;
                    }
                }
                // Set when Shift is held with an area sketch on a polygon layer. The part cut away
                // then becomes its own feature, and after the edit the finally block may open the
                // attribute form for it.
                var created = false;
                // Paired with EndUpdate in the finally block, so the update bracket closes even
                // when a cut throws or the user cancels the part selection.
                main.BeginUpdate();
                try
                {
                    IEnumerable<FeatureRow> selected;
                    // Both branches copy the targets up front. The loop below changes the
                    // selection and adds or deletes features, and iterating over a copy keeps
                    // those edits from altering which features are visited.
                    if (layer.SelectedFeatures.Count > 0)
                    {
                        selected = layer.SelectedFeatures.ToArray();
                    }
                    else
                    {
                        selected = new List<FeatureRow>(layer);
                    }

                    // Shift is tested first, so Shift+Alt on a polygon layer creates a feature
                    // rather than intersecting. Shift on a polyline layer falls through to the Alt
                    // test, and Alt alone switches to intersect mode on either layer type.
                    var intersectGeom = false;
                    if (CurrentKeyState.IsShiftPressed() && layer.ShapeType == GeometryType.MultiPolygon && geometry is DMultiPolygon)
                    {
                        created = true;
                    }
                    else if (CurrentKeyState.IsAltPressed() && geometry is DMultiPolygon)
                    {
                        intersectGeom = true;
                    }
                    
                    // A work-layer constraint performs polygon cuts itself on the copied targets.
                    // Line and point sketches change nothing on such a layer.
                    if (layer.FeatureEditConstraint is WorkLayerEditConstraint workLayerConstraint)
                    {
                        if (geometry is DMultiPolygon polyGeom)
                        {
                            workLayerConstraint.CutWithPolygon(polyGeom, selected, intersectGeom);
                        }
                    }
                    else
                    {
                        if (main.FeatureEditingSettings.SelectionAfterCut == SelectionAfterCut.None)
                        {
                            // The selection is cleared before editing. The targets are already
                            // copied, so they stay the same.
                            layer.ClearFeatureSelection();
                        }

                        foreach (var f in selected)
                        {
                            // Only features that intersect the sketch are cut. In intersect mode,
                            // features that miss the sketch are deleted in the else-if at the end
                            // of this loop.
                            if (f.Geometry != null &&
                                GeometryOperator.Intersects(f.Geometry, geometry, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                if (geometry is DMultiPolygon)
                                {
                                    var delete = false;
                                    // The original geometry is kept because f.Geometry is replaced
                                    // below, and Shift mode needs the original to compute the part
                                    // that was cut away.
                                    var previousGeometry = f.Geometry;

                                    DGeometry? diff;
                                    // Alt keeps only the part inside the sketch; otherwise the
                                    // sketched area is removed from the feature.
                                    if (intersectGeom)
                                    {
                                        diff = GeometryOperator.ComputeIntersection(f.Geometry, geometry);
                                    }
                                    else
                                    {
                                        diff = GeometryOperator.ComputeDifference(f.Geometry, geometry);
                                    }
                                    // The result is reduced to the layer's own geometry kind:
                                    // polygon components, line components, or a conversion for
                                    // other layer types. A null result means nothing of that kind
                                    // remains.
                                    if (layer.ShapeType == GeometryType.MultiPolygon)
                                    {
                                        diff = DGeometry.GetPolygonComponents(diff);
                                    }
                                    else if (layer.ShapeType == GeometryType.Polyline)
                                    {
                                        diff = DGeometry.GetLineComponents(diff);
                                    }
                                    else
                                    {
                                        diff = DGeometry.ToGeometryType(layer.ShapeType, diff, false, false);
                                    }

                                    if (diff != null)
                                    {
                                        f.Geometry = diff;
                                    }
                                    else
                                    {
                                        // The old geometry stays on the feature; it is removed by
                                        // the delete check below.
                                        delete = true;
                                    }

                                    if (created == true)
                                    {
                                        // Shift creates a new feature with the part cut from the geometry
                                        var intersectGeometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(previousGeometry, geometry, false));
                                        // If the sketch did not overlap the original as a polygon,
                                        // nothing is created and the remainder from above is all
                                        // that is kept.
                                        if (intersectGeometry != null)
                                        {
                                            if (layer.AllowCreateFeatures)
                                            {
                                                var newFeature = layer.CreateAndAttachNewFeature(false);
                                                newFeature.Geometry = intersectGeometry;
                                                FeatureTableHelpers.CopyAttributes(f, newFeature);
                                                layer.ApplyPredefinedAttributes(newFeature);
                                                layer.SetFeatureSelection(false, false, newFeature);
                                            }
                                            else
                                            {
                                                // Without permission to create features, the
                                                // original feature takes the cut-away part in place
                                                // of the remainder. It is kept and selected even if
                                                // the remainder was empty.
                                                delete = false;
                                                f.Geometry = intersectGeometry;
                                                layer.SetFeatureSelection(false, false, f);
                                            }
                                        }
                                    }
                                    // A feature is deleted when it was flagged empty or has lost
                                    // its geometry, and only if IsValid holds for it.
                                    if (f.IsValid() && (delete || f.Geometry == null))
                                    {
                                        layer.DeleteFeatures(f);
                                    }
                                }
                                else if (geometry is DPolyline geomLine)
                                {
                                    // Parts and their sizes are gathered in parallel lists, using
                                    // length for polyline layers and area for polygon layers. The
                                    // feature geometry is cast to the layer's shape type.
                                    List<DGeometry> individualGeoms = new List<DGeometry>();
                                    List<double> sizes = new List<double>();
                                    if (layer.ShapeType == GeometryType.Polyline)
                                    {
                                        foreach (var line in ((DPolyline)f.Geometry).SplitLine(geomLine.Lines[0], false))
                                        {
                                            individualGeoms.Add(line);
                                            sizes.Add(line.TotalLength);
                                        }
                                    }
                                    else if (layer.ShapeType == GeometryType.MultiPolygon)
                                    {
                                        foreach (var poly in ((DMultiPolygon)f.Geometry).SplitPolygon(cutLine))
                                        {
                                            var multiPoly = new DMultiPolygon(poly);
                                            individualGeoms.Add(multiPoly);
                                            sizes.Add(multiPoly.Area);
                                        }
                                    }
                                    var geoms = individualGeoms.ToArray();
                                    // Array.Sort with a key array reorders geoms by ascending size
                                    // in step with a temporary copy of sizes. For example, sizes
                                    // [5, 2, 9] put the parts in the order 2, 5, 9, so index 0 is
                                    // the smallest part and the last index is the largest.
                                    Array.Sort(sizes.ToArray(), geoms);

                                    // When the layer cannot create features, the user keeps one
                                    // part. The options are listed largest first and numbered from
                                    // 1: with three parts, "1" is geoms[2] (largest) and "3" is
                                    // geoms[0]. Cancelling returns at once, so features already
                                    // cut earlier in this loop keep their edits and the rest are
                                    // left unprocessed; the finally block still runs.
                                    if (individualGeoms.Count > 1 && !layer.AllowCreateFeatures)
                                    {
                                        var options = new Dictionary<string, DGeometry>();
                                        for (var p = geoms.Length - 1; p >= 0; p--)
                                        {
                                            options.Add((geoms.Length - p).ToString() + " \t( " + SpatRefHelpers.GetMetricAreaString(geoms[p], main.FeatureEditingSettings.AreaUnit) + " )", geoms[p]);
                                        }
                                        var selectForm = new SelectGeometryForm(main, options);
                                        if (selectForm.ShowDialogTopLeftOf(main.GetActiveOrFirstLinkedMapControl(), main.Form) != DialogResult.OK)
                                        {
                                            return;
                                        }
                                        geoms = new[] { selectForm.SelectedGeometry };
                                    }

                                    if (geoms.Length == 1)
                                    {
                                        // A single part, whether the split produced one piece or
                                        // the user chose one, replaces the geometry in place, so
                                        // the feature and its attributes are kept.
                                        f.Geometry = geoms[0];
                                    }
                                    else
                                    {
                                        // Several parts: new features are created unattached with
                                        // the original's attributes, the original is deleted, and
                                        // the parts are then attached in ascending size order.
                                        // Smallest therefore selects index 0 and Biggest the last
                                        // index, while KeepAll passes true to SetFeatureSelection
                                        // for every part.
                                        var features = new List<FeatureRow>(geoms.Length);
                                        for (var partIndex = 0; partIndex < geoms.Length; partIndex++)
                                        {
                                            var newFeature = layer.CreateNewFeature(false);
                                            newFeature.Geometry = geoms[partIndex];
                                            FeatureTableHelpers.CopyAttributes(f, newFeature);
                                            features.Add(newFeature);
                                        }
                                        layer.DeleteFeatures(f);
                                        for (var partIndex = 0; partIndex < geoms.Length; partIndex++)
                                        {
                                            layer.AttachNewFeature(features[partIndex]);
                                            switch (main.FeatureEditingSettings.SelectionAfterCut)
                                            {
                                                case SelectionAfterCut.KeepAll:
                                                    layer.SetFeatureSelection(true, false, features[partIndex]);
                                                    break;
                                                case SelectionAfterCut.Smallest:
                                                    if (partIndex == 0)
                                                    {
                                                        layer.SetFeatureSelection(false, false, features[partIndex]);
                                                    }

                                                    break;
                                                case SelectionAfterCut.Biggest:
                                                    if (partIndex == features.Count - 1)
                                                    {
                                                        layer.SetFeatureSelection(false, false, features[partIndex]);
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                                else if (geometry is DPoint geomPoint)
                                {
                                    // A point only splits polyline features, and only when the
                                    // layer allows new features. Any other feature it touches is
                                    // left as it is.
                                    if (f.Geometry is DPolyline geomPl && layer.AllowCreateFeatures)
                                    {
                                        var splitted = geomPl.SplitLine(new List<DVector2> { geomPoint.Vec2 });
                                        // Fewer than two pieces means the point did not split the
                                        // line, and the feature is left unchanged.
                                        if (splitted.Count > 1)
                                        {
                                            var lines = splitted.ToArray();
                                            // The pieces are sorted shortest first, so the
                                            // Smallest and Biggest selection rules below pick
                                            // index 0 and the last index, as in the line-cut
                                            // branch.
                                            Array.Sort(splitted.Select(l => l.TotalLength).ToArray(), lines);
                                            var features = new List<FeatureRow>(lines.Length);
                                            for (var partIndex = 0; partIndex < lines.Length; partIndex++)
                                            {
                                                var newFeature = layer.CreateNewFeature(false);
                                                newFeature.Geometry = lines[partIndex];
                                                FeatureTableHelpers.CopyAttributes(f, newFeature);
                                                features.Add(newFeature);
                                            }
                                            layer.DeleteFeatures(f);
                                            for (var partIndex = 0; partIndex < lines.Length; partIndex++)
                                            {
                                                layer.AttachNewFeature(features[partIndex]);
                                                switch (main.FeatureEditingSettings.SelectionAfterCut)
                                                {
                                                    case SelectionAfterCut.KeepAll:
                                                        layer.SetFeatureSelection(true, false, features[partIndex]);
                                                        break;
                                                    case SelectionAfterCut.Smallest:
                                                        if (partIndex == 0)
                                                        {
                                                            layer.SetFeatureSelection(false, false, features[partIndex]);
                                                        }
                                                        break;
                                                    case SelectionAfterCut.Biggest:
                                                        if (partIndex == features.Count - 1)
                                                        {
                                                            layer.SetFeatureSelection(false, false, features[partIndex]);
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (intersectGeom)
                            {
                                // In intersect mode, a feature outside the sketch would have an
                                // empty intersection, so it is removed.
                                layer.DeleteFeatures(f);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged, not shown. Edits made to features before the failing
                    // one remain.
                    GlobalLog.LogError(ex, "Could not cut geometry!");
                }
                finally
                {
                    // Cleanup runs after every non-null sketch, including a cancelled part choice.
                    // The preview is discarded because the features it measured have changed.
                    timer.Stop();
                    foreach (var element in partLabelElements)
                    {
                        main.GraphicElements.Remove(element);
                    }

                    partLabelElements.Clear();
                    main.EndUpdate();
                    // After a Shift cut, the attribute form opens for the first selected feature,
                    // if the setting asks for it.
                    if (created == true && layer.SelectedFeatures.Count > 0)
                    {
                        if (main.FeatureEditingSettings.OpenFeatureAttributes)
                        {
                            layer.ShowAttributesForm(layer.SelectedFeatures.GetFirst());
                        }
                    }

                }

            }
        }

        public override void OnMouseLeave(MapControl mapControl, EventArgs e)
        {
            base.OnMouseLeave(mapControl, e);
            // Key changes that happened while the pointer was over another control are picked up
            // here, and the preview is reset.
            checkShapeType();
            clearMeasurements();
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            // The shape type is updated before the base handler runs, so the move is processed
            // with the kind of sketch that matches the current keys.
            checkShapeType();
            base.OnMouseMove(mapControl, e);
            clearMeasurements();
        }

        /// <summary>
        /// Returns true whenever the key-derived type differs from the current one, even if
        /// UpdateShapeType reports false. The sketch element is redrawn only when the update
        /// succeeds. Callers use the result to decide whether to reset the preview.
        /// </summary>
        private bool checkShapeType()
        {
            var test = DetermineShapeType();
            if (test != ShapeType)
            {
                if (UpdateShapeType(test, false, false, true))
                {
                    updateShapeElement();
                }
                return true;
            }
            return false;
        }

        private void clearMeasurements()
        {
            // Previews exist only for polygon layers with ShowCutMeasurement on. In every other
            // case, existing labels are left alone and the timer is not restarted.
            if (!main.FeatureEditingSettings.ShowCutMeasurement || layer.ShapeType != GeometryType.MultiPolygon)
            {
                return;
            }

            foreach (var element in partLabelElements)
            {
                main.GraphicElements.Remove(element);
            }
            partLabelElements.Clear();
            main.RefreshMaps(MapRefresh.Graphics);
            // Stopping and then starting the timer restarts its countdown, so the labels come back
            // 300 ms after the last call to this method.
            timer.Stop();
            timer.Start();
        }

        private void computeMeasurements()
        {
            var refreshGraphics = false;
            try
            {
                // Stopped first so a single pause produces one computation, not one on every tick.
                timer.Stop();
                if (ShapeType == GeometryType.Polyline)
                {
                    // Line preview: each target the line crosses is split, and every resulting
                    // polygon is labeled with its area at its first label point.
                    if (lineElement.geometry is DLine cutLine)
                    {
                        // compute the metric of the geometries that will be cut
                        IEnumerable<FeatureRow> selected;
                        if (layer.SelectedFeatures.Count > 0)
                        {
                            selected = layer.SelectedFeatures.ToArray();
                        }
                        else
                        {
                            selected = new List<FeatureRow>(layer);
                        }

                        foreach (var f in selected)
                        {
                            if (f.Geometry != null &&
                                GeometryOperator.Intersects(f.Geometry, cutLine, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                // The cast relies on the layer being a polygon layer, which
                                // clearMeasurements requires before it starts the timer.
                                var inputPoly = (DMultiPolygon)f.Geometry;
                                var cut = inputPoly.SplitPolygon(cutLine);
                                // No labels are added when the split yields a single polygon that
                                // compares equal, under !=, to the feature's first polygon, since
                                // the line did not divide it.
                                if (cut.Count != 1 || cut[0] != inputPoly.Polygons[0])
                                {
                                    foreach (var polygon in cut)
                                    {
                                        var element = new LabelElement(
                                            "SplitPart",
                                            SpatRefHelpers.GetMetricAreaString(polygon, main.FeatureEditingSettings.AreaUnit),
                                            new DPoint(polygon.LabelPoints.First(), main.SpatialReference),
                                            labelElementSymbology);
                                        main.GraphicElements.Add(element);
                                        partLabelElements.Add(element);
                                        refreshGraphics = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (ShapeType == GeometryType.MultiPolygon)
                {
                    if (polyElement.geometry is DMultiPolygon cutPoly)
                    {
                        // With Shift and permission to create features, the preview shows the part
                        // that would become a new feature (the intersection). Otherwise it shows
                        // what remains after subtraction.
                        var careAbousPartsInSelection =
                            CurrentKeyState.IsShiftPressed() &&
                            layer.AllowCreateFeatures;
                        // compute the metric of the geometries that will be cut
                        IEnumerable<FeatureRow> selected;
                        if (layer.SelectedFeatures.Count > 0)
                        {
                            selected = layer.SelectedFeatures.ToArray();
                        }
                        else
                        {
                            selected = new List<FeatureRow>(layer);
                        }

                        foreach (var f in selected)
                        {
                            if (f.Geometry != null &&
                                GeometryOperator.Overlaps(f.Geometry, cutPoly, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                DMultiPolygon? diff;
                                if (careAbousPartsInSelection)
                                {
                                    diff = DGeometry.GetPolygonComponents(GeometryOperator.ComputeIntersection(f.Geometry, cutPoly, false));
                                }
                                else
                                {
                                    diff = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(f.Geometry, cutPoly));
                                }

                                // One label per feature, showing the area of all its remaining
                                // polygons together, placed at the first label point. A null
                                // result, meaning nothing is left, gets no label.
                                if (diff != null)
                                {
                                    var element = new LabelElement(
                                        "SplitPart",
                                        SpatRefHelpers.GetMetricAreaString(diff, main.FeatureEditingSettings.AreaUnit),
                                        new DPoint(diff.LabelPoints.First(), main.SpatialReference),
                                        labelElementSymbology);
                                    main.GraphicElements.Add(element);
                                    partLabelElements.Add(element);
                                    refreshGraphics = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors in the timer tick are shown as a brief message instead of escaping from
                // the event handler.
                main.ShowMessage(ex.Message, 2000);
            }
            finally
            {
                // The map is redrawn only when labels were added; clearMeasurements has already
                // redrawn after removing the old ones.
                if (refreshGraphics)
                {
                    main.RefreshMaps(MapRefresh.Graphics);
                }
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete with a selection is consumed here and never reaches the base handler, even
            // when the layer forbids deletion. After a deletion, the preview is recomputed because
            // the targets changed.
            if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;
                if (layer.AllowDeleteFeatures)
                {
                    layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());

                    checkShapeType();
                    clearMeasurements();
                }
            }
            else
            {
                // Other keys, such as Ctrl, may change the sketch kind. The preview is reset only
                // when it does.
                if (checkShapeType())
                {
                    clearMeasurements();
                }
                base.OnKeyDown(mapControl, e);
            }
        }

        public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
        {
            // Releasing Ctrl or Shift is handled the same way as pressing it: the shape type is
            // re-derived and the preview reset on a change.
            if (checkShapeType())
            {
                clearMeasurements();
            }
            base.OnKeyUp(mapControl, e);
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // The tool shuts itself down when its captured layer is gone, stops editing, or is no
            // longer the layer being edited.
            if (layer == null || !layer.Editing || main.EditedFeatureLayer != layer)
            {
                Deactivate();
            }
            // The tool is enabled only for an editing, non-Z-aware layer of polygon or polyline
            // type.
            enabled = enabled &&
                      main.EditedFeatureLayer != null &&
                      main.EditedFeatureLayer.Editing &&
                      !main.EditedFeatureLayer.ZAware &&
                      (main.EditedFeatureLayer.ShapeType == GeometryType.MultiPolygon ||
                      main.EditedFeatureLayer.ShapeType == GeometryType.Polyline);
        }

        #region Static methods for other tools

        /// <summary>
        /// Each selected feature cuts every unselected feature it overlaps, so later selected
        /// features cut the already reduced geometry. A feature that becomes empty is queued,
        /// skipped by further cuts, and deleted after the loops, so the layer is not changed while
        /// it is being enumerated. A failing cut is logged and skipped.
        /// </summary>
        public static void ClipOtherWithSelection(FeatureLayer layer)
        {
            layer.Main.BeginUpdate();
            try
            {
                var deleted = new UniqueList<FeatureRow>();
                var selected = layer.SelectedFeatures.ToArray();
                foreach (var cuttingF in selected)
                {
                    foreach (var f in layer)
                    {
                        // Selected features are never cut by each other, and queued features are
                        // not cut again.
                        if (!deleted.Contains(f) &&
                            !selected.Contains(f))
                        {
                            if (GeometryOperator.Overlaps(f.Geometry, cuttingF.Geometry, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                try
                                {
                                    var newG = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(f.Geometry, cuttingF.Geometry));
                                    if (newG == null)
                                    {
                                        deleted.Add(f);
                                    }
                                    else
                                    {
                                        f.Geometry = newG;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    GlobalLog.LogError(ex, "Could not cut geometry!");
                                }
                            }
                        }
                    }
                }

                if (deleted.Count > 0)
                {
                    layer.DeleteFeatures(deleted.ToArray());
                }
            }
            finally
            {
                layer.Main.EndUpdate();
            }
        }

        /// <summary>
        /// The reverse of ClipOtherWithSelection: each selected feature loses the area of every
        /// unselected feature that overlaps it. For example, selected A overlapping B and then C
        /// becomes A minus B, then that result minus C.
        /// </summary>
        public static void ClipSelectionWithOther(FeatureLayer layer)
        {
            layer.Main.BeginUpdate();
            try
            {
                var deleted = new UniqueList<FeatureRow>();
                var selected = layer.SelectedFeatures.ToArray();
                foreach (var cuttingF in selected)
                {
                    foreach (var f in layer)
                    {
                        if (!selected.Contains(f))
                        {
                            if (GeometryOperator.Overlaps(cuttingF.Geometry, f.Geometry, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                try
                                {
                                    var newG = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(cuttingF.Geometry, f.Geometry));

                                    if (newG == null)
                                    {
                                        deleted.Add(cuttingF);
                                        // Once a selected feature is empty, it is queued for
                                        // deletion and the break stops any further cuts of it by
                                        // the remaining unselected features.
                                        break;
                                    }

                                    cuttingF.Geometry = newG;
                                }
                                catch (Exception ex)
                                {
                                    GlobalLog.LogError(ex, "Could not cut geometry!");
                                }
                            }
                        }
                    }
                }

                // Emptied features are deleted together after enumeration, inside the same update
                // bracket.
                if (deleted.Count > 0)
                {
                    layer.DeleteFeatures(deleted.ToArray());
                }
            }
            finally
            {
                layer.Main.EndUpdate();
            }
        }
        #endregion
    }
}
