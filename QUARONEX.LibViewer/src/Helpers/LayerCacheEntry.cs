/*
 * Cache block holding one rendered layer image keyed by its DrawMapInfo, counted at four bytes per
 * pixel of the rendering target, so 800 x 600 counts 1,920,000 bytes. Unloading and releasing are
 * delegated to the owning BlockCache, and disposal frees the rendering target.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Helpers
{
    public sealed class LayerCacheEntry : BaseCachedBlock<DrawMapInfo>
    {
        private readonly BlockCache<DrawMapInfo, LayerCacheEntry> cachedEntries;

        public const int MinCacheVertexCount = 1000; // should not cache layers that need less rendering time
        public readonly RenderingTarget RenderingTarget;

        public LayerCacheEntry(BlockCache<DrawMapInfo, LayerCacheEntry> cachedEntries, DrawMapInfo drawInfo, RenderingTarget renderingTarget) : base(drawInfo, renderingTarget.Width * renderingTarget.Height * 4)
        {
            this.cachedEntries = cachedEntries;
            RenderingTarget = renderingTarget;
        }

        public override void Dispose()
        {
            RenderingTarget.Dispose();
        }

        public sealed override bool TryUnloadBlock()
        {
            return cachedEntries.TryUnloadBlock(this);
        }

        /// <summary>
        /// Unlike the raster entry, this always defers to the cache, so it assumes a counted
        /// reference taken through TryGetEntry.
        /// </summary>
        public void ReleaseBlock()
        {
            cachedEntries.ReleaseBlock(this);
        }
    }
}
