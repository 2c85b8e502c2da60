using System;
using System.IO;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// The rest of a stream, from its current position, read into pinned memory so native code can
/// read it; the memory is freed on Dispose.
/// </summary>
public sealed class StreamData : IDisposable
{
    private readonly PinnedData data;

    public IntPtr Data => data.Pointer;
    public long Length { get; }

    public unsafe StreamData(Stream stream)
    {
        if (!stream.CanSeek)
        {
            // The length is only known once the stream is read through.
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            stream = copy;
        }

        Length = stream.Length - stream.Position;
        data = PinnedAllocator.Allocate<byte>(Length, false, PinnedAllocatorMode.Default);
        for (long done = 0; done < Length;)
        {
            int part = (int)Math.Min(Length - done, int.MaxValue);
            stream.ReadExactly(new Span<byte>((byte*)data.Pointer + done, part));
            done += part;
        }
    }

    public void Dispose() => data.Dispose();
}
