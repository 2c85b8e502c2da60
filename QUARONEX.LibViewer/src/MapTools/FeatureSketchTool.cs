namespace QUARONEX.LibViewer.MapTools;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FeatureEditConstraints;
using Helpers;
using Layer;
using LibGo.Data.Feature;

using LibGo.Drawing.Vector;
using LibGo.Helpers;
using LibGo.Vector;
using LibGo.WinForms;

using Settings;
using LibGo.WinForms.Helpers;

/// <summary>
/// Class to sketch and edit features of the single FeatureLayer.
/// </summary>
/// <seealso cref="QUARONEX.LibViewer.MapTools.BaseSketchTool" />
public class FeatureSketchTool : BaseSketchTool
{
    /// <summary>
    /// Determines whether [is geometry type supported] [the specified geometry type].
    /// </summary>
    /// <param name="geometryType">Type of the geometry.</param>
    /// <returns> <c>true</c> if [is geometry type supported] [the specified geometry type]; otherwise, <c>false</c>.</returns>
    public static bool IsGeometryTypeSupported(GeometryType geometryType)
    {
        // Multipatch, point, polyline and polygon layers can be sketched on; any other shape type
        // disables the tool in GetStatus.
        switch (geometryType)
        {
            case GeometryType.MultiPatch:
            case GeometryType.Point:
            case GeometryType.Polyline:
            case GeometryType.Polygon:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Gets the layer.
    /// </summary>
    /// <value>
    /// The layer for editing.
    /// </value>
    FeatureLayer layer { get; set; }

    /// <summary>
    /// The feature edit tool context to get the context menu from
    /// </summary>
    readonly FeatureEditToolContext featureEditToolContext = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureSketchTool"/> class.
    /// </summary>
    /// <param name="_main">The main.</param>
    /// <param name="arrangeable">Tool can be arranged by user on toolbars if <c>true</c>.</param>
    /// <param name="_button">The button.</param>
    /// <param name="_menuItem">The menu item.</param>
    public FeatureSketchTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
        : base(_main, ResLibViewerStrings.SketchTool, ResLibViewerImages.SketchTool, arrangeable, _button, _menuItem, true, GeometryType.Unknown, false, true, true,
               SnappingOption.Always, SnappingOption.Always, SnappingOption.Never, null, "BasicFeatureEditTools")
    {
        Category = ResLibViewerStrings.Feature_Editing;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FeatureSketchTool"/> class.
    /// </summary>
    /// <param name="_main">The main.</param>
    /// <param name="name">The name.</param>
    /// <param name="icon"></param>
    /// <param name="arrangeable">Tool can be arranged by user on toolbars if <c>true</c>.</param>
    /// <param name="_button">The button.</param>
    /// <param name="_menuItem">The menu item.</param>
    /// <param name="alsoWorksIn3D"></param>
    /// <param name="shapeType">Type of the shape.</param>
    /// <param name="zAware"></param>
    /// <param name="sketchZAware"></param>
    /// <param name="useFilledPolygon">if set to <c>true</c> [use filled polygon].</param>
    /// <param name="allowVertexSnap">if set to <c>true</c> [allow vertex snap].</param>
    /// <param name="allowEdgeSnap">if set to <c>true</c> [allow edge snap].</param>
    /// <param name="allowHelpLineSnap">if set to <c>true</c> [allow help line snap].</param>
    /// <param name="overrideShowMeasurement">if set to <c>true</c> [override show measurement].</param>
    /// <param name="requiredExtensions">The required extensions.</param>
    protected FeatureSketchTool(MapViewerManager _main, string name, Image icon, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, bool alsoWorksIn3D,
                                GeometryType shapeType, bool zAware, bool sketchZAware, bool useFilledPolygon, SnappingOption allowVertexSnap, SnappingOption allowEdgeSnap,
                                SnappingOption allowHelpLineSnap, bool? overrideShowMeasurement, params string[] requiredExtensions)
        : base(_main, name, icon, arrangeable, _button, _menuItem, alsoWorksIn3D, shapeType, zAware, sketchZAware, useFilledPolygon, allowVertexSnap, allowEdgeSnap,
               allowHelpLineSnap, overrideShowMeasurement, requiredExtensions)
    {
    }

    /// <summary>
    /// Determines the mode of the sketch tool at the current moment .
    /// </summary>
    /// <returns>The sketch tool modus.</returns>
    protected override SketchToolMode DetermineMode(DrawMapInfo mapInfo, DVector3 pos)
    {
        // Without a modifier key every sketch creates a new feature; points and multipatches
        // always stay in this mode.
        var mode = SketchToolMode.CreateNew;

        // Control continues or extends an existing feature and Alt cuts from existing ones; if
        // both are held, Control wins.
        if (ShapeType == GeometryType.Polygon || ShapeType == GeometryType.Polyline)
        {
            if (CurrentKeyState.IsControlPressed())
            {
                mode = SketchToolMode.AddTo;
            }
            else if (CurrentKeyState.IsAltPressed())
            {
                mode = SketchToolMode.CutFrom;
            }
        }

        if (mode != SketchToolMode.CreateNew)
        {
            if (ShapeType == GeometryType.Polygon)
            {
                // With nothing selected, AddTo falls back to the single polygon under the cursor,
                // while CutFrom is left to act on every feature of the layer.
                if (layer.SelectionCount == 0)
                {
                    if (mode == SketchToolMode.AddTo)
                    {
                        // OnlyOneOrDefault yields null when zero or several features lie under the
                        // cursor, so an ambiguous click disables the mode instead of guessing.
                        var feature = layer.GetFeatures(mapInfo, pos.getVec2(), 0).OnlyOneOrDefault();
                        if (feature is not null)
                        {
                            layer.SetFeatureSelection(false, false, feature);
                        }
                        else
                        {
                            mode = SketchToolMode.Disabled;
                            main.ShowMessage(ResLibViewerStrings.FeatureSketchTool_DetermineMode_Select_feature_first_or_click_on_feature_to_be_expanded_, 2000);
                        }
                    }
                }
                else if (layer.SelectionCount != 1)
                {
                    if (mode == SketchToolMode.AddTo)
                    {
                        mode = SketchToolMode.Disabled;
                        main.ShowMessage(ResLibViewerStrings.Too_many_features_selected_, 2000);
                    }
                }
            }
            else if (ShapeType == GeometryType.Polyline)
            {
                if (mode == SketchToolMode.AddTo)
                {
                    // A polyline can only be continued from one of its ends, so every feature
                    // under the cursor is checked for a start or end point there.
                    var features = layer.GetFeatures(mapInfo, pos.getVec2(), 0);
                    FeatureRow startOrEndFeature = null;
                    FeatureRow startOrEndSelectedFeature = null;
                    var numberOfStartOrEnd = 0;
                    var numberOfStartOrEndSelected = 0;
                    foreach (var feature in features)
                    {
                        if (IsStartOrEnd(pos.getVec2(), (DPolyline) feature.Geometry))
                        {
                            startOrEndFeature = feature;
                            numberOfStartOrEnd++;
                            if (layer.SelectedFeatures.Contains(feature))
                            {
                                startOrEndSelectedFeature = feature;
                                numberOfStartOrEndSelected++;
                            }
                        }
                    }

                    // A selected candidate takes precedence, so a shared end point of two lines is
                    // still unambiguous when one of them is selected, for example two lines
                    // meeting at the click with one selected.
                    if (numberOfStartOrEndSelected == 1) //ok
                    {
                        layer.SetFeatureSelection(false, false, startOrEndSelectedFeature);
                    }
                    else if (numberOfStartOrEnd == 1) //ok
                    {
                        layer.SetFeatureSelection(false, false, startOrEndFeature);
                    }
                    else overClicked(); //too many nodes at position or none at all
                }
                else if (mode == SketchToolMode.CutFrom)
                {
                    mode = SketchToolMode.Disabled;
                    main.ShowMessage(ResLibViewerStrings.Not_supported_, 2000);
                }
            }

            // Covers both an empty click and a click on several line ends, where no line can be
            // chosen.
            void overClicked()
            {
                mode = SketchToolMode.Disabled;
                main.ShowMessage(ResLibViewerStrings.FeatureSketchTool_DetermineMode_Click_on_start_or_end_point_of_line_to_be_continued_, 2000);
            }
        }

        return mode;
    }

    /// <summary>
    /// Determines whether [is start or end] [the specified position].
    /// </summary>
    /// <param name="pos">The position.</param>
    /// <param name="polyline">The polyline.</param>
    /// <returns>
    ///   <c>true</c> if [is start or end] [the specified position]; otherwise, <c>false</c>.
    /// </returns>
    static bool IsStartOrEnd(DVector2 pos, DPolyline polyline)
    {
        // Compares against both ends of every part of the line (Lines holds its parts), so a
        // sketch can continue any part at either end.
        foreach (var line in polyline.Lines)
        {
            if (line.Precision.PointsIdentical(line.StartPoint, pos) || line.Precision.PointsIdentical(line.EndPoint, pos))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Cuts the area from other features.
    /// </summary>
    /// <param name="editedFeature">The edited feature.</param>
    /// <param name="newGeometry">The new geometry.</param>
    void CutAreaFromOtherFeatures(FeatureRow editedFeature, DGeometry newGeometry)
    {
        // Emptied features are collected and deleted after the loop so the layer is not changed
        // while it is being enumerated.
        var featuresToDelete = new List<FeatureRow>();
        foreach (var feature in layer)
        {
            // The edited feature itself is skipped, otherwise the new area would be cut out of
            // itself.
            if (!ReferenceEquals(feature, editedFeature) && feature.Geometry is not null)
            {
                if (GeometryOperator.Overlaps(feature.Geometry, newGeometry))
                {
                    feature.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(feature.Geometry, newGeometry));
                    // GetPolygonComponents yields null when nothing remains, for example when the
                    // new area covers the feature entirely; such features are deleted.
                    if (feature.Geometry is null)
                    {
                        featuresToDelete.Add(feature);
                    }
                }
            }
        }

        layer.DeleteFeatures(featuresToDelete.ToArray());
    }

    /// <summary>
    /// Called when the geometry is sketched.
    /// </summary>
    /// <param name="geometry">The geometry.</param>
    protected override void GeometrySketched(DGeometry geometry)
    {
        // Updates are batched until EndUpdate in finally, which runs even after the early return
        // or an exception.
        main.BeginUpdate();
        try
        {
            var mode = CurrentMode;

            FeatureRow editedFeature = null;

            if (mode == SketchToolMode.CreateNew)
            {
                // The selection is cleared before the new feature is selected, so afterwards only
                // it is selected, or it is added to the kept selection.
                if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature == ClearSelectionBeforeSketch.AllLayers)
                {
                    main.ClearFeatureSelection();
                }
                else if (main.FeatureEditingSettings.ClearSelectionBeforeSketchingNewFeature == ClearSelectionBeforeSketch.EditedLayer)
                {
                    layer.ClearFeatureSelection();
                }

                // A null result means the layer refused a new feature, and the sketch is then
                // discarded.
                editedFeature = layer.CreateAndAttachNewFeature(true);
                if (editedFeature is not null)
                {
                    var multipolygon = geometry as DMultiPolygon;
                    // Shift toggles cutting; InvertShiftKeyCutExisting flips the default, so true
                    // != false cuts with Shift held and false != true cuts without it.
                    var cutExisting = CurrentKeyState.IsShiftPressed() != main.FeatureEditingSettings.InvertShiftKeyCutExisting;
                    // Cutting may delete emptied features, so it needs delete rights; it is
                    // skipped for z-aware geometry.
                    if (multipolygon is not null && cutExisting && layer.AllowDeleteFeatures && !ZAware)
                    {
                        // The cut uses the unsmoothed sketch, so the cut edge may differ slightly
                        // from the smoothed edge stored below.
                        CutAreaFromOtherFeatures(editedFeature, geometry);
                    }

                    if (main.FeatureEditingSettings.AutoSmooth && !ZAware)
                    {
                        if (geometry is DPolyline pl)
                        {
                            geometry = pl.CreateSmoothedVersion(main.FeatureEditingSettings.AutoSmoothTolerance);
                        }
                        else if (multipolygon is not null)
                        {
                            geometry = multipolygon.CreateSmoothedVersion(main.FeatureEditingSettings.AutoSmoothTolerance);
                        }
                    }

                    editedFeature.Geometry = geometry;
                    // The new feature is selected so a following Control sketch can extend it.
                    layer.SetFeatureSelection(true, false, editedFeature);
                }
            }
            else if (mode == SketchToolMode.AddTo)
            {
                if (layer.SelectedFeatures.Count == 1)
                {
                    editedFeature = layer.SelectedFeatures.GetFirst();
                    if (geometry is DMultiPolygon)
                    {
                        // The union may come back empty, leaving geometry null, and the feature is
                        // then deleted below.
                        geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeUnion(editedFeature.Geometry, geometry, GeoOpCheckMode.Nothing));
                    }
                    else if (geometry is DPolyline sketched)
                    {
                        var lines = new List<DLine>();
                        lines.AddRange(sketched.Lines);
                        // The cast assumes the selected feature is a polyline, which holds because
                        // the sketch shape type follows the edited layer.
                        lines.AddRange(((DPolyline) editedFeature.Geometry).Lines);
                        // ConnectLines joins the new and the existing segments into one continuous
                        // line.
                        geometry = new DPolyline(lines.ToImmutableArray()).ConnectLines(true);
                    }

                    var multipolygon = geometry as DMultiPolygon;
                    var cutExisting = CurrentKeyState.IsShiftPressed() != main.FeatureEditingSettings.InvertShiftKeyCutExisting;
                    if (multipolygon is not null && cutExisting && layer.AllowDeleteFeatures && !ZAware)
                    {
                        CutAreaFromOtherFeatures(editedFeature, geometry);
                    }

                    if (geometry is null)
                    {
                        layer.DeleteFeatures([editedFeature]);
                    }
                    else
                    {
                        editedFeature.Geometry = geometry;
                    }

                    // Cleared so the attributes form is opened only for newly created features.
                    editedFeature = null;
                }
                else
                {
                    MessageBoxEx.Show(ResLibViewerStrings.One_feature_has_to_be_selected_, ResLibViewerStrings.Add, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                    return;
                }
            }
            else if (mode == SketchToolMode.CutFrom)
            {
                var workpolygon = geometry as DMultiPolygon;
                if (workpolygon is not null)
                {
                    // Cuts only the selected features if any, otherwise every feature in the
                    // layer.
                    var editFeatures = layer.SelectedFeatures.Count > 0 ? layer.EnumerateSelectedFeaturesOrdered() : layer;

                    // Work layers apply their own cutting rules through their constraint.
                    if (layer.FeatureEditConstraint is WorkLayerEditConstraint workLayerEditConstraint)
                    {
                        workLayerEditConstraint.CutWithPolygon(workpolygon, editFeatures, false);
                    }
                    else
                    {
                        var featuresToDelete = new List<FeatureRow>();
                        foreach (var feature in editFeatures)
                        {
                            if (feature.Geometry is not null)
                            {
                                if (GeometryOperator.Overlaps(feature.Geometry, geometry))
                                {
                                    feature.Geometry = DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(feature.Geometry, geometry));
                                    if (feature.Geometry is null)
                                    {
                                        featuresToDelete.Add(feature);
                                    }
                                }
                            }
                        }

                        layer.DeleteFeatures(featuresToDelete.ToArray());
                    }
                }
            }

            main.RefreshMaps(MapRefresh.Graphics);
            // IsValid guards against a feature that was deleted or never filled.
            if (editedFeature?.IsValid() == true)
            {
                // Alt cannot reach here through CutFrom, because the AddTo and CutFrom branches
                // clear or never set editedFeature; in create mode Alt forces the attributes form.
                if (main.FeatureEditingSettings.OpenFeatureAttributes || CurrentKeyState.IsAltPressed())
                {
                    if (!layer.IsWorkLayer)
                    {
                        main.EditedFeatureLayer.ShowAttributesForm(editedFeature);
                    }
                }
            }
        }
        catch (Exception e)
        {
            GlobalLog.LogError(e);
        }
        finally
        {
            main.EndUpdate();
        }
    }

    /// <summary>
    /// Activates this instance.
    /// </summary>
    protected override void ActivateInternal()
    {
        // The edited layer can change between activations, so it and the shape type are read again
        // each time.
        layer = main.EditedFeatureLayer;
        UpdateShapeType(layer?.FeatureTable?.ShapeType ?? GeometryType.Unknown, layer?.FeatureTable?.ZAware == true, true, true);
        base.ActivateInternal();
    }

    protected override void ReactivateInternal()
    {
        layer = main.EditedFeatureLayer;
        // The sketch element is rebuilt only when the shape type or z-awareness actually changed.
        if (UpdateShapeType(layer?.FeatureTable?.ShapeType ?? GeometryType.Unknown, layer?.FeatureTable?.ZAware == true, true, true))
        {
            updateShapeElement();
        }
    }

    /// <summary>
    /// Called when [key down] in a map control x.
    /// </summary>
    /// <param name="mapControl">The map control.</param>
    /// <param name="e">The <see cref="KeyEventArgs" /> instance containing the event data.</param>
    public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
    {
        // Delete is handled even without delete rights so the base tool does not treat it as
        // undoing a sketch step.
        if (e.KeyCode == Keys.Delete && layer.SelectedFeatures.Count > 0)
        {
            e.Handled = true;
            if (layer.AllowDeleteFeatures)
            {
                layer.AskAndDeleteFeatures([.. layer.SelectedFeatures]);
            }
        }
        else
        {
            base.OnKeyDown(mapControl, e);
        }
    }

    /// <summary>
    /// Gets the current tool status
    /// </summary>
    /// <param name="licensed">True, if the tool is licensed.</param>
    /// <param name="available">True, if the tool is available.</param>
    /// <param name="visible">True, if the tool is visible.</param>
    /// <param name="enabled">True, if the tool is enabled.</param>
    public override void GetStatus(out bool licensed, out bool available, out bool visible, out bool enabled)
    {
        base.GetStatus(out licensed, out available, out visible, out enabled);
        // The tool also needs an edited layer that is being edited, allows new features and has a
        // supported shape type.
        enabled = enabled && main.EditedFeatureLayer is not null && main.EditedFeatureLayer.Editing && main.EditedFeatureLayer.AllowCreateFeatures
                  && IsGeometryTypeSupported(main.EditedFeatureLayer.ShapeType);
        if (!enabled)
        {
            // Deactivating here keeps the tool from staying active on a layer it can no longer
            // edit.
            Deactivate();
        }
    }

    /// <summary>
    /// Shows the context menu with feature menus like 'Delete' or 'Duplicate'
    /// </summary>
    /// <param name="mapControl">The map control).</param>
    /// <param name="e">The event args.</param>
    protected override void ShowContextMenu(MapControl mapControl, MouseEventArgs e)
    {
        var cm = new LargeIconContextMenuStrip();
        featureEditToolContext.FillContextMenu(cm, [layer]);
        // An empty menu is disposed right away instead of being shown.
        if (cm.Items.Count > 0)
        {
            cm.Show(mapControl, e.X, e.Y);
            GuiHelpers.DisposeContextMenuWhenClosed(cm);
        }
        else
        {
            cm.Dispose();
        }
    }
}
