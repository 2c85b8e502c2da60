/*
 * Creates an ellipse graphics layer from a sketched center and two radii. It also lets the Delete
 * key remove the selected layers while the tool is active. The base ellipse tool drives the sketch
 * and calls ellipseFinished once the shape is complete.
 */
using System.Windows.Forms;
using System.Drawing;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer;



namespace QUARONEX.LibViewer.MapTools
{
    /// <summary>
    /// tool for drawing circle graphics
    /// </summary>
    public class GraphicsEllipseTool : BaseEllipseTool
    {
        public GraphicsEllipseTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, 
            params string[] requiredExtensions)
            : base(_main, ResLibViewerStrings.DrawCircle, ResLibViewerImages.CircleTool, arrangeable, _button, _menuItem,
                true, 5, SnappingOption.Always, SnappingOption.Always, SnappingOption.OnlyWhenShiftPressed, _main.FeatureEditingSettings.CombinedSketchSymbology,
                false, null, requiredExtensions)
        {
            this.Category = ResLibViewerStrings.Graphics;
        }


        protected override void ellipseFinished(MapControl mapControl, DPoint Center, double RadiusX, double RadiusY)
        {
            string graphicsName = ResLibViewerStrings.Ellipse;
            // A null or empty suggested name means no layer is created.
            graphicsName = main.SuggestLayerName(graphicsName, true);
            if (!string.IsNullOrEmpty(graphicsName))
            {
                // The ellipse is stored as an envelope: the center's extent grown by RadiusX
                // horizontally and RadiusY vertically, in the manager's spatial reference.
                Extent extent = Center.Extent;
                extent.Expand(RadiusX, RadiusY);
                EllipseLayer id = new EllipseLayer(main, graphicsName, new DEnvelope(extent, main.SpatialReference),
                    main.GraphicsSymbology.PolygonSymbology.Create());
                main.AddGraphicsLayers(id);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // delete graphics
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                main.LayerSelection.RemoveSelected(true);
                return;
            }
            base.OnKeyDown(mapControl, e);
        }
    }

}
