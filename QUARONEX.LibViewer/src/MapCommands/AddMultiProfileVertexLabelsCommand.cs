/*
 * Creates coordinate text labels inside a graphics group. AddLabel formats a position with the
 * viewer's coordinate display format and custom spatial reference. It then places the label at a
 * separate x, y in the map's spatial reference, so the shown text and the placement point can
 * differ.
 */
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Rendering;




namespace QUARONEX.LibViewer.MapCommands
{
    public class AddMultiProfileVertexLabelsCommand : ButtonBaseCommand
    {
        public AddMultiProfileVertexLabelsCommand(MapViewerManager _main, bool arrangeable, System.Windows.Forms.ToolStripItem _button, System.Windows.Forms.ToolStripMenuItem _menuItem) :
          base(_main, ResLibViewerStrings.Vertex_Labels, ResLibViewerImages.AddXY, arrangeable, _button, _menuItem, true)
        {
            Category = ResLibViewerStrings.Graphics;
        }

        private void AddLabel(double x, double y, DPoint position, GraphicsGroupLayer groupLayer)
        {
            var name = MiscViewerHelpers.GetCoordinateString(position, main.ViewingSettings.CoordinateDisplayFormat, main.ViewingSettings.CustomSpatRef);

            // Labels are black and anchored BottomCenter.
            var symbology = new Symbology()
            {
                Labeling = Labeling.Create("BottomCenter", null, System.Drawing.Color.Black)
            };
            var layer = new TextLayer(main, name, new DPoint(x, y, main.SpatialReference), symbology);
            groupLayer.SubNodes.Add(layer);
        }
    }
}
