/*
 * Lets the user left-click a map point, marks it with a highlight shape and opens a one-placemark
 * KML file for that point with the shell's associated handler. A single ShapeElement is created in
 * the constructor, added to the main graphic elements on activation and removed on deactivation.
 * Its geometry is replaced on each left click and cleared by a right click. With Ctrl held, the
 * clicked point is first turned into a named point layer. Delete removes the current layer
 * selection instead of reaching the base handler.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class KmlOpenerTool : BaseTool
    {
        private readonly ShapeElement clickedPointElement;

        public KmlOpenerTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem) :
            base(_main, ResLibViewerStrings.OpenKmlPoint, ResLibViewerImages.KML, arrangeable, _button, _menuItem, true, "KMLOpener")
        {
            // The marker starts with no geometry, so nothing is drawn until the first left click.
            clickedPointElement = new ShapeElement("KmlOpener Point", null, this.main.ViewingSettings.HighlightSymbology);
        }

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            // The geometry is reset on activation so a point from an earlier use is not shown
            // again.
            clickedPointElement.geometry = null;
            this.main.GraphicElements.Add(clickedPointElement);
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            this.main.GraphicElements.Remove(clickedPointElement);
            // The refresh makes the removed marker disappear from the maps.
            this.main.RefreshMaps(MapRefresh.Graphics);
        }

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

            if (e.Button == MouseButtons.Left)
            {
                DVector2 pos = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                // The marker is stored in the map's spatial reference; OpenKml receives the
                // untransformed position.
                clickedPointElement.geometry = new DPoint(pos, mapControl.Main.SpatialReference);

                OpenKml(pos);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right click only clears the marker; no KML is written.
                clickedPointElement.geometry = null;
                this.main.RefreshMaps(MapRefresh.Graphics);
            }
        }

        private void OpenKml(DVector2 point)
        {
            // With Ctrl held, the current marker becomes a PointLayer. The cast to DPoint relies
            // on the left click having just set the geometry. A null or empty suggested name ends
            // the method before any KML is written.
            if (CurrentKeyState.IsControlPressed())
            {
                string name = ResLibViewerStrings.Point;
                name = this.main.SuggestLayerName(name, true);

                if (!String.IsNullOrEmpty(name))
                {
                    PointLayer pointLayer = new PointLayer(this.main, name, (DPoint)clickedPointElement.geometry,
                        this.main.GraphicsSymbology.PointSymbology.Create(false));
                    // The marker is cleared because the point now lives in the new layer.
                    clickedPointElement.geometry = null;
                    this.main.AddGraphicsLayers(pointLayer);
                }
                else
                {
                    return;
                }
            }

            this.main.RefreshMaps(MapRefresh.Graphics);

            // The point is converted to WGS84 when a transform exists; otherwise the map
            // coordinates are written unchanged.
            if (this.main.ToWgs84Transform != null)
            {
                point = this.main.ToWgs84Transform.Transform(point);
            }

            // X is written first, then Y, with a fixed altitude of 0. The invariant culture keeps
            // the decimal separator a dot, so 8.5 is never written as 8,5.
            string kml =
                $"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                $"<kml xmlns=\"http://www.opengis.net/kml/2.2\">" +
                $"<Document id=\"Graphics\">" +
                $"<Placemark>" +
                $"<Point>" +
                $"<coordinates>{point.X.ToString(CultureInfo.InvariantCulture)},{point.Y.ToString(CultureInfo.InvariantCulture)},0</coordinates>" +
                $"</Point>" +
                $"</Placemark>" +
                $"</Document>" +
                $"</kml>";

            // The file gets a free random name in the temp folder and is not deleted here.
            string fileName = FileHelpers.getFreeRandomFilePath(Path.GetTempPath(), ".kml", false);
            StreamWriter sw = new StreamWriter(fileName);
            sw.Write(kml);
            sw.Close();
            sw.Dispose();

            // UseShellExecute opens the file with whatever application is associated with .kml.
            Process.Start(new ProcessStartInfo(fileName)
            {
                UseShellExecute = true
            });
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
            // Delete is marked handled and does not reach the base handler.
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
