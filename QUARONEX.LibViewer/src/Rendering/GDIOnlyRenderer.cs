/*
 * Serves the Renderer drawing calls by forwarding clip, transform, smoothing and clearing directly
 * to one GDI+ Graphics, which UseGDI also hands out as is. The disposeGraphics flag decides who
 * owns that Graphics. An owned one is disposed in Dispose. A borrowed one has its state saved
 * before the constructor changes smoothing, and that state is restored in Dispose, so clip,
 * transform and smoothing set through this renderer are undone for the caller.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed class GDIOnlyRenderer : Renderer
    {
        private readonly Graphics graphics;
        private readonly bool disposeGraphics;
        private GraphicsState? oldState;

        /// <summary>
        /// A borrowed Graphics (disposeGraphics false) has its state saved, to be restored in
        /// Dispose. Smoothing follows the DoNotAntiAlias flag.
        /// </summary>
        public GDIOnlyRenderer(RenderingCore core, SymbolCacheInstance cacheInstance, Graphics graphics, bool disposeGraphics, RendererFlag flags)
            : base(core, cacheInstance, flags)
        {
            this.graphics = graphics;
            this.disposeGraphics = disposeGraphics;
            if (!disposeGraphics)
            {
                oldState = graphics.Save();
            }
            graphics.SmoothingMode = (flags & RendererFlag.DoNotAntiAlias) != 0 ? SmoothingMode.None : SmoothingMode.AntiAlias;
        }

        public override SmoothingMode SmoothingMode { get => graphics.SmoothingMode; set => graphics.SmoothingMode = value; }

        /// <summary>
        /// Setting Clip replaces the current clip region, whereas IntersectClip and ExcludeClip
        /// below only narrow it.
        /// </summary>
        public override Region Clip { get => graphics.Clip; set => graphics.SetClip(value, CombineMode.Replace); }
        public override void IntersectClip(RectangleF rect)
        {
            graphics.IntersectClip(rect);
        }
        public override void IntersectClip(Region region)
        {
            graphics.IntersectClip(region);
        }
        public override void ExcludeClip(Rectangle region)
        {
            graphics.ExcludeClip(region);
        }

        public override void ExcludeClip(Region region)
        {
            graphics.ExcludeClip(region);
        }

        public override Matrix Transform { get => graphics.Transform; set => graphics.Transform = value; }

        public override void TranslateTransform(float x, float y)
        {
            graphics.TranslateTransform(x, y);
        }

        /// <summary>
        /// Returns the wrapped Graphics itself, so state changed on it persists for later calls on
        /// this renderer until the restore in Dispose.
        /// </summary>
        public override Graphics UseGDI()
        {
            return graphics;
        }

        public override void Clear(Color color)
        {
            graphics.Clear(color);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (disposeGraphics)
                {
                    graphics.Dispose();
                }
                else if (oldState != null)
                {
                    graphics.Restore(oldState);
                    // Clearing the saved state keeps a second Dispose from restoring it again.
                    oldState = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
