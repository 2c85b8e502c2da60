/*
 * Turns a clicked point into a point graphics layer. When the base sketch tool finishes, a layer
 * name is suggested from the default point label. Only a non-empty name leads to a point layer
 * with the default point symbology being added. Sketches from the 3D viewer also get the layer's
 * texture checked there, after the add. Errors are logged, and Delete removes the selected layers.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.UndoRedo;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Point
    /// </summary>
    public class GraphicsPointTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsPointTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.Draw_Point, ResLibViewerImages.GraphicsPointTool, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, false, false, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// Creates a point layer from the sketched point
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

                    // A geometry that is not a DPoint reaches the layer as null.
                    var layer = new PointLayer(main, mapName, geometry as DPoint, main.GraphicsSymbology.PointSymbology.Create());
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
