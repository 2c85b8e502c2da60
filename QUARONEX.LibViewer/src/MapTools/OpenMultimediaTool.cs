/*
 * Opens multimedia links attached to multimedia layers, in both the 2D map and the 3D viewer. In
 * 2D, GetLayers collects every checked multimedia layer in the graphics group that has a URL under
 * the map point. The hover cursor becomes a hand when there is at least one, and a click opens a
 * single hit directly or offers several hits in a context menu. In 3D the picked object decides: a
 * multimedia layer opens its semicolon-separated URLs. A picked raster surface reuses the 2D
 * lookup with the rendered texture's map info, so links drawn into that texture can be hit too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibViewer.View3D.Controls;
using QUARONEX.LibViewer.View3D.Drawables;
using QUARONEX.LibViewer.View3D.Drawables.TextureDrawables;

namespace QUARONEX.LibViewer.MapTools
{
	public class OpenMultimediaTool : BaseTool
	{
		public OpenMultimediaTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem, params string[] requiredExtensions)
			: base(_main, ResLibViewerStrings.Open_Multimedia, ResLibViewerImages.openmultimedia, arrangeable, _button, _menuItem, true, requiredExtensions)
		{
			Category = ResLibViewerStrings.Graphics;	
		}


		public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
		{
			var mapPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
			if (GetLayers(mapPos, mapControl.MapInfo, mapControl.LayerNodeStates).Count > 0)
				main.SetMapCursor(Cursors.Hand);
			else
				main.SetMapCursor(Cursors.Default);
		}

		private List<MultimediaLayer> GetLayers(DVector2 mapPos, DrawMapInfo mapInfo, Helpers.ILayerCheckStateProvider layerNodeStates)
		{
			// The cursor is reset here first, so after OnMouseMove it shows a hand only when a hit
			// was found.
			main.SetMapCursor(Cursors.Default);
			List<MultimediaLayer> urls = new List<MultimediaLayer>();
			foreach (BaseLayer bLayer in main.GraphicsGroup.NodeAndRealSubNodes)
			{
				// With no state provider every multimedia layer counts; otherwise only fully
				// checked ones are tested.
				if (bLayer is MultimediaLayer ml && (layerNodeStates == null || layerNodeStates.IsFullyChecked(ml)))
						if (ml.GetUrlAtPoint(mapPos, mapInfo) != null)
							urls.Add(ml);
			}

			return urls;
		}

		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseDown(mapControl, e);

			DVector2 mapPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
			OpenMultimediaFor(mapControl.MapInfo, mapPos, mapControl, e.Location, mapControl.LayerNodeStates);
		}

		public void OpenMultimediaFor(DrawMapInfo mapInfo, DVector2 mapPos, Control activeControl, Point mousePos, Helpers.ILayerCheckStateProvider layerNodeStates)
		{
			
			var urls = GetLayers(mapPos, mapInfo, layerNodeStates);
			if (urls.Count == 1)
			{
				// The URL is looked up again at the same point; a missing project passes a null
				// project folder.
				MultimediaLayer.OpenMultimedia(urls[0].GetUrlAtPoint(mapPos, mapInfo), main.Project?.ProjectFolder, main.UniqueTempFolder);
			}
			else if (urls.Count > 1)
			{
				ContextMenuStrip cms = new LargeIconContextMenuStrip();
				foreach (MultimediaLayer ml in urls)
					cms.Items.Add(ml.GetUrlAtPoint(mapPos, mapInfo), null, OnOpenMultimedia);
				cms.Show(activeControl, mousePos);
				// The menu is disposed once it closes, so a new one is built on every click.
				cms.DisposeContextMenuWhenClosed();
			}
		}

		public void OnOpenMultimedia(object sender, EventArgs e)
		{
			MultimediaLayer.OpenMultimedia((sender as ToolStripItem).Text, main.Project?.ProjectFolder, main.UniqueTempFolder);
		}

		// 3D
		public override void OnMouseHover(ViewerControl viewer, MouseEventArgs e)
		{
			// Intersection includes labels, so hovering a layer's label also shows the hand
			// cursor.
			var lyr = viewer.Session.UserInput.getObjectAt(e.Location,View3D.Enums.IntersectMode.Approx | View3D.Enums.IntersectMode.Labels, out var ray, out var inf);

			if (lyr is MultimediaLayer)
				main.SetMapCursor(Cursors.Hand);
			else
				main.SetMapCursor(MapCursor);
		}

		public override void OnMainButtonDown(ViewerControl viewer, in View3D.Helpers.DRay ray, in Point? mousePos)
		{
			var lyr = viewer.Session.UserInput.getObjectAt(
				View3D.Enums.IntersectMode.Approx | View3D.Enums.IntersectMode.Labels, ray, out View3D.Helpers.IntersectInformation inf);

			if (lyr is MultimediaLayer ml)
			{
				// Empty or blank segments are dropped, e.g. "a.pdf;;b.jpg; " yields two URLs and
				// therefore a menu.
				var urls = ml.URL.Split(';').Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
				if (urls.Length == 1)
				{
					MultimediaLayer.OpenMultimedia(urls[0], main.Project?.ProjectFolder, main.UniqueTempFolder);
				}
				else if (urls.Length > 1 && mousePos != null)
				{
					// A menu is shown only when a mouse position is known. Its items carry a label
					// prefix and are handled by the layer's own OnOpenMultimedia, not by this
					// class's handler, which would treat the whole text as a URL.
					ContextMenuStrip cms = new LargeIconContextMenuStrip();
					foreach (var u in urls)
						cms.Items.Add(ResLibViewerStrings.Open_Multimedia + " " + u, null, ml.OnOpenMultimedia);

					cms.Show(viewer, (Point)mousePos);
					cms.DisposeContextMenuWhenClosed();
				}
			}
			else if (lyr is RasterLayer && mousePos != null)
			{
				// Only a surface with a rendered texture can be looked up; other raster parts are
				// ignored.
				if (inf.pickedPart is SurfaceDrawable sd)
				{
					var td = sd.GetRenderedTextureDrawable();
					if (td != null)
					{
						var isec = inf.isec;
						// The intersection point is reduced to 2D and matched against the
						// texture's map info, as a map position would be.
						var vec2 = isec.getVec2();
						var tInfo = td.getRenderedTextureInfo();
						OpenMultimediaFor(tInfo, vec2, viewer, (Point)mousePos, td.WrappedLayerTextureStates);
					}
				}
			}
		}
	}
}
