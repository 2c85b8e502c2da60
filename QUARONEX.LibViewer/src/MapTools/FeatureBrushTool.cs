/*
 * Edits the edited polygon layer with brush strokes that create new features, grow one selected
 * feature, or cut from features. Before a stroke in add mode, OnBrushStarting makes sure exactly
 * one feature is selected. When none is, it selects the feature under the cursor; failing that, it
 * disables the brush with a message. When a stroke ends, OnStrokeFinished applies the brushed
 * multipolygon in one update block according to the mode. The layer is captured on activation, and
 * GetStatus deactivates the tool when the layer stops matching the edited layer.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    public class FeatureBrushTool : BaseBrushTool
    {
        /// <summary>
        /// Set from the manager's edited layer in ActivateInternal and used by every handler.
        /// </summary>
        private FeatureLayer layer;
        /// <summary>
        /// Both the add and the cut modes are always offered for this tool.
        /// </summary>
        public override bool IsAddingPossible
        {
            get { return true; }
        }

        public override bool IsCuttingPossible
        {
            get { return true; }
        }

        private readonly FeatureEditToolContext featureEditToolContext = new FeatureEditToolContext();

        public FeatureBrushTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
            ToolStripMenuItem _menuItem)
          : base(_main, ResLibViewerStrings.BrushTool, ResLibViewerImages.brush,
          arrangeable, _button, _menuItem, true, "AdvancedFeatureEditTools")
        {
            this.Category = ResLibViewerStrings.Feature_Editing;
        }

        protected override void ActivateInternal()
        {
            this.layer = this.main.EditedFeatureLayer;

            base.ActivateInternal();
        }

        protected override void OnBrushStarting(MapControl mapControl, MouseEventArgs e)
        {
            if (this.brushElement.BrushMode == BrushMode.AddTo)
            {
                // With nothing selected, the click position picks the feature to grow; when no
                // single feature is found there, the brush is disabled and a message is shown.
                if (this.layer.SelectionCount == 0)
                {
                    var f = this.layer.GetFeatures(mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y), 0).OnlyOneOrDefault();

                    if (f != null)
                    {
                        this.layer.SetFeatureSelection(false, false, f);
                    }
                    else
                    {
                        this.brushElement.BrushMode = BrushMode.Disabled;
                        this.main.ShowMessage(ResLibViewerStrings.FeatureSketchTool_DetermineMode_Select_feature_first_or_click_on_feature_to_be_expanded_, 2000);
                    }
                }
                else if (this.layer.SelectionCount > 1)
                {
                    // Growing works on one feature only, so several selected features disable the
                    // brush.
                    this.brushElement.BrushMode = BrushMode.Disabled;
                    this.main.ShowMessage(ResLibViewerStrings.Too_many_features_selected_, 2000);
                }
            }
        }

        protected override void OnStrokeFinished(DMultiPolygon poly, BrushMode brushMode)
        {
            if (poly != null)
            {
                this.main.BeginUpdate();
                try
                {
                    if (brushMode == BrushMode.CreateNew)
                    {
                        // The new feature replaces any selection and ends up as the only selected
                        // feature, so a following add stroke grows it.
                        this.layer.ClearFeatureSelection();

                        var f = this.layer.CreateAndAttachNewFeature(true);

                        if (f != null)
                        {
                            f.Geometry = poly;
                            this.layer.SetFeatureSelection(true, false, f);
                        }
                        
                        // The attributes form opens only for a valid new feature when the settings
                        // ask for it and the layer is not a work layer.
                        if (f != null && f.IsValid() && this.main.FeatureEditingSettings.OpenFeatureAttributes && !this.layer.IsWorkLayer)
                        {
                            this.main.EditedFeatureLayer.ShowAttributesForm(f);
                        }
                    }
                    else if (brushMode == BrushMode.AddTo)
                    {
                        if (layer.SelectedFeatures.Count == 1)
                        {
                            var f = layer.SelectedFeatures.GetFirst();
                            // A feature without geometry takes the stroke as it is; otherwise the
                            // union is reduced to its polygon parts, and a null result deletes the
                            // feature.
                            var g = f.Geometry == null ? poly : DGeometry.GetPolygonComponents(GeometryOperator.ComputeUnion(f.Geometry, poly));

                            if (g == null)
                            {
                                this.layer.DeleteFeatures(f);
                            }
                            else
                            {
                                f.Geometry = g;
                            }
                        }
                        else
                        {
                            // Reached with no feature or several features selected at the end of
                            // the stroke; an error box is shown and nothing changes.
                            MessageBoxEx.Show(ResLibViewerStrings.Too_many_features_selected_, ResLibViewerStrings.Add, 
                                MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                        }
                    }
                    else if (brushMode == BrushMode.CutFrom)
                    {
                        // Cuts from the selected features, or from every feature of the layer when
                        // none is selected. Copying to an array first keeps the loop independent
                        // of the deletions made inside it.
                        var features = layer.SelectedFeatures.Count > 0 ? layer.SelectedFeatures.ToArray() : layer.ToArray();

                        foreach (var f in features)
                        {
                            // Only features whose geometry overlaps the stroke, tested in
                            // DefaultValidateOnly mode, are cut.
                            if (f.Geometry != null && GeometryOperator.Overlaps(f.Geometry, poly, GeoOpCheckMode.DefaultValidateOnly))
                            {
                                try
                                {
                                    // A null result after the difference means the stroke covered
                                    // the whole feature, which is then deleted.
                                    var g = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(f.Geometry, poly));

                                    if (g == null)
                                    {
                                        this.layer.DeleteFeatures(f);
                                    }
                                    else
                                    {
                                        f.Geometry = g;
                                    }
                                }
                                catch(Exception exc)
                                {
                                    // A failure is logged and the loop goes on with the next
                                    // feature.
                                    GlobalLog.LogError(exc, "Could not cut geometry!");
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // EndUpdate runs in finally, so the update block is closed even when an edit
                    // throws.
                    this.main.EndUpdate();
                }
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // A single FeatureLayer might have been selected, but we use the layer selected in EditTools, the target of the splits
            if (e.KeyCode == Keys.Delete && this.layer.SelectedFeatures.Count > 0)
            {
                // Delete is consumed whenever features are selected, even when the layer does not
                // allow deleting.
                e.Handled = true;

                if (this.layer.AllowDeleteFeatures)
                {
                    this.layer.AskAndDeleteFeatures(this.layer.SelectedFeatures.ToArray());
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            if ((this.layer == null) || !this.layer.Editing ||
              this.main.EditedFeatureLayer != this.layer)
            {
                this.Deactivate();
            }

            // Enabled only for an editing, non-Z-aware polygon layer; unlike the polygon
            // extraction tool, this tool does not require that creating features be allowed.
            enabled = enabled && (this.main.EditedFeatureLayer != null) &&
              this.main.EditedFeatureLayer.Editing && !this.main.EditedFeatureLayer.ZAware &&
              this.main.EditedFeatureLayer.ShapeType == QUARONEX.LibGo.Vector.GeometryType.Polygon;
        }

        protected override void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
        {
            var contextMenu = new LargeIconContextMenuStrip();
            // The entries come from the edit tool context for the edited layer only.
            this.featureEditToolContext.FillContextMenu(contextMenu, new[] { this.layer });

            if (contextMenu.Items.Count > 0)
            {
                contextMenu.Show(mapControl, e.X, e.Y);
                // A shown menu is disposed once it closes; an empty one is disposed at once
                // without being shown.
                GuiHelpers.DisposeContextMenuWhenClosed(contextMenu);
            }
            else
            {
                contextMenu.Dispose();
            }
        }
    }
}
