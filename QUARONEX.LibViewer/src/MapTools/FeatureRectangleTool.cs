/*
 * Sketches a rectangle on the edited polygon layer and turns it into a new feature, a union with
 * one selected feature, or a cut from features. The mode is chosen from the held keys when the
 * sketch starts, and OnRectangleFinished applies the finished polygon in that mode inside a
 * BeginUpdate/EndUpdate pair. The edited layer is cached in the layer property on activation and
 * reactivation; the sketch, the context menu and the Delete handling all read that cached layer.
 * GetStatus deactivates the tool as soon as the edited layer stops allowing polygon creation.
 */
using QUARONEX.LibGo.Drawing.Vector;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.MapTools;

public sealed class FeatureRectangleTool : BaseRectangleTool
{
    /// <summary>
    /// Null until activation; ActivateInternal and ReactivateInternal set it from
    /// main.EditedFeatureLayer.
    /// </summary>
    private FeatureLayer layer { get; set; }

    public static bool IsGeometryTypeSupported(GeometryType geometryType)
    {
        return geometryType == GeometryType.Polygon;
    }

    protected override SketchToolMode DetermineMode(DrawMapInfo mapInfo, DVector3 pos)
    {
        var mode = SketchToolMode.CreateNew;

        // Ctrl wins over Alt: Ctrl gives AddTo, Alt alone gives CutFrom, and neither key gives
        // CreateNew.
        if (CurrentKeyState.IsControlPressed())
        {
            mode = SketchToolMode.AddTo;
        }
        else if (CurrentKeyState.IsAltPressed())
        {
            mode = SketchToolMode.CutFrom;
        }

        if (mode != SketchToolMode.CreateNew)
        {
            // With nothing selected, AddTo selects the feature that OnlyOneOrDefault returns at
            // the position with zero tolerance, or it is disabled with a message when there is
            // none. CutFrom carries on and later applies to every feature of the layer.
            if (layer.SelectionCount == 0)
            {
                if (mode == SketchToolMode.AddTo)
                {
                    var sel = layer.GetFeatures(mapInfo, pos.getVec2(), 0).OnlyOneOrDefault();
                    if (sel != default)
                        layer.SetFeatureSelection(false, false, sel);
                    else
                    {
                        mode = SketchToolMode.Disabled;
                        main.ShowMessage(ResLibViewerStrings.FeatureSketchTool_DetermineMode_Select_feature_first_or_click_on_feature_to_be_expanded_);
                    }
                }
            }
            else if (layer.SelectionCount != 1 && mode == SketchToolMode.AddTo)
            {
                mode = SketchToolMode.Disabled;
                main.ShowMessage(ResLibViewerStrings.Too_many_features_selected_);
            }
        }

        return mode;
    }

    private readonly FeatureEditToolContext featureEditToolContext = new();

