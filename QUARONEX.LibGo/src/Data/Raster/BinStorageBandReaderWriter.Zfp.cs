using System;
using System.Numerics;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;

namespace QUARONEX.LibGo.Data.Raster;

public partial class BinStorageBandReaderWriter<TPixelType> where TPixelType : unmanaged, IBinaryNumber<TPixelType>
{
    /// <summary>
    /// Stores the block ZFP-compressed when that takes less than compressedSizeThresh bytes. A
    /// block holding no-data pixels is left to the plain write, since lossy ZFP would not keep the
    /// no-data value exact.
    /// </summary>
    private unsafe bool trySaveZfpCompressed(int blockIdx, PinnedSpan2D<TPixelType> span, BlockHasNoData hasNoData)
    {
        if (hasNoData == BlockHasNoData.True)
            return false;
        if (hasNoData == BlockHasNoData.Unknown && rasterReader.hasNoDataVal)
        {
            for (int y = 0; y < span.Size.Y; y++)
                for (int x = 0; x < span.Size.X; x++)
                    if (span.GetValueUnsafe(x, y) == rasterReader.noDataValue)
                        return false;
        }

        var compressed = new byte[maxCompressedSize];
        ulong compressedSize;
        fixed (byte* compressedPtr = compressed)
            Zfp.Compress2D(zfpType, (uint)blockSizeX, (uint)blockSizeY, (IntPtr)span.Pointer, in zfParameters,
                (IntPtr)compressedPtr, (ulong)maxCompressedSize, out compressedSize);
        if ((long)compressedSize >= compressedSizeThresh)
            return false;

        fs.Write(blockIdx, compressed.AsSpan(0, (int)compressedSize), bpb, CompressionType.None);
        return true;
    }
}
