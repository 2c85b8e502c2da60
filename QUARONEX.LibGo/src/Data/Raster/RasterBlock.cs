/*
 * Defines the cached block that holds one tile of raster pixels for all bands in a single pinned
 * buffer, addressed through a base pointer plus pixel and band strides. The generic base hands out
 * per-band 2D spans. Derived classes decide what happens when a caller finishes with a span and
 * whether the cache may unload the block. The band-data variant forwards both decisions to its
 * TBandData, while SingleRasterBlock refuses unloading and ignores release.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using System.Numerics;

namespace QUARONEX.LibGo.Data.Raster;

public abstract class RasterBlock<TPixelType>(
    int sizeInBytes,
    Index2 blockIndex,
    Index2 validSize,
    LongIndex2 pixelStride,
    long bandStride,
    object lockObject,
    RasterBlockFlags flags,
    int refCount)
    : BaseCachedBlock(sizeInBytes), IPinnedSpanOwner
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    public readonly Index2 BlockIndex = blockIndex;
    public readonly Index2 ValidSize = validSize;

    public readonly object lockObject = lockObject;
    public RasterBlockFlags flags = flags;
    public int refCount = refCount;

    /// <summary>
    /// No constructor assigns pinnedData, so it must be set before data or GetBlockSpan is used;
    /// data reinterprets its pointer on each access.
    /// </summary>
    public PinnedData pinnedData;
    public unsafe TPixelType* data => (TPixelType*)pinnedData.Pointer.ToPointer();
    
    public LongIndex2 PixelStride = pixelStride;
    public long BandStride = bandStride;

    /// <summary>
    /// BandStride counts pixels, so it is scaled by sizeof(TPixelType) on a byte pointer. For
    /// example, band 2 with a BandStride of 65536 and float pixels gives a byte offset of 524288.
    /// The span covers only ValidSize and steps by PixelStride.
    /// </summary>
    public unsafe PinnedSpan2D<TPixelType> GetBlockSpan(int dataBandIndex)
    {
        return new PinnedSpan2D<TPixelType>((TPixelType*)(((byte*)data) + dataBandIndex * BandStride  * sizeof(TPixelType)), ValidSize, PixelStride);
    }

    public abstract void FinishedWithSpan(RasterBlockFlags addFlags);
}

public sealed class RasterBlock<TPixelType, TBandData>
    : RasterBlock<TPixelType>
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
    where TBandData : struct, IBandData<TPixelType>
{
    /// <summary>
    /// TBandData is a struct, so this field holds its own copy of the value passed to Create.
    /// </summary>
    private TBandData bandData;

    public static unsafe RasterBlock<TPixelType, TBandData> Create(
        TBandData bandData,
        Index2 blockIndex,
        Index2 validSize,
        RasterBlockSetup blockSetup,
        object lockObject,
        RasterBlockFlags flags,
        int refCount)
    {
        // The byte size handed to BaseCachedBlock is the setup's pixel count times the element
        // size, so 65536 pixels of a 2-byte type gives 131072.
        blockSetup.ComputeBlockStride(validSize, out var pixelStride, out var bandStride, out var blockSizeInPixels);
        return new RasterBlock<TPixelType, TBandData>((int)blockSizeInPixels * sizeof(TPixelType), 
            bandData, blockIndex, validSize, pixelStride, bandStride, lockObject, flags, refCount);

    }

    private RasterBlock(
        int sizeInBytes,
        TBandData bandData,
        Index2 blockIndex,
        Index2 validSize,
        LongIndex2 pixelStride,
        long bandStride,
        object lockObject,
        RasterBlockFlags flags,
        int refCount)
        : base(sizeInBytes, blockIndex, validSize, pixelStride, bandStride, lockObject, flags, refCount)
    {
        this.bandData = bandData;
    }

    public override bool TryUnloadBlock()
    {
        return bandData.TryUnloadBlock(this);
    }

    public override void FinishedWithSpan(RasterBlockFlags addFlags)
    {
        bandData.ReleaseBlock(this, addFlags);
    }
}

public sealed class SingleRasterBlock<TPixelType>(
    int sizeInBytes,
    Index2 blockIndex,
    Index2 validSize,
    LongIndex2 pixelStride,
    long bandStride,
    object lockObject,
    RasterBlockFlags flags,
    int refCount) : RasterBlock<TPixelType>(sizeInBytes, blockIndex, validSize, pixelStride, 
        bandStride, lockObject, flags,
    refCount)
    where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// This always returns false, so the block is never evicted through this override.
    /// </summary>
    public override bool TryUnloadBlock()
    {
        return false;
    }

    public override void FinishedWithSpan(RasterBlockFlags addFlags)
    {
    }
}
