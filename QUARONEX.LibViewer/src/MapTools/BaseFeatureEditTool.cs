/*
 * Abstract base for map tools that edit the geometry of one feature at a time, plus static helpers
 * that move, transform, explode and intersect feature rows. Subclasses decide which features count
 * as selected; this class builds the context menu, keyboard and double-click handling, and moving
 * on top of that. SetEditFeature is the single path into and out of a sketch. It writes a pending
 * change back through ChangeEditedObject, clears the vertex and snap elements, and then loads the
 * new feature's geometry into editedGeometryElement. The static helpers wrap their row changes in
 * Main.BeginUpdate/EndUpdate so that many edits end in one update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Subclasses supply the selection through the four abstract members below, and every editing
    /// path in this class reads the selection only through them.
    /// </summary>
    public abstract class BaseFeatureEditTool : BaseEditTool
    {
        /// <summary>
        /// The feature now in the sketch; null means no feature is being edited, which
        /// IsEditingObject, EditFeature and EditedObjectIsZAware all read.
        /// </summary>
        protected LayerFeature EditLayerFeature;
        /// <summary>
        /// Used only to add the context menu entries that apply to the distinct layers of the
        /// selected features.
        /// </summary>
        private readonly FeatureEditToolContext featureEditToolContext=new FeatureEditToolContext();

        protected abstract IEnumerable<FeatureLayer> GetEditedLayersWithSelectedFeatures();
        protected abstract IEnumerable<LayerFeature> GetSelectedFeatures();
        protected abstract void ClearSelection();
        protected abstract void SelectAll();
        /// <summary>
        /// Only these four types return true; any other GeometryType value falls to the default
        /// branch.
        /// </summary>
        public static bool IsGeometryTypeSupported(GeometryType geometryType)
        {
            switch (geometryType)
            {
                case GeometryType.Point:
                case GeometryType.MultiPoint:
                case GeometryType.Polyline:
                case GeometryType.Polygon:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pairs a row with its layer, because selection, Z awareness and creating sibling features
        /// all go through the layer.
        /// </summary>
        public class LayerFeature
        {
            public FeatureRow Feature { get; set; }
            public FeatureLayer Layer { get; set; }
        }

        public BaseFeatureEditTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap, SnappingOption allowHelpLineSnap, bool fullEdgeMove = false, params string[] requiredExtensions)
            :base(_main, name, icon, arrangeable, _button, _menuItem,  allowVertexSnap, allowEdgeSnap, allowHelpLineSnap, fullEdgeMove, requiredExtensions)
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        public FeatureRow EditFeature => EditLayerFeature?.Feature;

        protected override bool useSquare => false;

        /// <summary>
        /// Z awareness comes from the edited feature's layer; it is false while no feature is being
        /// edited.
        /// </summary>
        protected override bool EditedObjectIsZAware => EditLayerFeature != null && EditLayerFeature.Layer.ZAware;

        /// <summary>
        /// Writes the sketch geometry back into the edited feature. If the row is no longer valid,
        /// the reference is dropped and nothing is written. If GetValid throws, the sketch is reset
        /// to the feature's stored geometry, so the feature keeps its old shape and the user sees
        /// an error.
        /// </summary>
        protected override void ChangeEditedObject()
        {
            if (EditLayerFeature == null)
                return;
            if (!EditLayerFeature.Feature.IsValid())
            {
                EditLayerFeature = null;
                return;
            }
            try
            {
                // The value returned by GetValid is stored, not the raw sketch geometry.
                var geom = editedGeometryElement.geometry.GetValid();
                EditLayerFeature.Feature.Geometry = geom;
                RemoveSnapGeometry();
                AddVertexElements();
            }
            catch
            {
                editedGeometryElement.geometry = EditLayerFeature.Feature.Geometry;
                updatePolyElement();
                RemoveSnapGeometry();
                AddVertexElements();
                MessageBoxEx.Show(ResLibViewerStrings.Edited_geometry_is_not_valid, ResLibViewerStrings.Editing, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
        }

        protected override bool MoveOfSelectedObjectsAllowed()
        {
            // Every layer that has a selection must pass. For example, a work layer with two
            // selected features blocks the whole move. With no such layers, All returns true.
            return GetEditedLayersWithSelectedFeatures().All(l => l.SelectedFeaturesCount == 1 || (!l.IsWorkLayer && !l.CheckOverlaps));
        }

        /// <summary>
        /// Lazy iterator; it skips features on layers that are not fully checked and features
        /// without geometry.
        /// </summary>
        protected override IEnumerable<DGeometry> GetSelectedObjectsHitTestGeometries(MapControl mapControl, ILayerCheckStateProvider layerNodeStates)
        {
            foreach (var lf in GetSelectedFeatures())
                if (layerNodeStates.IsFullyChecked(lf.Layer))
                {
                    var g = lf.Feature.Geometry;
                    if (g != null)
                        yield return g;
                }
        }

        protected override void MoveSelectedObjects(MapControl mapControl, ILayerCheckStateProvider layerNodeStates,
            DVector2 offset)
        {
            // The permission is checked again here, so a direct call can't move a selection that
            // MoveOfSelectedObjectsAllowed rejects.
            if (MoveOfSelectedObjectsAllowed())
                OffsetSelectedFeatures(GetEditedLayersWithSelectedFeatures(), offset);
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            AddGraphicsElements();
            // Resetting last leaves no feature in edit right after activation.
            ResetEditedObjects();
        }

        protected override void ResetEditedObjects()
        {
            EditLayerFeature = null;
            base.ResetEditedObjects();
        }

        protected override void StopObjectEditing(bool discardChanges)
        {
            // Clearing the flag before SetEditFeature keeps ChangeEditedObject from running, so
            // sketch changes are dropped; with false, they are written back.
            if (discardChanges)
                editedObjectChanged = false;
            SetEditFeature(null);
        }

        protected override bool IsEditingObject=> EditLayerFeature != null;

        protected override bool ShowContextMenu(MapControl mapControl, MouseEventArgs e)
        {
            var cms = new LargeIconContextMenuStrip();
            var features = GetSelectedFeatures().ToList();
            // Modify and Show Coordinates need exactly one selected feature, because their
            // handlers take First().
            if (features.Count == 1)
            {
                cms.Items.Add(ResLibViewerStrings.Modify, ResLibViewerImages.FeatureEdit, OnModifyFeature);
                cms.Items.Add(ResLibViewerStrings.Show_Coordinates, ResLibViewerImages.XY, OnShowCoordinatesForSelected);
            }
            var layers = features.Select(f => f.Layer).Distinct().ToList();
            featureEditToolContext.FillContextMenu(cms, layers.ToArray());
            AddAdditionalConextmenuEntries(cms);

            // The menu is shown and disposed on close only if some entry was added; otherwise it
            // is disposed at once and false is returned.
            if (cms.Items.Count > 0)
            {
                cms.Show(mapControl, e.X, e.Y);
                cms.DisposeContextMenuWhenClosed();
                return true;
            }
            cms.Dispose();
            return false;
        }

        /// <summary>
        /// Hook for subclasses to add menu entries; the base adds none.
        /// </summary>
        protected virtual void AddAdditionalConextmenuEntries(ContextMenuStrip cms)
        {
        }

        public void OnModifyFeature(object sender, EventArgs e)
        {
            // Relies on at least one selected feature; First() throws on an empty sequence.
            SetEditFeature(GetSelectedFeatures().First());
        }

        public void OnShowCoordinatesForSelected(object sender, EventArgs e)
        {
            // Opens the feature in the sketch first, so the coordinates form works on that
            // feature.
            SetEditFeature(GetSelectedFeatures().First());
            OnShowCoordinates(sender, e);
        }

        /// <summary>
        /// The first line stays on the original feature and each further line gets a new feature
        /// with copied attributes. Only features that are valid and hold a DPolyline are used for
        /// the selection.
        /// </summary>
        protected override void SplitEditedLine(List<DLine> lines)
        {
            main.BeginUpdate();
            try
            {
                // Kept in a local because StopObjectEditing below sets EditLayerFeature to null.
                var editFeature = EditLayerFeature;
                var newFeatures = new List<FeatureRow> { editFeature.Feature };
                for (var i = 1; i < lines.Count; i++)
                {
                    var nf = editFeature.Layer.CreateAndAttachNewFeature(true);
                    FeatureTableHelpers.CopyAttributes(editFeature.Feature, nf);
                    newFeatures.Add(nf);
                }
                // The sketch gets the first line and is marked changed, so
                // StopObjectEditing(false) writes it into the original through ChangeEditedObject.
                editedGeometryElement.geometry = new DPolyline(lines[0]);
                editedObjectChanged = true;
                StopObjectEditing(false);
                // newFeatures[0] is the original feature, so index i lines up with lines[i]. For
                // example, 3 lines give original + 2 new features, and the new features get lines
                // 1 and 2.
                for (var i = 0; i < lines.Count; i++)
                    newFeatures[i].Geometry = new DPolyline(lines[i]);
                // Lazy query, evaluated again at each use below. Biggest and Smallest call
                // First(), which needs at least one valid polyline feature.
                var polylineFeatures = newFeatures.Where(f => f.IsValid() && f.Geometry is DPolyline);
                // For example, with total lengths 10, 25 and 5, Biggest selects the 25 line and
                // Smallest the 5 line. A setting value not listed here leaves the selection as it
                // is.
                if (main.FeatureEditingSettings.SelectionAfterCut == SelectionAfterCut.KeepAll)
                    editFeature.Layer.SetFeatureSelection(false, false, polylineFeatures);
                else if (main.FeatureEditingSettings.SelectionAfterCut == SelectionAfterCut.None)
                    editFeature.Layer.ClearFeatureSelection();
                else if (main.FeatureEditingSettings.SelectionAfterCut == SelectionAfterCut.Biggest)
                    editFeature.Layer.SetFeatureSelection(false, false, polylineFeatures.OrderByDescending(f => ((DPolyline) f.Geometry).TotalLength).First());
                else if (main.FeatureEditingSettings.SelectionAfterCut == SelectionAfterCut.Smallest)
                    editFeature.Layer.SetFeatureSelection(false, false, polylineFeatures.OrderBy(f => ((DPolyline)f.Geometry).TotalLength).First());
                main.RefreshMaps(editFeature.Layer.UsedDrawPhasesEx);
            }
            finally
            {
                main.EndUpdate();
            }
        }

        public override void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e)
        {
            // Double-clicks are ignored while the coordinates form is open.
            if (coordinatesForm != null)
                return;
            if (e.Button == MouseButtons.Left)
            {
                // With multi-cursor on, the combined check states of the maps are used; otherwise
                // only this map's.
                var layerCheckStateProvider = !main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates;
                var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                // Hit tolerance is MinCellSize times SnapDistPixel; for example, 0.5 and 5 give
                // 2.5. The first matching selected feature wins.
                var feature = GetSelectedFeatures().FirstOrDefault(f => layerCheckStateProvider.IsFullyChecked(f.Layer) && f.Feature.Geometry != null
                    && f.Feature.Geometry.HitTest(pos, mapControl.MapInfo.MinCellSize * main.FeatureEditingSettings.SnapDistPixel));
                if (feature != null)
                    SetEditFeature(feature);
            }

        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            var features = GetSelectedFeatures().ToList();
            // Delete is marked handled whenever something is selected. Deletion is asked for only
            // when every involved layer allows it; otherwise the key does nothing.
            if (e.KeyCode == Keys.Delete && features.Count > 0)
            {
                e.Handled = true;
                if (features.All(f => f.Layer.AllowDeleteFeatures))
                FeatureEditToolContext.AskAndDeleteSelectedFeatures(features.Select(f => f.Layer).Distinct().       ToArray());
            }

            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                StopObjectEditing(true);
            }
            else if (CurrentKeyState.WasPressed(main.SpecialKeyControls.BeginEndSketch, CurrentKeyState.GetPressedKeyCode(e)))
            {
                if (movingObjects == null)
                {
                    e.Handled = true;
                    if (IsEditingObject)
                        StopObjectEditing(false);
                    else if (features.Count == 1)
                        SetEditFeature(features[0]);
                }
            }
            else if (e.KeyCode == Keys.A && CurrentKeyState.IsControlPressed())
            {
                SelectAll();
            }
            else
                base.OnKeyDown(mapControl, e);
        }

        /// <summary>
        /// Order matters here. The pending change is committed while EditLayerFeature still points
        /// at the old feature, and only then is the sketch state cleared. A null or invalid new
        /// feature just ends editing. A valid one becomes the only selected feature.
        /// </summary>
        private void SetEditFeature(LayerFeature newEditFeature)
        {
            DiscardCoordinatesForm();
            main.BeginUpdate();
            try
            {
                if (editedObjectChanged)
                    ChangeEditedObject();
                editedObjectChanged = false;
                EditLayerFeature = null;
                editedGeometryElement.geometry = null;
                RemoveSnapGeometry();
                RemoveVertexElements();
                if (newEditFeature != null && newEditFeature.Feature.IsValid())
                {
                    EditLayerFeature = newEditFeature;
                    editedGeometryElement.geometry = EditLayerFeature.Feature.Geometry;
                    RemoveSnapGeometry();
                    AddVertexElements();
                    ClearSelection();
                    EditLayerFeature.Layer.SetFeatureSelection(false, false, EditLayerFeature.Feature);
                }
                updatePolyElement();
                main.RefreshMaps(MapRefresh.Graphics);
            }
            finally
            {
                main.EndUpdate();
            }
        }

        /// <summary>
        /// Saves and closes the open sketch, if any.
        /// </summary>
        public void FinishSketch()
        {
            if (EditLayerFeature != null)
                SetEditFeature(null);
        }

        public void RefreshSketch()
        {
            // Clearing the flag first drops unsaved sketch changes, so the same feature's stored
            // geometry is loaded again.
            editedObjectChanged = false;
            SetEditFeature(EditLayerFeature);
        }

        /// <summary>
        /// Moves only each layer's selected features. A layer uses the 3D transform with DEM
        /// heights only when it is Z-aware and both height settings are on; otherwise it uses a
        /// plain 2D offset. One update bracket taken from the first layer's Main spans all layers.
        /// </summary>
        public static void OffsetSelectedFeatures(IEnumerable<FeatureLayer> layers, DVector2 offset)
        {
            if (layers == null || !layers.Any())
                return;
            layers.First().Main.BeginUpdate();
            foreach (var l in layers)
                if (l.ZAware && BaseEditTool.GetHeightFromDemForMoved && l.Main.FeatureEditingSettings.SetHeightsToDem)
                {
                    TransformFeatures3D(l, l.SelectedFeatures.ToArray(), new OffsetWithHeightsToDEMTransform(l.Main, offset));
                }
                else
                {
                    TransformFeatures(l, l.SelectedFeatures.ToArray(), new OffsetTransform(offset));
                }
            layers.First().Main.EndUpdate();
        }

        /// <summary>
        /// Does nothing for a null layer or one not in editing mode. Each valid row with geometry
        /// gets a transformed copy assigned as its geometry.
        /// </summary>
        public static void TransformFeatures(FeatureLayer featureLayer, FeatureRow[] features, ICoordTransform transform)
        {
            if (featureLayer == null || !featureLayer.Editing)
                return;
            featureLayer.Main.BeginUpdate();
            try
            {
                foreach (var f in features)
                    if (f.Geometry != null  && f.IsValid())
                        f.Geometry = f.Geometry.CreateTransformed(transform);
            }
            finally
            {
                featureLayer.Main.EndUpdate();
            }
        }

        /// <summary>
        /// Same rules as TransformFeatures, but the transform also gets Z values.
        /// </summary>
        public static void TransformFeatures3D(FeatureLayer featureLayer, FeatureRow[] features, ICoordTransform3D transform)
        {
            if (featureLayer == null || !featureLayer.Editing)
                return;
            featureLayer.Main.BeginUpdate();
            try
            {
                foreach (var f in features)
                    if (f.Geometry != null && f.IsValid())
                        f.Geometry = f.Geometry.CreateTransformed3D(transform);
            }
            finally
            {
                featureLayer.Main.EndUpdate();
            }
        }

        /// <summary>
        /// The count is set even when nothing is multipart, in which case null is returned rather
        /// than an empty array. For example, one feature with three parts gives a count of 1, three
        /// new rows with copied attributes, and the original deleted. Parts for which
        /// CreateNewFeature returns null are skipped.
        /// </summary>
        public static FeatureRow[] ExplodeMultipartFeatures(FeatureLayer featureLayer, IEnumerable<FeatureRow> features, out int multiPartFeatureCount)
        {
            var multipartFeatures = new List<FeatureRow>();
            foreach (var f in features)
                if (f.Geometry.IsMultiPart())
                    multipartFeatures.Add(f);
            multiPartFeatureCount = multipartFeatures.Count;
            if (multiPartFeatureCount == 0)
                return null;
            var newFeatures = new List<FeatureRow>();
            featureLayer.Main.BeginUpdate();
            try
            {
                foreach (var f in multipartFeatures)
                {
                    // Validity and multipart state are checked again before the row is changed.
                    if (f.IsValid() && f.Geometry.IsMultiPart())
                    {
                        var geometry = f.Geometry;
                        // The geometry is taken off the row before it is deleted, and each
                        // exploded part goes to a new row.
                        f.Geometry = null;
                        foreach (var part in geometry.ExplodeMultiPart())
                        {
                            var newFeature = featureLayer.CreateNewFeature(false);
                            if (newFeature != null)
                            {
                                FeatureTableHelpers.CopyAttributes(f, newFeature);
                                newFeature.Geometry = part;
                                newFeatures.Add(newFeature);
                            }
                        }
                        featureLayer.DeleteFeatures(new[] {f});
                    }
                }
                // New rows are attached only after every original has been processed.
                foreach (var nf in newFeatures)
                    featureLayer.AttachNewFeature(nf);
            }
            finally
            {
                featureLayer.Main.EndUpdate();
            }
            return newFeatures.ToArray();
        }

        /// <summary>
        /// Returns a new row only when the first geometry exists, overlaps the second, and the
        /// intersection has polygon components. The layer selection is cleared first, and no
        /// attributes are copied. Every other case returns null.
        /// </summary>
        public static FeatureRow CreateIntersectionFeature(FeatureLayer featureLayer, FeatureRow feature1, FeatureRow feature2)
        {
            var geometry1 = feature1.Geometry;
            if (geometry1 != null && GeometryOperator.Overlaps(geometry1, feature2.Geometry))
            {
                var intersection = GeometryOperator.ComputeIntersection(geometry1, feature2.Geometry).GetPolygonComponents();
                if (intersection != null)
                {
                    featureLayer.Main.BeginUpdate();
                    try
                    {
                        featureLayer.ClearFeatureSelection();
                        var newFeature = featureLayer.CreateAndAttachNewFeature(true);
                        newFeature.Geometry = intersection;
                        return newFeature;
                    }
                    finally
                    {
                        featureLayer.Main.EndUpdate();
                    }
                }
            }
            return null;
        }
    }
}
