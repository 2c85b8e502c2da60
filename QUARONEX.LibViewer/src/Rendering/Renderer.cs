using QUARONEX.LibGo.Drawing.Vector;
using System.Drawing.Drawing2D;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using System.Drawing;
using System.Collections.Immutable;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibViewer.Rendering {
	/// <summary>
	/// Subclasses supply the drawing surface through UseGDI. Every draw method resolves its
	/// symbology at dpiFactor * mapInfo.DPI, so pen widths and fonts scale with both values.
	/// </summary>
	public abstract class Renderer : IDisposable {
		/// <summary>
		/// Core rendering state.
		/// </summary>
		protected readonly RenderingCore core;

		/// <summary>
		/// Cache entry that holds shared state for this instance.
		/// The renderer object will hold a reference to the cache entry to keep the entry alive and in the cache.
		/// </summary>
		public readonly SymbolCacheInstance CacheInstance;

		/// <summary>
		/// Flags that control appearance, such as anti-aliasing.
		/// </summary>
		public readonly RendererFlags Flags;

		/// <summary>
		/// The smoothing mode.
		/// </summary>
		public abstract SmoothingMode SmoothingMode { get; set; }

		/// <summary>
		/// The clip region, in map coordinates.
		/// </summary>
		public abstract Region Clip { get; set; }

		/// <summary>
		/// Intersect the clip region in map coordinates.
		/// </summary>
		public abstract void IntersectClip(RectangleF rect);

		/// <summary>
		/// Intersect the clip region in map coordinates.
		/// </summary>
		public abstract void IntersectClip(Region region);

		/// <summary>
		/// Exclude from the clip region in map coordinates.
		/// </summary>
		public abstract void ExcludeClip(Rectangle region);

		/// <summary>
		/// Exclude from the clip region in map coordinates.
		/// </summary>
		public abstract void ExcludeClip(Region region);

		/// <summary>
		/// The transformation matrix.
		/// </summary>
		public abstract Matrix Transform { get; set; }

		/// <summary>
		/// Translates the Matrix of this Transform by the specified offset in the specified order.
		/// </summary>
		public abstract void TranslateTransform(float x, float y);

		/// <summary>
		/// Gets a GDI interpolation mode for the provided interpolation mode.
		/// </summary>
		public static InterpolationMode GetGDIInterpolationMode(ImageInterpolationMode interpolationMode) {
			// Any mode without its own case falls back to NearestNeighbor.
			switch (interpolationMode) {
				case ImageInterpolationMode.Bilinear:
					return InterpolationMode.Bilinear;
				case ImageInterpolationMode.NearestNeighbor:
					return InterpolationMode.NearestNeighbor;
				case ImageInterpolationMode.Bicubic:
					return InterpolationMode.Bicubic;
				default:
					return InterpolationMode.NearestNeighbor;
			}
		}

		/// <summary>
		/// Returns a GDI+ graphics object to draw onto the rendering target.
		/// This may involve switching to software rendering.
		/// </summary>
		public abstract Graphics UseGDI();

		/// <summary>
		/// Clears the entire render target.
		/// </summary>
		public abstract void Clear(Color color);

		/// <summary>
		/// Core data associated with rendering.
		/// This is immutable and should not be cached by the user.
		/// </summary>
		public RenderingCore Core {
			get {
				return core;
			}
		}

		/// <summary>
		/// The dpi passed here is already scaled. Callers pass dpiFactor * mapInfo.DPI, not the raw
		/// view DPI.
		/// </summary>
		public SymbolSettings GetSymbolSettings(float dpi) {
			return new SymbolSettings(CacheInstance, dpi, this.Flags);
		}

		protected Renderer(RenderingCore core, SymbolCacheInstance cacheInstance, RendererFlag flags) {
			this.core = core;
			this.CacheInstance = cacheInstance;
			this.Flags = new RendererFlags(flags);
		}

		/// <summary>
		/// Standard dispose pattern. The base Dispose(bool) holds nothing, so cleanup lives
		/// entirely in subclass overrides.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
		}

		/// <summary>
		/// This uses the same scaled DPI and labeling font as DrawLabel, so measurements match
		/// drawn labels only when the same dpiFactor is passed to both.
		/// </summary>
		public virtual SizeF MeasureString(string text, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor = 1.0f) {
			var gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			return GdiStringMeasurer.MeasureString(text, gdiSymbology.Labeling.Font);
		}

		public virtual void DrawGeometry(DGeometry geometry, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			GeometryDrawing.Draw(geometry, g, mapInfo, gdiSymbology);
		}

		public virtual void DrawPointSymbol(DVector2 pos, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			GeometryDrawing.DrawPoint(pos, g, mapInfo, gdiSymbology);
		}

		public virtual void DrawPointSymbol(DVector2 pos, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor, float rotation) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			GeometryDrawing.DrawPoint(pos, g, mapInfo, gdiSymbology, rotation);
		}

		public virtual void DrawCross(DPoint point, DrawMapInfo mapInfo, Symbology symbology, float size, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(point.X);
			int centerY = mapInfo.MapToPixelY(point.Y);
			// Size is in 96-DPI units and len is the half-length, truncated toward zero. For
			// example, size 10 at 192 DPI with dpiFactor 1 gives len 10 and a 20-pixel arm.
			int len = (int)(size * dpiFactor * mapInfo.DPI / 96.0f / 2.0f);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX - len, centerY, centerX + len, centerY);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX, centerY - len, centerX, centerY + len);
		}

		public virtual void DrawVerticalTick(QUARONEX.LibGo.Vector.DPoint point, DrawMapInfo mapInfo, Symbology symbology, float size, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(point.X);
			int centerY = mapInfo.MapToPixelY(point.Y);
			// A size of zero or less draws a line across the full view height instead of a short
			// tick.
			if (size > 0) {
				int len = (int)(size * dpiFactor * mapInfo.DPI / 96.0f / 2.0f);
				gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX, centerY - len, centerX, centerY + len);
			} else {
				gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX, 0, centerX, mapInfo.Height);
			}
		}

		public virtual void DrawHorizontalTick(QUARONEX.LibGo.Vector.DPoint point, DrawMapInfo mapInfo, Symbology symbology, float size, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(point.X);
			int centerY = mapInfo.MapToPixelY(point.Y);
			// A size of zero or less draws a line across the full view width instead of a short
			// tick.
			if (size > 0) {
				int len = (int)(size * dpiFactor * mapInfo.DPI / 96.0f / 2.0f);
				gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX - len, centerY, centerX + len, centerY);
			} else {
				gdiSymbology.LinePen.DrawLine(g, mapInfo, 0, centerY,  mapInfo.Width, centerY);
			}
		}

		public virtual void DrawX(QUARONEX.LibGo.Vector.DPoint point, DrawMapInfo mapInfo, Symbology symbology, float size, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(point.X);
			int centerY = mapInfo.MapToPixelY(point.Y);
			int len = (int)(size * dpiFactor * mapInfo.DPI / 96.0f / 2.0f);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX - len, centerY - len, centerX + len, centerY + len);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX + len, centerY - len, centerX - len, centerY + len);
		}

		public virtual void DrawQuad(DPoint point, DrawMapInfo mapInfo, Symbology symbology, float sizeF, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(point.X);
			int centerY = mapInfo.MapToPixelY(point.Y);
			// Dividing by 2 and multiplying by 2 rounds the pixel size down to an even number, so
			// half is exact. For example, sizeF 7 at 96 DPI gives size 6 and half 3.
			int size = ((int)(sizeF * dpiFactor * mapInfo.DPI / 96.0f)) / 2 * 2;
			int half = size / 2;
			if(gdiSymbology.IsFilled) {
				// The brush origin is set at the marker center so that patterned or gradient fills
				// are anchored to the symbol rather than the view.
				gdiSymbology.FillBrush.SetRenderingOrigin(g, centerX, centerY);
				// The half-pixel offset and the extra pixel make the fill span size+1 pixels
				// centered on the point. With size 6 that is 7 pixels, from -3.5 to +3.5.
				gdiSymbology.FillBrush.FillRectangle(g, centerX - half - 0.5f, centerY - half - 0.5f, size + 1, size + 1);
			} else {
				gdiSymbology.LinePen.DrawRectangle(g, mapInfo, centerX - half, centerY - half, size, size);
			}
        }

		/// <summary>
		/// Draws an ellipse around a center point in map coordinates, using the specified symbology.
		/// The ellipse is drawn only if both pixel radii are positive; a cross may be drawn at the center.
		/// </summary>
		public virtual void DrawEllipse(DPoint center, double radiusX, double radiusY, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor = 1.0f, bool drawCenterCross = true) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			int centerX = mapInfo.MapToPixelX(center.X);
			int centerY = mapInfo.MapToPixelY(center.Y);
			// Map-unit radii are converted to pixel radii by dividing by cell size and rounding.
			// For example, radiusX 50 with CellSize.X 2.5 gives 20, so the ellipse is 40 pixels
			// wide.
			int width = Round.Int(radiusX / mapInfo.CellSize.X);
			int height = Round.Int(radiusY / mapInfo.CellSize.Y);
			// Draw ellipse
			if (width > 0 && height > 0) {
				if(gdiSymbology.IsFilled) {
					// The fill is drawn before the outline so that the outline stays on top.
					gdiSymbology.FillBrush.SetRenderingOrigin(g, centerX, centerY);
					gdiSymbology.FillBrush.FillEllipse(g, (centerX - width), (centerY - height), (width * 2), (height * 2));
				}
				gdiSymbology.LinePen.DrawEllipse(g, mapInfo, centerX - width, centerY - height, width * 2, height * 2);
			}
			// Draw cross
			if (drawCenterCross) {
				// The cross is a fixed 4 units at 96 DPI and ignores dpiFactor. At 144 DPI this
				// gives len 6.
				int len = (int)(4.0f * mapInfo.DPI / 96.0f);
				gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX - len, centerY - len, centerX + len, centerY + len);
				gdiSymbology.LinePen.DrawLine(g, mapInfo, centerX + len, centerY - len, centerX - len, centerY + len);
			}
		}

		/// <summary>
		/// The label position is handed to the labeling unchanged, with no MapToPixel conversion as
		/// the marker methods use.
		/// </summary>
		public void DrawLabel(string str, float x, float y, DrawMapInfo mapInfo, Symbology symbology, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			gdiSymbology.Labeling.DrawLabel(g, x, y, str);
		}
		public void DrawLabel(string str, float x, float y, DrawMapInfo mapInfo, Symbology symbology, System.Drawing.ContentAlignment alignment, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			gdiSymbology.Labeling.DrawLabel(g, x, y, str, alignment);
		}
		public void DrawLabel(string str, float x, float y, DrawMapInfo mapInfo, Symbology symbology, float rotation, System.Drawing.ContentAlignment alignment, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			gdiSymbology.Labeling.DrawLabel(g, x, y, str, alignment, rotation, false);
		}

		/// <summary>
		/// Draws a scale bar for mapWidth metres into targetExtent (see DrawMapHelpers.DrawScalebar);
		/// a null stepSize lets the step be chosen from the width.
		/// </summary>
		public void DrawScalebar(DrawMapInfo mapInfo, double mapWidth, int? stepSize, Extent targetExtent, Symbology symbology, bool lineStyle, Color backColor) {
			DrawMapHelpers.DrawScalebar(this, mapInfo, mapWidth, stepSize, targetExtent, symbology, lineStyle, backColor);
		}

		/// <summary>
		/// Draws the coordinate grid over extent: whole lines, crosses at the crossings (Ticks) or
		/// ticks where the lines meet the edges (OnEdge). In a grid spatial reference other than the
		/// map's each line follows the projection. With drawLabels and a labelled symbology the
		/// coordinates are written at the edges the settings choose.
		/// </summary>
		public void DrawGrid(DrawMapInfo mapInfo, Extent extent, QUARONEX.LibViewer.Settings.CoordinateGridSettings gridSettings, bool drawLabels) {
			ISpatRef? gridSpatRef = gridSettings.UseMapSpatialReference ? mapInfo.SpatRef : gridSettings.SpatRef;
			ICoordTransform? toGrid = null, toMap = null;
			if (gridSpatRef != null && mapInfo.SpatRef != null && !SpatRefHelpers.IsEqualOrCannotTransform(mapInfo.SpatRef, gridSpatRef)) {
				toGrid = SpatRefHelpers.GetReprojectionTransform(mapInfo.SpatRef, gridSpatRef);
				toMap = SpatRefHelpers.GetReprojectionTransform(gridSpatRef, mapInfo.SpatRef);
			}
			try {
				Extent gridExtent = toGrid != null ? GeometryHelpers.ProjectAtLeastPartOfExtent(extent, toGrid, 10) : extent;
				if (gridExtent.isEmpty || gridExtent.Width <= 0 || gridExtent.Height <= 0)
					return;
				double stepX = gridSettings.AutomaticStepSize ? QUARONEX.LibViewer.Settings.CoordinateGridSettings.GetGridStepSize(gridExtent) : gridSettings.StepSizeX;
				double stepY = gridSettings.AutomaticStepSize ? stepX : gridSettings.StepSizeY;
				// Too dense a grid would only cover the map.
				if (gridExtent.Width / stepX > 500 || gridExtent.Height / stepY > 500)
					return;
				Symbology symbology = gridSettings.Symbology;
				bool labels = drawLabels && symbology.ShowLabel;
				bool geographic = gridSpatRef != null && gridSpatRef.IsGeographic();
				var xValues = new List<double>();
				for (double x = Math.Ceiling(gridExtent.Min.X / stepX) * stepX; x <= gridExtent.Max.X; x += stepX)
					xValues.Add(x);
				var yValues = new List<double>();
				for (double y = Math.Ceiling(gridExtent.Min.Y / stepY) * stepY; y <= gridExtent.Max.Y; y += stepY)
					yValues.Add(y);

				if (gridSettings.GridMode == QUARONEX.LibViewer.Settings.GridMode.Ticks) {
					foreach (double x in xValues) {
						foreach (double y in yValues) {
							var p = new DVector2(x, y);
							if ((toMap == null || toMap.TryTransform(p, out p)) && extent.isPointInside(p))
								DrawCross(new DPoint(p, mapInfo.SpatRef), mapInfo, symbology, gridSettings.TickSize);
						}
					}
				}
				// Vertical lines run bottom to top, horizontal ones left to right.
				for (int axis = 0; axis < 2; axis++) {
					foreach (double value in axis == 0 ? xValues : yValues) {
						var points = new List<DVector2>(21);
						for (int i = 0; i <= 20; i++) {
							var p = axis == 0
								? new DVector2(value, gridExtent.Min.Y + gridExtent.Height * i / 20)
								: new DVector2(gridExtent.Min.X + gridExtent.Width * i / 20, value);
							if (toMap == null || toMap.TryTransform(p, out p))
								points.Add(p);
						}
						if (points.Count < 2)
							continue;
						if (gridSettings.GridMode == QUARONEX.LibViewer.Settings.GridMode.Lines)
							DrawGeometry(new DLine(ImmutableArray.CreateRange(points), mapInfo.SpatRef), mapInfo, symbology);
						DVector2? start = findEdgeCrossing(points, extent, axis == 0, true);
						DVector2? end = findEdgeCrossing(points, extent, axis == 0, false);
						foreach (DVector2? edge in new[] { start, end }) {
							if (edge == null)
								continue;
							if (gridSettings.GridMode == QUARONEX.LibViewer.Settings.GridMode.OnEdge) {
								if (axis == 0)
									DrawVerticalTick(new DPoint(edge.Value, mapInfo.SpatRef), mapInfo, symbology, gridSettings.TickSize);
								else
									DrawHorizontalTick(new DPoint(edge.Value, mapInfo.SpatRef), mapInfo, symbology, gridSettings.TickSize);
							}
							if (!labels)
								continue;
							bool atStart = edge == start;
							if (axis == 0 && (gridSettings.LabelsOnXAxis == QUARONEX.LibViewer.Settings.LabelsOnXAxisMode.Both || (gridSettings.LabelsOnXAxis == QUARONEX.LibViewer.Settings.LabelsOnXAxisMode.Bottom) == atStart)) {
								DrawLabel(formatGridValue(value, geographic, true, gridSettings.CoordinateDisplayFormat), mapInfo.MapToPixelX(edge.Value.X), mapInfo.MapToPixelY(edge.Value.Y), mapInfo, symbology,
									gridSettings.VerticalLabeling ? -90f : 0f, atStart ? ContentAlignment.BottomCenter : ContentAlignment.TopCenter);
							} else if (axis == 1 && (gridSettings.LabelsOnYAxis == QUARONEX.LibViewer.Settings.LabelsOnYAxisMode.Both || (gridSettings.LabelsOnYAxis == QUARONEX.LibViewer.Settings.LabelsOnYAxisMode.Left) == atStart)) {
								DrawLabel(formatGridValue(value, geographic, false, gridSettings.CoordinateDisplayFormat), mapInfo.MapToPixelX(edge.Value.X), mapInfo.MapToPixelY(edge.Value.Y), mapInfo, symbology,
									0f, atStart ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleRight);
							}
						}
					}
				}
			} finally {
				toGrid?.Dispose();
				toMap?.Dispose();
			}
		}

		/// <summary>
		/// Where the line first (fromStart) or last crosses the bottom/top edges (vertical lines) or
		/// the left/right edges (horizontal lines) of extent; null when it does not.
		/// </summary>
		private static DVector2? findEdgeCrossing(List<DVector2> points, Extent extent, bool vertical, bool fromStart) {
			for (int n = 0; n < points.Count - 1; n++) {
				int i = fromStart ? n : points.Count - 2 - n;
				DVector2 a = points[i], b = points[i + 1];
				foreach (double edge in vertical ? new[] { extent.Min.Y, extent.Max.Y } : new[] { extent.Min.X, extent.Max.X }) {
					double av = vertical ? a.Y : a.X, bv = vertical ? b.Y : b.X;
					if (av == bv || (av - edge) * (bv - edge) > 0)
						continue;
					DVector2 p = a + (b - a) * ((edge - av) / (bv - av));
					double across = vertical ? p.X : p.Y;
					if (across >= (vertical ? extent.Min.X : extent.Min.Y) && across <= (vertical ? extent.Max.X : extent.Max.Y))
						return p;
				}
			}
			return null;
		}

		private static string formatGridValue(double value, bool geographic, bool isX, QUARONEX.LibViewer.Settings.GeographicCoordinateDisplayFormat format) {
			if (!geographic)
				return value.ToString("0.###");
			string hem = isX ? (value < 0 ? ResLibViewerStrings.AbbrWest : ResLibViewerStrings.AbbrEast) : (value < 0 ? ResLibViewerStrings.AbbrSouth : ResLibViewerStrings.AbbrNorth);
			switch (format) {
				case QUARONEX.LibViewer.Settings.GeographicCoordinateDisplayFormat.DegreeMinute:
					return MiscViewerHelpers.GetDm(value, 0, hem);
				case QUARONEX.LibViewer.Settings.GeographicCoordinateDisplayFormat.DegreeMinuteSecond:
					return MiscViewerHelpers.GetDms(value, 0, hem);
				default:
					return Math.Abs(value).ToString("0.######") + "°" + hem;
			}
		}

		/// <summary>
		/// The rectangle is passed unconverted, and stringFormat governs alignment and wrapping
		/// inside it.
		/// </summary>
		public void DrawTextBlock(string str, System.Drawing.Rectangle rectangle, DrawMapInfo mapInfo, Symbology symbology, System.Drawing.StringFormat stringFormat, float dpiFactor = 1.0f) {
			var g = UseGDI();
			GdiSymbology gdiSymbology = symbology.GetGdiSymbology(GetSymbolSettings(dpiFactor * mapInfo.DPI));
			gdiSymbology.Labeling.DrawTextBlock(g, rectangle, stringFormat, str);
		}
	}
}
