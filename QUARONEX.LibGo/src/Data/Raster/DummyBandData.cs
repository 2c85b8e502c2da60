/*
 * A struct that implements IBandData<TPixelType> for unmanaged binary-number pixel types, but
 * every property getter and every method throws DummyGenericImplementationException as soon as it
 * is reached. It holds no state, and call order does not matter, since the first call of any kind
 * fails.
 */
using System.Numerics;

using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

/// <summary>
/// never used
/// </summary>
/// <typeparam name="TPixelType"></typeparam>
public readonly struct DummyBandData<TPixelType>
    : IBandData<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Both properties throw from their getters, so even reading the mode or the data class fails.
    /// </summary>
    public BandDataMode BandDataMode => throw new DummyGenericImplementationException();
    public IBandDataClass<TPixelType> DataClass => throw new DummyGenericImplementationException();

    public void InitCachedBlock(int dataBandIndex, out CachedBlock<TPixelType> cachedBlock)
        => throw new DummyGenericImplementationException();

    public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
        => throw new DummyGenericImplementationException();

    public BlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        => throw new DummyGenericImplementationException();

    public BlockPixels<TPixelType>? GetBlockPixelsIfHasData(Index2 bindex, int dataBandIndex)
        => throw new DummyGenericImplementationException();

    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
        => throw new DummyGenericImplementationException();

    public bool TryUnloadBlock(RasterBlock<TPixelType> block)
        => throw new DummyGenericImplementationException();

    public BlockIndexExtentParts GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        => throw new DummyGenericImplementationException();

    public bool TryGetFullSpan(int dataBandIndex, bool setEdited, out PinnedSpan2D<TPixelType> span)
        => throw new DummyGenericImplementationException();

    public void FlushCachedBlock(ref CachedBlock<TPixelType> cachedBlock)
        => throw new DummyGenericImplementationException();

    public BlockPixels<TPixelType> TryGetSingleBlockPixels(int dataBandIndex)
        => throw new DummyGenericImplementationException();

    /// <summary>
    /// The explicit interface member forwards to the public GetRelevantBlocks, so a call through
    /// IBandData ends in the same exception.
    /// </summary>
    BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode)
        => GetRelevantBlocks(in indexExtent, splitMode);
}
