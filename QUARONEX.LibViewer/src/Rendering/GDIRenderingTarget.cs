/*
 * Backs a rendering target with an in-memory GDI+ bitmap of the given size and pixel format. The
 * constructor wraps that bitmap for drawing, and each StartRendering call gives the core a new
 * Graphics over the same bitmap.
 */
using System.Drawing;
using System.Drawing.Imaging;

using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.Rendering
{
	public sealed class GDIRenderingTarget : RenderingTarget
	{
		private readonly Bitmap bmp;

		public override IDrawableBitmap Bitmap { get; }

		public GDIRenderingTarget(RenderingCore core, int width, int height, float dpi, PixelFormat pixelFormat,
							   bool hasTransparentPixels) : base(core, width, height, dpi)
		{
			this.bmp = new Bitmap(width, height, pixelFormat);
			this.Bitmap = new GDIDrawableBitmap(this.bmp, true, hasTransparentPixels);
		}

		public override Renderer StartRendering(SymbolCacheInstance cacheInstance, RendererFlag rendererFlags)
		{
			// Of the requested flags, only symbol caching and background transparency are passed
			// on. The Graphics is created per call and sent with disposeGraphics set to true.
			return core.StartRendering(cacheInstance, Graphics.FromImage(this.bmp), true,
				rendererFlags & (RendererFlag.DisableSymbolCaching | RendererFlag.BackgroundTransparent));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) this.bmp.Dispose();
		}
	}
}
