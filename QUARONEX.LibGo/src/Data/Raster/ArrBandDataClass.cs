/*
 * Holds one RasterBlock per tile of a band in a flat array and creates every block in the
 * constructor, so lookups are a direct array read. The base class supplies the block counts, block
 * creation, index checks and block preparation. The three lookups share that array read and differ
 * only in when they return a block: GetBlock always does, GetBlockIfHasData only when the HasData
 * flag is set, and GetBlockIfCached only when pixel data is pinned, which it checks under the
 * block's lock.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Data.Raster;

public sealed class ArrBandDataClass<TPixelType> : BaseTiledBandDataClass<TPixelType, ArrBandData<TPixelType>>, IBandDataClass<TPixelType>
 where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Row-major order with index x + y * BlockCountX; for example, with BlockCountX = 4, block (1,
    /// 2) sits at 1 + 2 * 4 = 9.
    /// </summary>
    readonly RasterBlock<TPixelType>[] blocks;

    public BandDataMode BandDataMode => BandDataMode.Cached;
    IBandDataClass<TPixelType> IBandData<TPixelType>.DataClass => this;

    public ArrBandDataClass(DataRaster<TPixelType, ArrBandData<TPixelType>> raster, bool hasData, int bandIndex)
      : base(raster, hasData, bandIndex)
    {
        // The wrapper struct points back at this instance, so BandData and the class share one set
        // of blocks.
        BandData = new ArrBandData<TPixelType>(this);
        // The array is sized once here, so the block count stays fixed for this object's lifetime.
        blocks = new RasterBlock<TPixelType>[BlockCountX * BlockCountY];
        for (int y = 0; y < BlockCountY; y++)
        {
            for (int x = 0; x < BlockCountX; x++)
            {
                blocks[x + y * BlockCountX] = createBlock(new Index2(x, y));
            }
        }
    }

    /// <summary>
    /// Every block exists from construction onward, so the whole array is returned whatever
    /// forceAll says.
    /// </summary>
    protected override IEnumerable<RasterBlock<TPixelType>> enumerateBlocks(bool forceAll)
    {
        return blocks;
    }

    public sealed override RasterBlock<TPixelType> GetBlock(Index2 bindex)
    {
        // The index is validated before computing the flat position, since a bad X could otherwise
        // land on a valid slot in another row.
        testBlockIndex(bindex);
        int i = bindex.Y * BlockCountX + bindex.X;
        RasterBlock<TPixelType> res = blocks[i];
        prepareBlock(res);
        return res;
    }

    public override RasterBlock<TPixelType> GetBlockIfHasData(Index2 bindex)
    {
        testBlockIndex(bindex);
        int i = bindex.Y * BlockCountX + bindex.X;
        RasterBlock<TPixelType> res = blocks[i];
        // A block without the HasData flag yields null and is not prepared.
        if ((res.flags & RasterBlockFlags.HasData) != 0)
        {
            prepareBlock(res);
            return res;
        }

        return null;
    }

    public override RasterBlock<TPixelType> GetBlockIfCached(Index2 bindex, out bool hasData)
    {
        testBlockIndex(bindex);
        int i = bindex.Y * BlockCountX + bindex.X;
        RasterBlock<TPixelType> res = blocks[i];
        // The lock keeps hasData and the pinned-data test consistent with each other; hasData is
        // set even when null is returned.
        lock (res.lockObject)
        {
            hasData = (res.flags & RasterBlockFlags.HasData) != 0;
            if (res.pinnedData != null)
            {
                prepareBlock(res);
                return res;
            }
        }
        return null;
    }

    /// <summary>
    /// Explicit interface members forward to the base-class implementations of the same name.
    /// </summary>
    BandStats IBandDataClass<TPixelType>.ComputeStatistics(ProcessInfo processInfo, int bandIndex, int dataBandIndex,
        bool allowCachedStats, bool forceComputation, in IndexExtent indexExtent, bool withHist, GetStatsMode statsMode) =>
        ComputeStatistics(processInfo, bandIndex, dataBandIndex, allowCachedStats, forceComputation, in indexExtent, withHist, statsMode);

    BlockIndexExtentParts IBandData<TPixelType>.GetRelevantBlocks(in IndexExtent indexExtent, SplitBlockMode splitMode) =>
        GetRelevantBlocks(in indexExtent, splitMode);
}
