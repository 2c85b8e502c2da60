/*
 * Gives a raster band cached, array-backed pixel storage by forwarding each block and pixel
 * operation to the one ArrBandDataClass instance it holds. Because the struct is readonly and
 * holds only that reference, every copy reaches the same class instance, so block arrays, flags
 * and locks all live there. The only value the struct answers itself is its mode, which is fixed
 * to Cached.
 */
using System.Numerics;
using QUARONEX.LibGo.Indices;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Data.Raster;

public readonly struct ArrBandData<TPixelType> : IBandData<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    readonly ArrBandDataClass<TPixelType> dataClass;

    public BandDataMode BandDataMode => BandDataMode.Cached;

    IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => dataClass;

    /// <summary>
    /// BandDataCreator calls this constructor by reflection with (raster, hasData, bandIndex), so
    /// renaming, reordering or retyping these parameters makes that call fail at runtime.
    /// </summary>
    public ArrBandData(DataRaster<TPixelType, ArrBandData<TPixelType>> raster, bool hasData, int bandIndex)
    {
        dataClass = new ArrBandDataClass<TPixelType>(raster, hasData, bandIndex);
    }

    /// <summary>
    /// Wraps an existing class without building a new one; ArrBandDataClass calls this from its own
    /// constructor, whereas calling the other constructor there would build another class and
    /// recurse.
    /// </summary>
    public ArrBandData(ArrBandDataClass<TPixelType> dataClass)
    {
        this.dataClass = dataClass;
    }

    public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock) =>
        dataClass.InitCachedBlock(dataBandIndex, out cachedBlock);

    public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock) =>
        dataClass.FlushCachedBlock(ref cachedBlock);

    /// <summary>
    /// The cached block and the index are both passed by ref, so whatever the class does to either
    /// reaches the caller's variables directly.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index) =>
        dataClass.CheckCachedBlock(ref cachedBlock, ref index);

    public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex) =>
        dataClass.GetBlockPixels(bindex, dataBandIndex);

    public BlockPixels<TPixelType> GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex) =>
        dataClass.GetBlockPixelsIfHasData(bindex, dataBandIndex);

    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags) =>
        dataClass.ReleaseBlock(block, addFlags);

    public bool TryUnloadBlock(RasterBlock<TPixelType> block) =>
        dataClass.TryUnloadBlock(block);

    /// <summary>
    /// The explicit interface member routes to the public method, so calls through IBandData and
    /// direct calls on the struct reach the same class method.
    /// </summary>
    BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) =>
        GetRelevantBlocks(in indexExtent, splitMode);

    public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) =>
        dataClass.GetRelevantBlocks(in indexExtent, splitMode);

    public BlockPixels<TPixelType> TryGetSingleBlockPixels(int dataBandIndex) =>
        dataClass.TryGetSingleBlockPixels(dataBandIndex);
}
