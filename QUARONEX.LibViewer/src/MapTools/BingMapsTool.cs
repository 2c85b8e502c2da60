/*
 * Opens Bing Maps in the default browser at the left-clicked map location and marks that point
 * with a highlight element that is shown only while the tool is active. Ctrl plus left click also
 * turns the point into a new graphics point layer, right click clears the marker, and Delete
 * removes the selected layers.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibViewer.Layer;
using Math = System.Math;

namespace QUARONEX.LibViewer.MapTools
{
    public class BingMapsTool : BaseTool
    {

		private readonly ShapeElement clickedPointElement;

		/// <summary>The Bing Maps page opened at the clicked point: {0} latitude, {1} longitude, {2} zoom level.</summary>
		public static string UrlFormat = "http://bing.com/maps/default.aspx?cp={0}~{1}&lvl={2}&style=h";

		public BingMapsTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.Bing_Maps, ResLibViewerImages.bing, arrangeable, _button, _menuItem, true, "BingMaps")
		{
			// Created once with no geometry; ActivateInternal adds it to the graphic elements and
			// DeactivateInternal removes it.
			clickedPointElement = new ShapeElement("BingMapsTool Point", null, main.ViewingSettings.HighlightSymbology);
		}


		protected override void ActivateInternal()
        {
            base.ActivateInternal();

			// Cleared so that a point from an earlier activation is not shown again.
			clickedPointElement.geometry = null;
			main.GraphicElements.Add(clickedPointElement);
        }

        protected override void DeactivateInternal()
        {
            base.DeactivateInternal();

			main.GraphicElements.Remove(clickedPointElement);
			main.RefreshMaps(MapRefresh.Graphics);
		}

        public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
        {
            base.OnMouseDown(mapControl, e);

			if (e.Button == MouseButtons.Left)
			{
				var pt = mapControl.MapInfo.PixelToMap(e.X, e.Y);

                clickedPointElement.geometry = new DPoint(pt, mapControl.Main.SpatialReference);

				// With Ctrl held the point becomes a layer and the marker is cleared; an empty
				// suggested name returns before the refresh and the browser call, which leaves the
				// marker in place.
				if (CurrentKeyState.IsControlPressed())
				{
                    string name = ResLibViewerStrings.Point;
                    name = main.SuggestLayerName(name, true);

                    if (!string.IsNullOrEmpty(name))
                    {
                        PointLayer layer = new PointLayer(main, name, (DPoint)clickedPointElement.geometry, main.GraphicsSymbology.PointSymbology.Create(false));
                        clickedPointElement.geometry = null;
                        main.AddGraphicsLayers(layer);
                    }
                    else return;
					
				}

				main.RefreshMaps(MapRefresh.Graphics);

				// Without a WGS84 transform the map coordinates are used unchanged.
				if (main.ToWgs84Transform != null)
				{
					pt = main.ToWgs84Transform.Transform(pt);
				}

				double cellSize = mapControl.MapInfo.MinCellSize;
				if (main.SpatialReference != null && main.SpatialReference.IsGeographic())
				{
					cellSize *= 111000;
				}
				const double zoomMeters = 156543.04;

				// Example: a cell size of 0.0001 in a geographic reference becomes 11.1; 156543.04
				// / 11.1 is about 14103, whose log2 is about 13.8, so the level is 14.
				int zoomlevel = (int)Math.Round(Math.Log(zoomMeters / cellSize, 2));
				// Invariant culture keeps a dot as the decimal separator; Y goes first as latitude
				// and X second as longitude.
				Process.Start(new ProcessStartInfo(new Uri(string.Format(CultureInfo.InvariantCulture, UrlFormat, pt.Y, pt.X, zoomlevel)).ToString()) { UseShellExecute = true });
			}
			else if (e.Button == MouseButtons.Right)
			{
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
	}
}
