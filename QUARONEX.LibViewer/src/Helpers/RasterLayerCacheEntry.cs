/*
 * Cache block for one raster tile, holding its pixel extent, its bitmap extent with border, and
 * the drawn bitmap. Its size is counted at four bytes per bitmap pixel, so a 128 x 128 bitmap
 * counts 65,536 bytes.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

using QUARONEX.LibViewer.Rendering;

namespace QUARONEX.LibViewer.Helpers
{
    public sealed class RasterLayerCacheEntry : BaseCachedBlock<long>
    {
        private readonly BlockCache<long, RasterLayerCacheEntry> cachedLevel;
        public readonly IndexExtent IndexExtent;
        public readonly IndexExtent BitmapExtent;
        public IDrawableBitmap? Bitmap;

        public RasterLayerCacheEntry(BlockCache<long, RasterLayerCacheEntry> cachedLevel, long key, in IndexExtent indexExtent, in IndexExtent bitmapExtent) : base(key, bitmapExtent.Width * bitmapExtent.Height * 4)
        {
            this.cachedLevel = cachedLevel;
            IndexExtent = indexExtent;
            BitmapExtent = bitmapExtent;
        }

        public override void Dispose()
        {
            MiscHelpers.Dispose(ref Bitmap);
        }

        public override bool TryUnloadBlock()
        {
            return cachedLevel.TryUnloadBlock(this);
        }

        public void ReleaseBlock()
        {
            // A zero count means the entry was created by GetNeededBlocks and never stored. It
            // enters the cache only if a bitmap was drawn, and Register disposes it if another
            // entry took the key meanwhile. Otherwise the count taken in TryGetEntry is given
            // back.
            if (refCount == 0) // currently invisible
            {
                if (Bitmap != null)
                {
                    cachedLevel.Register(this);
                }
            }
            else
            {
                cachedLevel.ReleaseBlock(this);
            }
        }
    }
}
