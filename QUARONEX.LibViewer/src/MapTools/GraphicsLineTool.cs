/*
 * Turns a sketched polyline into a line graphics layer. When the base sketch tool finishes, a
 * layer name is suggested from the default line label. Only a non-empty name leads to a polyline
 * layer with the default line symbology being added. Sketches from the 3D viewer also get the
 * layer's texture checked there, after the add. Errors are logged rather than thrown, and Delete
 * removes the selected layers.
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
    /// Draws Polyline
    /// </summary>
    public class GraphicsLineTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsLineTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.DrawLine, ResLibViewerImages.GraphicsLineTool, arrangeable, _button, _menuItem, true,
                  GeometryType.Polyline, false, true, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        #region Protected Methods

        /// <summary>
        /// Creates a line layer from the sketched line
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            try
            {
                string mapName = ResLibViewerStrings.Line;
                mapName = main.SuggestLayerName(mapName);
                // A null or empty suggested name adds nothing, so no layer appears.
                if (!string.IsNullOrEmpty(mapName))
                {
                    // A geometry that is not a DPolyline reaches the layer as null.
                    var layer = new PolylineLayer(main, mapName,
                        geometry as DPolyline, main.GraphicsSymbology.LineSymbology.Create());
                    main.AddGraphicsLayers(layer);
                    if (sketchSource == SketchSource.Viewer3D)
                    {
                        // The null-conditional calls skip this step when the 3D extension or its
                        // session is null.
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
                // Delete is consumed here and never passed on; every other key goes to the base
                // tool.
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
