using System.Buffers;

namespace QUARONEX.LibGo.Helpers;

public static class BufferHandler
{
    /// <summary>
    /// A buffer for short use, rented from the shared memory pool and returned on Dispose; length items in use
    /// (the RaLe reader reads its fixed-size WKT field into GetSpan()).
    /// </summary>
    public static BufferHandler<T> CreateTemp<T>(int length = 0)
    {
        var handler = new BufferHandler<T>(PooledBufferAllocator<T>.Instance);
        if (length > 0)
            handler.SetLength(length, false, out _);
        return handler;
    }

    public static BufferHandler<T> Create<T>(IBufferAllocator<T> allocator)
    {
        return new BufferHandler<T>(allocator);
    }

    /// <summary>
    /// Works on the given memory and never grows beyond it; the memory stays the caller's.
    /// </summary>
    public static BufferHandler<T> CreateWithFixedCapacity<T>(MemoryManager<T> memory)
    {
        return new BufferHandler<T>(memory.Memory);
    }

    public static Stream AsStream(this BufferHandler<byte> handler)
    {
        return new BufferHandlerStream(handler);
    }

    private sealed class PooledBufferAllocator<T> : IBufferAllocator<T>
    {
        public static readonly PooledBufferAllocator<T> Instance = new();

        public IMemoryOwner<T> Allocate(int minimumLength)
        {
            return MemoryPool<T>.Shared.Rent(minimumLength);
        }
    }

    /// <summary>
    /// Writes append to the buffer (or overwrite from the position), reads return what was written.
    /// </summary>
    private sealed class BufferHandlerStream(BufferHandler<byte> handler) : Stream
    {
        private long position;

        public override bool CanRead => true;
        public override bool CanSeek => true;
        public override bool CanWrite => true;
        public override long Length => handler.Length;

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
            int n = (int)Math.Max(0, Math.Min(count, handler.Length - position));
            handler.GetSpan().Slice((int)position, n).CopyTo(buffer.AsSpan(offset, n));
            position += n;
            return n;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            long end = position + count;
            if (end > handler.Length)
                handler.SetLength((int)end, true, out _);
            buffer.AsSpan(offset, count).CopyTo(handler.GetSpan().Slice((int)position));
            position = end;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            position = origin switch
            {
                SeekOrigin.Current => position + offset,
                SeekOrigin.End => handler.Length + offset,
                _ => offset
            };
            return position;
        }

        public override void SetLength(long value)
        {
            handler.SetLength((int)value, true, out _);
        }
    }
}

/// <summary>
/// A growable buffer of T: the memory comes from an allocator and is replaced by a larger one when
/// a longer length is set. Length is the part in use.
/// </summary>
public sealed class BufferHandler<T> : IDisposable
{
    private readonly IBufferAllocator<T>? allocator;
    private IMemoryOwner<T>? owner;
    private Memory<T> memory;
    private int length;

    internal BufferHandler(IBufferAllocator<T> allocator)
    {
        this.allocator = allocator;
    }

    internal BufferHandler(Memory<T> fixedMemory)
    {
        memory = fixedMemory;
    }

    public int Length => length;

    public Memory<T> GetMemory() => memory.Slice(0, length);

    public Span<T> GetSpan() => memory.Span.Slice(0, length);

    /// <summary>
    /// Sets the used length, allocating a larger memory if needed. With keepData the used part is
    /// carried over into a new memory.
    /// </summary>
    public void SetLength(int newLength, bool keepData, out Span<T> target)
    {
        if (newLength > memory.Length)
        {
            if (allocator == null)
                throw new InvalidOperationException($"The buffer has a fixed capacity of {memory.Length} and cannot hold {newLength} items.");

            var newOwner = allocator.Allocate(Math.Max(newLength, memory.Length * 2));
            if (keepData)
                memory.Slice(0, length).CopyTo(newOwner.Memory);
            owner?.Dispose();
            owner = newOwner;
            memory = newOwner.Memory;
        }

        length = newLength;
        target = memory.Span.Slice(0, length);
    }

    /// <summary>
    /// Empties the buffer; its memory is kept for reuse.
    /// </summary>
    public void Reset()
    {
        length = 0;
    }

    /// <summary>
    /// Takes over owner's memory (disposed with the handler) with length items in use, in place of
    /// the current memory.
    /// </summary>
    public void ReplaceMemoryOwner(IMemoryOwner<T> newOwner, int newLength)
    {
        owner?.Dispose();
        owner = newOwner;
        memory = newOwner.Memory;
        length = newLength;
    }

    /// <summary>
    /// Hands the memory (cut to the used length) to the caller, who then disposes it; the handler
    /// is empty afterwards.
    /// </summary>
    public IMemoryOwner<T> ReleaseMemoryOwner()
    {
        var released = new SlicedOwner(owner, memory.Slice(0, length));
        owner = null;
        memory = Memory<T>.Empty;
        length = 0;
        return released;
    }

    public void Dispose()
    {
        owner?.Dispose();
        owner = null;
        memory = Memory<T>.Empty;
        length = 0;
    }

    private sealed class SlicedOwner(IMemoryOwner<T>? inner, Memory<T> memory) : IMemoryOwner<T>
    {
        public Memory<T> Memory => memory;

        public void Dispose()
        {
            inner?.Dispose();
        }
    }
}
