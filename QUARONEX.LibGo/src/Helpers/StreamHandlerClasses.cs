/*
 * Implements IStreamHandler in three ways. One passes a stream through and disposes it, one also
 * disposes an extra object along with it, and one buffers writes in memory and stores them into a
 * SingleBlob on disposal.
 */
namespace QUARONEX.LibGo.Helpers;

using System;
using System.IO;

using QUARONEX.LibGo.Data.Helpers;

public class NormalStreamHandler : IStreamHandler
{
    private Stream stream;

    public NormalStreamHandler(Stream stream)
    {
        this.stream = stream;
    }

    public Stream Stream { get { return this.stream; } }

    public void Dispose()
    {
        MiscHelpers.Dispose(ref this.stream);
    }
}

public class AdditionalDisposeStreamHandler : IStreamHandler
{
    private Stream stream;
    private IDisposable additionalDispose;

    public AdditionalDisposeStreamHandler(Stream stream, IDisposable additionalDispose)
    {
        this.stream = stream;
        this.additionalDispose = additionalDispose;
    }

    public Stream Stream { get { return this.stream; } }

    public void Dispose()
    {
        MiscHelpers.Dispose(ref this.stream);
        MiscHelpers.Dispose(ref this.additionalDispose);
    }
}

/// <summary>
/// Everything written to Stream stays in memory until Dispose. Dispose hands the buffered bytes and
/// the compression type to SingleBlob.Write, then disposes the memory stream and the extra object.
/// Clearing memStream makes a second Dispose do nothing, and if Write throws, the steps after it do
/// not run.
/// </summary>
public class WriteSingleBlobStreamHandler : IStreamHandler
{
    private SingleBlob singleBlob;
    private MemoryStream memStream;
    private IDisposable additionalDispose;
    private CompressionType compressionType;

    public static CompressionType GetCompressionType(string path)
    {
        return CompressionType.None;
    }

    public WriteSingleBlobStreamHandler(SingleBlob singleBlob, IDisposable additionalDispose, CompressionType compressionType)
    {
        this.singleBlob = singleBlob;
        this.memStream = new MemoryStream();
        this.additionalDispose = additionalDispose;
        this.compressionType = compressionType;
    }

    public Stream Stream { get { return this.memStream; } }

    public void Dispose()
    {
        if (this.memStream != null)
        {
            ArraySegment<Byte> buf = this.memStream.GetBufferForced();
            this.singleBlob.Write(buf, buf.Count, this.compressionType);
            this.memStream.Dispose();
            this.memStream = null;
            MiscHelpers.Dispose(ref this.additionalDispose);
            this.singleBlob = null;
        }
    }
}
