using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Vector;
using QUARONEX.LibGo.Exceptions;
using QUARONEX.LibGo.Geoms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.MathHelpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Io;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster.RasterBandData;

/// <summary>
/// Tiled band data that keeps one RasterBlock object per tile in a dense array; only the pixel data
/// of a block is loaded and unloaded, the block object stays.
/// </summary>
public sealed class ArrBandDataClass<TPixelType> : BaseTiledBandDataClass<TPixelType, ArrBandData<TPixelType>>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
    private readonly RasterBlock<TPixelType>[] blocks;
    private bool isDisposed = false;


    public ArrBandDataClass(
        IRasterReaderWriter<TPixelType> rasterReaderWriter,
        RasterData<TPixelType, ArrBandData<TPixelType>> raster,
        bool hasData,
        int bandIndex,
        RasterDataStats stats,
        ThreadSafeCacheManager? cacheManager)
        : base(
              rasterReaderWriter,
              raster,
              hasData,
              bandIndex,
              stats,
              cacheManager)
    {
        BandData = new (this);
        // Array is row-major: block (bx, by) sits at bx + by * BlockCountX, and GetBlock uses the
        // same formula.
        blocks = new RasterBlock<TPixelType>[BlockCountX * BlockCountY];

        for (int i = 0; i < BlockCountY; i++) {
            for (int j = 0; j < BlockCountX; j++) {
                blocks[j + i * BlockCountX] = createBlock(new (j, i));
            }
        }
    }

    public sealed override RasterBlock<TPixelType> GetBlock(Index2 bindex)
    {
        // For BlockCountX = 4, block (1, 2) maps to 2 * 4 + 1 = 9.
        int index = bindex.Y * BlockCountX + bindex.X;
        var result = blocks[index];
        // Loads the data if needed and raises the refcount; the caller must balance this with
        // ReleaseBlock.
        prepareBlock(result);
        return result;
    }

    /// <summary>
    /// unloads blocks in a thread-safe manner, handling data writeback if necessary.
    /// note that blocks are not removed from the block cache array, only their block data.
    /// </summary>
    /// <param name="removeBlockFlags">specifies whether to remove dirty flags, indicating whether
    /// the blocks should be NOT be written back to disk if unsaved data exists. this currently is 
    /// used when disposing rasters that are saved to permanent location, in which case the data has
    /// already been saved and therefore doesn't need to be resaved. this is computationally pretty
    /// costly because it requires tracking whether blocks were edited in the past.</param>
    private void unloadBlocks(bool removeBlockFlags)
    {
        // Unsaved blocks without data are written only if their lock is free at once; a busy block
        // is skipped and stays unsaved.
        foreach(var block in blocks) {

            // if the block has data, then it needs to be unloaded
            if (block.pinnedData != null) {

                // make a thread-safe lock before we do anything unsafe
                lock (block.lockObject) {

                    if (removeBlockFlags) {
                        // remove pending write flags, assuming that we either have already saved the file somewhere,
                        // or this is a temporary file and will be gone after this, so saving isn't relevant anymore
                        block.flags = RasterBlockFlags.None;
                    }

                    // try to unload the block  (need to recheck condition in case other thread beat us to that)
                    if (!TryUnloadBlock(block)) {
                        // this cannot happen if all calls to the block cache are lock-protected (enter cache lock before touching cache!)
                        throw new Exception("Cannot unload block in dispose");
                    }
                }
            } else if (!removeBlockFlags && block.flags == RasterBlockFlags.IsUnsaved) {

                // the data isn't in RAM, but it also isn't saved yet, so write it back, if saving is relevant
                // (if removeBlockFlags is true, we assume that we've already saved our data)
                // only write it back if we can make a thread-safe lock, which we do quick and dirty
                if (Monitor.TryEnter(block.lockObject)) {
                    try {
                        // Writes a block whose pinned data is null; this relies on WriteBlock
                        // handling such a block.
                        RasterReaderWriter.WriteBlock(BlockSetup, BandIndex, block);
                        block.flags = RasterBlockFlags.None;
                    }
                    finally {
                        Monitor.Exit(block.lockObject);
                    }
                }
            }
        }
    }

    public sealed override void Dispose()
    {
        if (isDisposed)
            return;
        // Set before unloading so a second Dispose or a Discard after it does nothing, even if
        // unloading throws.
        isDisposed = true;

        // If we have edited data + we are a temporary raster file that is about to be deleted, 
        // there is no more point of saving
        bool removeBlockFlags = WasEdited & RasterReaderWriter.IsTempRaster;
        unloadBlocks(removeBlockFlags);
    }

    public void Discard()
    {
        if (isDisposed)
            return;
        isDisposed = true;
        // Discard always drops pending write flags, so edited data is thrown away rather than
        // saved.
        unloadBlocks(true);
    }
}
