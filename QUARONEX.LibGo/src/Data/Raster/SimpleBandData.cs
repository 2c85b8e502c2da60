/*
 * A readonly struct form of simple-mode band data that holds one reference to a
 * SimpleBandDataClass and forwards almost every IBandData call to it. Copies of the struct share
 * that instance, and so share its single block, its reference count and its flags. The one member
 * that does not forward is CheckCachedBlock, which is empty.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

public readonly partial struct SimpleBandData<TPixelType> : IBandData<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Every forwarding member below goes through this field, so a struct built with the default
    /// value instead of a constructor has no data class to call.
    /// </summary>
    internal readonly SimpleBandDataClass<TPixelType> dataClass;

    public BandDataMode BandDataMode => BandDataMode.Simple;
    IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => dataClass;
}

public readonly partial struct SimpleBandData<TPixelType>
    : IBandData<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Building a new data class here reads the band's whole block through the raster's
    /// reader-writer right away.
    /// </summary>
    public SimpleBandData(
        DataRaster<TPixelType, SimpleBandData<TPixelType>> raster,
        bool hasData,
        int bandIndex)
    {
        dataClass = new(raster, hasData, bandIndex);
    }

    /// <summary>
    /// Wraps an existing instance without reading anything; SimpleBandDataClass uses this to give
    /// its block an owner that points back to itself.
    /// </summary>
    public SimpleBandData(SimpleBandDataClass<TPixelType> dataClass)
    {
        this.dataClass = dataClass;
    }

    public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock)
        => dataClass.InitCachedBlock(dataBandIndex, out cachedBlock);

    public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock)
        => dataClass.FlushCachedBlock(ref cachedBlock);

    /// <summary>
    /// Does nothing, because InitCachedBlock sets the only block, which covers the whole raster, so
    /// no index ever needs a different block.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index) { }

    public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        => dataClass.GetBlockPixels(bindex, dataBandIndex);

    public BlockPixels<TPixelType>? GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex)
        => dataClass.GetBlockPixelsIfHasData(bindex, dataBandIndex);

    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
        => dataClass.ReleaseBlock(block, addFlags);

    public bool TryUnloadBlock(RasterBlock<TPixelType> block) => dataClass.TryUnloadBlock(block);

    public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        => dataClass.GetRelevantBlocks(in indexExtent, splitMode);

    public BlockPixels<TPixelType> TryGetSingleBlockPixels(int dataBandIndex)
        => dataClass.TryGetSingleBlockPixels(dataBandIndex);

    BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        => GetRelevantBlocks(in indexExtent, splitMode);
}
