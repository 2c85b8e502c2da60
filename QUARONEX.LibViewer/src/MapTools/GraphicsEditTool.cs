/*
 * Lets the user pick a graphics layer, edit its geometry vertex by vertex, move selected graphics,
 * split an edited line, and change the text of a text layer. Double-click, point and extent picks
 * choose the layers. SetEditElement is the single switch point: it commits any pending sketch
 * change through ChangeEditedObject, clears the sketch elements, and then loads the new layer's
 * geometry into editedGeometryElement. editedGraphics and the inherited editedObjectChanged flag
 * are the shared state. Every geometry change is pushed to the undo manager as a
 * GeometryChangeOperation before the layer is updated. Map work is wrapped in
 * BeginUpdate/EndUpdate or SuspendDrawing/ResumeDrawing pairs.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// tool for editing graphics
    /// </summary>
    public class GraphicsEditTool : BaseEditTool
    {
        /// <summary>
        /// Layer whose geometry is currently loaded into the sketch, or null when nothing is being
        /// edited. IsEditingObject depends on it, and ChangeEditedObject writes back to it, so it
        /// must stay set until pending changes are committed.
        /// </summary>
        protected GraphicsElementLayer editedGraphics;
        private XmlDocument copiedXmlLayerData;
        private QUARONEX.LibGo.CoordinateSystems.ISpatRef copiedXmlLayerDataSpatRef;

        public GraphicsEditTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, bool fullEdgeMove = false, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.EditGraphicsTool, ResLibViewerImages.GraphicsEditTool, arrangeable, _button, _menuItem, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, fullEdgeMove, requiredExtensions)
        {
            this.Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Graphics are edited with their plain geometry; the base class's square option is turned
        /// off.
        /// </summary>
        protected override bool useSquare { get { return false; } }

        protected override void ActivateInternal()
        {
            // The base activation runs first. Graphics elements are added next, and edit state is
            // reset last, so the tool never starts with a stale edited layer.
            base.ActivateInternal();
            // add graphics elements on activation, to have them available for snapping
            AddGraphicsElements();
            ResetEditedObjects();
        }

        protected override void ResetEditedObjects()
        {
            // Cleared before the base reset, so IsEditingObject already reports false while the
            // base class clears its own elements.
            editedGraphics = null;
            base.ResetEditedObjects();
        }

        protected override bool IsEditingObject
        {
            get
            {
                return editedGraphics != null;
            }
        }

        protected override bool EditedObjectIsZAware
        {
            // Graphics layers are edited in 2D only; no Z values are kept or snapped.
            get { return false; }
        }

        protected override IEnumerable<DGeometry> GetSelectedObjectsHitTestGeometries(MapControl mapControl, ILayerCheckStateProvider layerNodeStates)
        {
            // Lazily yields one hit-test geometry per selected layer that is adjustable, a
            // graphics element, selectable and fully checked in the given check states. Layers
            // whose hit-test geometry is null are skipped.
            foreach (GraphicsElementLayer graphics in main.LayerSelection.SelectedLayers
                .Where(l => l.IsLayerAdjustable)
                .OfType<GraphicsElementLayer>())
            {
                if (graphics.Selectable && layerNodeStates.IsFullyChecked(graphics))
                {
                    DGeometry hitTestGeometry = graphics.GetHitTestGeometry(mapControl.MapInfo);
                    if (hitTestGeometry != null)
                        yield return hitTestGeometry;
                }
            }
        }

        protected override void GetMovedObjectsSnapping(MapControl mapControl, out SnapPositions2D movedSnaps, out SnapPositions2D snapPositions)
        {
            // Snaps from the selected adjustable layers go into movedSnaps, the points that travel
            // with the drag. Snaps from the whole root layer go into snapPositions, the targets.
            // The true/false argument tells the two calls apart.
            movedSnaps = new SnapPositions2D();
            snapPositions = new SnapPositions2D();
            foreach (BaseLayer layer in main.LayerSelection.SelectedLayers
                .Where(l => l.IsLayerAdjustable))
            {
                // In multi-cursor mode the combined check states of all maps are used instead of
                // this map's own, matching the other pick methods in this class.
                layer.AddLineSnaps(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, true, movedSnaps);
            }
            main.RootLayer.AddLineSnaps(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, false, snapPositions);
        }

        protected override void MoveSelectedObjects(MapControl mapControl, ILayerCheckStateProvider layerNodeStates, DVector2 offset)
        {
            main.BeginUpdate();
            try
            {
                // All moved layers are collected into one undo group, so a single undo reverts the
                // whole move.
                UndoRedoOperationGroup undo = new UndoRedoOperationGroup();
                MapRefresh mapRefresh = MapRefresh.Nothing;
                // The same offset transform is applied to every layer, so the selection keeps its
                // relative layout.
                OffsetTransform transform = new OffsetTransform(offset);
                foreach (GraphicsElementLayer graphics in main.LayerSelection.SelectedLayers
                    .Where(l => l.IsLayerAdjustable)
                    .OfType<GraphicsElementLayer>())
                {
                    if (graphics.Geometry != null && layerNodeStates.IsFullyChecked(graphics))
                    {
                        // The undo entry is recorded before the geometry is replaced, so it
                        // captures the pre-move geometry together with OrigGeometry.
                        undo.Add(new GeometryChangeOperation(graphics, graphics.Geometry, graphics.OrigGeometry));
                        graphics.Geometry = graphics.Geometry.CreateTransformed(transform);
                        // Accumulates the draw phases of every moved layer, so one refresh
                        // repaints them all.
                        mapRefresh |= graphics.UsedDrawPhasesEx;
                    }
                }
                // Nothing was moved when no layer had a geometry or none was fully checked. In
                // that case no empty undo entry is added and no refresh happens.
                if (undo.Count > 0)
                {
                    main.UndoRedoManager.AddUndo(undo);
                    main.RefreshMaps(MapRefresh.Graphics | MapRefresh.Selection | mapRefresh);
                }
            }
            finally
            {
                main.EndUpdate();
            }
        }

        protected override void ChangeEditedObject()
        {
            try
            {
                // Writes the sketched geometry back into editedGraphics and records the undo entry
                // first. Any exception restores the sketch from the layer's current geometry and
                // reports the geometry as invalid, so the layer keeps its last good state.
                DGeometry geometry = editedGeometryElement.geometry;
                // don't use rings with holes for envelopes
                if (geometry is DEnvelope)
                {
                    // The envelope is rebuilt from the corners of its extent. This drops any extra
                    // ring structure and keeps the spatial reference.
                    geometry = new DEnvelope(new Extent((geometry as DEnvelope).Extent.getCorners()), (geometry as DEnvelope).SpatRef);
                    editedGeometryElement.geometry = geometry;
                }
                // rebuild valid multi-polygons
                else if (geometry is DMultiPolygon)
                    geometry = geometry.GetValid();
                // Undo is recorded against the old geometry before the assignment; if the
                // assignment throws, the catch block resynchronises the sketch.
                main.UndoRedoManager.AddUndo(new GeometryChangeOperation(editedGraphics, editedGraphics.Geometry, editedGraphics.OrigGeometry));
                editedGraphics.Geometry = geometry;
                // The snap geometry is dropped and vertex handles are rebuilt, so snapping and
                // handles follow the committed shape.
                RemoveSnapGeometry(); // update snap geometry

                // update vertex elements
                AddVertexElements();
                main.RefreshMaps(MapRefresh.Graphics | editedGraphics.UsedDrawPhasesEx);
            }
            catch
            {
                if (editedGraphics.Geometry != null)
                {
                    // Restores the sketch to the layer's last committed geometry, or clears it
                    // when the layer has none, and then rebuilds the handles to match.
                    editedGeometryElement.geometry = editedGraphics.Geometry;
                }
                else
                {
                    editedGeometryElement.geometry = null;
                }
                updatePolyElement();
                RemoveSnapGeometry();
                // update vertex elements
                AddVertexElements();
                MessageBoxEx.Show(ResLibViewerStrings.Edited_geometry_is_not_valid, ResLibViewerStrings.Error, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
        }

        protected override bool ShowContextMenu(MapControl mapControl, MouseEventArgs e)
        {
            // show layer context menu
            main.LayerSelection.ShowLayerContextMenu(mapControl, mapControl, e.Location);
            return true;
        }

        protected override void StopObjectEditing(bool discardChanges)
        {
            if (discardChanges)
            {
                // Clearing the flag makes SetEditElement(null) skip ChangeEditedObject, so the
                // sketched changes are dropped rather than committed.
                editedObjectChanged = false;
            }
            SetEditElement(null);
        }

        public override void OnMouseDoubleClick(MapControl mapControl, MouseEventArgs e)
        {
            // Picking is ignored while the coordinates form is open.
            if (coordinatesForm != null)
                return;
            if (e.Button == MouseButtons.Left)
            {
                DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                ILayerCheckStateProvider layerCheckstate = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
                // first search in selected elements
                GraphicsElementLayer graphics = main.LayerSelection.SelectedLayers.OfType<GraphicsElementLayer>()
                    .FirstOrDefault(l => l.IsLayerAdjustable && layerCheckstate.IsFullyChecked(l) && l.HitTest(mapControl.MapInfo, pos, mapControl.MapInfo.MinCellSize * main.FeatureEditingSettings.SnapDistPixel));
                if (graphics != null)
                {
                    SetEditElement(graphics);
                    return;
                }
                // search in existing elements if nothing found
                LayerCollection layers = new LayerCollection();
                // Falls back to any graphics layer under the click. A null result from
                // FirstOrDefault makes SetEditElement just end the current edit.
                main.GraphicsGroup.GetLayers(layerCheckstate, mapControl.MapInfo, pos, layers);
                SetEditElement(layers.FirstOrDefault(l => l.IsLayerAdjustable && l is GraphicsElementLayer && (l as GraphicsElementLayer).Selectable) as GraphicsElementLayer);
            }
        }

        private void SetEditElement(GraphicsElementLayer graphics)
        {
            // Central switch for the edited layer; passing null ends editing. A pending change is
            // committed before editedGraphics is cleared, because ChangeEditedObject writes to the
            // old layer.
            DiscardCoordinatesForm();
            main.BeginUpdate();
            try
            {
                if (editedObjectChanged)
                {
                    ChangeEditedObject();
                }
                editedObjectChanged = false;
                editedGeometryElement.geometry = null;
                resultingFillElement.geometry = null;
                RemoveSnapGeometry();
                RemoveVertexElements();
                editedGraphics = null;
                // Graphics are always refreshed, so the old sketch disappears even when no new
                // layer is selected.
                MapRefresh refresh = MapRefresh.Graphics; // if changed from no graphic need to refresh graphics
                if (graphics != null)
                {
                    // if a text layer is "edited" show a message form for changing the text
                    if (graphics.GetType() == typeof(TextLayer) && !((TextLayer)graphics).Disentangle)
                    {
                        string oldText = ((TextLayer)graphics).Text;
                        string text = GuiHelpers.GetUserString(ResLibViewerStrings.Text, oldText);
                        // A null result means the prompt was cancelled, and the text stays
                        // unchanged.
                        if (text != null)
                        {
                            // The layer name follows the text only when it still equalled the old
                            // text, so a custom name is kept.
                            if (graphics.Name == oldText)
                            {
                                graphics.SetName(text);
                            }
                            ((TextLayer)graphics).Text = text;
                            refresh |= graphics.UsedDrawPhases;
                            main.RefreshSelectedLayersPropertiesForm();
                        }

                    }
                    else
                    {
                        // edit geometry
                        editedGraphics = graphics;
                        if (editedGraphics.Geometry != null)
                        {
                            editedGeometryElement.geometry = editedGraphics.Geometry;
                        }
                        else
                        {
                            editedGeometryElement.geometry = null;
                        }
                        updatePolyElement();
                        RemoveSnapGeometry();
                        AddVertexElements();
                    }
                    // The picked layer becomes the selection in both branches, including a
                    // cancelled text prompt.
                    main.LayerSelection.SetSelectedLayer(graphics);
                    refresh |= MapRefresh.Selection;
                }
                main.RefreshMaps(refresh);
            }
            finally
            {
                main.EndUpdate();
            }
        }

        public void RefreshSketch()
        {
            // Clearing the flag first makes the reload discard uncommitted sketch changes instead
            // of committing them. A layer that has left the table of contents is dropped, which
            // ends editing through SetEditElement(null).
            editedObjectChanged = false;
            if (editedGraphics != null)
            {
                if (!editedGraphics.IsCurrentlyInToc)
                {
                    editedGraphics = null;
                }
                SetEditElement(editedGraphics);
            }
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            bool incremental = CurrentKeyState.IsControlPressed();
            // Ctrl alone gives incremental and exclusive, Shift alone gives exclusive only, both
            // give incremental only, and neither gives both false.
            bool exclusive = incremental ^ CurrentKeyState.IsShiftPressed();
            // In an extent pick only Alt restricts the result to the first hit layer; otherwise
            // every selectable graphics layer in the box is passed on.
            bool single = CurrentKeyState.IsAltPressed();
            LayerCollection layers = new LayerCollection();
            main.GraphicsGroup.GetLayers(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, extent, false, layers);
            layers = new LayerCollection(layers.Where(l => (l is GraphicsElementLayer) && (l as GraphicsElementLayer).Selectable));

            main.SuspendDrawing();
            try
            {
                if (single && (layers.Count > 1))
                {
                    layers = new LayerCollection(new BaseLayer[] { layers.First() });
                }
                main.LayerSelection.AddToSelection(layers, incremental, exclusive);

                LayerCollection invalid = new LayerCollection();
                // After the selection change, every selected layer that is not a BaseGraphicsLayer
                // is collected and passed back with exclusive set. This keeps the resulting
                // selection to graphics layers.
                foreach (BaseLayer s in main.LayerSelection.SelectedLayers)
                {
                    if (!(s is BaseGraphicsLayer))
                    {
                        invalid.Add(s);
                    }
                }
                main.LayerSelection.AddToSelection(invalid, false, true);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }

        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            bool incremental = CurrentKeyState.IsControlPressed();
            bool exclusive = incremental ^ CurrentKeyState.IsShiftPressed();
            // Unlike the extent pick, a click picks only the first hit layer by default, and
            // holding Alt passes every layer under the cursor.
            bool single = !CurrentKeyState.IsAltPressed();
            
            LayerCollection layers = new LayerCollection();
            main.GraphicsGroup.GetLayers(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(mouseX, mouseY), layers);
            layers = new LayerCollection(layers.Where(l => (l is GraphicsElementLayer) && (l as GraphicsElementLayer).Selectable));

            main.SuspendDrawing();
            try
            {
                if (single && (layers.Count > 1))
                {
                    layers = new LayerCollection(new BaseLayer[] { layers.First() });
                }
                main.LayerSelection.AddToSelection(layers, incremental, exclusive);

                LayerCollection invalid = new LayerCollection();
                foreach (BaseLayer s in main.LayerSelection.SelectedLayers)
                {
                    if (!(s is BaseGraphicsLayer))
                    {
                        invalid.Add(s);
                    }
                }
                main.LayerSelection.AddToSelection(invalid, false, true);
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
        #region Helper Funktions

        /// <summary>
        /// The first line stays in the edited layer. Each further part becomes a new polyline layer
        /// with a copy of the edited layer's symbology, or the default line symbology when nothing
        /// is edited.
        /// </summary>
        protected override void SplitEditedLine(List<DLine> lines)
        {
            main.BeginUpdate();
            try
            {
                string name = ResLibViewerStrings.Line;
                List<BaseGraphicsLayer> layers = new List<BaseGraphicsLayer>();
                foreach (DLine line in lines.Skip(1))
                {
                    QUARONEX.LibGo.Drawing.Vector.Symbology symbology;
                    if (editedGraphics != null)
                    {
                        symbology = editedGraphics.Symbology.CreateCopy();
                    }
                    else
                    {
                        symbology = main.GraphicsSymbology.LineSymbology.Create();
                    }
                    layers.Add(new PolylineLayer(main, main.SuggestLayerName(name, false), new DPolyline(line), symbology));
                }

                // update selected layer
                editedGeometryElement.geometry = new DPolyline(lines[0]);
                editedObjectChanged = true;
                StopObjectEditing(false);
                main.AddGraphicsLayers(false, layers.ToArray());
                main.RefreshMaps(MapRefresh.Selection | MapRefresh.Foreground);
            }
            finally
            {
                main.EndUpdate();
            }
        }


        #endregion
    }
}
