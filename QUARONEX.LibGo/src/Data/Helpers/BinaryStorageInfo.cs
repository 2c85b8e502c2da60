/*
 * Turns storage statistics into display values. StoredObjectInfo describes one stored object,
 * keeping combined counts and byte sizes as numbers while exposing human-readable strings.
 * BinaryStorageInfo gathers those per-object entries together with file-wide totals. Both format
 * sizes through GetSizeString, so the numeric fields are the ones to use for arithmetic or sorting
 * and the string properties are for showing.
 */
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Helpers;

public class StoredObjectInfo
{
    /// <summary>
    /// Units that GetSizeString steps through; the last entry caps the scaling, so values of 1024
    /// TB and more stay in TB.
    /// </summary>
    private static readonly string[] sizes = ["B", "KB", "MB", "GB", "TB"];
    public readonly long CombinedBlobCount;
    public readonly long CombinedUncompressedSize;
    public readonly long CombinedCompressedSize;
    public readonly long CombinedWastedSize;

    /// <summary>
    /// Divides by 1024 until the value is under 1024 or the largest unit is reached, then prints at
    /// most two decimals: 1536 becomes "1.5 KB" and 1048576 becomes "1 MB". Negative input skips
    /// the loop and stays in bytes, as in "-2048 B".
    /// </summary>
    public static string GetSizeString(long val)
    {
        double d = val;
        int order = 0;
        while (d >= 1024 && order < sizes.Length - 1)
        {
            order++;
            d /= 1024;
        }

        return $"{d:0.##} {sizes[order]}";
    }

    public StoredObjectInfo(
        string name,
        string type,
        long blobCount,
        long uncompressedSize,
        string compression,
        long compressedSize,
        long actualCompressedSize)
    {
        this.Name = name;
        this.Type = type;

        this.CombinedBlobCount = blobCount;
        this.CombinedUncompressedSize = uncompressedSize;
        this.CombinedCompressedSize = compressedSize;
        // Wasted space is the size counted as compressed minus the actual compressed size; 4096
        // counted and 3000 actual give 1096 wasted.
        this.CombinedWastedSize = this.CombinedCompressedSize - actualCompressedSize;

        this.UncompressedSize = GetSizeString(uncompressedSize);
        this.Compression = compression;
        this.CompressedSize = GetSizeString(compressedSize);
        this.WastedSize = GetSizeString(this.CombinedWastedSize);
    }

    /// <summary>
    /// For an object held in several parts: totals are summed across the arrays, while the per-part
    /// values are formatted and passed to MiscHelpers.GetListString with the separator " | ".
    /// </summary>
    public StoredObjectInfo(
        string name,
        string type,
        long[] blobCount,
        long[] uncompressedSize,
        string[] compression,
        long[] compressedSize,
        long[] actualCompressedSize)
    {
        this.Name = name;
        this.Type = type;

        this.CombinedBlobCount = blobCount.Sum();
        this.CombinedUncompressedSize = uncompressedSize.Sum();
        this.CombinedCompressedSize = compressedSize.Sum();
        this.CombinedWastedSize = this.CombinedCompressedSize - actualCompressedSize.Sum();

        this.BlobCount = MiscHelpers.GetListString(blobCount, " | ");
        this.UncompressedSize = MiscHelpers.GetListString(uncompressedSize.Select(GetSizeString).ToList(), " | ");
        this.Compression = MiscHelpers.GetListString(compression, " | ");
        this.CompressedSize = MiscHelpers.GetListString(compressedSize.Select(GetSizeString).ToList(), " | ");
        // Only the wasted size is reported as one combined value rather than per part.
        this.WastedSize = GetSizeString(this.CombinedWastedSize);
    }

    public string Name { get; }
    public string Type { get; }
    public string BlobCount { get; }
    public string UncompressedSize { get; }
    public string Compression { get; }
    public string CompressedSize { get; }
    public string WastedSize { get; }

    /// <summary>
    /// Computed from the combined numbers on each read: 250 compressed of 1000 uncompressed gives
    /// 100.0 * 250 / 1000 = 25, shown as "25%".
    /// </summary>
    public string CompressionRatio => $"{Round.Int(100.0 * this.CombinedCompressedSize / this.CombinedUncompressedSize)}%";
}

public class BinaryStorageInfo
{
    public BinaryStorageInfo(
        string filePath,
        string version,
        List<StoredObjectInfo> storedObjects,
        long totalBlobCount,
        int minBlobSize,
        int unusedBlobCount,
        long unusedBlobSize,
        int continuedBlobCount,
        long continuedBlobSize,
        long uncompressedSize,
        long compressedSize,
        long wastedSize)
    {
        this.FilePath = filePath;
        this.Version = version;
        this.StoredObjects = storedObjects;
        this.TotalBlobCount = totalBlobCount;
        // Only the counts stay numeric here; each size is formatted once at construction and the
        // raw byte values are not kept.
        this.MinBlobSize = StoredObjectInfo.GetSizeString(minBlobSize);
        this.WastedSize = StoredObjectInfo.GetSizeString(wastedSize);
        this.UnusedBlobCount = unusedBlobCount;
        this.UnusedBlobSize = StoredObjectInfo.GetSizeString(unusedBlobSize);
        this.ContinuedBlobCount = continuedBlobCount;
        this.ContinuedBlobSize = StoredObjectInfo.GetSizeString(continuedBlobSize);
        this.UncompressedSize = StoredObjectInfo.GetSizeString(uncompressedSize);
        this.CompressedSize = StoredObjectInfo.GetSizeString(compressedSize);
        // Unlike StoredObjectInfo, the ratio here is fixed at construction from the raw totals.
        this.CompressionRatio = $"{Round.Int(100.0 * compressedSize / uncompressedSize)}%";
    }

    public string FilePath { get; }
    public string Version { get; }

    public List<StoredObjectInfo> StoredObjects { get; }

    public long TotalBlobCount { get; }
    public string MinBlobSize { get; }
    public string WastedSize { get; }
    public int UnusedBlobCount { get; }
    public string UnusedBlobSize { get; }
    public int ContinuedBlobCount { get; }
    public string ContinuedBlobSize { get; }
    public string UncompressedSize { get; }
    public string CompressedSize { get; }
    public string CompressionRatio { get; }
}
