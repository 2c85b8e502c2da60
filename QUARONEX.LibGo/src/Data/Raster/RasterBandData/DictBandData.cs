/*
 * A value-type handle over a DictBandDataClass: each band-data member, from cache control to block
 * access, release, enumeration and disposal, is forwarded unchanged to that instance. The struct
 * holds only the reference, so every copy shares one underlying state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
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

public readonly struct DictBandData<TPixelType> : IRasterBandData<TPixelType>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{
    /// <summary>
    /// The only field. Copies of this struct share one class instance and all of its state.
    /// </summary>
    private readonly DictBandDataClass<TPixelType> dataClass;

    public DictBandData(
        IRasterReaderWriter<TPixelType> rasterReaderWriter,
        RasterData<TPixelType, DictBandData<TPixelType>> raster,
        bool hasData,
        int bandIndex,
        RasterDataStats stats,
        ThreadSafeCacheManager? cacheManager)
    {
        // Creates the backing class with the same arguments this constructor receives.
        dataClass = new(rasterReaderWriter, raster, hasData, bandIndex, stats, cacheManager);
    }
    /// <summary>
    /// Wraps an existing class instance instead of creating a new one.
    /// </summary>
    public DictBandData(DictBandDataClass<TPixelType> dataClass)
    {
        this.dataClass = dataClass;
    }

    public bool CanClearCache => dataClass.CanClearCache;

    public void ClearCache(bool saveChanges)
        => dataClass.ClearCache(saveChanges);

    public CachedBlock<TPixelType> InitCachedBlock(int dataBandIndex)
        => dataClass.InitCachedBlock(dataBandIndex);

    /// <summary>
    /// Inlining keeps this forwarding layer from adding a call on this path.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckCachedBlock(ref CachedBlock<TPixelType> cachedBlock, ref Index2 index)
        => dataClass.CheckCachedBlock(ref cachedBlock, ref index);

    public RasterBlockPixels<TPixelType> GetBlockPixels(Index2 bindex, int dataBandIndex)
        => dataClass.GetBlockPixels(bindex, dataBandIndex);


    /// <summary>
    /// Passes the block and the flags to merge straight to the class instance.
    /// </summary>
    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
            => dataClass.ReleaseBlock(block, addFlags);

    public bool TryUnloadBlock(RasterBlock<TPixelType> block)
            => dataClass.TryUnloadBlock(block);

    public IEnumerable<(Index2 bindex, IndexExtent relevantBufExtent)> EnumerateRelevantBlocks(
        in IndexExtent indexExtent, bool splitSimple)
        => dataClass.EnumerateRelevantBlocks(in indexExtent, splitSimple);

    /// <summary>
    /// Disposal is delegated, so disposing any copy affects all copies.
    /// </summary>
    public void Dispose() => dataClass.Dispose();

    /// <summary>
    /// Delegated like Dispose, and it acts on the shared instance.
    /// </summary>
    public void Discard() => dataClass.Discard();

    /// <summary>
    /// The explicit interface member routes to the public method, so both entry points behave the
    /// same.
    /// </summary>
    IEnumerable<(Index2 bindex, IndexExtent relevantBufExtent)> IRasterBandData<TPixelType>.EnumerateRelevantBlocks(
        in IndexExtent indexExtent, bool splitSimple)
        => EnumerateRelevantBlocks(in indexExtent, splitSimple);
}
