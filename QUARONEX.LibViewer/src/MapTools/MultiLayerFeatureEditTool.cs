/*
 * Feature edit tool that works on every layer in editing mode at once. Selection queries, clear
 * and select-all are limited to editing layers. Box and click selection either select across all
 * editing, selectable layers or, with Alt, select one feature from the first layer that has a hit.
 * Control and Shift decide whether a selection adds, extends or replaces. The status poll stops
 * object editing when the edited feature's layer leaves editing mode. The context menu can make
 * any editing layer with selected features the edit target.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System.Resources;

namespace QUARONEX.LibViewer.MapTools
{
    public class MultiLayerFeatureEditTool : BaseFeatureEditTool
    {
        public MultiLayerFeatureEditTool(MapViewerManager _main, bool arrangeable, ToolStripItem? _button, ToolStripMenuItem? _menuItem)
            : base(_main, ResLibViewerStrings.Multi_Feature_Editing, ResLibViewerImages.MultiFeatureEdit, arrangeable, _button, _menuItem, SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, false, "BasicFeatureEditTools")
        {
            Category = ResLibViewerStrings.Feature_Editing;
        }

        protected override IEnumerable<FeatureLayer> GetEditedLayersWithSelectedFeatures()
        {
            return main.FeatureLayers.Where((l) => l.Editing && l.SelectedFeatures.Count > 0);
        }

        protected override IEnumerable<LayerFeature> GetSelectedFeatures()
        {
            // Each editing layer's selected features are listed in reverse order and paired with
            // their layer.
            return main.FeatureLayers.Where((l) => l.Editing).SelectMany(
                (l) =>
                l.SelectedFeatures.Reverse().Select((f) =>
                new LayerFeature()
                {
                    Feature = f,
                    Layer = l
                })
                );
        }

        protected override void ClearSelection()
        {
            main.FeatureLayers.Where((l) => l.Editing).ForEach((l) => l.ClearFeatureSelection());
        }

        protected override void SelectAll()
        {
            main.FeatureLayers.Where((l) => l.Editing).ForEach((l) => l.SetFeatureSelection(true, false, l.ToArray()));
        }

        public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
        {
            base.GetStatus(out licensed, out available, out visible, out enabled);

            // When the layer of the feature being edited is no longer editing, the status poll
            // stops the object edit and deactivates the tool.
            if (IsEditingObject && !EditLayerFeature.Layer.Editing)
            {
                StopObjectEditing(true);
                Deactivate();
            }

            // The tool is enabled only if some editing layer has a geometry type the tool
            // supports.
            enabled = enabled && main.FeatureLayers.Any(l => l.Editing && (IsGeometryTypeSupported(l.ShapeType)));
        }

        protected override void extentFinished(MapControl mapControl, QUARONEX.LibGo.Vector.Extent extent)
        {
            bool control = CurrentKeyState.IsControlPressed();
            // Extend is true when exactly one of Control and Shift is held: Control alone gives
            // control and extend, Shift alone gives only extend, and both give only control.
            bool extend = control ^ CurrentKeyState.IsShiftPressed();
            bool reverse = CurrentKeyState.IsAltPressed();

            // Drawing is suspended while selections change; the finally block resumes it even if
            // selection throws.
            main.SuspendDrawing();

            try
            {
                if (reverse)
                {
                    // With Alt, this takes the first selectable editing layer that is fully
                    // checked in the current check states and has features in the box. The
                    // combined states are used when the multi-cursor is shown, otherwise the
                    // control's own states.
                    var res = main.EnumerateLayers<FeatureLayer>(
                        (FeatureLayer f) =>
                            f.FeatureSelectable &&
                            f.Editing &&
                            (main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates).IsFullyChecked(f)
                        )
                        .Select(fl => (fl, flFeatures: fl.GetFeatures(mapControl.MapInfo, extent).ToList()))
                        .Where(p => p.flFeatures.Count > 0).FirstOrDefault();

                    var (topMost, obj) = res;

                    // Without Control, selections on all other editing layers are cleared; if no
                    // layer matched, topMost is null and every editing layer is cleared.
                    if (control == false)
                    {
                        main.FeatureLayers.Where(p => p.Editing && p != topMost).ForEach(p => p.ClearFeatureSelection());
                    }

                    if (topMost is not null)
                    {
                        // When no layer matched, the default tuple holds a null list and this
                        // check skips the selection.
                        if (res.flFeatures is List<QUARONEX.LibGo.Data.Feature.FeatureRow> flFeatures)
                        {
                            // Only the last feature in that layer's hit list is selected.
                            topMost.SetFeatureSelection(control, extend, flFeatures.Last());
                        }
                    }
                }
                else
                {
                    foreach (FeatureLayer featureLayer in main.FeatureLayers.Where(f => f.Editing && f.FeatureSelectable))
                    {
                        featureLayer.SelectFeatures(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, extent, control, extend);
                    }
                }
            }
            finally
            {
                main.ResumeDrawing();
            }

            // Reports the total selection count of the layer group, using 2000 as the message
            // duration.
            main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
        }

        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
            var pos = mapControl.MapInfo.PixelToMap(mouseX, mouseY);

            bool control = CurrentKeyState.IsControlPressed();
            bool extend = control ^ CurrentKeyState.IsShiftPressed();
            bool reverse = CurrentKeyState.IsAltPressed();

            main.SuspendDrawing();

            try
            {
                if (reverse)
                {
                    // With Alt, each editing, selectable layer is asked for its topmost hit at the
                    // click position, and the first layer that returns one is used.
                    var res = main.EnumerateLayers<FeatureLayer>(f => f.Editing && f.FeatureSelectable)
                        .Select(fl => (layer: fl.GetTopMostLayer(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, out object hit) as FeatureLayer, hit))
                        .FirstOrDefault(p => p.layer is not null);

                    var (topMost, obj) = res;

                    if (control == false)
                    {
                        main.FeatureLayers.Where(p => p.Editing && p != topMost).ForEach(p => p.ClearFeatureSelection());
                    }

                    if (topMost is not null)
                    {
                        // A feature is selected only if the hit is a list of feature rows; any
                        // other kind of hit selects nothing.
                        if (obj is List<QUARONEX.LibGo.Data.Feature.FeatureRow> flFeatures)
                        {
                            topMost.SetFeatureSelection(control, extend, flFeatures.Last());
                        }
                    }
                }
                else
                {
                    foreach (FeatureLayer featureLayer in main.FeatureLayers.Where(f => f.Editing && f.FeatureSelectable))
                    {
                        // The snapping distance in pixels serves as the click tolerance on every
                        // editing layer.
                        featureLayer.SelectFeatures(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates, mapControl.MapInfo, pos, main.FeatureEditingSettings.SnapDistPixel, control, extend);
                    }
                }
            }
            finally
            {
                main.ResumeDrawing();
            }

            main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
        }

        protected override void AddAdditionalConextmenuEntries(ContextMenuStrip cms)
        {
            if (GetEditedLayersWithSelectedFeatures().Any())
            {
                cms.Items.Add(new ToolStripSeparator());

                // The query runs again here, and each menu entry's handler keeps its own layer
                // from its loop iteration.
                foreach (var layer in GetEditedLayersWithSelectedFeatures())
                {
                    cms.Items.Add(string.Format(ResLibViewerStrings.Set_Edit_Target_Layer_to__0_, layer.Name), ResLibViewerImages.EditTargetLayer, (sender, args) =>
                    {
                        main.SetEditedFeatureLayer(layer);
                    });
                }
            }
        }
    }
}
