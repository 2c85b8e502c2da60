/*
 * Turns a sketched polygon into a polygon graphics layer. When the base sketch tool finishes, a
 * layer name is suggested from the default polygon label. Only a non-empty name leads to a layer
 * with the default polygon symbology being added. Sketches from the 3D viewer also get the layer's
 * texture checked there, after the add. Errors are logged, and Delete removes the selected layers.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Polygon
    /// </summary>
    public class GraphicsPolygonTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsPolygonTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.DrawPolygon, ResLibViewerImages.GraphicsPolygonTool, arrangeable, _button, _menuItem, true,
                  GeometryType.Polygon, false, true, true, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        #region Protected Methods

        /// <summary>
        /// End area selection
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                string mapName = ResLibViewerStrings.Polygon;
                mapName = main.SuggestLayerName(mapName);
                // A null or empty suggested name adds nothing.
                if (!string.IsNullOrEmpty(mapName))
                {
                    // The sketch result is read as a DMultiPolygon; any other geometry reaches the
                    // layer as null.
                    var layer = new PolygonLayer(main, mapName,
                        geometry as DMultiPolygon, main.GraphicsSymbology.PolygonSymbology.Create());
                    main.AddGraphicsLayers(layer);
                    // Runs after the add; the null-conditional calls skip it when there is no 3D
                    // extension or session.
                    if (sketchSource == SketchSource.Viewer3D)
                    {
                        main.View3dExtension?.Session?.Viewer.SetCheckedTexture(layer, true);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        #endregion
        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete is consumed here and never passed on; other keys go to the base tool.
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
