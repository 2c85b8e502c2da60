using QUARONEX.LibGo.Drawing.Vector;

namespace QUARONEX.LibViewer.Rendering {
    /// <summary>
    /// Size and DPI are fixed at construction. Drawing goes through the Renderer returned by
    /// StartRendering.
    /// </summary>
    public abstract class RenderingTarget : IDisposable {

		/// <summary>
		/// Core rendering state.
		/// </summary>
		protected readonly RenderingCore core;

		/// <summary>
		/// Width in pixels.
		/// </summary>
		public readonly int Width;

		/// <summary>
		/// Height in pixels.
		/// </summary>
		public readonly int Height;

		/// <summary>
		/// Desired rendering DPI.
		/// </summary>
		public readonly float DPI;

		/// <summary>
		/// Raw saved bitmap.
		/// This may or may not be blocking.
		/// </summary>
		public abstract IDrawableBitmap Bitmap { get; }

		/// <summary>
		/// Begin the rendering process.
		/// </summary>
		public abstract Renderer StartRendering(SymbolCacheInstance cacheInstance, RendererFlag rendererFlags = RendererFlag.None);

		/// <summary>
		/// This is called with true from Dispose. Subclasses release their bitmap and surface
		/// resources here.
		/// </summary>
		protected abstract void Dispose(bool disposing);

		protected RenderingTarget(RenderingCore core, int width, int height, float dpi) {
			this.core = core;
			this.Width = width;
			this.Height = height;
			this.DPI = dpi;
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
