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
    /// Draws MultiPoint
    /// </summary>
    public class GraphicsMultiPointTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsMultiPointTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.Draw_Multipoint, ResLibViewerImages.GraphicsPointTool, arrangeable, _button, _menuItem, true,
                  GeometryType.MultiPoint, false, false, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Creates a multipoint layer from the sketched geometry
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            // The sketch type is multipoint, so the result is read as a multipoint; any other
            // geometry reaches the layer as null.
            try
            {
                string mapName = ResLibViewerStrings.Multi_Point;
                mapName = main.SuggestLayerName(mapName);
                // A null or empty suggested name means no layer is created.
                if (!string.IsNullOrEmpty(mapName))
                {
                    var layer = new MultiPointLayer(main, mapName, geometry as DMultiPoint, main.GraphicsSymbology.PointSymbology.Create());
                    main.AddGraphicsLayers(layer);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the tool stays active.
                GlobalLog.LogError(ex);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete removes the selected layers instead of going to the base tool.
            if (e.KeyCode == Keys.Delete)
            {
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
