using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using LibGoModule = QUARONEX.LibGo;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public sealed partial class ExtendAndTrimTool : BaseTool
    {
        private FeatureLayer layer;
        private readonly ShapeElement markedSplitLineElement;
        private readonly ShapeElement hoverSplitLineElement;
        private readonly ShapeElement previewGeometryElement;
        private DVector2? lastMouseMovePos;

        public ExtendAndTrimTool(MapViewerManager _main,
          bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
          : base(_main, ResLibViewerStrings.Extend_And_Trim, ResLibViewerImages.ExtendAndTrimTool,
                 arrangeable, _button, _menuItem, false, "AdvancedFeatureEditTools")
        {
            this.Category = ResLibViewerStrings.Feature_Editing;

            this.markedSplitLineElement = new ShapeElement("SplitLine", null, this.main.FeatureEditingSettings.SketchLineSymbology);
            this.hoverSplitLineElement = new ShapeElement("HoverSplitLine", null, this.main.FeatureEditingSettings.HelpLineSnapSymbology);
            this.previewGeometryElement = new ShapeElement("ExtendTrimPreview", null, this.main.FeatureEditingSettings.CombinedCutSymbology);
        }

        public override Cursor MapCursor
        {
            get
            {
                return Cursors.Cross;
            }
        }

        /// <summary>
        /// Finds a split with a positive s in the test line's split list. When getActualFirstSplit
        /// is false, only the first split is checked; otherwise it returns the first split with a
        /// positive s. It returns false, with a default SecInfo, when there are no splits or none
        /// qualify.
        /// </summary>
        private static bool tryGetFirstSplit(SplitInfo splitInfoTestLine, bool getActualFirstSplit,
          out SplitInfo.SecInfo secInfo)
        {
            secInfo = new SplitInfo.SecInfo();

            if (splitInfoTestLine.SplitCount > 0)
            {
                for (int i = 0; i < splitInfoTestLine.SplitCount; i++)
                {
                    secInfo = splitInfoTestLine.getSecInfo(i);

                    if (secInfo.s > 0)
                    {
                        return true;
                    }

                    if (!getActualFirstSplit)
                    {
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first feature and line near pos from fully checked feature layers, in layer
        /// order, or (null, null) if none is found. The search radius is the snap distance in
        /// pixels times MinCellSize. For example, 8 pixels at 0.5 map units per cell gives a radius
        /// of 4 map units.
        /// </summary>
        private (LibGoModule.Data.Feature.FeatureRow feature, DLine line) getSplitLine(MapControl mapControl, DVector2 pos)
        {
            // With the multi-cursor shown, the combined check states of all maps decide
            // visibility; otherwise only this map's own layer tree does.
            ILayerCheckStateProvider layerNodeStates = (mapControl.Main.ShowMultiCursor ?
              mapControl.Main.CombinedLayerCheckStates : mapControl.LayerNodeStates);

            foreach (FeatureLayer layer in mapControl.Main.FeatureLayers)
            {
                if (layerNodeStates.IsFullyChecked(layer))
                {
                    foreach (LibGoModule.Data.Feature.FeatureRow feature in layer.GetFeatures(mapControl.MapInfo, pos, this.main.FeatureEditingSettings.SnapDistPixel))
                    {
                        DPolyline polyline = feature.Geometry?.ToPolyline(false, false);

                        if (polyline != null)
                        {
                            // Only the exterior part index of the nearest segment is used, so the
                            // whole part becomes the target line.
                            SegmentId? id = polyline.getNearestSegment(pos, this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize, out _,
                              out _, out _);

                            if (id.HasValue)
                            {
                                DLine line = polyline.Lines[id.Value.exteriorId];

                                return (feature, line);
                            }
                        }
                    }
                }
            }

            return (null, null);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // Drawing is suspended over the whole handler, so the edit, the graphics changes and
            // the refresh appear as one update; the finally block keeps drawing from staying
            // suspended when an edit throws.
            this.main.SuspendDrawing();
            try
            {
                base.OnMouseDown(mapControl, e);

                DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                if (e.Button == MouseButtons.Right)
                {
                    // Right click picks the target line, or clears it when nothing is near, and
                    // hides the hover highlight so only the marked line shows.
                    var (_, targetLine) = this.getSplitLine(mapControl, pos);

                    this.markedSplitLineElement.geometry = targetLine;
                    this.hoverSplitLineElement.geometry = null;
                }
                else if (e.Button == MouseButtons.Left)
                {
                    // Left click does nothing until a target line has been marked with a right
                    // click.
                    if (this.markedSplitLineElement.geometry is DLine targetLine)
                    {
                        double distPix = this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;

                        var (feature, geom) = this.getNewGeometry(targetLine, pos, distPix, false);
                        if (feature != null)
                        {
                            this.main.BeginUpdate();
                            try
                            {
                                // A null geometry with a feature means the result has no geometry
                                // left, so the feature is deleted instead of being given an empty
                                // shape.
                                if (geom is null)
                                {
                                    this.layer.DeleteFeatures(new[] { feature });
                                }
                                else
                                {
                                    feature.Geometry = geom;
                                }
                            }
                            finally
                            {
                                this.main.EndUpdate();
                            }
                        }

                        // The preview is cleared even when nothing was edited, so a stale preview
                        // does not remain after the click.
                        this.previewGeometryElement.geometry = null;
                    }
                }

                this.main.RefreshMaps(MapRefresh.Graphics);
            }
            finally
            {
                this.main.ResumeDrawing();
            }
        }

        public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseMove(mapControl, e);

            var pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

            this.CheckMouseMove(mapControl, pos);
        }

        /// <summary>
        /// Remembers pos so key events can recompute the preview without mouse movement. With a
        /// marked line it previews the result; otherwise it highlights the line under the cursor.
        /// </summary>
        private void CheckMouseMove(MapControl mapControl, DVector2 pos)
        {
            this.lastMouseMovePos = pos;
            // Both elements are reset first, so a position with no result leaves nothing from the
            // previous move on screen.
            this.previewGeometryElement.geometry = null;
            this.hoverSplitLineElement.geometry = null;

            if (this.markedSplitLineElement.geometry is DLine targetLine)
            {
                double distPix = this.main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;

                // compute preview
                var (feature, geom) = this.getNewGeometry(targetLine, pos, distPix, true);

                if (feature != null)
                {
                    this.previewGeometryElement.geometry = geom;
                }
            }
            else
            {
                var (_, targetLine2) = this.getSplitLine(mapControl, pos);

                this.hoverSplitLineElement.geometry = targetLine2;
            }

            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseLeave(MapControl mapControl, EventArgs e)
        {
            base.OnMouseLeave(mapControl, e);

            this.hoverSplitLineElement.geometry = null;
            this.previewGeometryElement.geometry = null;

            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        protected override void ActivateInternal()
        {
            this.layer = this.main.EditedFeatureLayer;

            this.main.GraphicElements.Add(this.markedSplitLineElement);
            this.main.GraphicElements.Add(this.hoverSplitLineElement);
            this.main.GraphicElements.Add(this.previewGeometryElement);

            base.ActivateInternal();
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

            this.main.GraphicElements.Remove(this.markedSplitLineElement);
            this.main.GraphicElements.Remove(this.hoverSplitLineElement);
            this.main.GraphicElements.Remove(this.previewGeometryElement);

            this.markedSplitLineElement.geometry = null;
            this.hoverSplitLineElement.geometry = null;
            this.previewGeometryElement.geometry = null;
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // A single FeatureLayer might have been selected, but we use the layer selected in EditTools, the target of the splits
            if (e.KeyCode == Keys.Delete && this.layer.SelectedFeatures.Count > 0)
            {
                e.Handled = true;

                if (this.layer.AllowDeleteFeatures)
                {
                    this.layer.AskAndDeleteFeatures(this.layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);

                // A key may change how getNewGeometry behaves, so the preview is rebuilt at the
                // last mouse position; mapControl may be null here.
                if (this.lastMouseMovePos.HasValue && mapControl != null)
                {
                    this.CheckMouseMove(mapControl, this.lastMouseMovePos.Value);
                }
            }
        }

        public override void OnKeyUp(MapControl mapControl, KeyEventArgs e)
        {
            base.OnKeyUp(mapControl, e);

            if (this.lastMouseMovePos.HasValue && mapControl != null)
            {
                this.CheckMouseMove(mapControl, this.lastMouseMovePos.Value);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // If the edited layer stopped editing or changed since activation, the tool turns
            // itself off so it never edits a stale layer.
            if ((this.layer == null) || !this.layer.Editing ||
              this.main.EditedFeatureLayer != this.layer)
            {
                this.Deactivate();
            }

            // Only offered for editable polyline layers that allow creating features and have no Z
            // values.
            enabled = enabled && (this.main.EditedFeatureLayer != null) && this.main.EditedFeatureLayer.Editing
               && this.main.EditedFeatureLayer.AllowCreateFeatures && !this.main.EditedFeatureLayer.ZAware
               && this.main.EditedFeatureLayer.ShapeType == LibGoModule.Vector.GeometryType.Polyline;
        }
    }
}
