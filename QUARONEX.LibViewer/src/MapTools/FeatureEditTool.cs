/*
 * Drives feature selection on the layer currently being edited, and supplies that layer, its
 * selection and its selection commands to the shared editing base class. A finished drag rectangle
 * or a click selects features by extent or by point, then reports the selected count in the status
 * message. GetStatus keeps the tool in step with the edited layer: it stops object editing when
 * that layer changes, and it deactivates the tool when no layer is being edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools;

public class FeatureEditTool : BaseFeatureEditTool
{
    public FeatureEditTool(
        MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
        base(_main, ResLibViewerStrings.Feature_Editing, ResLibViewerImages.FeatureEdit, arrangeable, _button, _menuItem,
            SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, false, new[] { "BasicFeatureEditTools" })
    {
        Category = ResLibViewerStrings.Feature_Editing;
    }

    protected override IEnumerable<FeatureLayer> GetEditedLayersWithSelectedFeatures()
    {
        return new[] { main.EditedFeatureLayer };
    }

    /// <summary>
    /// Yields the selection in reverse order, with each feature paired with the edited layer.
    /// </summary>
    protected override IEnumerable<LayerFeature> GetSelectedFeatures()
    {
        return main.EditedFeatureLayer.SelectedFeatures.Reverse()
            .Select(f => new LayerFeature() { Feature = f, Layer = main.EditedFeatureLayer });
    }

    protected override void ClearSelection()
    {
        main.EditedFeatureLayer.ClearFeatureSelection();
    }

    protected override void SelectAll()
    {
        main.EditedFeatureLayer.SetFeatureSelection(true, false, main.EditedFeatureLayer.ToArray());
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);

        // Object editing is stopped first when the edited layer is no longer the feature's layer,
        // including when it has become null.
        if (IsEditingObject && main.EditedFeatureLayer != EditLayerFeature.Layer)
            StopObjectEditing(false);

        if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing)
            Deactivate();

        // Enabled only while a layer is in edit mode and the base class accepts its geometry type.
        enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
                  IsGeometryTypeSupported(main.EditedFeatureLayer.ShapeType);
    }

    protected override void extentFinished(MapControl mapControl, Extent extent)
    {
        bool ctrl = CurrentKeyState.IsControlPressed();
        // Shift is XORed with Ctrl: Ctrl alone gives ctrl=true, shift=true; Shift alone gives
        // false, true; both keys give true, false.
        bool shift = ctrl ^ CurrentKeyState.IsShiftPressed();

        if (CurrentKeyState.IsAltPressed()) //Disable panning (Make it selection mode)
        {
            // With Alt held, only the last feature that GetFeatures returns for the extent is
            // passed on, or the default value when there is none.
            main.EditedFeatureLayer.SetFeatureSelection(ctrl, shift,
                main.EditedFeatureLayer.GetFeatures(mapControl.MapInfo, extent).LastOrDefault());
        }
        else
        {
            main.EditedFeatureLayer.SelectFeatures(
                !main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates,
                mapControl.MapInfo, extent, ctrl, shift);
        }

        main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.EditedFeatureLayer.SelectedFeatures.Count));
    }

    protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
    {
        // A click selects only when no feature is held for editing; the pixel position is
        // converted to map coordinates and matched within SnapDistPixel pixels.
        if (EditLayerFeature == null) //Other wise conflict with vertex movement
        {
            var mp = mapControl.MapInfo.PixelToMap(mouseX, mouseY);
            bool ctrl = CurrentKeyState.IsControlPressed();
            bool shift = ctrl ^ CurrentKeyState.IsShiftPressed();

            if (CurrentKeyState.IsAltPressed()) //Disable panning (Make it selection mode)
            {
                main.EditedFeatureLayer.SetFeatureSelection(ctrl, shift,
                    main.EditedFeatureLayer.GetFeatures(mapControl.MapInfo, mp,
                        main.FeatureEditingSettings.SnapDistPixel).LastOrDefault());
            }
            else
            {
                main.EditedFeatureLayer.SelectFeatures(
                    !main.ShowMultiCursor ? mapControl.LayerNodeStates : main.CombinedLayerCheckStates,
                    mapControl.MapInfo, mp, main.FeatureEditingSettings.SnapDistPixel, ctrl, shift);
            }

            main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.EditedFeatureLayer.SelectedFeatures.Count));
        }
    }
}
