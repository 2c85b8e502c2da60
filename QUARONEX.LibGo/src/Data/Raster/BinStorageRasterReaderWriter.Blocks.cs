using System;
using System.Collections.Generic;
using System.Numerics;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class BinStorageRasterReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Fills each data channel of the block from the stored native blocks it covers; native blocks
    /// not stored yet keep initValue.
    /// </summary>
    public override void ReadBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block, TPixelType initValue)
    {
        InitBlock(blockSetup, block, false, initValue, allocatorMode);
        using var native = PinnedMemory2D.Create<TPixelType>(nativeBlockSetup.BlockSize, false, allocatorMode);
        var nativeSpan = native.GetSpan2D();
        var parts = getNativeBlocks(blockSetup, block, out var start);
        foreach (var (band, dataIndex) in getChannels(blockSetup, bandIndex))
        {
            var target = block.GetBlockSpan(dataIndex);
            foreach (var (bx, by, part) in parts)
            {
                if (ds.Bands[band].GetUncompressedLength(by * ds.BlockCountX + bx) == 0)
                    continue;
                bandReaderWriters[band].readNativeBlockFromStream(bx, by, nativeSpan);
                copy(nativeSpan, new Index2(bx * ds.BlockSizeX, by * ds.BlockSizeY), target, start, part);
            }
        }
    }

    /// <summary>
    /// Writes each data channel of the block into the native blocks it covers; a native block it
    /// covers only in part is read first (or starts as no data), and a block without data is
    /// written as no data.
    /// </summary>
    public override void WriteBlockInternal(RasterBlockSetup blockSetup, int bandIndex, RasterBlock<TPixelType> block)
    {
        if (!EditMode)
            throw new Exception("Cannot write to a raster that is not in edit mode.");

        using var native = PinnedMemory2D.Create<TPixelType>(nativeBlockSetup.BlockSize, false, allocatorMode);
        var nativeSpan = native.GetSpan2D();
        var noData = getNativeNoDataSpan();
        var hasData = block.pinnedData != null && block.pinnedData.Pointer != IntPtr.Zero;
        var parts = getNativeBlocks(blockSetup, block, out var start);
        foreach (var (band, dataIndex) in getChannels(blockSetup, bandIndex))
        {
            foreach (var (bx, by, part) in parts)
            {
                var nativeStart = new Index2(bx * ds.BlockSizeX, by * ds.BlockSizeY);
                var nativeValid = new IndexExtent(nativeStart.X, nativeStart.Y,
                    Math.Min(nativeStart.X + ds.BlockSizeX, info.Width) - 1, Math.Min(nativeStart.Y + ds.BlockSizeY, info.Height) - 1);
                var whole = hasData && part.Start.Equals(nativeValid.Start) && part.End.Equals(nativeValid.End);
                if (!whole && ds.Bands[band].GetUncompressedLength(by * ds.BlockCountX + bx) != 0)
                    bandReaderWriters[band].readNativeBlockFromStream(bx, by, nativeSpan);
                else
                    copy(noData, nativeStart, nativeSpan, nativeStart, nativeValid);
                if (hasData)
                    copy(block.GetBlockSpan(dataIndex), start, nativeSpan, nativeStart, part);
                bandReaderWriters[band].writeNativeBlockToStream(bx, by, nativeSpan, hasData ? BlockHasNoData.Unknown : BlockHasNoData.True);
            }
        }
    }

    /// <summary>
    /// The bands a block holds with their data channel: its combined channels, or the one band.
    /// </summary>
    private static List<(int band, int dataIndex)> getChannels(RasterBlockSetup blockSetup, int bandIndex)
    {
        var result = new List<(int, int)>();
        if (blockSetup.CombinedChannelIndices.IsDefault)
            result.Add((bandIndex, 0));
        else
            foreach (var pair in blockSetup.CombinedChannelIndices)
                result.Add((pair.BandIndex, pair.DataIndex));
        return result;
    }

    /// <summary>
    /// The native blocks the block's valid pixels cover, each with the covered pixel range (raster
    /// indices, inclusive); start is the block's first pixel.
    /// </summary>
    private List<(int bx, int by, IndexExtent part)> getNativeBlocks(RasterBlockSetup blockSetup, RasterBlock<TPixelType> block, out Index2 start)
    {
        start = new Index2(block.BlockIndex.X * blockSetup.BlockSize.X, block.BlockIndex.Y * blockSetup.BlockSize.Y);
        var endX = Math.Min(start.X + block.ValidSize.X, info.Width) - 1;
        var endY = Math.Min(start.Y + block.ValidSize.Y, info.Height) - 1;
        var result = new List<(int, int, IndexExtent)>();
        for (int by = start.Y / ds.BlockSizeY; by <= endY / ds.BlockSizeY; by++)
            for (int bx = start.X / ds.BlockSizeX; bx <= endX / ds.BlockSizeX; bx++)
                result.Add((bx, by, new IndexExtent(Math.Max(start.X, bx * ds.BlockSizeX), Math.Max(start.Y, by * ds.BlockSizeY),
                    Math.Min(endX, (bx + 1) * ds.BlockSizeX - 1), Math.Min(endY, (by + 1) * ds.BlockSizeY - 1))));
        return result;
    }

    /// <summary>
    /// Copies the pixels of part (raster indices) from source, whose first pixel is at
    /// sourceStart, to target, whose first pixel is at targetStart.
    /// </summary>
    private static void copy(PinnedSpan2D<TPixelType> source, Index2 sourceStart, PinnedSpan2D<TPixelType> target, Index2 targetStart, IndexExtent part)
    {
        for (int y = part.Start.Y; y <= part.End.Y; y++)
            for (int x = part.Start.X; x <= part.End.X; x++)
                target.SetValueUnsafe(x - targetStart.X, y - targetStart.Y, source.GetValueUnsafe(x - sourceStart.X, y - sourceStart.Y));
    }
}
