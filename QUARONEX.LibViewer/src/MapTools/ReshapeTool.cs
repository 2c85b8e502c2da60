/*
 * Reshapes one polygon or polyline feature of the edited layer along a line the user sketches. The
 * base sketch tool collects a polyline. Before the first sketch step, OnMouseDown resolves the
 * single target feature into selectedFeature. CanFinishSketch lets the sketch end only when
 * ReshapeGeometry accepts the line, and GeometrySketched stores the reshaped geometry. The field
 * layer is captured on activation and shared by these steps. GetStatus deactivates the tool when
 * no layer is being edited and enables it only for editing, non-Z-aware polyline and polygon
 * layers.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools;

public class ReshapeTool : BaseSketchTool
{
    private FeatureLayer? layer;
    private FeatureRow? selectedFeature;

    /// <summary>
    /// The base sketch is set to polylines, the shape of the reshape line.
    /// </summary>
    public ReshapeTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.reshapeTool, ResLibViewerImages.ReshapeTool, arrangeable, _button, _menuItem,
            false, GeometryType.Polyline, false, false, false, SnappingOption.Always,
            SnappingOption.Always, SnappingOption.Never, false, "AdvancedFeatureEditTools")
    {
        Category = ResLibViewerStrings.Feature_Editing;
    }

    protected override void ActivateInternal()
    {
        // Activation is skipped while the tool is disabled, which leaves layer unchanged.
        if (IsEnabled)
        {
            layer = main.EditedFeatureLayer;
            base.ActivateInternal();
        }
    }

    public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
    {
        // Only a click before any sketch step chooses the target; later clicks go straight to the
        // base and add sketch points.
        if (sketch.StepCount == 0)
        {
            var position = mapControl.MapInfo.PixelToMap(e.X, e.Y);
            if (e.Button == MouseButtons.Right)
            {
                // A right click before sketching redoes the selection at the point; the base still
                // receives the click afterwards.
                SelectEditedFeatures(mapControl, position);
            }
            else if (e.Button == MouseButtons.Left)
            {
                // Cleared first so an early return below leaves no stale target; with no target,
                // CanFinishSketch allows any sketch and GeometrySketched ignores it.
                selectedFeature = null;
                // Keeps selected features within the snap distance of the click, converted to map
                // units by multiplying by the cell size; features without geometry always count.
                // For example, 8 pixels at a cell size of 0.5 gives a tolerance of 4.
                var selection = (from feature in layer!.SelectedFeatures
                    where feature.Geometry == null || feature.Geometry.HitTest(position,
                        main.FeatureEditingSettings.SnapDistPixel *
                        mapControl.MapInfo.MinCellSize)
                    select feature).ToList();
                // If the click is not on exactly one selected feature, the selection is redone at
                // the click point.
                if (selection.Count != 1)
                {
                    SelectEditedFeatures(mapControl, position);
                }

                if (layer.SelectedFeatures.Count == 0)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.No_features_found, Text,
                        icon: MessageBoxExIcon.Warning);
                    return;
                }

                // Reshaping needs exactly one feature; with none or several, the method returns
                // before the base sees the click.
                if (layer.SelectedFeatures.Count > 1)
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Too_many_features_selected_, Text,
                        icon: MessageBoxExIcon.Warning);
                    return;
                }

                selectedFeature = layer.SelectedFeatures.GetFirst();
            }
        }

        base.OnMouseDown(mapControl, e);
    }

    private void SelectEditedFeatures(MapControl mapControl, DVector2 pos)
    {
        var isCtrlPressed = CurrentKeyState.IsControlPressed();
        // True when exactly one of Ctrl and Shift is held: Ctrl alone gives true, Ctrl with Shift
        // gives false.
        var isShiftPressed = isCtrlPressed ^ CurrentKeyState.IsShiftPressed();
        var isAltPressed = CurrentKeyState.IsAltPressed();
        // With Alt, only the last feature found at the point is selected. Otherwise SelectFeatures
        // uses the checked layer states, combined across maps when ShowMultiCursor is set.
        if (isAltPressed)
        {
            // Drawing stays suspended while the selection changes and is resumed in finally even
            // on error.
            main.SuspendDrawing();
            try
            {
                var feature =
                    main.EditedFeatureLayer!.GetFeatures(mapControl.MapInfo, pos,
                        main.FeatureEditingSettings.SnapDistPixel).LastOrDefault();
                if (feature != null)
                {
                    main.EditedFeatureLayer?.SetFeatureSelection(isCtrlPressed, isShiftPressed, feature);
                }
            }
            finally
            {
                main.ResumeDrawing();
            }
        }
        else
        {
            main.EditedFeatureLayer?.SelectFeatures(
                main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates,
                mapControl.MapInfo,
                pos, main.FeatureEditingSettings.SnapDistPixel, isCtrlPressed, isShiftPressed);
        }

        // Reports the selection count of the whole layer group, not just this layer.
        main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount),
            2000);
    }

    protected override bool CanFinishSketch(DGeometry geometry)
    {
        if (selectedFeature == null)
        {
            return true;
        }

        // Only the first line of the sketched polyline serves as the reshape line.
        DLine? line = geometry is DPolyline polyline ? polyline.Lines[0] : null;
        // The sketch cannot finish while ReshapeGeometry returns null for the current line.
        return line != null && selectedFeature.Geometry?.ReshapeGeometry(layer!.ShapeType, line) != null;
    }

    protected override void GeometrySketched(DGeometry geometry)
    {
        if (selectedFeature == null)
        {
            return;
        }

        DLine? reshapeLine = geometry is DPolyline polyline ? polyline.Lines[0] : null;
        if (reshapeLine == null)
        {
            MessageBoxEx.Show(ResLibViewerStrings.Edited_geometry_is_not_valid, Text, icon: MessageBoxExIcon.Warning);
            return;
        }

        // Recomputed with the final line; a null result shows a warning and leaves the feature
        // unchanged.
        var reshapedGeometry = selectedFeature.Geometry.ReshapeGeometry(layer!.ShapeType, reshapeLine);
        if (reshapedGeometry == null)
        {
            MessageBoxEx.Show(ResLibViewerStrings.Edited_geometry_is_not_valid, Text, icon: MessageBoxExIcon.Warning);
            return;
        }

        // The assignment sits inside BeginUpdate/EndUpdate; a failure is logged and EndUpdate
        // still runs.
        main.BeginUpdate();
        try
        {
            selectedFeature.Geometry = reshapedGeometry;
        }
        catch (Exception exception)
        {
            GlobalLog.LogError(exception, "Could not reshape geometry!");
        }
        finally
        {
            main.EndUpdate();
        }
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        // Delete is consumed whenever features are selected, but they are deleted only when the
        // layer allows it and the user confirms.
        if (e.KeyCode == Keys.Delete && layer!.SelectedFeatures.Count > 0)
        {
            e.Handled = true;
            if (layer.AllowDeleteFeatures)
            {
                layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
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
        // Deactivation checks only that some layer is editing; the shape and Z tests apply to
        // enabling alone.
        if (main.EditedFeatureLayer == null || !main.EditedFeatureLayer.Editing)
        {
            Deactivate();
        }

        // Replaces the base enabled value instead of combining with it.
        enabled = main.EditedFeatureLayer is { Editing: true, ZAware: false } &&
                  main.EditedFeatureLayer.ShapeType is GeometryType.Polyline or GeometryType.Polygon;
    }
}
