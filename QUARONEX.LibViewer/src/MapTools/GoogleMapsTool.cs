/*
 * Opens a browser map window at a clicked location and marks the clicked point with a highlighted
 * graphic while the tool is active. A left click converts the point to WGS84 when a transform
 * exists and passes it with a size derived from the map's minimum cell size. With Control held,
 * the point first becomes a new point graphics layer. A right click clears the marker, and Delete
 * goes to the layer selection's RemoveSelected instead of the base tool.
 */
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.GoogleMaps;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.MapTools
{
    public class GoogleMapsTool : BaseTool
    {
        #region members

        private readonly ShapeElement clickedPointElement;

        #endregion members

        public GoogleMapsTool(MapViewerManager _main, bool arrangeable,
            ToolStripItem _button, ToolStripMenuItem _menuItem)
            : base(_main, ResLibViewerStrings.GoogleMaps, ResLibViewerImages.google,
                arrangeable, _button, _menuItem, true, "GoogleMaps")
        {
            // Static setting on the form, set again each time this tool is constructed.
            GoogleMapsForm.useDefaultWebBrowser = true;
            // The marker is drawn with the highlight symbology and has no geometry until a left
            // click.
            clickedPointElement = new ShapeElement($"{nameof(GoogleMapsTool)} Point", null, main.ViewingSettings.HighlightSymbology);
        }

        #region BaseTool methods

        protected override void ActivateInternal()
        {
            base.ActivateInternal();
            clickedPointElement.geometry = null;
            main.GraphicElements.Add(clickedPointElement);
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();
            main.GraphicElements.Remove(clickedPointElement);
            main.RefreshMaps(MapRefresh.Graphics);
        }

        #endregion BaseTool methods

        #region ITool Members

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);
            if (e.Button == MouseButtons.Left)
            {
                var mouseCoords = mapControl.MapInfo.PixelToMap(e.X, e.Y);
                clickedPointElement.geometry = new DPoint(mouseCoords, mapControl.Main.SpatialReference);
                // With Control held, the point becomes its own graphics layer under a suggested
                // name and the marker is cleared; an empty name cancels the whole click, so no
                // browser window opens.
                if (CurrentKeyState.IsControlPressed())
                {
                    var defaultName = ResLibViewerStrings.Point;
                    defaultName = main.SuggestLayerName(defaultName, true);
                    if (!string.IsNullOrEmpty(defaultName))
                    {
                        var newLayer = new PointLayer(main, defaultName, (DPoint)clickedPointElement.geometry, main.GraphicsSymbology.PointSymbology.Create(false));
                        clickedPointElement.geometry = null;
                        main.AddGraphicsLayers(newLayer);
                    }
                    else
                    {
                        return;
                    }
                }
                main.RefreshMaps(MapRefresh.Graphics);
                //open, win browser
                var transform = main.ToWgs84Transform;
                if (transform != null)
                {
                    // Coordinates are converted only when a WGS84 transform exists; otherwise map
                    // coordinates are passed unchanged.
                    mouseCoords = transform.Transform(mouseCoords);
                }
                var cellSize = mapControl.MapInfo.MinCellSize;
                // For a geographic reference the cell size is in degrees, and multiplying by
                // 111000, roughly the metres in one degree, gives an approximate metric size.
                if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
                {
                    //as an approximation
                    cellSize *= 111000;
                }
                // The third argument is the cell size times 537, e.g. a minimum cell size of 2
                // gives 1074.
                GoogleMapsForm.showWindow(mouseCoords.X, mouseCoords.Y, cellSize * 537);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right click only clears the marker and opens nothing.
                clickedPointElement.geometry = null;
                main.RefreshMaps(MapRefresh.Graphics);
            }
        }

        public override void OnKeyDown(MapControl mapControl, KeyEventArgs e)
        {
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

        #endregion ITool Members
    }
}
