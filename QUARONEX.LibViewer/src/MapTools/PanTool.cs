/*
 * Drag-panning tool for the map controls. A left or middle drag pans the control under the mouse,
 * live through main, and sets the final extent when released. In an overview map, a drag that
 * starts on the border of another map's extent moves that other map instead, previewed by a sketch
 * rectangle. A right click recenters maps on the clicked point. The panning flag, start pixel and
 * movedMapControl are shared across mouse down, move and up, which must come in that order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.GraphicElements;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.WinForms;

namespace QUARONEX.LibViewer.MapTools
{
	public class PanTool : BaseTool
	{
		private bool panning;
		private int startX, startY;
		private MapControl movedMapControl;
		private readonly ShapeElement shapeElement;
		private System.Windows.Forms.Cursor mapCursor;

		public PanTool(MapViewerManager _main, bool arrangeable, ToolStripItem _button, ToolStripMenuItem _menuItem)
			: base(_main, ResLibViewerStrings.Pan, ResLibViewerImages.Pan, arrangeable, _button, _menuItem, false)
		{
			// A single preview element is reused for every border drag; it is only attached to a
			// control's graphics while such a drag is in progress.
			shapeElement = new ShapeElement("Moved MapControl", null, main.FeatureEditingSettings.SketchLineSymbology);
			Category = ResLibViewerStrings.Map_Viewing_Controls;
		}

		public override System.Windows.Forms.Cursor MapCursor
		{
			get
			{
				if (mapCursor == null)
				{
					// Built lazily from the cursor resource bytes on first use and cached
					// afterwards.
					mapCursor = new Cursor(new System.IO.MemoryStream(ResLibViewerCursors.PanCursor));
				}

				return mapCursor;
			}
		}

		public override void OnMouseDown(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseDown(mapControl, e);

			// A second button pressed during a pan does not restart it.
			if (!panning)
			{
				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle)
				{
					MapControl moved;
					if (isOverOtherMapControl(mapControl, e, out moved))
					{
						// The preview starts at the other map's current extent and is drawn on
						// this overview control; it is removed again at mouse up.
						shapeElement.geometry = new DEnvelope(moved.MapInfo.Extent, null);
						movedMapControl = moved;
						mapControl.GraphicElements.Add(shapeElement);
						startX = e.X;
						startY = e.Y;
						panning = true;
						mapControl.RefreshMap(MapRefresh.Graphics);
					}
					else
					{
						startX = e.X;
						startY = e.Y;
						panning = true;
						main.StartPanning(mapControl);
					}
				}
			}
		}

		/// <summary>
		/// Remembers whether the move cursor is currently shown, so SetMapCursor is called only
		/// when hovering onto or off a border.
		/// </summary>
		private bool moveCursorSet;
		public override void OnMouseMove(MapControl mapControl, MouseEventArgs e)
		{
			if (panning)
			{
				int shiftX = e.X - startX;
				int shiftY = e.Y - startY;
				if (movedMapControl != null)
				{
					var newExtent = movedMapControl.MapInfo.Extent;
					// Pixel shift becomes map units with this control's cell size, and Y is
					// negated because pixel rows grow downwards. E.g. a drag of 10 px right and 4
					// px down at cell size 2 offsets the preview by +20 and −8, so it follows the
					// mouse.
					newExtent.Offset(shiftX * mapControl.MapInfo.CellSize.X, -shiftY * mapControl.MapInfo.CellSize.Y);
					shapeElement.geometry = new DEnvelope(newExtent, null);
					mapControl.RefreshMap(MapRefresh.Graphics);
				}
				else
				{
					main.SetPanShift(mapControl, shiftX, shiftY);
				}
				return;
			}

			MapControl otherControl;
			bool overOtherMapControl = isOverOtherMapControl(mapControl, e, out otherControl);
			if (overOtherMapControl != moveCursorSet)
			{
				main.SetMapCursor(overOtherMapControl ? Cursors.SizeAll : MapCursor);
				moveCursorSet = overOtherMapControl;
			}
		}

		private bool isOverOtherMapControl(MapControl mapControl, MouseEventArgs e, out MapControl overMapControl)
		{
			overMapControl = null;
			if (mapControl.IsOverview)
			{
				// Hit tolerance is the snap distance in pixels times the smallest cell size, e.g.
				// 5 px × 0.5 = 2.5 map units.
				double hit = main.FeatureEditingSettings.SnapDistPixel * mapControl.MapInfo.MinCellSize;
				var mapPos = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				// Only overview controls test this, and the first other control whose extent
				// border is within tolerance wins.
				foreach (MapControl mc in main.MapControls.OfType<MapControl>())
				{
					if (mc != mapControl && new DEnvelope(mc.MapInfo.Extent, null).BorderHitTest(mapPos, hit))
					{
						overMapControl = mc;
						return true;
					}
				}
			}
			return false;
		}

		public override void OnMouseUp(MapControl mapControl, MouseEventArgs e)
		{
			base.OnMouseUp(mapControl, e);

			// The pan ends only once neither the left nor the middle button is still held.
			if (panning && !IsButtonPressed(MouseButtons.Left) && !IsButtonPressed(MouseButtons.Middle))
			{
				panning = false;
				double shiftX = (e.X - startX) * mapControl.MapInfo.CellSize.X;
				double shiftY = (e.Y - startY) * mapControl.MapInfo.CellSize.Y;
				if (movedMapControl != null)
				{
					var newExtent = movedMapControl.MapInfo.Extent;
					// A click without movement leaves the extent unchanged.
					if (shiftX != 0 || shiftY != 0)
					{
						newExtent.Min.X += shiftX;
						newExtent.Max.X += shiftX;
						newExtent.Min.Y -= shiftY;
						newExtent.Max.Y -= shiftY;
						main.SetMapExtent(newExtent, movedMapControl);
					}

					movedMapControl = null;
					mapControl.GraphicElements.Remove(shapeElement);
					mapControl.RefreshMap(MapRefresh.Graphics);
				}
				else
				{
					var newExtent = mapControl.MapInfo.Extent;
					if (shiftX != 0 || shiftY != 0)
					{
						// Signs are opposite to the border drag: the extent moves against the
						// mouse, so the content follows the cursor. E.g. a drag of 10 px right at
						// cell size 2 lowers Min.X and Max.X by 20.
						newExtent.Min.X -= shiftX;
						newExtent.Max.X -= shiftX;
						newExtent.Min.Y += shiftY;
						newExtent.Max.Y += shiftY;
						main.SetMapExtent(newExtent, mapControl);
					}
					// StopPanning is reached only in this branch, pairing with the StartPanning
					// call in OnMouseDown.
					main.StopPanning(mapControl);
				}
				startX = e.X;
				startY = e.Y;
			}
			else if (e.Button == MouseButtons.Right)
			{
				DVector2 mapPoint = mapControl.MapInfo.PixelToMap(e.X, e.Y);
				// A right click in an overview recenters every non-overview map on the point;
				// elsewhere it recenters only this map.
				if (mapControl.IsOverview)
				{
					foreach (MapControl mc in main.MapControls.OfType<MapControl>())
					{
						if (!mc.IsOverview)
						{
							var newExtent = mc.MapInfo.Extent;
							newExtent.CenterAt(ref mapPoint);
							main.SetMapExtent(newExtent, mc);
						}
					}
				}
				else
				{
					var newExtent = mapControl.MapInfo.Extent;
					newExtent.CenterAt(ref mapPoint);
					main.SetMapExtent(newExtent, mapControl);
				}
			}
		}
	}
}
