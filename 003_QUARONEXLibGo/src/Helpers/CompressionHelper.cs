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
