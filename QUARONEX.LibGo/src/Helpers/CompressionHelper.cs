using System.IO.Compression;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Compresses and decompresses byte arrays with the stream format and level a CompressionType names.
/// </summary>
public static class CompressionHelper
{
    public static byte[] Compress(CompressionType compressionType, byte[] data)
    {
        if (compressionType == CompressionType.None)
            return data;
        using var output = new MemoryStream();
        using (Stream compressor = CreateStream(compressionType, output, CompressionMode.Compress))
            compressor.Write(data, 0, data.Length);
        return output.ToArray();
    }

    public static byte[] Decompress(CompressionType compressionType, byte[] data)
    {
        if (compressionType == CompressionType.None)
            return data;
        using var output = new MemoryStream();
        using (Stream decompressor = CreateStream(compressionType, new MemoryStream(data), CompressionMode.Decompress))
            decompressor.CopyTo(output);
        return output.ToArray();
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
        bool compress = mode == CompressionMode.Compress;
        switch (compressionType)
        {
            case CompressionType.DeflateFastest:
            case CompressionType.DeflateOptimal:
                return compress ? new DeflateStream(stream, Level(compressionType)) : new DeflateStream(stream, mode);
            case CompressionType.GZipFastest:
            case CompressionType.GZipOptimal:
                return compress ? new GZipStream(stream, Level(compressionType)) : new GZipStream(stream, mode);
            case CompressionType.BrotliFastest:
            case CompressionType.BrotliOptimal:
                return compress ? new BrotliStream(stream, Level(compressionType)) : new BrotliStream(stream, mode);
            default:
                throw new ArgumentOutOfRangeException(nameof(compressionType), compressionType, null);
        }
    }

    private static CompressionLevel Level(CompressionType compressionType) =>
        compressionType is CompressionType.DeflateFastest or CompressionType.GZipFastest or CompressionType.BrotliFastest
            ? CompressionLevel.Fastest : CompressionLevel.Optimal;
}
