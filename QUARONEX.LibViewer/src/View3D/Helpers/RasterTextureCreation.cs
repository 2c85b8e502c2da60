/*
 * Renders part of a raster layer into a BGRA texture and returns the factors that map an extent
 * onto that texture. CreateRpcTexture starts from a level-zero index extent and halves it one
 * level at a time until it fits maxTexSize. CreateOrthoTexture measures its extent on one
 * suggested level. Both clamp the extent to the chosen raster, round its size up to a multiple of
 * four and pass it to CreateTexture.
 */
using System.Numerics;
using DirectXTexNet;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.Layer;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static partial class RasterTextureCreation
{
	public static ScratchImage CreateRpcTexture(RasterLayer rasterLayer, ManagedRasterLevels rasterLevels, int maxTexSize, IndexExtent indexExtent, int border, bool clamp, int level, out Vector4 texTrans)
	{
		if (level < 0)
		{
			level = 0;
		}
		else
		{
			if (level > rasterLevels.MaxLevel)
			{
				level = rasterLevels.MaxLevel;
			}
		}

		// The emptiness test uses the level-zero raster before the border is added or any halving
		// is done, so an extent wholly off the raster returns null here.
		var resultRaster = rasterLevels.GetLevelRaster(0);
		var newIndexExtent = indexExtent;
		resultRaster.ClampIndexExtent(ref newIndexExtent);
		if (newIndexExtent.isEmpty)
		{
			texTrans = new Vector4(1f, 1f, 1f, 1f);
			return null;
		}

		var optimalTextureIndexExtent = indexExtent;
		optimalTextureIndexExtent.Expand(border);
		// Each level halves the extent, truncating Start and rounding End up, so cells 10..21
		// become 5..11 and the coarser cells still cover the finer ones.
		for (var i = 1; i <= level; i++)
		{
			resultRaster = rasterLevels.GetLevelRaster(i);
			optimalTextureIndexExtent.Start.X /= 2;
			optimalTextureIndexExtent.Start.Y /= 2;
			optimalTextureIndexExtent.End.X = (optimalTextureIndexExtent.End.X + 1) / 2;
			optimalTextureIndexExtent.End.Y = (optimalTextureIndexExtent.End.Y + 1) / 2;
		}

		// Coarser levels are tried until both sides fit maxTexSize; going past MaxLevel means no
		// level fits, and null is returned.
		while (optimalTextureIndexExtent.Width > (long)maxTexSize || optimalTextureIndexExtent.Height > (long)maxTexSize)
		{
			level++;
			if (level > rasterLevels.MaxLevel)
			{
				texTrans = new Vector4(1f, 1f, 1f, 1f);
				return null;
			}

			resultRaster = rasterLevels.GetLevelRaster(level);
			optimalTextureIndexExtent.Start.X /= 2;
			optimalTextureIndexExtent.Start.Y /= 2;
			optimalTextureIndexExtent.End.X = (optimalTextureIndexExtent.End.X + 1) / 2;
			optimalTextureIndexExtent.End.Y = (optimalTextureIndexExtent.End.Y + 1) / 2;
		}

		newIndexExtent = optimalTextureIndexExtent;
		resultRaster.ClampIndexExtent(ref newIndexExtent);
		if (newIndexExtent.isEmpty)
		{
			texTrans = new Vector4(1f, 1f, 1f, 1f);
			return null;
		}

		if (clamp)
		{
			optimalTextureIndexExtent = newIndexExtent;
		}

		TextureHelpers.MakeMultipleOfFour(ref optimalTextureIndexExtent);
		var extent = rasterLevels.FullRasterInfo.Extent;
		var extent2 = resultRaster.getExtent(optimalTextureIndexExtent);
		// X and Y place the full raster's left and top edges in texture widths and heights, and Z
		// and W are the size ratios; a texture over x 0..200 with the raster over 50..150 gives X
		// 0.25 and Z 0.5.
		texTrans = new Vector4((float)((extent.Min.X - extent2.Min.X) / extent2.Width), (float)((extent2.Max.Y - extent.Max.Y) / extent2.Height), (float)(extent.Width / extent2.Width), (float)(extent.Height / extent2.Height));
		var texture2D = CreateTexture(rasterLayer, resultRaster, rasterLevels, optimalTextureIndexExtent, clamp);
		return texture2D;
	}

	public static ScratchImage CreateOrthoTexture(RasterLayer rasterLayer, ManagedRasterLevels projectedLevels, ManagedRasterLevels originalLevels, int maxTexSize, RasterInformation info, double? mapScale, bool clamp, out Vector2 texOffset, out Vector2 texScale)
	{
		if (mapScale.HasValue && !rasterLayer.IsInScaleRange(mapScale.Value))
		{
			texOffset = System.Numerics.Vector2.Zero;
			texScale = System.Numerics.Vector2.One;
			return null;
		}

		var level = projectedLevels.GetSuggestedLevel(info.CellSize.X, 1.7);
		var dataRaster = projectedLevels.GetLevelRaster(level);
		var indexExtent = dataRaster.getIndexExtent(info.Extent);
		var newIndexExtent = indexExtent;
		dataRaster.ClampIndexExtent(ref newIndexExtent);
		if (newIndexExtent.isEmpty)
		{
			texOffset = System.Numerics.Vector2.Zero;
			texScale = System.Numerics.Vector2.One;
			return null;
		}

		if (clamp)
		{
			indexExtent = newIndexExtent;
		}

		TextureHelpers.MakeMultipleOfFour(ref indexExtent);
		// Unlike CreateRpcTexture, no coarser level is tried here, so an extent that is too large
		// after rounding returns null.
		if (indexExtent.Width > maxTexSize || indexExtent.Height > maxTexSize)
		{
			texOffset = System.Numerics.Vector2.Zero;
			texScale = System.Numerics.Vector2.One;
			return null;
		}

		var extent = info.Extent;
		var extent2 = dataRaster.getExtent(indexExtent);
		// These use the same mapping as texTrans, but for the requested extent rather than the
		// full raster.
		texOffset = new Vector2((float)((extent.Min.X - extent2.Min.X) / extent2.Width), (float)((extent2.Max.Y - extent.Max.Y) / extent2.Height));
		texScale = new Vector2((float)(extent.Width / extent2.Width), (float)(extent.Height / extent2.Height));
		
		return CreateTexture(rasterLayer, dataRaster, originalLevels, indexExtent, clamp);
	}

	/// <summary>
	/// Draws the index extent of the raster with the layer's renderer into a BGRA texture. Cells
	/// past the raster edge take the nearest edge cell with clamp, else they stay transparent.
	/// </summary>
	private static ScratchImage CreateTexture(RasterLayer rasterLayer, DataRaster raster, ManagedRasterLevels levels, IndexExtent indexExtent, bool clamp)
	{
		var image = TexHelper.Instance.Initialize2D(DXGI_FORMAT.B8G8R8A8_UNORM, indexExtent.Width, indexExtent.Height, 1, 1);
		var span = image.GetImage(0).GetPinnedSpan2D<ARGB>();
		var inside = indexExtent;
		raster.ClampIndexExtent(ref inside);
		if (inside.isEmpty)
			return image;
		var insideInTexture = inside;
		// Subtracting the extent start turns raster indices into texel indices; an extent starting
		// at (-4,-4) with the raster starting at (0,0) renders from texel (4,4).
		insideInTexture.Offset(-indexExtent.Start.X, -indexExtent.Start.Y);
		using (var render = rasterLayer.CreateRasterRenderer(raster, levels, rasterLayer.NoDataColorValue))
		{
			render.Render(span.GetSpan2D(insideInTexture), inside, Environment.ProcessorCount, out _);
		}
		if (clamp)
		{
			// Each texel outside the rendered rectangle copies the nearest rendered texel; with
			// rendered rows 4..99, row 2 copies row 4. This has to run after Render, because it
			// reads the rendered texels.
			for (int y = 0; y < indexExtent.Height; y++)
			{
				int sy = Math.Clamp(y, insideInTexture.Start.Y, insideInTexture.End.Y);
				for (int x = 0; x < indexExtent.Width; x++)
				{
					int sx = Math.Clamp(x, insideInTexture.Start.X, insideInTexture.End.X);
					if (sx != x || sy != y)
						span[x, y] = span[sx, sy];
				}
			}
		}
		return image;
	}
}
