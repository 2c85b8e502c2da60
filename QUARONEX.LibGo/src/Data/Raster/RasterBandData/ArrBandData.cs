/*
 * A value-type handle over an ArrBandDataClass: every band-data call is passed straight to that
 * class, which holds a flat array with one block per grid cell, all created in its constructor.
 * The struct stores only that one reference, so every copy of it reads and changes the same
 * blocks, flags and reference counts. Dispose and Discard both end in unloading the blocks. Only
 * the first of the two calls has any effect.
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

public readonly struct ArrBandData<TPixelType> : IRasterBandData<TPixelType>
    where TPixelType : unmanaged, IConvertible, IComparable<TPixelType>
{


    /// <summary>
    /// The only field. All state sits in the shared class instance, so copying the struct never
    /// duplicates blocks.
    /// </summary>
    private readonly ArrBandDataClass<TPixelType> dataClass;

    public ArrBandData(
        IRasterReaderWriter<TPixelType> rasterReaderWriter,
        RasterData<TPixelType, ArrBandData<TPixelType>> raster,
        bool hasData,
        int bandIndex,
        RasterDataStats stats,
        ThreadSafeCacheManager? cacheManager)
    {
        // ArrBandDataClass sets its own BandData to a struct wrapping itself, so the class and
        // this handle point at each other's state.
        dataClass = new (rasterReaderWriter, raster, hasData, bandIndex, stats, cacheManager);
    }
    /// <summary>
    /// Wraps an existing class instance without creating any new blocks.
    /// </summary>
    public ArrBandData(ArrBandDataClass<TPixelType> dataClass)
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


    public void ReleaseBlock(RasterBlock<TPixelType> block, RasterBlockFlags addFlags)
            => dataClass.ReleaseBlock(block, addFlags);

    public bool TryUnloadBlock(RasterBlock<TPixelType> block)
            => dataClass.TryUnloadBlock(block);

    public IEnumerable<(Index2 bindex, IndexExtent relevantBufExtent)> EnumerateRelevantBlocks(
        in IndexExtent indexExtent, bool splitSimple)
        => dataClass.EnumerateRelevantBlocks(in indexExtent, splitSimple);

    /// <summary>
    /// Writes back unsaved blocks, unless the raster was edited and is a temp raster, in which case
    /// the flags are dropped first.
    /// </summary>
    public void Dispose() => dataClass.Dispose();

    /// <summary>
    /// Unloads with all block flags cleared, so no pending data is written.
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
