/*
 * Adds a reference point layer at a sketched point. The point is drawn as a red cross of size 11,
 * with labels shown in 2D and 3D and the reference point layer's default 3D symbol and label
 * placement. Sketches from the 3D viewer keep their full point and get the layer checked in the 3D
 * node states before it is added. In 2D the height comes from the DEM only while Control is held
 * and DEM layers are loaded. Otherwise, or when no height is found, the point gets height 0 and
 * relative heights. Non-point geometries and an empty name add nothing, and errors are logged.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Point
    /// </summary>
    public class GraphicsReferencePointTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsReferencePointTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.Add_Reference_Point, ResLibViewerImages.DrawReferencePoint, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, true, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Creates a reference point layer from the sketched point
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                string mapName = ResLibViewerStrings.Point;
                mapName = main.SuggestLayerName(mapName);
                // A null or empty suggested name adds nothing.
                if (!string.IsNullOrEmpty(mapName))
                {
                    // Any geometry other than a DPoint is ignored without a message.
                    if (geometry is DPoint geom)
                    {
                        // A fresh symbology is built for each point, so layers never share one
                        // instance.
                        var symbology = Symbology.GetDefaultPointSymbology("Reference Point", Color.Red, Color.Red,
                            SimplePointSymbolType.Cross, 11);
                        symbology.LinePen = MultiPen.Default;
                        symbology.ShowLabel = true;
                        symbology.ShowLabel3D = true;
                        symbology.PointSymbol3D = QUARONEX.LibViewer.Layer.ReferencePointLayer.DefaultPointSymbol3D;
                        symbology.LabelPlacement3D = ReferencePointLayer.DefaultLabelPlacement3D;

                        if (sketchSource == SketchSource.Viewer3D)
                        {
                            // The sketched point goes in as it is, Z included.
                            var layer = new ReferencePointLayer(main, mapName, geom, symbology);
                            main.View3dExtension?.Layer3DNodeStates.SetChecked(layer, true);
                            main.AddGraphicsLayers(layer);
                        }
                        else
                        {
                            // Both conditions are read when the sketch ends, so holding Control at
                            // that moment decides whether the DEM is queried.
                            if (CurrentKeyState.IsControlPressed() && main.HasDemLayersLoaded)
                            {
                                // The same -32768 passed as default is compared below; a match
                                // sends the point to the relative-height fallback.
                                var height = main.GetPointHeight(geom.Vec2, -32768);
                                if (height != -32768)
                                {
                                    // Only X and Y of the sketch are kept, and Z becomes the DEM
                                    // height, e.g. 412.5 in place of the sketched value.
                                    main.AddGraphicsLayers(new ReferencePointLayer(main, mapName,
                                        new DPoint(geom.Vec2, height, geom.SpatRef), symbology));
                                }
                                else
                                {
                                    // No DEM height was found: Z is set to 0 and RelativeHeights
                                    // is switched on.
                                    main.AddGraphicsLayers(new ReferencePointLayer(main, mapName,
                                        new DPoint(geom.Vec2, 0, geom.SpatRef), symbology) { RelativeHeights = true });
                                }
                            }
                            else
                            {
                                // Without Control or loaded DEM layers the result matches the
                                // fallback above: Z 0 with RelativeHeights on.
                                main.AddGraphicsLayers(new ReferencePointLayer(main, mapName,
                                    new DPoint(geom.Vec2, 0, geom.SpatRef), symbology) { RelativeHeights = true });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and removes the selected layers instead of reaching the
                // base tool.
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
            }
            else
            {
                base.OnKeyDown(mapControl, e);
            }
        }
    }
}
