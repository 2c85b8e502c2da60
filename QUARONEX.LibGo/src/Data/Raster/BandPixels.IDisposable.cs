/*
 * Dispose hands the main cached block, then up to three extra cached blocks, back to the band data
 * along with each block's edit flag, and then empties the cache. The finalizer also calls Dispose,
 * and the null check makes any later call do nothing.
 */
using System;
using System.Numerics;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class BandPixels<TPixelType, TBandData> : IDisposable
{
    public void Dispose()
    {
        if (cachedBlock.currentBlock != null)
        {
            bandData.ReleaseBlock(cachedBlock.currentBlock, cachedBlock.editedFlag);
            // Taken by ref so that clearing a slot changes the cache itself and not a copy.
            ref var additionalCachedBlocks = ref cachedBlock.AdditionalBlocks;
            for (int i = 0; i < 3; i++)
            {
                var block = additionalCachedBlocks[i];
                // Slots fill in order, so the first empty slot ends the scan.
                if (block.Item1 == null)
                {
                    break;
                }

                bandData.ReleaseBlock(block.Item1, block.Item2);
                additionalCachedBlocks[i] = default;
            }
            cachedBlock.currentBlock = null;
            cachedBlock.currentBlockIndex = new Index2(-1, -1);
            cachedBlock.span = default;
            cachedBlock.editedFlag = RasterBlockFlags.Nothing;
        }
    }
}
