/*
 * Describes how a raster block is laid out in memory: the block size, whether a smaller block
 * keeps its own size, pixel-interleaved or band-planar order, and how many data channels a block
 * holds. ComputeBlockStride turns these settings into element strides and a total element count.
 * HasConsecutiveDataBandIndices checks that a band-to-data mapping fills each data slot exactly
 * once.
 */
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

using System;
using System.Collections.Immutable;

public readonly struct BandIndexPair(int bandIndex, int dataIndex)
{
    public readonly int BandIndex = bandIndex;
    public readonly int DataIndex = dataIndex;
}

public class RasterBlockSetup(
    Index2 size,
    bool compact = false,
    bool pixelInterleaved = false,
    int dataChannelsPerBlock = 1,
    ImmutableArray<BandIndexPair> combinedChannelIndices = default)
{
    public readonly Index2 BlockSize = size;
    public readonly bool CompactBlocks = compact;
    public readonly bool PixelInterleaved = pixelInterleaved;
    public readonly int DataChannelsPerBlock = dataChannelsPerBlock;
    public readonly ImmutableArray<BandIndexPair> CombinedChannelIndices = combinedChannelIndices;

    /// <summary>
    /// True only when the DataIndex values are exactly 0..n-1, each used once, and every BandIndex
    /// is non-negative; an empty span gives true. For example {(5,1),(2,0)} passes, but
    /// {(0,0),(1,0)} fails because slot 1 stays -1.
    /// </summary>
    public static bool HasConsecutiveDataBandIndices(ReadOnlySpan<BandIndexPair> bandIndices)
    {
        Span<int> foundIndices = stackalloc int[bandIndices.Length];
        foundIndices.Fill(-1);

        for (int i = 0; i < bandIndices.Length; i++)
        {
            var index = bandIndices[i].DataIndex;
            if (index < 0 || index >= foundIndices.Length)
                return false;

            foundIndices[index] = bandIndices[i].BandIndex;
        }

        foreach (var item in foundIndices)
        {
            if (item < 0)
                return false;
        }

        return true;
    }

    public void ComputeBlockStride(Index2 blockSize, out LongIndex2 pixelStride, out long bandStride, out long totalBlockSize)
    {
        // Without compact blocks the caller's size is replaced by the full BlockSize, so a partial
        // edge block keeps the same strides as a full one.
        if (!CompactBlocks)
        {
            blockSize = BlockSize;
        }

        // Example with 3 channels and a 256x256 block: interleaved gives pixelStride (3, 768),
        // bandStride 1 and total 196608; planar gives pixelStride (1, 256), bandStride 65536 and
        // the same total.
        if (PixelInterleaved)
        {
            pixelStride.X = DataChannelsPerBlock;
            pixelStride.Y = pixelStride.X * blockSize.X;
            bandStride = 1;
            totalBlockSize = pixelStride.Y * blockSize.Y;
        }
        else
        {
            pixelStride.X = 1;
            pixelStride.Y = blockSize.X;
            bandStride = (long)blockSize.X * blockSize.Y;
            totalBlockSize = bandStride * DataChannelsPerBlock;
        }
    }
}
