/*
 * Reshapes several selected polyline features at once with one sketched line and highlights where
 * the chosen features overlap. The first click of a sketch picks the target features. A right
 * click selects at the point, while a left click keeps the current selection if every selected
 * feature is hit and otherwise selects at the point. The intersection of the chosen features is
 * then drawn in a highlight graphic. When the sketch finishes, each feature stored by the left
 * click gets its reshaped geometry, and the intersection is recomputed. ActivateInternal
 * subscribes to change notifications and DeactivateInternal unsubscribes, so the two must stay
 * paired.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class MultiReshapeTool : BaseSketchTool
    {
        /// <summary>
        /// Highlight graphic for the intersection of the chosen features' polylines; a null
        /// geometry means nothing is shown.
        /// </summary>
        public readonly ShapeElement intersectionElement;
        /// <summary>
        /// Features per layer chosen by the last successful left click; stays null until then and
        /// is read by CanFinishSketch and GeometrySketched.
        /// </summary>
        private List<(FeatureLayer FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow> Features)>? selectedFeatures;
        private bool drawCommonLine = true;

        public MultiReshapeTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.Multi_Reshape, ResLibViewerImages.MultiReshapeTool,
                arrangeable, _button, _menuItem, false, GeometryType.Polyline, false, false, false,
                SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, false, "AdvancedFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
            intersectionElement = new ShapeElement("Intersection", null, main.ViewingSettings.HighlightSymbology);
        }

        /// <summary>
        /// Toggles whether the highlight graphic is in the map's graphic collection and redraws
        /// graphics straight away.
        /// </summary>
        public bool DrawCommonLine
        {
            get { return drawCommonLine; }
            set
            {
                drawCommonLine = value;
                if (drawCommonLine)
                {
                    main.GraphicElements.Add(intersectionElement);
                }
                else
                {
                    main.GraphicElements.Remove(intersectionElement);
                }

                main.RefreshMaps(MapRefresh.Graphics);
            }
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();

            if (drawCommonLine)
            {
                main.GraphicElements.Add(intersectionElement);
            }

            // Lets edits made outside this tool clear a stale highlight; removed again in
            // DeactivateInternal.
            main.ChangeEventSuspender.ChangesProcessedEvent += ChangeEventSuspender_ChangesProcessedEvent;
        }

        private void ChangeEventSuspender_ChangesProcessedEvent(CollectableChanges[] changesArr)
        {
            // With nothing highlighted there is nothing to invalidate, so the redraw is skipped.
            if (intersectionElement.geometry != null)
            {
                // A geometry or selection change on any feature layer makes the drawn intersection
                // outdated, so it is cleared.
                if (changesArr.OfType<FeatureLayerChanges>().Any(changes => changes.HasAnyOf(FeatureLayerChangeFlags.GeometryChanged | FeatureLayerChangeFlags.SelectionChanged)))
                {
                    intersectionElement.geometry = null;
                    main.RefreshMaps(MapRefresh.Graphics);
                }
            }
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            // Clearing the geometry here means a later activation does not show an old
            // intersection.
            intersectionElement.geometry = null;

            main.GraphicElements.Remove(intersectionElement);

            main.RefreshMaps(MapRefresh.Graphics);

            main.ChangeEventSuspender.ChangesProcessedEvent -= ChangeEventSuspender_ChangesProcessedEvent;
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // Features are chosen only on the first click of a sketch; later clicks go straight to
            // the base tool to add vertices.
            if (sketch.StepCount == 0)
            {
                // Suspending drawing lets the selection changes and the highlight refresh redraw
                // once; the finally block resumes it.
                main.SuspendDrawing();
                try
                {
                    DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                    List<(FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow>)>? intersectFeatures = null;
                    // A right click reselects at the point and shows the intersection, but does
                    // not store selectedFeatures for reshaping.
                    if (sketch.StepCount == 0 && e.Button == MouseButtons.Right)
                    {
                        intersectFeatures = SelectEditedFeatures(mapControl, pos);
                    }
                    else if (e.Button == MouseButtons.Left)
                    {
                        // Current selections from layers that are fully checked in the map, in
                        // editing, not Z-aware and polyline; the combined check states are used
                        // when the multi cursor is shown. Each layer's features are reversed.
                        var oldSelectedFeatures = main.FeatureLayers
                            .Where(l => (main.ShowMultiCursor ? main.CombinedLayerCheckStates.IsFullyChecked(l) : mapControl.LayerNodeStates.IsFullyChecked(l))
                                      && l.Editing && (!l.ZAware) && (l.ShapeType == GeometryType.Polyline || l.ShapeType == GeometryType.Polyline)).ToList()
                            .Where(l => l.SelectedFeaturesCount > 0)
                            .Select(fl => (FeatureLayer: fl, Features: fl.SelectedFeatures.Reverse().ToList())).ToList();
                        // Without an existing selection, the click selects features; if none are
                        // found the method returns before base.OnMouseDown, so no sketch starts.
                        if (oldSelectedFeatures.Count == 0)
                        {
                            var newSelectedFeatures = SelectEditedFeatures(mapControl, pos);
                            if (newSelectedFeatures.Count == 0)
                            {
                                MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                                return;
                            }

                            selectedFeatures = newSelectedFeatures;
                        }
                        else
                        {
                            // The existing selection is kept when all its geometries are null, or
                            // when every geometry lies within the snap tolerance of the click.
                            // Pixels times MinCellSize gives map units, e.g. 5 px × 0.2 = 1 map
                            // unit.
                            if (oldSelectedFeatures.SelectMany(f => f.Features).All(f => f.Geometry is null) ||
                                oldSelectedFeatures.SelectMany(f => f.Features).All(f => f.Geometry!.HitTest(pos, main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize)))
                            {
                                selectedFeatures = oldSelectedFeatures;
                            }
                            else
                            {
                                // Returning here also skips base.OnMouseDown, so no sketch is
                                // started.
                                MessageBoxEx.Show(ResLibViewerStrings.Not_all_selected_features_were_hit_, Text, MessageBoxExButtons.OK, MessageBoxExIcon.Exclamation);
                                return;
                            }
                        }

                        intersectFeatures = selectedFeatures;
                    }

                    ComputeIntersection(intersectFeatures);
                }
                finally
                {
                    main.ResumeDrawing();
                }
            }

            base.OnMouseDown(mapControl, e);
        }

        /// <summary>
        /// Folds the intersection over all features: the first feature's polyline is intersected
        /// with each following one, so A, B, C gives (A∩B)∩C. The loop stops once a step yields
        /// null. With a single feature, hit stays false and the highlight is cleared.
        /// </summary>
        private void ComputeIntersection(List<(FeatureLayer FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow>)>? intersectFeatures)
        {
            bool hit = false;
            DGeometry? geometry = intersectFeatures?.SelectMany(p => p.Item2).FirstOrDefault()?.Geometry?.ToPolyline(false, false);
            if (geometry != null)
            {
                foreach (var feature in intersectFeatures!.SelectMany(p => p.Item2).Skip(1))
                {
                    hit = true;
                    if (geometry == null)
                    {
                        break;
                    }

                    geometry = GeometryOperator.ComputeIntersection(geometry, feature.Geometry?.ToPolyline(false, false));
                }
            }

            intersectionElement.geometry = hit ? geometry : null;
            main.RefreshMaps(MapRefresh.Graphics);
        }

        /// <summary>
        /// Accepts a sketch only if it is a polyline. Its first line is used; with no stored
        /// selection any such line passes, otherwise ReshapeGeometry must give a non-null result
        /// for every selected feature.
        /// </summary>
        protected override bool CanFinishSketch(DGeometry geometry)
        {
            var reshapeLine = (geometry as DPolyline)?.Lines[0];
            return reshapeLine != null &&
                (selectedFeatures == null ||
                selectedFeatures.All(f => f.Features.Select(g => g.Geometry).All(g => QUARONEX.LibGo.Data.Feature.Helpers.ReshapeHelper.ReshapeGeometry(g!, f.FeatureLayer.ShapeType, reshapeLine) != null)));
        }

        protected override void GeometrySketched(DGeometry geometry)
        {
            main.SuspendDrawing();
            try
            {
                // Without a left-click selection nothing is reshaped; the finally block still
                // recomputes the intersection and resumes drawing.
                if (selectedFeatures == null)
                {
                    return;
                }

                // Only a single-part sketch line is applied.
                if (geometry is DPolyline reshapeLine && reshapeLine.Lines.Length == 1)
                {
                    // All geometry assignments happen between BeginUpdate and EndUpdate, which
                    // runs even if a reshape throws.
                    main.BeginUpdate();
                    try
                    {
                        var line = reshapeLine.Lines[0];
                        foreach (var (Item1, Item2) in selectedFeatures)
                        {
                            foreach (var feature in Item2)
                            {
                                feature.Geometry = QUARONEX.LibGo.Data.Feature.Helpers.ReshapeHelper.ReshapeGeometry(feature.Geometry!, Item1.ShapeType, line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Features assigned before the exception keep their new geometry; the rest
                        // are left unchanged.
                        GlobalLog.LogError(ex, "Could not reshape geometries!");
                    }
                    finally
                    {
                        main.EndUpdate();
                    }
                }
            }
            finally
            {
                // Recomputes the highlight from the new geometries; selectedFeatures is kept for
                // the next sketch.
                ComputeIntersection(selectedFeatures);
                main.ResumeDrawing();
            }
        }

        /// <summary>
        /// Selects editable features at the click and returns them per layer. Ctrl sets add, and
        /// removeIfSelected is Ctrl XOR Shift: neither key gives false/false, Ctrl alone true/true,
        /// Shift alone false/true, and both true/false.
        /// </summary>
        private List<(FeatureLayer FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow> Features)> SelectEditedFeatures(MapControl mapControl, DVector2 pos)
        {
            main.SuspendDrawing();
            try
            {
                bool add = CurrentKeyState.IsControlPressed();
                bool removeIfSelected = add ^ CurrentKeyState.IsShiftPressed();
                // With Alt held, only the topmost editing layer at the point is used and a single
                // feature is chosen.
                if (CurrentKeyState.IsAltPressed())
                {
                    object? featureInfo = null;
                    var oneFeatureLayer = main.GetFirstLayer<FeatureLayer>(p =>
                        p.Editing && p.GetTopMostLayer(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, out featureInfo) != null);
                    // Unless Ctrl is held, selections on all other layers are cleared.
                    if (add == false)
                    {
                        main.FeatureLayers.Where(p => p != oneFeatureLayer).ForEach(p => p.ClearFeatureSelection());
                    }

                    if (oneFeatureLayer != null)
                    {

                        if (featureInfo is List<QUARONEX.LibGo.Data.Feature.FeatureRow> feaures)
                        {
                            var hitFeatures = feaures.Where(f => f.Geometry!.ToPolyline(false, false)?.HitTest(pos, main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize) ?? false).ToList();
                            // Prefers the last feature within snap tolerance and falls back to the
                            // last feature the layer reported.
                            List<QUARONEX.LibGo.Data.Feature.FeatureRow> chosenFeatures = [hitFeatures.Count > 0 ? hitFeatures.Last() : feaures.Last()];
                            oneFeatureLayer.SetFeatureSelection(add, removeIfSelected, chosenFeatures);
                            return [(oneFeatureLayer, chosenFeatures)];
                        }
                    }

                    // Empty when no editing layer has a feature at the point.
                    return [];
                }
                else
                {
                    // Collects two sets: every feature each layer reports near the point, and the
                    // subset whose polyline lies within the snap tolerance.
                    var featureInfoList = new List<(FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow>)>();
                    var hitFeatureInfoList = new List<(FeatureLayer, List<QUARONEX.LibGo.Data.Feature.FeatureRow>)>();
                    foreach (var fl in main.FeatureLayers)
                    {
                        if (fl.Editing && (main.ShowMultiCursor ? main.CombinedLayerCheckStates.IsFullyChecked(fl) : mapControl.LayerNodeStates.IsFullyChecked(fl)))
                        {
                            List<QUARONEX.LibGo.Data.Feature.FeatureRow> fInfo = fl.GetFeatures(mapControl.MapInfo, pos, main.FeatureEditingSettings.SnapDistPixel).ToList();
                            if (fInfo.Count > 0)
                            {
                                featureInfoList.Add((fl, fInfo));
                            }

                            List<QUARONEX.LibGo.Data.Feature.FeatureRow> hit = fInfo.Where(f => f.Geometry!.ToPolyline(false, false)?.HitTest(pos, main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize) ?? false).ToList();
                            if (hit.Count > 0)
                            {
                                hitFeatureInfoList.Add((fl, hit));
                            }
                        }
                    }

                    // Without Ctrl every layer's selection is cleared before the new one is
                    // applied.
                    if (add == false)
                    {
                        main.FeatureLayers.ForEach(p => p.ClearFeatureSelection());
                    }

                    // Features hit within tolerance take priority; only when none are hit are the
                    // broader results selected and returned.
                    if (hitFeatureInfoList.Count > 0)
                    {
                        hitFeatureInfoList.ForEach(l => l.Item1.SetFeatureSelection(add, removeIfSelected, l.Item2));
                        return hitFeatureInfoList;
                    }
                    else
                    {
                        featureInfoList.ForEach(l => l.Item1.SetFeatureSelection(add, removeIfSelected, l.Item2));
                        return featureInfoList;
                    }
                }
            }
            finally
            {
                main.ResumeDrawing();
                // Reports the total selection count across the layer group, even when nothing was
                // selected.
                main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete removes the selected features instead of passing the key to the sketch.
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                FeatureSelectTool.DeleteSelectedFeatures(main);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        /// <summary>
        /// The tool is enabled only while some layer is in editing, not Z-aware and polyline;
        /// without such a layer it also deactivates itself.
        /// </summary>
        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);
            var any = main.FeatureLayers.Any(l => l.Editing && (!l.ZAware) && (l.ShapeType == GeometryType.Polyline || l.ShapeType == GeometryType.Polyline));
            if (!any)
            {
                Deactivate();
            }

            enabled = any;
        }
    }
}
