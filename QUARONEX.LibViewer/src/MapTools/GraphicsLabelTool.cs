/*
 * Places a text label at a clicked point. After the base sketch tool delivers a point, the user is
 * asked for the text. A null answer cancels; otherwise a text layer with the default label
 * symbology is added. For sketches from the 3D viewer the layer's texture is also checked there.
 * Failures while building the layer are logged, and Delete removes the selected layers.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// Draws Text Label
    /// </summary>
    public class GraphicsLabelTool : BaseSketchTool
    {
        /// <summary>
        /// Create map tool
        /// </summary>
        /// <param name="_main">Reference to main map viewer</param>
        public GraphicsLabelTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.AddTextLabel, ResLibViewerImages.TextAdd, arrangeable, _button, _menuItem, true,
                  GeometryType.Point, false, false, false, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, null, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        /// <summary>
        /// End label with mouse click
        /// </summary>
        protected override void GeometrySketched(DGeometry geometry)
        {
            // Only a null result skips the label; an empty string passes the check and yields an
            // empty label.
            string text = GuiHelpers.GetUserString(ResLibViewerStrings.Text, "");
            if (text != null)
            {
                try
                {
                    // A geometry that is not a DPoint reaches the layer as null.
                    var layer = new TextLayer(main, text, geometry as DPoint, main.GraphicsSymbology.LabelSymbology.Create());
                    main.AddGraphicsLayers(layer);
                    // Runs after the layer is added; the null-conditional calls skip it when there
                    // is no 3D extension or session.
                    if (sketchSource == SketchSource.Viewer3D)
                    {
                        main.View3dExtension?.Session?.Viewer.SetCheckedTexture(layer, true);
                    }
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex);
                }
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
