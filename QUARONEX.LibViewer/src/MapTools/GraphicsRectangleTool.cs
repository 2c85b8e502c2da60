/*
 * Turns a dragged extent into a rectangle graphics layer. When the base extent tool reports a
 * finished extent, a layer name is suggested from the default rectangle label. A non-empty name
 * leads to a rectangle layer over that extent, in the viewer's spatial reference, using the
 * default polygon symbology. A single click adds nothing, errors are logged, and Delete removes
 * the selected layers.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Rectangle
    /// </summary>
    public class GraphicsRectangleTool : BaseExtentTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsRectangleTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.DrawRectangle, ResLibViewerImages.GraphicsRectangleTool, arrangeable, _button, _menuItem, true,
                  5, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, 
                  _main.FeatureEditingSettings.CombinedSketchSymbology, null,
                  false, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        protected override void extentFinished(MapControl mapControl, Extent extent)
        {
            try
            {
                string mapName = ResLibViewerStrings.Rectangle;
                mapName = main.SuggestLayerName(mapName);

                // A null or empty suggested name adds nothing.
                if (!string.IsNullOrEmpty(mapName))
                {
                    {
                        // The extent is wrapped in an envelope in the viewer's spatial reference.
                        // The rectangle shares the polygon symbology default.
                        var layer = new RectangleLayer(main, mapName, new DEnvelope(extent, main.SpatialReference), main.GraphicsSymbology.PolygonSymbology.Create());
                        main.AddGraphicsLayers(layer);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Left empty: a click without a drag adds no rectangle.
        /// </summary>
        protected override void pointFinished(MapControl mapControl, int mouseX, int mouseY)
        {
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
