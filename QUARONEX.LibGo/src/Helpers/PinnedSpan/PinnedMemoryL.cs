using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers.NumericConverters;


namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>Provides methods to simplify the construction of <see cref="PinnedMemoryL{T}"/> instances.</summary>
public static class PinnedMemoryL
{
    /// <summary>
    /// Construct a new <see cref="PinnedMemoryL{T}"/> using this array as source.
    /// The array stays alive as long as the <see cref="PinnedMemoryL{T}"/> is alive.
    /// </summary>
    public static PinnedMemoryL<T> Wrap<T>(T[] array) where T : unmanaged
    {
        // The wrapper receives the array, so the array is kept alive while this memory object
        // exists.
        return new(new PinnedManagedArray<T>(array), array.Length, stride: 1);
    }

    /// <summary>
    /// Construct a new <see cref="PinnedMemoryL{T}"/> using this array as source.
    /// The length is set to array.Length * sizeof{TS} / sizeof{T}.
    /// The array stays alive as long as the <see cref="PinnedMemoryL{T}"/> is alive.
    /// </summary>
    public static unsafe PinnedMemoryL<T> WrapOf<T,TS>(TS[] array) where T : unmanaged where TS:unmanaged
    {
        // Computed in long to avoid overflow; a remainder is dropped, so 3 bytes viewed as 2-byte
        // elements gives length 1.
        var arrayLength = (long)array.Length * sizeof(TS) / sizeof(T);
        return new(new PinnedManagedArray<TS>(array), arrayLength, stride: 1);
    }

    /// <summary>
    /// Construct a new <see cref="PinnedMemoryL{T}"/> using the specified number of new elements.
    /// Note that the length is NOT in bytes.
    /// </summary>
    public static PinnedMemoryL<T> Create<T>(long length, bool zero, PinnedAllocatorMode mode = PinnedAllocatorMode.Default) where T : unmanaged
    {
        // Length counts elements of T, not bytes; zero controls whether the allocation is cleared.
        return new(PinnedAllocator.Allocate<T>(length, zero, mode), length, stride: 1);
    }
}

/// <summary>
/// A memory region in unmanaged memory. The memory has no built in stride (i.e. stride=1), i.e. although the data is
/// typed the elements are stored next to each other in memory with no further padding. However the stride can be set
/// to any value when taking a span.
/// Use <see cref="PinnedMemoryL"/> to construct.
/// Note that <see cref="PinnedMemoryL{T}"/> has reference semantics because it owns the memory, i.e. it needs to be passed by reference.
/// </summary>
public sealed class PinnedMemoryL<T>:IDisposable where T : unmanaged
{
    /// <summary>
    /// Owns the memory; span points into it and is only valid until Dispose.
    /// </summary>
    private PinnedData data;

    /// <summary>
    /// The length of this base span defines Length, the maximal stride 1 view.
    /// </summary>
    private PinnedSpanL<T> span;

    /// <summary>The total length of the memory (maximal possible stride=1 span length).</summary>
    public long Length => span.Length;

    /// <summary>The stride 1 span over the whole memory.</summary>
    public PinnedSpanL<T> GetSpan() => span;

    /// <summary>Constructs a new <see cref="PinnedMemoryL{T}"/>. </summary>
    public unsafe PinnedMemoryL(PinnedData data, long length, long stride)
    {
        this.data = data;
        // The typed span is built over the untyped pointer of the owner, with the requested length
        // and stride.
        this.span = new PinnedSpanL<T>((T*)this.data.Pointer, length, stride);
    }

    /// <summary>
    /// The span is cleared before releasing the data so no pointer into freed memory remains in
    /// this object.
    /// </summary>
    public void Dispose()
    {
        span = default;
        MiscHelpers.Dispose(ref data);
    }
}
