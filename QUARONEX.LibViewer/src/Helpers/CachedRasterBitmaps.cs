/*
 * Caches raster display bitmaps per level, split into fixed 124 by 124 blocks of the level's pixel
 * grid. CachedRasterBitmaps creates one CachedLevelBitmaps per level on first request. Each level
 * keeps its blocks in a BlockCache under row-major keys built from block column and row.
 * GetNeededBlocks returns the blocks covering an extent, reusing cached ones and creating empty
 * ones for the rest. Each returned entry is given back through its ReleaseBlock.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

using QUARONEX.LibViewer.Layer;

using System.Collections.Concurrent;

namespace QUARONEX.LibViewer.Helpers
{
    public class CachedRasterBitmaps
    {
        private readonly RasterLayer layer;
        private readonly ThreadSafeCacheManager cacheManager;
        private readonly ConcurrentDictionary<int, CachedLevelBitmaps> cachedLevels = [];

        public CachedRasterBitmaps(RasterLayer layer, ThreadSafeCacheManager cacheManager)
        {
            this.layer = layer;
            this.cacheManager = cacheManager;
        }

        /// <summary>
        /// Unloads the blocks of every level but keeps the level objects in the dictionary.
        /// </summary>
        public void UnloadLayerCache()
        {
            foreach (KeyValuePair<int, CachedLevelBitmaps> item in cachedLevels.ToArray())
            {
                item.Value.UnloadLayerCache(); // this would make no sense if we would remove item here as well (but it should be removed when unregistered at cacheManager)
            }
        }

        /// <summary>
        /// The rasterInfo argument is used only when the level is first created; later calls return
        /// the existing level unchanged. Under concurrency the factory may run more than once, but
        /// only one instance is stored.
        /// </summary>
        public CachedLevelBitmaps GetLevelBitmaps(int level, RasterInformation rasterInfo)
        {
            return cachedLevels.GetOrAdd(level, a => new CachedLevelBitmaps(layer, cacheManager, rasterInfo));
        }
    }

    public class CachedLevelBitmaps
    {
        public const int BORDER = 2; // needed for stretching bands (on bitmaps)

        /// <summary>
        /// With BORDER added on both sides, an interior block's bitmap is 124 + 2 * 2 = 128 pixels
        /// wide and high.
        /// </summary>
        private const int BSIZEX = 124;
        private const int BSIZEY = 124;

        public readonly RasterLayer Layer;
        public readonly RasterInformation RasterInfo;

        private readonly int blockCntX;
        private readonly int blockCntY;

        private readonly BlockCache<long, RasterLayerCacheEntry> cachedEntries;

        public IndexExtent areaOfViewExtent;
        public bool areaOfViewStretchUsed;

        public CachedLevelBitmaps(RasterLayer layer, ThreadSafeCacheManager cacheManager, RasterInformation info)
        {
            Layer = layer;
            RasterInfo = new RasterInformation(info);
            blockCntX = MiscHelpers.DivRoundUp(info.Width, BSIZEX);
            blockCntY = MiscHelpers.DivRoundUp(info.Height, BSIZEY);
            cachedEntries = new BlockCache<long, RasterLayerCacheEntry>(cacheManager);
        }

        /// <summary>
        /// Maps pixel indices to a row-major block key. Pixel (250, 130) lies in block column 2,
        /// row 1, so with 9 blocks per row the key is 2 + 1 * 9 = 11. GetNeededBlocks computes the
        /// same key in long arithmetic.
        /// </summary>
        public long getBlockKey(int sX, int sY)
        {
            return sX / BSIZEX + sY / BSIZEY * blockCntX;
        }

        public void UnloadLayerCache()
        {
            cachedEntries.UnloadEntries();
        }

        /// <summary>
        /// Widens an inclusive extent outward to whole block boundaries, then clamps it. For
        /// example, X from 130 to 300 becomes 124 to 371, because block 2 ends at 3 * 124 - 1.
        /// </summary>
        public IndexExtent GetContainingBlockExtent(IndexExtent indexExtent)
        {
            int startBx = indexExtent.Start.X / BSIZEX;
            int startBy = indexExtent.Start.Y / BSIZEY;
            int endBx = indexExtent.End.X / BSIZEX;
            int endBy = indexExtent.End.Y / BSIZEY;

            var foundIndexExtent = new IndexExtent();
            foundIndexExtent.Start.X = startBx * BSIZEX;
            foundIndexExtent.Start.Y = startBy * BSIZEY;

            foundIndexExtent.End.X = (endBx + 1) * BSIZEX - 1;
            foundIndexExtent.End.Y = (endBy + 1) * BSIZEY - 1;

            RasterInfo.ClampIndexExtent(ref foundIndexExtent);

            return foundIndexExtent;
        }

        public RasterLayerCacheEntry[] GetNeededBlocks(IndexExtent indexExtent, out int newBlockCount)
        {
            // first and last level block in screen area, given as indices
            int startBx = indexExtent.Start.X / BSIZEX;
            int startBy = indexExtent.Start.Y / BSIZEY;
            int endBx = indexExtent.End.X / BSIZEX;
            int endBy = indexExtent.End.Y / BSIZEY;

            // Holds one slot per block in the inclusive block range, filled row by row. For
            // example, block columns 1..2 and rows 0..2 give 6 slots.
            var foundList = new RasterLayerCacheEntry[(endBx - startBx + 1) * (endBy - startBy + 1)];

            try
            {
                newBlockCount = 0;

                //for specified screen area, get the blocks and use cache for getting the bitmaps
                int cntIdx = 0;
                for (int i = startBy; i <= endBy; i++)
                {
                    // iterate blocks for level i, for each screen area
                    for (int j = startBx; j <= endBx; j++)
                    {
                        // the block key, with specified stretch
                        long key = j + i * (long)blockCntX;

                        // get the block - create it if not avail.
                        if (!cachedEntries.TryGetEntry(key, out RasterLayerCacheEntry? block))
                        {
                            var indexExtent2 = new IndexExtent();
                            indexExtent2.Start.X = j * BSIZEX;
                            indexExtent2.Start.Y = i * BSIZEY;

                            // End indices are inclusive, so a block spans BSIZEX pixels until
                            // clamping trims blocks at the raster edge.
                            indexExtent2.End.X = indexExtent2.Start.X + BSIZEX - 1;
                            indexExtent2.End.Y = indexExtent2.Start.Y + BSIZEY - 1;

                            RasterInfo.ClampIndexExtent(ref indexExtent2); // guard against wrong band statistics

                            // The bitmap extent grows the block by BORDER pixels on each side, so
                            // an interior block 124..247 becomes 122..249.
                            IndexExtent bitmapExtent = indexExtent2;
                            bitmapExtent.Start.X -= BORDER;
                            bitmapExtent.Start.Y -= BORDER;
                            bitmapExtent.End.X += BORDER;
                            bitmapExtent.End.Y += BORDER;
                            RasterInfo.ClampIndexExtent(ref bitmapExtent);  // guard against wrong band statistics


                            block = new RasterLayerCacheEntry(cachedEntries, key, indexExtent2, bitmapExtent);
                            newBlockCount += 1;
                        }

                        // add block to array for processing later
                        foundList[cntIdx++] = block;
                    }
                }

                return foundList;
            }
            catch
            {
                // On failure, each entry collected so far is released, undoing the count
                // increments of TryGetEntry. Unfilled slots are null and are skipped.
                foreach (var entry in foundList)
                {
                    entry?.ReleaseBlock();
                }

                throw;
            }
        }
    }
}
