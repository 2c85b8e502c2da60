/*
 * Restores a renderer's previous clip region when disposed, so a temporary clip can be scoped by a
 * using block; the saved Region is disposed after it is assigned back.
 */
namespace QUARONEX.LibViewer.Helpers
{
    using QUARONEX.LibViewer.Rendering;
    using System;
    using System.Drawing;

    public sealed class AppliedRendererClip : IDisposable
    {
        private readonly Renderer renderer;

        private readonly Region oldClip;

        public AppliedRendererClip(Renderer renderer, Region oldClip)
        {
            this.renderer = renderer;
            this.oldClip = oldClip;
        }

        public void Dispose()
        {
            this.renderer.Clip = this.oldClip;
            this.oldClip.Dispose();
        }
    }
}
