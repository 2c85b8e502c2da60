/*
 * Serves reads from one memory block through the Stream API, keeping only a read position. Writes
 * and resizing throw.
 */
using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// A read-only, seekable stream over a block of memory whose length does not change. When made
/// from a memory owner, the owner is disposed with the stream.
/// </summary>
public sealed class FixedLengthMemoryStream : Stream
{
    private readonly ReadOnlyMemory<byte> memory;
    /// <summary>
    /// Null when the stream was made from plain memory, so disposing then frees nothing.
    /// </summary>
    private IMemoryOwner<byte>? owner;
    private long position;

    public FixedLengthMemoryStream(ReadOnlyMemory<byte> memory)
    {
        this.memory = memory;
    }

    public FixedLengthMemoryStream(IMemoryOwner<byte> owner) : this(owner.Memory)
    {
        this.owner = owner;
    }

    public override bool CanRead => true;
    public override bool CanSeek => true;
    public override bool CanWrite => false;
    public override long Length => memory.Length;

    public override long Position
    {
        get => position;
        set => position = value;
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        return Read(buffer.AsSpan(offset, count));
    }

    public override int Read(Span<byte> buffer)
    {
        // The count is clamped to the bytes left: with Length 10, position 8 and a 5-byte buffer,
        // n is 2. At the end it is 0, which tells readers the stream is done.
        int n = (int)Math.Max(0, Math.Min(buffer.Length, memory.Length - position));
        memory.Span.Slice((int)position, n).CopyTo(buffer);
        position += n;
        return n;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        // Begin, like any other origin, takes offset as absolute. End counts back from Length, so
        // offset -3 on 10 bytes gives 7.
        position = origin switch
        {
            SeekOrigin.Current => position + offset,
            SeekOrigin.End => memory.Length + offset,
            _ => offset
        };
        return position;
    }

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        // The owner is set to null after disposing it, so a second Dispose does not dispose it
        // again.
        owner?.Dispose();
        owner = null;
        base.Dispose(disposing);
    }
}
