using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using global::QUARONEX.LibGo.Vector.Helpers;
using global::QUARONEX.LibViewer.Helpers;
using global::QUARONEX.LibViewer.Layer;
using global::QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.WinForms.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    ///   Class to select Features with a polygon
    /// </summary>
    /// <seealso cref="QUARONEX.LibViewer.MapTools.BaseSketchTool" />
    public abstract class FeatureSelectWithPolygonTool : BaseSketchTool
    {
        /// <summary>
        /// The geometry relation
        /// </summary>
        private readonly GeometryRelation geometryRelation;
        /// <summary>
          /// The relate pattern
          /// </summary>
        private readonly string relatePattern;

        /// <summary>
        ///   returns the Symbology for the line used to sketch
        /// </summary>
        /// <returns></returns>
        protected override Symbology getLineSymbology()
        {
            return main.ViewingSettings.DragRectangleSymbology;
        }

        /// <summary>
          /// Initializes a new instance of the <see cref="FeatureSelectWithPolygonTool"/> class.
          /// </summary>
          /// <param name="_main">The main.</param>
          /// <param name="name">The name.</param>
          /// <param name="icon"></param>
          /// <param name="geometryRelation">The geometry relation.</param>
          /// <param name="relatePattern">The relate pattern.</param>
          /// <param name="arrangeable">Tool can be arranged by user on toolbars if <c>true</c>.</param>
          /// <param name="_button">The button.</param>
          /// <param name="_menuItem">The menu item.</param>
        protected FeatureSelectWithPolygonTool(MapViewerManager _main, string name, Image icon, GeometryRelation geometryRelation, string relatePattern, bool arrangeable,
                                               ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, name, icon, arrangeable, _button, _menuItem, false, GeometryType.Polygon, false, false, false, SnappingOption.Always, SnappingOption.Always,
                   SnappingOption.OnlyWhenShiftPressed, null)
        {
            this.geometryRelation = geometryRelation;
            this.relatePattern = relatePattern;
        }

        /// <summary>
        /// Called when the geometry has been sketched
        /// </summary>
        /// <param name="geometry">The geometry.</param>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                var mapControl = main.GetActiveOrFirstMapControl();

                var isCtrlPressed = CurrentKeyState.IsControlPressed();

                // Control adds to the selection and Shift toggles clearing, so pressing both
                // together keeps the existing selection.
                var clearSelection = isCtrlPressed ^ CurrentKeyState.IsShiftPressed();

                // The cast holds because the sketch shape type is always polygon.
                main.RootLayer.SelectFeatures(main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl?.LayerNodeStates, mapControl?.MapInfo, (DMultiPolygon)geometry,
                                              isCtrlPressed, clearSelection, geometryRelation, relatePattern);

                main.ShowMessage(string.Format(ResLibViewerStrings._0__feature_s__selected_, main.LayerGroup.SelectionCount), 2000);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Called when [mouse down] in a map control.
        /// </summary>
        /// <param name="mapControl">The map control.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            // A right click before any vertex is drawn selects by the polygon under the cursor
            // instead of sketching one.
            if (e.Button == MouseButtons.Right && sketch.StepCount == 0)
            {
                ILayerCheckStateProvider lcsp = main.ShowMultiCursor ? main.CombinedLayerCheckStates : mapControl.LayerNodeStates;
                var layerCollection = new LayerCollection();
                main.LayerGroup.GetLayers(lcsp, mapControl.MapInfo, mapControl.MapInfo.PixelToMap(e.X, e.Y), layerCollection);
                var feature = layerCollection.Entries.Where(p =>
                                                            {
                                                                var fl = p.Key as FeatureLayer;
                                                                // Alt also allows polygons on layers that are not
                                                                // marked selectable.
                                                                return fl is not null && fl.ShapeType == GeometryType.Polygon && (CurrentKeyState.IsAltPressed() || fl.FeatureSelectable);
                                                            })
                                    .Select(p => (p.Value as ICollection<FeatureRow>)?.LastOrDefault()?.Geometry as DMultiPolygon).FirstOrDefault();
                if (feature is not null)
                {
                    GeometrySketched(feature);
                    return;
                }

                // A right click on empty space clears the selection.
                main.ClearFeatureSelection();

                return;
            }

            base.OnMouseDown(mapControl, e);
        }

        /// <summary>
        /// Called when key is pressed and map view control has focus
        /// </summary>
        /// <param name="mapControl">Current map control</param>
        /// <param name="e">Event args</param>
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete acts on the selection in every editable layer that allows deletion, not just
            // one layer.
            if (e.KeyCode == Keys.Delete)
            {
                var featureCount = 0;
                var multiPart = false;
                foreach (var layer in main.FeatureLayers)
                {
                    if (layer.Editing && layer.AllowDeleteFeatures)
                    {
                        featureCount += layer.SelectedFeatures.Count;
                        // The scan for multipart features stops at the first one found; it only
                        // turns the prompt into a warning.
                        if (!multiPart)
                        {
                            foreach (var fr in layer.SelectedFeatures)
                            {
                                if (fr.Geometry != null && fr.Geometry.IsMultiPart())
                                {
                                    multiPart = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (featureCount > 0)
                {
                    e.Handled = true;
                    var text = string.Format(ResLibViewerStrings.Delete_the__0__selected_features_, featureCount);
                    var options = MessageBoxExIcon.Question;
                    if (multiPart)
                    {
                        text = ResLibViewerStrings.The_selected_features_contain_multiparts_ + Environment.NewLine + text;
                        options = MessageBoxExIcon.Warning;
                    }

                    if (MessageBoxEx.Show(text, ResLibViewerStrings.Delete, MessageBoxExButtons.YesNo, options) == MessageBoxExResult.No)
                    {
                        return;
                    }

                    // The confirmed features are deleted in one update batch, ended in finally
                    // even if a deletion fails.
                    main.BeginUpdate();
                    try
                    {
                        foreach (var layer in main.FeatureLayers)
                        {
                            if (layer.Editing && layer.AllowDeleteFeatures)
                            {
                                layer.DeleteFeatures([.. layer.SelectedFeatures]);
                            }
                        }
                    }
                    finally
                    {
                        main.EndUpdate();
                    }
                }
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }

    /// <summary>
    ///   Class to select Features intersecting a polygon
    /// </summary>
    /// <seealso cref="QUARONEX.LibViewer.MapTools.BaseSketchTool" />
    public class FeatureSelectWithPolygonIntersectsTool : FeatureSelectWithPolygonTool
    {
        /// <summary>
          /// Initializes a new instance of the <see cref="FeatureSelectWithPolygonIntersectsTool"/> class.
          /// </summary>
          /// <param name="_main">The main.</param>
          /// <param name="arrangeable">Tool can be arranged by user on toolbars if <c>true</c>.</param>
          /// <param name="_button">The button.</param>
          /// <param name="_menuItem">The menu item.</param>
        public FeatureSelectWithPolygonIntersectsTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(
                _main, $"{ResLibViewerStrings.SelectWithPolygon} ({LocalizedEnums.Default.GetEnumLocalization<GeometryRelation>().GetText(GeometryRelation.Intersects)})",
                ResLibViewerImages.SelectFeatureWithPolygon, GeometryRelation.Intersects, null, arrangeable, _button, _menuItem)
        {
        }
    }

    /// <summary>
    ///   Class to select Features lying completely within a polygon
    /// </summary>
    /// <seealso cref="QUARONEX.LibViewer.MapTools.BaseSketchTool" />
    public class FeatureSelectWithPolygonCompletelyWithinTool : FeatureSelectWithPolygonTool
    {
        /// <summary>
          /// Initializes a new instance of the <see cref="FeatureSelectWithPolygonCompletelyWithinTool"/> class.
          /// </summary>
          /// <param name="_main">The main.</param>
          /// <param name="arrangeable">Tool can be arranged by user on toolbars if <c>true</c>.</param>
          /// <param name="_button">The button.</param>
          /// <param name="_menuItem">The menu item.</param>
        public FeatureSelectWithPolygonCompletelyWithinTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(
                _main,
                $"{ResLibViewerStrings.SelectWithPolygon} ({LocalizedEnums.Default.GetEnumLocalization<GeometryRelation>().GetText(GeometryRelation.CompletelyWithin)})",
                ResLibViewerImages.SelectFeatureWithPolygon, GeometryRelation.CompletelyWithin, null, arrangeable, _button, _menuItem)
        {
        }
    }
}
