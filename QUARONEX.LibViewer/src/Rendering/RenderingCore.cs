/*
 * Creates GDI+ implementations of renderers, rendering targets and drawable bitmaps. The renderer,
 * the target and the rendered bitmap each receive this core.
 */
using System.Drawing;
using System.Drawing.Imaging;

using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibViewer.Rendering
{
	public class RenderingCore
	{
		/// <summary>
		/// disposeGraphics defaults to true; GDIRenderingTarget also passes true, with a Graphics
		/// it creates for each call.
		/// </summary>
		public Renderer StartRendering(SymbolCacheInstance cacheInstance, Graphics graphics, bool disposeGraphics = true, RendererFlag flags = RendererFlag.None)
		{
			return new GDIOnlyRenderer(this, cacheInstance, graphics, disposeGraphics, flags);
		}

		public RenderingTarget CreateRenderingTarget(int Width, int Height, float dpi, PixelFormat pixelFormat, 
			bool hasTransparentPixels)
		{
			return new GDIRenderingTarget(this, Width, Height, dpi, pixelFormat, hasTransparentPixels);
		}

		/// <summary>
		/// Rasterizes the raster render over the given index extent using the requested number of
		/// threads.
		/// </summary>
		public IDrawableBitmap CreateRenderedBitmap(BaseRasterRender rasterRender, IndexExtent indexExtent, int threadCount)
		{
			return GDIDrawableBitmap.CreateRenderedBitmap(this, rasterRender, indexExtent, threadCount);
		}

		public IDrawableBitmap CreateDrawableBitmap(Image gdiBmp, bool canDisposeImage, bool hasTransparentPixels)
		{
			return new GDIDrawableBitmap(gdiBmp, canDisposeImage, hasTransparentPixels);
		}
	}
}
