/*
 * Brush tool whose finished strokes become new polygon graphics layers, each named with the
 * generic polygon label and drawn with the default polygon symbology. Adding to and cutting from
 * existing shapes are reported as not possible, so each stroke stands alone.
 */
using System;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class GraphicsBrushTool : BaseBrushTool
    {
        public GraphicsBrushTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.BrushTool, ResLibViewerImages.brush,
                arrangeable, _button, _menuItem, true, requiredExtensions)
        {
            Category = ResLibViewerStrings.Graphics_Editing;
        }

        #region BaseBrushTool properties

        public override bool IsAddingPossible { get { return false; } }
        public override bool IsCuttingPossible { get { return false; } }


        #endregion

        #region BaseBrushTool methods

        protected override void OnStrokeFinished(DMultiPolygon poly, BrushMode brushMode)
        {
            try
            {
                // Each finished stroke becomes its own layer whatever brush mode it used.
                var newLayer = new PolygonLayer(main, ResLibViewerStrings.Polygon, poly, main.GraphicsSymbology.PolygonSymbology.Create());
                main.AddGraphicsLayers(newLayer);
            }
            catch (Exception ex)
            {
                // An exception while creating or adding the layer is logged, not thrown.
                GlobalLog.LogError(ex);
            }
        }

        #endregion BaseBrushTool methods

    }
}
