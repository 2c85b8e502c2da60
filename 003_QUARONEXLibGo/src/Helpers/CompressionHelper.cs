using System.IO.Compression;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Deflate, GZip and Brotli at their fastest or optimal level (see <see cref="CompressionType"/>).
/// </summary>
public static class CompressionHelper
{
    public static byte[] Compress(CompressionType compressionType, byte[] data)
    {
        if (compressionType == CompressionType.None)
            return data;

        using var target = new MemoryStream();
        using (var compressor = CreateStream(compressionType, target, CompressionMode.Compress))
            compressor.Write(data);
        return target.ToArray();
    }

    public static byte[] Decompress(CompressionType compressionType, byte[] data)
    {
        if (compressionType == CompressionType.None)
            return data;

        using var source = new MemoryStream(data);
        using var decompressor = CreateStream(compressionType, source, CompressionMode.Decompress);
        using var target = new MemoryStream();
        decompressor.CopyTo(target);
        return target.ToArray();
    }

    /// <summary>
    /// Fills target (sized to the uncompressed length) from the compressed data.
    /// </summary>
    public static void Decompress(CompressionType compressionType, ReadOnlyMemory<byte> compressed, Span<byte> target)
    {
        if (compressionType == CompressionType.None)
        {
            compressed.Span.Slice(0, target.Length).CopyTo(target);
            return;
        }

        using var source = new FixedLengthMemoryStream(compressed);
        using var decompressor = CreateStream(compressionType, source, CompressionMode.Decompress);
        decompressor.ReadExactly(target);
    }

    /// <summary>
    /// Compresses data into compBuffer. Where that does not make it smaller (or no compression is
    /// asked), the data is kept as it is and usedCompression is None.
    /// </summary>
    public static void TryCompress(CompressionType compressionType, ReadOnlySpan<byte> data, BufferHandler<byte> compBuffer,
        out CompressionType usedCompression, out ReadOnlySpan<byte> processed)
    {
        if (compressionType != CompressionType.None && data.Length > 0)
        {
            compBuffer.Reset();
            using (var target = compBuffer.AsStream())
            using (var compressor = CreateStream(compressionType, target, CompressionMode.Compress))
                compressor.Write(data);

            if (compBuffer.Length < data.Length)
            {
                usedCompression = compressionType;
                processed = compBuffer.GetSpan();
                return;
            }
        }

        usedCompression = CompressionType.None;
        processed = data;
    }

    /// <summary>
    /// Gives the bytes to store for data read as stored (uncompressed in uncompressed, or compressed
    /// in compressed). A null useCompression, or the one already used, keeps the stored bytes;
    /// otherwise the data is decompressed and compressed anew.
    /// </summary>
    public static void Recompress(CompressionType? useCompression, BufferHandler<byte> uncompressed, int uncompressedLength,
        CompressionType usedCompression, BufferHandler<byte> compressed, BufferHandler<byte> newCompressed,
        out CompressionType newUsedCompression, out ReadOnlySpan<byte> toSave)
    {
        if (useCompression == null || useCompression == usedCompression)
        {
            newUsedCompression = usedCompression;
            toSave = usedCompression == CompressionType.None ? uncompressed.GetSpan() : compressed.GetSpan();
            return;
        }

        if (usedCompression != CompressionType.None)
        {
            uncompressed.SetLength(uncompressedLength, false, out var target);
            Decompress(usedCompression, compressed.GetMemory(), target);
        }

        TryCompress(useCompression.Value, uncompressed.GetSpan(), newCompressed, out newUsedCompression, out toSave);
    }

    private static Stream CreateStream(CompressionType compressionType, Stream stream, CompressionMode mode)
    {
        if (mode == CompressionMode.Decompress)
        {
            return compressionType switch
            {
                CompressionType.DeflateFastest or CompressionType.DeflateOptimal => new DeflateStream(stream, mode, true),
                CompressionType.GZipFastest or CompressionType.GZipOptimal => new GZipStream(stream, mode, true),
                CompressionType.BrotliFastest or CompressionType.BrotliOptimal => new BrotliStream(stream, mode, true),
                _ => throw new NotSupportedException($"Compression type {compressionType} is not supported.")
            };
        }

        return compressionType switch
        {
            CompressionType.DeflateFastest => new DeflateStream(stream, CompressionLevel.Fastest, true),
            CompressionType.DeflateOptimal => new DeflateStream(stream, CompressionLevel.Optimal, true),
            CompressionType.GZipFastest => new GZipStream(stream, CompressionLevel.Fastest, true),
            CompressionType.GZipOptimal => new GZipStream(stream, CompressionLevel.Optimal, true),
            CompressionType.BrotliFastest => new BrotliStream(stream, CompressionLevel.Fastest, true),
            CompressionType.BrotliOptimal => new BrotliStream(stream, CompressionLevel.Optimal, true),
            _ => throw new NotSupportedException($"Compression type {compressionType} is not supported.")
        };
    }
}