    public FeatureRectangleTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button,
        ToolStripMenuItem _menuItem) : base(_main, ResLibViewerStrings.FeatureRectangleTool,
        ResLibViewerImages.sketch_rectangle, arrangeable, _button, _menuItem,
        SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, null, new[] { "AdvancedFeatureEditTools" })
    {
        Category = ResLibViewerStrings.Feature_Editing;
        // Starts as a polygon without Z until activation reads the layer's own type.
        UpdateShapeType(GeometryType.Polygon, false, false, UseFilledPolygon);
    }

    protected override void OnRectangleFinished(DMultiPolygon poly, SketchToolMode mode)
    {
        main.BeginUpdate();

        try
        {
            if (mode == SketchToolMode.CutFrom)
            {
                // Copies the selection, or all layer features when nothing is selected, so that
                // deleting features inside the loop does not alter the sequence being enumerated.
                IEnumerable<FeatureRow> select = (layer.SelectedFeatures.Count > 0 ? layer.SelectedFeatures.ToArray() : new List<FeatureRow>(layer));

                foreach (var fl in select)
                {
                    // Features without geometry, or that do not overlap the rectangle, are left
                    // unchanged.
                    if (fl.Geometry != null && GeometryOperator.Overlaps(fl.Geometry, poly))
                    {
                        try
                        {
                            var diff = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(fl.Geometry, poly));

                            // A null difference deletes the feature; otherwise the remaining
                            // polygon parts replace its geometry. A failure is logged, and the
                            // loop goes on with the next feature.
                            if (diff == null)
                                layer.DeleteFeatures(fl);
                            else
                                fl.Geometry = diff;
                        }
                        catch (Exception ex)
                        {
                            GlobalLog.LogError(ex, "Could not cut geometry!");
                        }
                    }
                }
            }
            else if (mode == SketchToolMode.AddTo)
            {
                // Unions the rectangle into the single selected feature. A feature without
                // geometry simply takes the rectangle, and a null union result deletes the
                // feature.
                if (layer.SelectedFeatures.Count == 1)
                {
                    var firstSelected = layer.SelectedFeatures.GetFirst();
                    var r = firstSelected.Geometry == null
                        ? poly
                        : DGeometry.GetPolygonComponents(GeometryOperator.ComputeUnion(firstSelected.Geometry, poly, GeoOpCheckMode.Default));

                    if (r == null)
                        layer.DeleteFeatures(firstSelected);
                    else
                        firstSelected.Geometry = r;
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.Too_many_features_selected_, ResLibViewerStrings.Add, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                }
            }
            else if (mode == SketchToolMode.CreateNew)
            {
                // Start new selection (needed before because of changes)
                if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature == ClearSelectionBeforeSketch.EditedLayer)
                    layer.ClearFeatureSelection();
                else if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature ==
                         ClearSelectionBeforeSketch.AllLayers)
                    main.ClearFeatureSelection();

                // The new feature may be null; then nothing is selected, but the maps are still
                // refreshed.
                var fr = layer.CreateAndAttachNewFeature();

                if (fr != null)
                {
                    fr.Geometry = poly;
                    layer.SetFeatureSelection(true, false, fr);
                }

                main.RefreshMaps(MapRefresh.Graphics); // Make selection visible.

                // The attribute form opens only for a valid feature outside a work layer, and only
                // when the settings ask for it or Alt is held as the sketch ends.
                if (fr != null && fr.IsValid() &&
                    (main.FeatureEditingSettings.OpenFeatureAttributes ||
                     CurrentKeyState.IsAltPressed()) && !layer.IsWorkLayer)
                {
                    main.EditedFeatureLayer.ShowAttributesForm(fr);
                }
            }
        }
        catch (Exception ex)
        {
            // Any other failure is logged, and the finally block always closes the update opened
            // above.
            GlobalLog.LogError(ex);
        }
        finally
        {
            main.EndUpdate();
        }
    }

    protected override void ActivateInternal()
    {
        layer = main.EditedFeatureLayer;

        // A null edited layer leaves the previous shape type in place.
        if (layer != null)
            UpdateShapeType(layer.ShapeType, layer.ZAware, layer.ZAware, UseFilledPolygon);

        base.ActivateInternal();
    }

    protected override void ReactivateInternal()
    {
        layer = main.EditedFeatureLayer;

        // Falls back to a polygon without Z when there is no layer or table, and rebuilds the
        // shape element only when UpdateShapeType returns true.
        if (UpdateShapeType(layer?.FeatureTable?.ShapeType ?? GeometryType.Polygon, layer?.FeatureTable?.ZAware ?? false,
                layer?.FeatureTable?.ZAware ?? false, UseFilledPolygon))
        {
            updateShapeElement();
        }
    }

    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);

        enabled = enabled && main.EditedFeatureLayer != null && main.EditedFeatureLayer.Editing &&
                  main.EditedFeatureLayer.AllowCreateFeatures &&
                  IsGeometryTypeSupported(main.EditedFeatureLayer.ShapeType);

        // Disabling also deactivates the tool, so it cannot stay active on a layer that has
        // stopped editing or creating features.
        if (!enabled)
            Deactivate();
    }

    protected override void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
    {
        var menu = new LargeIconContextMenuStrip();
        featureEditToolContext.FillContextMenu(menu, new[] { layer });

        // An empty menu is disposed at once; a shown menu is disposed when it closes.
        if (menu.Items.Count > 0)
        {
            menu.Show(mapControl, e.X, e.Y);
            menu.DisposeContextMenuWhenClosed();
        }
        else
        {
            menu.Dispose();
        }
    }

    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
        {
            // Delete is marked handled whenever features are selected, even when the layer forbids
            // deletion, so the base class never receives it in that case.
            e.Handled = true;

            if (layer.AllowDeleteFeatures)
                layer.AskAndDeleteFeatures(layer.SelectedFeatures.ToArray());
        }
        else
            base.OnKeyDown(mapControl, e);
    }
}
