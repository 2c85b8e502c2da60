/*
 * Renders a map described by DrawMapSettings and DrawMapInfo into raster files, in-memory rasters,
 * EMF metafiles, GDI graphics or 32-bit bitmaps. Raster output splits the map into parts, draws
 * each part with DrawMapToBitmap and copies its pixel bytes into the raster bands. Labels are
 * placed once for the whole map before any part is drawn, so every part draws from one layout.
 * DrawMapToRenderer is the shared drawing path that every output ends in. Shading and viewsheds
 * are drawn part by part as bitmaps pasted at each part's pixel offset.
 * MapViewerManager.CurrentlyDrawingMap is a shared flag that makes a raster draw refuse to start
 * while another is running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using ProcessInfo = QUARONEX.LibGo.Helpers.ProcessInfo;

namespace QUARONEX.LibViewer.Rendering;

public static class DrawMapHelpers
{
	/// <summary>
	/// Writes the map to filePath, choosing the route by extension: EMF is recorded directly, JPG
	/// and PNG go through a temporary TIFF, and other formats are drawn into the created raster,
	/// optionally with redrawn overviews.
	/// </summary>
	public static void DrawMapToFile(ProcessInfo processInfo, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, string filePath, RasterCreationOptions creationOptions, bool hasProperMapScale = true,
		RasterInformation resultRasterInfo = null, bool renderOverviewsIfPossible = false, bool withAlpha = false)
	{
		// The metafile is written to filePath while it is recorded, so the returned object is only
		// disposed; no raster, overview or world-file steps apply to EMF.
		if (Path.GetExtension(filePath).ToLower() == ".emf")
		{
			var emf = (Image)DrawMapToEmf(processInfo, mapSettings, drawMapInfo, filePath);
			emf.Dispose();
			return;
		}

		// Without explicit raster info, georeferencing comes from drawMapInfo when the scale is
		// proper; otherwise a bare RasterInformation with only size and bands is used.
		if (resultRasterInfo == null)
			if (hasProperMapScale)
				resultRasterInfo = drawMapInfo;
			else
				resultRasterInfo = new RasterInformation(drawMapInfo.Width, drawMapInfo.Height, RasterPixelType.PT_UCHAR, null, drawMapInfo.BandCount);

		FileHelpers.DeleteRasterFiles(filePath);
		string originalFilePath = filePath;

		// For example "map.png" is first drawn into "map.png.temp.tif" and copied to "map.png"
		// after drawing.
		if (Path.GetExtension(filePath).ToLower() == ".jpg" || Path.GetExtension(filePath).ToLower() == ".png")
			originalFilePath = filePath + ".temp.tif";

		// Pixel size always comes from drawMapInfo, while origin, cell size, skew, RPC and spatial
		// reference come from resultRasterInfo; the band count is 4 with alpha and 3 otherwise.
		var newRasterInfo = new RasterInformation(drawMapInfo.Width, drawMapInfo.Height, RasterPixelType.PT_UCHAR, null, withAlpha ? 4 : 3, resultRasterInfo.Origin, resultRasterInfo.CellSize, resultRasterInfo.Skew, resultRasterInfo.RpcParameters,
			resultRasterInfo.SpatRef);
		var raster = RasterCreator.CreateRaster(originalFilePath, newRasterInfo, creationOptions);
		// EXIF tags go onto the temporary raster, with the DPI written in parentheses for both
		// resolutions.
		if (Path.GetExtension(filePath).ToLower() == ".jpg")
		{
			raster.SetMetaDataItem("EXIF_XResolution", "", $"({drawMapInfo.DPI})");
			raster.SetMetaDataItem("EXIF_YResolution", "", $"({drawMapInfo.DPI})");
			raster.SetMetaDataItem("EXIF_ResolutionUnit", "", "2");
			raster.SetMetaDataItem("EXIF_YCbCrPositioning", "", "1");
			raster.SetMetaDataItem("EXIF_ExifVersion", "", "0220");
			raster.SetMetaDataItem("EXIF_ComponentsConfiguration", "", "0x01 0x02 0x03 0x00");
			raster.SetMetaDataItem("EXIF_FlashpixVersion", "", "0100");
			raster.SetMetaDataItem("EXIF_ColorSpace", "", "1");
			raster.SetMetaDataItem("EXIF_PixelXDimension", "", raster.Width.ToString());
			raster.SetMetaDataItem("EXIF_PixelYDimension", "", raster.Height.ToString());
		}

		try
		{
			DrawMapToRaster(processInfo, mapSettings, drawMapInfo, raster);
			if (filePath != originalFilePath)
			{
				// The copy must finish before the temporary raster is disposed and its files
				// deleted.
				raster.CreateDirectCopy(processInfo, filePath, creationOptions);
				raster.Dispose();
				FileHelpers.DeleteRasterFiles(originalFilePath);
			}
			else
			{
				// Overviews are only drawn when the raster was written directly, not for the JPG
				// or PNG route.
				if (renderOverviewsIfPossible)
				{
					int overviewsCount = raster.RasterReaderWriter.GetMaxPyramidLevel();
					if (overviewsCount > 0)
					{
						// For all formats except these three, the raster is closed and reopened
						// from the file before its pyramid is built.
						if (!originalFilePath.EndsWith(".mbtiles", StringComparison.InvariantCultureIgnoreCase) &&
							!originalFilePath.EndsWith(".rale", StringComparison.InvariantCultureIgnoreCase) &&
							!originalFilePath.EndsWith(".rstr", StringComparison.InvariantCultureIgnoreCase))
						{
							raster.Dispose();
							raster = RasterCreator.OpenRasterFromFile(originalFilePath, true);
						}

						// The pyramid is first built with nearest resampling and made editable;
						// each level is then redrawn from the map at its own resolution instead of
						// keeping the resampled pixels.
						raster.RasterReaderWriter.CreatePyramid(ProcessInfo.NoDialog, new PyramidOptions(PyramidResampleType.NEAREST));
						raster.RasterReaderWriter.MakePyramidEditable(true);
						for (int level = 1; level <= overviewsCount; level++)
						{
							var overview = raster.RasterReaderWriter.GetRasterReaderForLevel(level, ResamplingTypes.NearestNeighbor).GetRaster(true);
							// Only overviews that opened in edit mode are redrawn; the others keep
							// the resampled content.
							if (overview.EditMode)
							{
								// The overview's own extent and size with the original DPI give a
								// map view matching that level.
								var overviewMapInfo = new DrawMapInfo(overview, overview.Extent, drawMapInfo.DPI);
								DrawMapToRaster(processInfo, mapSettings, overviewMapInfo, overview);
							}

							overview.Dispose();
						}
					}
				}

				raster.Dispose();
			}

			// Without a proper map scale the world file is removed, e.g. "out.tif" leads to
			// deleting "out.wld".
			if (!hasProperMapScale && File.Exists(filePath.Replace(Path.GetExtension(filePath), ".wld")))
				File.Delete(filePath.Replace(Path.GetExtension(filePath), ".wld"));
		}
		catch
		{
			// On any failure the raster is discarded and the temporary and target files are
			// deleted, ignoring cleanup errors, before the original exception is rethrown.
			raster?.Discard();
			if (filePath != originalFilePath)
				try
				{
					FileHelpers.DeleteRasterFiles(originalFilePath);
				}
				catch
				{
				}

			try
			{
				FileHelpers.DeleteRasterFiles(originalFilePath);
			}
			catch
			{
			}

			throw;
		}
	}

	/// <summary>
	/// Checks that the target has 3 or 4 byte bands of the map's pixel size and that no other
	/// raster draw is running, then draws into it.
	/// </summary>
	public static void DrawMapToRaster(ProcessInfo processInfo, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, DataRaster dataRaster)
	{
		if (dataRaster.BandCount != 3 && dataRaster.BandCount != 4)
			throw new Exception("Target raster must have 3 bands.");
		if (dataRaster.PixelType != RasterPixelType.PT_UCHAR)
			throw new Exception("Target raster must have pixeltype UCHAR.");
		if (drawMapInfo.Width != dataRaster.Width || drawMapInfo.Height != dataRaster.Height)
			throw new Exception("Target raster must have same dimensions as the draw map info.");
		if (MapViewerManager.CurrentlyDrawingMap)
			throw new Exception("Concurrent MapDrawing!!");

		// Generics.Call runs drawMapToRaster with the type argument chosen from
		// dataRaster.GetBandDataType(), so the cast in that method matches the raster's band
		// storage.
		Generics.Call(drawMapToRaster<DummyBandData<byte>>, processInfo, mapSettings, drawMapInfo, dataRaster, dataRaster.GetBandDataType());
	}

	private static unsafe void drawMapToRaster<TBandData>(ProcessInfo processInfo, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, DataRaster dataRaster)
		where TBandData : struct, IBandData<byte>
	{
		var raster = (DataRaster<byte, TBandData>)dataRaster;
		// Set before the try so the finally below always clears it, including after a failure or
		// cancellation.
		MapViewerManager.CurrentlyDrawingMap = true;
		try
		{
			using var pb = processInfo.Pbc?.Create(ResLibViewerStrings.Drawing_Map___, ProgressStyle.Fraction);
			var indexExtent = new IndexExtent(0, 0, drawMapInfo.Width - 1, drawMapInfo.Height - 1);
			// The full map is cut into parts bounded by 1024 pixels, so only one part's bitmap is
			// held in memory at a time.
			IndexExtentParts mapParts = IndexExtentParts.GetParts(ref indexExtent, 1024);
			double progress = 0;
			// Each part advances the progress bar by the same share, e.g. 8 parts give 0.125 each.
			if (pb != null)
				progress = 1d / mapParts.GetPartCount();
			RendererFlag rendererFlag = RendererFlag.DoNotCache;
			// Labels are placed against the full drawMapInfo and this one manager is reused for
			// every part, so labels crossing part borders are positioned the same in both parts.
			var labelManager = new LabelManager(mapSettings.CacheInstance, drawMapInfo, new RendererFlags(rendererFlag), mapSettings.LabelManagerMode, mapSettings.LabelShiftStepSize, mapSettings.PossibleLabelShifts);
			mapSettings.MapLayer.PlaceLabels(mapSettings.NodeStates, labelManager);
			int bandCount = dataRaster.BandCount;
			foreach (IndexExtent part in mapParts.EnumerateParts())
			{
				IndexExtent mapPart = part;
				var partMapInfo = drawMapInfo.GetPartDrawMapInfo(mapPart);
				// With 4 bands the part bitmap keeps a transparent background so the alpha band
				// receives real coverage values.
				using (var renderTarget = DrawMapToBitmap(mapSettings, partMapInfo, rendererFlag, labelManager, bandCount == 4))
				using (var bitmapData = renderTarget.Bitmap.GetData(ImageLockMode.ReadOnly))
				{
					byte* p = bitmapData.DataPointer;
					// Only raster blocks overlapping the part are visited, each clipped to its
					// overlap in PixExtent.
					foreach ((Index2 RasterBlockIndex, IndexExtent PixExtent) in raster.GetRelevantBlocks(ref mapPart).EnumerateParts())
					{
						using RasterBlockPixels<byte> blockPixels = raster.GetBlockPixels(RasterBlockIndex);
						BlockPixels<byte> rBlock = blockPixels[0], gBlock = blockPixels[1], bBlock = blockPixels[2], aBlock = bandCount == 4 ? blockPixels[3] : null;
						for (int y = PixExtent.Start.Y; y <= PixExtent.End.Y; y++)
							for (int x = PixExtent.Start.X; x <= PixExtent.End.X; x++)
							{
								// Part-local byte offset; for a part starting at (1024, 0), pixel
								// (1030, 5) is at 5 * Stride + 6 * 4. Each pixel's bytes are B, G,
								// R, A in memory, and the premultiplied colour values are copied
								// unchanged.
								int offset = (y - mapPart.Start.Y) * bitmapData.Stride + (x - mapPart.Start.X) * 4;
								if (bandCount == 4)
									aBlock[x, y] = p[offset + 3];
								rBlock[x, y] = p[offset + 2];
								gBlock[x, y] = p[offset + 1];
								bBlock[x, y] = p[offset + 0];
							}
					}
				}

				if (pb != null)
					pb.IncrementProgress(progress);
				// Cancellation is checked once per part, after its pixels are stored and progress
				// is reported.
				processInfo.ThrowIfCancellationRequested();
			}
		}
		finally
		{
			MapViewerManager.CurrentlyDrawingMap = false;
		}
	}

	/// <summary>
	/// Records the map as an EMF+ (with EMF fallback) file of the image's pixel size, in vector
	/// form where the renderer can; the caller owns the returned metafile.
	/// </summary>
	public static Metafile DrawMapToEmf(ProcessInfo processInfo, DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, string filePath)
	{
		Metafile emf;
		// The Metafile constructor needs a reference device context; a 1x1 bitmap supplies one,
		// and the handle is released right after construction.
		using (var reference = new Bitmap(1, 1))
		using (var referenceGraphics = Graphics.FromImage(reference))
		{
			IntPtr hdc = referenceGraphics.GetHdc();
			try
			{
				// The frame is measured in pixels and matches drawMapInfo's size, so map pixel
				// coordinates map directly onto the metafile.
				emf = new Metafile(filePath, hdc, new RectangleF(0, 0, drawMapInfo.Width, drawMapInfo.Height), MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
			}
			finally
			{
				referenceGraphics.ReleaseHdc(hdc);
			}
		}
		try
		{
			// Disposing the Graphics ends the recording before the metafile is returned; vector
			// output is preferred and the background is filled.
			using (var graphics = Graphics.FromImage(emf))
				DrawMapToGraphics(mapSettings, drawMapInfo, graphics, RendererFlag.DoNotCache | RendererFlag.PreferVectorGraphics, true);
			processInfo.ThrowIfCancellationRequested();
		}
		catch
		{
			// On failure or cancellation the partly recorded metafile is disposed before the
			// exception is rethrown.
			emf.Dispose();
			throw;
		}
		return emf;
	}

	/// <summary>
	/// Places the labels and draws the map onto graphics (an EMF or a printer page) in the
	/// pixels of drawMapInfo, on the background colour when withBackground is set.
	/// </summary>
	internal static void DrawMapToGraphics(DrawMapSettings mapSettings, DrawMapInfo drawMapInfo, Graphics graphics, RendererFlag rendererFlag, bool withBackground)
	{
		// Labels are placed with the same flags as the renderer uses, before anything is drawn.
		var labelManager = new LabelManager(mapSettings.CacheInstance, drawMapInfo, new RendererFlags(rendererFlag), mapSettings.LabelManagerMode, mapSettings.LabelShiftStepSize, mapSettings.PossibleLabelShifts);
		mapSettings.MapLayer.PlaceLabels(mapSettings.NodeStates, labelManager);
		using var renderer = mapSettings.RenderingCore.StartRendering(mapSettings.CacheInstance, graphics, false, rendererFlag);
		// The background is filled through the Graphics itself, after the renderer has started and
		// before the map layers.
		if (withBackground)
			using (var brush = new SolidBrush(mapSettings.BackGroundColor))
				graphics.FillRectangle(brush, 0, 0, drawMapInfo.Width, drawMapInfo.Height);
		DrawMapToRenderer(mapSettings, drawMapInfo, renderer, labelManager);
	}

	/// <summary>
	/// Convenience overload that builds the renderer flags from the two booleans, places labels for
	/// mapInfo and draws on an opaque background.
	/// </summary>
	public static RenderingTarget DrawMapToBitmap(DrawMapSettings mapSettings, DrawMapInfo mapInfo, bool doNotCache, bool antiAlias)
	{
		RendererFlag rendererFlag = RendererFlag.None;
		if (doNotCache)
			rendererFlag |= RendererFlag.DoNotCache;
		if (!antiAlias)
			rendererFlag |= RendererFlag.DoNotAntialias;
		var labelManager = new LabelManager(mapSettings.CacheInstance, mapInfo, new RendererFlags(rendererFlag), mapSettings.LabelManagerMode, mapSettings.LabelShiftStepSize, mapSettings.PossibleLabelShifts);
		mapSettings.MapLayer.PlaceLabels(mapSettings.NodeStates, labelManager);
		return DrawMapToBitmap(mapSettings, mapInfo, rendererFlag, labelManager, false);
	}

	/// <summary>
	/// Draws the map with the labels already placed in labelManager into a new 32-bit target the
	/// caller owns: the background colour (left transparent with transparentBackground), inside the
	/// clip shape when there is one, with hill shading over the whole map when the settings ask.
	/// </summary>
	public static RenderingTarget DrawMapToBitmap(DrawMapSettings mapSettings, DrawMapInfo mapInfo, RendererFlag rendererFlag, LabelManager labelManager, bool transparentBackground)
	{
		// The target uses 32-bit premultiplied ARGB, the layout that drawMapToRaster reads by byte
		// offset.
		var target = mapSettings.RenderingCore.CreateRenderingTarget(mapInfo.Width, mapInfo.Height, mapInfo.DPI, PixelFormat.Format32bppPArgb, transparentBackground);
		try
		{
			using var renderer = target.StartRendering(mapSettings.CacheInstance, transparentBackground ? rendererFlag | RendererFlag.BackgroundTransparent : rendererFlag);
			renderer.Clear(transparentBackground ? Color.Transparent : mapSettings.BackGroundColor);
			// A clip shape without polygons is treated as no clip.
			if (mapSettings.ClipShape != null && mapSettings.ClipShape.Polygons.Length > 0)
			{
				using Region clip = GeometryDrawing.getRegion(mapSettings.ClipShape, mapInfo);
				renderer.IntersectClip(clip);
			}
			DrawMapToRenderer(mapSettings, mapInfo, renderer, labelManager);
			// Shading is drawn after the map content, so it lies over everything already drawn.
			if (mapSettings.Shading)
				DrawShading(ProcessInfo.NoDialog, mapSettings, mapInfo, renderer);
		}
		catch
		{
			// The target is owned by the caller only on success; on failure it is disposed here.
			target.Dispose();
			throw;
		}
		return target;
	}

	/// <summary>
	/// Draws in a fixed order, each step over the previous: background graphics, foreground
	/// graphics, labels, selections, grid, scalebar, on-screen info.
	/// </summary>
	public static void DrawMapToRenderer(DrawMapSettings mapSettings, DrawMapInfo drawInfo, Renderer renderer, LabelManager labelManager)
	{
		mapSettings.MapLayer.DrawBgGraphicsWrapped(mapSettings.NodeStates, drawInfo, renderer);
		mapSettings.MapLayer.DrawFgGraphicsWrapped(mapSettings.NodeStates, drawInfo, renderer);

		labelManager.DrawLabels(drawInfo, renderer);

		if (mapSettings.DrawSelections)
			mapSettings.MapLayer.DrawSelections(mapSettings.NodeStates, drawInfo, renderer);

		// Errors from grid drawing are swallowed so a failing grid does not stop the scalebar and
		// on-screen info.
		if (mapSettings.ShowGrid && mapSettings.GridSettings != null)
			try
			{
				renderer.DrawGrid(drawInfo, drawInfo.FullExtent, mapSettings.GridSettings, true);
			}
			catch
			{
			}

		if (mapSettings.DrawScalebar)
		{
			var scalebarExtent = GetScalebarExtent(drawInfo);
			// The scalebar extent is computed from the full map, so when drawing a part it is only
			// drawn in parts that overlap it.
			if (Extent.Intersects(in scalebarExtent, in drawInfo.Extent))
			{
				double widthInMeters = scalebarExtent.Width;
				// For a geographic reference the width in degrees is multiplied by a fixed factor
				// before it is used as a width in metres.
				if (drawInfo.SpatRef != null && drawInfo.SpatRef.IsGeographic())
					widthInMeters *= 111319.49079327358;
				if (widthInMeters > 0)
					DrawScalebar(renderer, drawInfo, widthInMeters, null, scalebarExtent, mapSettings.ScalebarSymbology, mapSettings.ScalebarLineStyle, mapSettings.ScalebarBackGroundColor);
			}
		}

		if (mapSettings.DrawOnScreenInfo)
		{
			// On-screen info is only gathered when the map layer is a MapLayer.
			if (mapSettings.MapLayer is MapLayer mapLayer)
			{
				var predicate = GetOnScreenLayerPredicate(mapLayer, mapSettings.NodeStates);
				var onScreenInfo = GetOnScreenInfo(mapLayer, drawInfo, predicate);
				if (onScreenInfo != null)
					DrawOnScreenInfo(renderer, drawInfo, onScreenInfo, mapLayer);
			}
		}
	}

	/// <summary>
	/// Draws a viewshed raster in parts bounded by 2048 pixels, each pasted at its pixel offset,
	/// checking cancellation after each part.
	/// </summary>
	public static void DrawViewShed(ProcessInfo processInfo, DataRaster<byte> viewShedRaster, DrawMapSettings mapSettings, DrawMapInfo drawInfo, Renderer renderer, ARGB invisible, ARGB visible)
	{
		var indexExtent = new IndexExtent(0, 0, drawInfo.Width - 1, drawInfo.Height - 1);
		foreach (IndexExtent mapPart in IndexExtentParts.GetParts(ref indexExtent, 2048).EnumerateParts())
		{
			var partMapInfo = drawInfo.GetPartDrawMapInfo(mapPart);
			drawViewShed(viewShedRaster, mapSettings, partMapInfo, renderer, mapPart.Start.X, mapPart.Start.Y, invisible, visible);
			processInfo.ThrowIfCancellationRequested();
		}
	}

	internal static DataRaster<byte> createViewShed(ProcessInfo processInfo, List<ViewShedPoint> viewShedPoints, SharedUsageOffer<ManagedRasterLevels> demOffer, DrawMapSettings mapSettings, DrawMapInfo drawInfo)
	{
		// One-bit, single-band in-memory raster laid out like drawInfo; every viewshed point
		// writes into this same raster.
		var viewShedRaster = (DataRaster<byte>)RasterCreator.CreateRaster(null, new RasterInformation(drawInfo, RasterPixelType.PT_U1, 0, 1), RasterCreationOptions.Optimal);
		// Without a DEM no viewshed is calculated and the raster is returned as created.
		if (demOffer != null)
			foreach (var viewShedPoint in viewShedPoints)
				ViewShed.CalculateWithBorder(processInfo, viewShedPoint, mapSettings.ViewShedTargetHeight, demOffer, viewShedRaster, mapSettings.ViewshedQuality);
		return viewShedRaster;
	}

	private static unsafe void drawViewShed(DataRaster<byte> viewShedRaster, DrawMapSettings mapSettings, DrawMapInfo drawInfo, Renderer renderer, int X, int Y, ARGB invisible, ARGB visible)
	{
		// The bitmap covers only this part; X and Y are the part's offset in the full map's pixel
		// grid.
		using var target = new GDIDrawableBitmap(new Bitmap(drawInfo.Width, drawInfo.Height, PixelFormat.Format32bppPArgb), true, false);
		using (var targetImageData = target.GetData(ImageLockMode.WriteOnly))
		{
			// The extent is in full-map pixel coordinates, so it selects the viewshed blocks under
			// this part.
			var indexExtent = new IndexExtent(X, Y, X + drawInfo.Width - 1, Y + drawInfo.Height - 1);
			var viewShedBand = viewShedRaster[0];
			BlockIndexExtentParts restrictedParts = viewShedBand.GetRelevantBlocks(ref indexExtent);
			// The second stride is in ARGB units, e.g. a 8192-byte row gives 2048 pixels per row.
			var span = new QUARONEX.LibGo.Helpers.PinnedSpan.PinnedSpan2D<ARGB>((ARGB*)targetImageData.DataPointer, new Index2(targetImageData.Width, targetImageData.Height), new LongIndex2(1, targetImageData.Stride / sizeof(ARGB)));
			restrictedParts.RunForBlocks(ProcessInfo.NoDialog,
				targetBlock =>
				{
					using BlockPixels<byte> data = viewShedBand.GetBlockPixels(targetBlock.Index);
					for (int j = targetBlock.IndexExtent.Start.Y; j <= targetBlock.IndexExtent.End.Y; j++)
						for (int i = targetBlock.IndexExtent.Start.X; i <= targetBlock.IndexExtent.End.X; i++)
							span.SetValueUnsafe(i - X, j - Y, data[i, j] == 1 ? visible : invisible);
				});
		}

		target.DrawImageUnscaled(renderer, X, Y, ImageInterpolationMode.Bilinear);
	}

	/// <summary>
	/// Each part gets its own height map filled by the layers; parts where no height was set are
	/// skipped and draw no shading.
	/// </summary>
	public static void DrawShading(ProcessInfo processInfo, DrawMapSettings mapSettings, DrawMapInfo drawInfo, Renderer renderer)
	{
		var indexExtent = new IndexExtent(0, 0, drawInfo.Width - 1, drawInfo.Height - 1);
		foreach (IndexExtent mapPart in IndexExtentParts.GetParts(ref indexExtent, 2048).EnumerateParts())
		{
			var partMapInfo = drawInfo.GetPartDrawMapInfo(mapPart);
			var heightMap = new HeightMap(partMapInfo, HeightMapStatsMode.NotNeeded);
			mapSettings.MapLayer.FillHeightBuffer(mapSettings.NodeStates, heightMap);
			if (heightMap.WasHeightSet)
				drawShading(heightMap, mapSettings, partMapInfo, renderer, mapPart.Start.X, mapPart.Start.Y);
			processInfo.ThrowIfCancellationRequested();
		}
	}

	private static void drawShading(HeightMap heightMap, DrawMapSettings mapSettings, DrawMapInfo drawInfo, Renderer renderer, int x, int y)
	{
		BaseRasterRender render = new ShadedMapRender(drawInfo, heightMap, mapSettings.LightSettings);
		// The shaded relief is rendered over the whole part's height map, using the configured
		// worker thread count, then pasted at the part offset.
		var bmp = renderer.Core.CreateRenderedBitmap(render, new IndexExtent(0, 0, heightMap.Width - 1, heightMap.Height - 1), mapSettings.WorkerThreadCount);
		render.Dispose();
		bmp.DrawImageUnscaled(renderer, x, y, ImageInterpolationMode.Bilinear);
		bmp.Dispose();
	}

	/// <summary>
	/// Returns a box centred horizontally near the bottom of the full extent; all pixel sizes scale
	/// with DPI / 96.
	/// </summary>
	public static Extent GetScalebarExtent(DrawMapInfo mapInfo)
	{
		double scalebarBoxHeightInch = 12.333 * mapInfo.DPI / 96;
		// Half-sizes in pixels: half-width is the larger of four box units or one eighth of the
		// full width in pixels, half-height a quarter box unit. At 96 DPI on a 1000-pixel map that
		// is max(49.3, 125) = 125, so the bar spans 250 pixels.
		var extentSizeInPix = new DVector2(Math.Max(scalebarBoxHeightInch * 4, mapInfo.FullExtent.Width / mapInfo.CellSize.X / 8), scalebarBoxHeightInch / 4);
		var extentSizeInMap = DVector2.Scale(in mapInfo.CellSize, in extentSizeInPix);
		var scalebarExtent = new Extent();
		scalebarExtent.Min.X = mapInfo.FullExtent.Center.X - extentSizeInMap.X;
		scalebarExtent.Max.X = mapInfo.FullExtent.Center.X + extentSizeInMap.X;
		// The box is centred 20 pixels (at 96 DPI) above the full extent's minimum Y, extending
		// one half-height each way.
		scalebarExtent.Min.Y = mapInfo.FullExtent.Min.Y + 20f * mapInfo.DPI / 96 * mapInfo.CellSize.Y - extentSizeInMap.Y;
		scalebarExtent.Max.Y = scalebarExtent.Min.Y + 2 * extentSizeInMap.Y;
		return scalebarExtent;
	}

	/// <summary>
	/// Draws a segmented scalebar for a bar that is mapWidth metres long and covers targetExtent,
	/// with tick labels above it.
	/// </summary>
	public static void DrawScalebar(Renderer renderer, DrawMapInfo mapInfo, double mapWidth, int? stepSize, Extent targetExtent, Symbology Symbology, bool lineStyle, Color backColor)
	{
		if (mapWidth == 0)
			return;

		var g = renderer.UseGDI();
		var gdiSymbology = Symbology.GetGdiSymbology(renderer.GetSymbolSettings(mapInfo.DPI));

		int unitMultiplier = 1;

		// The step is one tenth of the nearest power of ten; for mapWidth 250, exp is 2, step 10
		// and stepCnt1 25.
		int exp = (int)Math.Round(Math.Log10(mapWidth));

		// Exponents above 18 are rejected before Math.Pow is cast to long.
		if (exp > 18)
			return;

		long step = (long)Math.Pow(10, exp - 1);

		// For widths below about 3 metres exp is at most 0, Math.Pow gives a fraction, the cast
		// yields 0, and the step becomes 1.
		if (step == 0)
			step = 1;

		int stepCnt1 = (int)(mapWidth / step);

		if (stepCnt1 == 0)
			stepCnt1 = 1;

		string unit = " m";

		// Steps of 1000 metres or more are shown in km, e.g. a step of 1000 m becomes 1 with the
		// multiplier 1000.
		if (step >= 1000)
		{
			unit = " km";
			unitMultiplier = 1000;
			step /= unitMultiplier;
		}

		string scalebarLabel = stepCnt1 * step + unit;
		SizeF scalebarLabelSize = GdiStringMeasurer.MeasureString(scalebarLabel, gdiSymbology.Labeling.Font);

		// Bar width in pixels divided by mapWidth gives pixels per metre; e.g. a 250-pixel bar for
		// 250 m with a 10 m step gives 10 pixels per step.
		int stepWidthInPixels = (int)(step * unitMultiplier * targetExtent.Width / mapWidth / mapInfo.CellSize.X);

		// A given step size replaces the automatic one and its unit choice, and the segment count
		// and widths are recomputed from it.
		if (stepSize.HasValue)
		{
			step = stepSize.Value;
			unit = " m";
			unitMultiplier = 1;
			if (step >= 1000)
			{
				unit = " km";
				unitMultiplier = 1000;
				step /= unitMultiplier;
			}

			stepCnt1 = (int)(mapWidth / step / unitMultiplier);
			scalebarLabel = stepCnt1 * step + unit;
			scalebarLabelSize = GdiStringMeasurer.MeasureString(scalebarLabel, gdiSymbology.Labeling.Font);
			stepWidthInPixels = (int)(step * unitMultiplier * targetExtent.Width / mapWidth / mapInfo.CellSize.X);
		}
		else
		{
			// Doubles the step until the total label fits one segment or a single segment is left;
			// for 250 m, steps 20, 40 and 80 give 12, 6 and 3 segments, each labelled 240 m.
			while (scalebarLabelSize.Width > stepWidthInPixels && stepCnt1 > 1)
			{
				step *= 2;
				if (unitMultiplier == 1 && step >= 1000)
				{
					unit = " km";
					unitMultiplier = 1000;
					step /= unitMultiplier;
				}

				stepCnt1 = (int)(mapWidth / step / unitMultiplier);
				scalebarLabel = stepCnt1 * step + unit;
				scalebarLabelSize = GdiStringMeasurer.MeasureString(scalebarLabel, gdiSymbology.Labeling.Font);
				stepWidthInPixels = (int)(step * unitMultiplier * targetExtent.Width / mapWidth / mapInfo.CellSize.X);
			}
		}

		// Min gives the left edge and the bottom pixel row and Max the right edge and the top row,
		// because pixel Y grows downward.
		mapInfo.MapToPixel(targetExtent.Min, out int x1, out int y2);
		mapInfo.MapToPixel(targetExtent.Max, out int x2, out int y1);
		int height = y2 - y1;
		int y = y1;

		// The label row height is the font size plus a tenth, rounded up.
		int fontHeight = (int)Math.Ceiling(gdiSymbology.Labeling.Font.Size + gdiSymbology.Labeling.Font.Size / 10);

		// Background color
		if (backColor != Color.Empty && backColor != Color.Transparent)
		{
			string maxLabel = stepCnt1 * step + unit;
			SizeF maxLabelSize = GdiStringMeasurer.MeasureString(maxLabel, gdiSymbology.Labeling.Font);
			int left = x1 - (int)Math.Ceiling(maxLabelSize.Width / 2);
			int top = y1 - fontHeight - (int)Math.Ceiling(4 * mapInfo.DPI / 96);
			int width = stepCnt1 * stepWidthInPixels + 2 * (int)Math.Ceiling(maxLabelSize.Width / 2);
			int heightUnscaled = height + fontHeight + (int)Math.Ceiling(8 * mapInfo.DPI / 96);
			var brush = new SolidBrush(backColor);
			g.FillRectangle(brush, new Rectangle(left, top, width, heightUnscaled));
			brush.Dispose();
		}

		// Rectangle
		if (lineStyle)
		{
			gdiSymbology.LinePen.DrawLine(g, mapInfo, x1, y + height, x1 + stepCnt1 * stepWidthInPixels, y + height);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, x1, y, x1, y + height);
			gdiSymbology.LinePen.DrawLine(g, mapInfo, x1 + stepCnt1 * stepWidthInPixels, y, x1 + stepCnt1 * stepWidthInPixels, y + height);
		}
		else
		{
			g.FillRectangle(Brushes.White, new Rectangle(x1, y, stepCnt1 * stepWidthInPixels, height));
			gdiSymbology.LinePen.DrawRectangle(g, mapInfo, x1, y, stepCnt1 * stepWidthInPixels, height);
		}

		for (int i = 0; i <= stepCnt1; i++)
		{
			int x = x1 + i * stepWidthInPixels;
			// Line
			if (gdiSymbology.IsFilled && i < stepCnt1)
			{
				int xNext = x1 + (i + 1) * stepWidthInPixels;
				if (lineStyle)
					gdiSymbology.LinePen.DrawLine(g, mapInfo, x, y + 2, x, y + height);
				else if (i % 2 == 0)
				{
					var fillRectangle = new RectangleF(x - 0.5f, y - 0.5f, xNext - x, height + 1);
					gdiSymbology.FillBrush.FillRectangle(g, ref fillRectangle);
				}
			}

			// Label
			string label = i * step + unit;
			gdiSymbology.Labeling.DrawLabel(g, x - GdiStringMeasurer.MeasureString(label, gdiSymbology.Labeling.Font).Width / 2, y1 - fontHeight, label);
		}
	}

	/// <summary>
	/// In All and FirstAll modes every layer counts; otherwise DEM raster layers always count and
	/// other layers only when fully checked.
	/// </summary>
	public static Func<BaseLayer, bool> GetOnScreenLayerPredicate(MapLayer mapLayer, ILayerCheckStateProvider layerNodeStates)
	{
		return l => mapLayer.OnScreenInfoDisplayMode is OnScreenInfoDisplayMode.All or OnScreenInfoDisplayMode.FirstAll
					? true
					: l is RasterLayer r && r.UseAsDem
						? true
						: layerNodeStates.IsFullyChecked(l);
	}

	/// <summary>
	/// Collects info text and logos from the map layer and its sub-layers that pass the predicate;
	/// returns null when there is neither text nor a logo.
	/// </summary>
	public static OnScreenInfo GetOnScreenInfo(MapLayer mapLayer, DrawMapInfo mapInfo, Func<BaseLayer, bool> predicate)
	{
		string infoText = string.Empty;
		OrderedUniqueLinkedList<ImageResource> logos = new OrderedUniqueLinkedList<ImageResource>();
		var infoLines = new OrderedUniqueLinkedList<string>();
		foreach (var layer in mapLayer.NodeAndSubNodes.Where(predicate))
		{
			if (layer is IOnScreenInfo onScreenInfo)
				try
				{
					string text = onScreenInfo.GetOnScreenInfo(mapInfo);
					if (!string.IsNullOrWhiteSpace(text))
					{
						if (mapLayer.OnScreenInfoAddLayerName)
							text = layer.Name + ": " + text;
						infoLines.Add(text);
					}
				}
				catch (Exception e)
				{
					// A layer whose info text throws is logged and skipped, so other layers still
					// contribute.
					GlobalLog.LogWarning(e);
				}

			if (layer is IOnScreenLogo onScreenLogo)
			{
				var image = onScreenLogo.GetOnScreenLogo();
				if (image != null)
					logos.Add(image);
			}
		}

		if (infoLines.Count != 0)
		{
			var enumerable = infoLines.AsEnumerable();
			if (mapLayer.OnScreenInfoSortAlphabetically)
				enumerable = enumerable.OrderBy(s => s);
			// FirstUsed and FirstAll keep only the first line, taken after sorting when sorting is
			// on.
			if (mapLayer.OnScreenInfoDisplayMode is OnScreenInfoDisplayMode.FirstUsed or OnScreenInfoDisplayMode.FirstAll)
				enumerable = new[] { enumerable.First() };
			// Removes every shortest brace-delimited section, e.g. "Depth {m}: 5" becomes "Depth :
			// 5".
			var rgx = new Regex(@"\{.*?\}");
			infoText = string.Join(Environment.NewLine, enumerable.Select(s => rgx.Replace(s, "")));
		}

		if (logos.Count != 0)
			if (mapLayer.OnScreenInfoDisplayMode is OnScreenInfoDisplayMode.FirstUsed or OnScreenInfoDisplayMode.FirstAll)
				logos = new() { logos.First() };
		if (!string.IsNullOrWhiteSpace(infoText) || logos.Count > 0)
			return new OnScreenInfo(infoText, logos.AsEnumerable().Reverse().ToArray());

		return null;
	}

	/// <summary>
	/// Draws the info text inside the full extent shrunk by two cells on each side, then stacks
	/// logos upward from the bottom-left corner.
	/// </summary>
	public static void DrawOnScreenInfo(Renderer renderer, DrawMapInfo drawMapInfo, OnScreenInfo onScreenInfo, MapLayer mapLayer)
	{
		string text = onScreenInfo.Text;
		var images = onScreenInfo.Logos;
		if (!string.IsNullOrWhiteSpace(text))
		{
			// Two cells are taken off each side; when nothing remains the text is not drawn.
			var expandedExtent = drawMapInfo.FullExtent.GetExpanded(-2 * drawMapInfo.CellSize.X, -2 * drawMapInfo.CellSize.Y, false); //Giant hack to go around the labels.
			if (!expandedExtent.isEmpty)
			{
				var rectangle = GeometryDrawing.GetRectangle(expandedExtent, drawMapInfo);
				renderer.DrawTextBlock(text, rectangle, drawMapInfo, mapLayer.OnScreenInfoSymbology, mapLayer.OnScreenInfoStringFormat);
			}
		}

		if (images.Length != 0)
		{
			// The stack starts two cells in from the left and bottom edges of the full extent.
			int xOrigin = drawMapInfo.MapToPixelX(drawMapInfo.FullExtent.Min.X + 2 * drawMapInfo.CellSize.X);
			int yOrigin = drawMapInfo.MapToPixelY(drawMapInfo.FullExtent.Min.Y + 2 * drawMapInfo.CellSize.Y);
			var fullIndexExtent = drawMapInfo.getFullIndexExtent();
			foreach (var image in images)
			{
				var imgIndexExtent = new IndexExtent(xOrigin, yOrigin - image.Height, xOrigin + image.Width - 1, yOrigin - 1);
				// Logos that would fall outside the map are skipped without moving the stack.
				if (IndexExtent.Intersects(ref fullIndexExtent, ref imgIndexExtent))
				{
					using var gdiDrawableImage = new GDIDrawableBitmap(image.Image, false, true);
					yOrigin -= image.Height;
					gdiDrawableImage.DrawImageUnscaled(renderer, xOrigin, yOrigin, ImageInterpolationMode.Bicubic);
					// Each drawn logo moves the origin up by its height plus a 3-pixel gap, so the
					// next logo sits above it.
					yOrigin -= 3;
				}
			}
		}
	}
}
