using System.Diagnostics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Helpers.NumericConverters;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// A span around pinned/unmanaged memory.
/// Note that the span has value semantics and performs no automatic memory management.
/// </summary>
/// <typeparam name="T">The element type.</typeparam>
public readonly unsafe struct PinnedSpanL<T> where T : unmanaged
{
    /// <summary>The pointer to the first element.</summary>
    public readonly T* Pointer;

    /// <summary>The length of the span.</summary>
    public readonly long Length;

    /// <summary>The stride, i.e. the distance in elements between two logically neighboring elements. Is at least 1.</summary>
    public readonly long Stride;

    /// <summary>
    /// A null pointer marks a default span; accessors do not check it.
    /// </summary>
    public bool IsNull => Pointer == null;

    /// <summary>Whether all data elements form a single continuous memory block.</summary>
    public bool IsContinuous => Stride == 1;

    /// <summary>
    /// Construct a new <see cref="PinnedSpanL{T}"/>. Only used by library internals or derived classes.
    /// </summary>
    public PinnedSpanL(T* pointer, long length, long stride)
    {
        this.Pointer = pointer;
        this.Length = length;
        this.Stride = stride;
    }

    /// <summary>
    /// Gets the value at the index.
    /// </summary>
    /// <exception cref="IndexOutOfRangeException">Thrown when the index is outside the valid range.</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValue(long index)
    {
        CheckIndex(index); // throws
        return *(Pointer + index * Stride);
    }

    /// <summary>
    /// Gets the value at the index.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValueUnsafe(long index)
    {
        return *(Pointer + index * Stride);
    }

    /// <summary>
    /// Sets the value at the index. 
    /// </summary>
    /// <exception cref="IndexOutOfRangeException">Thrown when the index is outside the valid range.</exception>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(long index, T value)
    {
        CheckIndex(index); // throws
        *(Pointer + index * Stride) = value;
    }

    /// <summary>Sets the value at the index. </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(long index, T value)
    {
        *(Pointer + index * Stride) = value;
    }

    /// <summary>
    /// Gets a value from the span at a specified index, if the index is in range.
    /// </summary>
    /// <returns>False if the index is out of range.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(long index, out T value)
    {
        if (IsValidIndex(index))
        {
            value = *(Pointer + index * Stride);
            return true;
        }
        value = default;
        return false;
    }

    /// <summary>
    /// Returns true if the index is in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(long index)
    {
        // The ulong cast turns negative indices into huge values, so one comparison covers both
        // bounds.
        return (ulong)index < (ulong)Length;
    }

    /// <summary>
    /// Throws an exception if the index is not in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(long index)
    {
        if ((ulong)index >= (ulong)Length) ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// Throws an exception if the index range is not in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(IndexStartEndL indexExtent)
    {
        // End is inclusive, hence >= Length fails; End below Start is not detected here.
        if (indexExtent.Start < 0 | indexExtent.End >= Length) ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>Does not throw an exception in release builds.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexUnsafe(long index)
    {
        CheckIndex(index);
    }
    
    /// <summary>Does not throw an exception in release builds.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexRangeUnsafe(IndexStartEndL indexExtent)
    {
        CheckIndexRange(indexExtent);
    }
    
    /// <summary>
    /// Subtracting first means offset beyond Length is reported as an offset error and length is
    /// only checked against the remainder. Example: Length 10, offset 4, length 7 fails on length.
    /// </summary>
    private void checkOffsetLength(long offset, long length)
    {
        // Negative offsets are rejected together with offsets beyond Length.
        var availableLength = Length - offset;
        if (offset < 0 | availableLength < 0)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(offset));
        else if (length > availableLength)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));
    }

    /// <summary>
    /// Copies the full data to a new continuous memory block and returns that.
    /// Stride is ignored, i.e. the element order in the data is preserved.
    /// To only copy a part of the data use <see cref="CreateContinuousArrayCopy(long,int,bool)"/>.
    /// </summary>
    /// <param name="pinned">Whether to allocate the memory from the pinned object heap.</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the length would exceed 2146435072 elements.</exception>
    public T[] CreateContinuousArrayCopy(bool pinned=false)
    {
        // The limit keeps the later cast to int from truncating the length.
        if (Length > 2146435072L)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(Length));
        return CreateContinuousArrayCopy(0, (int)Length, pinned);
    }

    /// <summary>
    /// Copies the specified data range to a new continuous memory block and returns that.
    /// Stride is ignored, i.e. the element order in the data is preserved.
    /// To copy the full data use <see cref="CreateContinuousArrayCopy(bool)"/>.
    /// </summary>
    /// <param name="pinned">Whether to allocate the memory from the pinned object heap.</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the offset and length exceed the span.</exception>
    public T[] CreateContinuousArrayCopy(long offset, int length, bool pinned=false)
    {
        checkOffsetLength(offset, length);
        // Uninitialized is enough because both branches overwrite every element.
        var array = GC.AllocateUninitializedArray<T>(length, pinned);
        if (IsContinuous)
        {
            // Contiguous data has stride 1, so offset is applied directly in elements.
            var source = new Span<T>(Pointer+offset, length);
            var target = array.AsSpan();
            source.CopyTo(target);
        }
        else
        {
            fixed (T* targetPointer = array)
            {
                // For strided data the offset is scaled by the stride; offset 3 with stride 4
                // starts 12 elements in.
                var sourcePointer = Pointer + offset * Stride;
                for (var i = 0; i < length; i++)
                    targetPointer[i] = *(sourcePointer + i * Stride);
            }
        }
        return array;
    }

    /// <summary>
    /// Returns the data as a <see cref="ReadOnlySpan{T}"/>.
    /// If the data is not continuous in memory, the data will be copied.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the length would exceed 2146435072 elements.</exception>
    public ReadOnlySpan<T> CreateContinuousReadOnlySpan()
    {
        if (Length > 2146435072L)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(Length));
        return CreateContinuousReadOnlySpan(0, (int)Length);
    }
    
    /// <summary>
    /// Returns the data as a <see cref="ReadOnlySpan{T}"/>.
    /// If the data is not continuous in memory, the data will be copied.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified range is outside the data range.</exception>
    public ReadOnlySpan<T> CreateContinuousReadOnlySpan(long offset, int length)
    {
        // The range is only checked here on the contiguous path; the copy path checks it inside
        // the copy.
        if (IsContinuous)
        {
            checkOffsetLength(offset, length);
            return new ReadOnlySpan<T>(Pointer + offset, length);
        }
        // Pinned allocation keeps the copied data in place for the returned span.
        return new ReadOnlySpan<T>(CreateContinuousArrayCopy(offset, length, pinned:true));
    }

    /// <summary>
    /// If the data is continuous sets the span to a 1D <see cref="Span{T}"/> of the data and returns true.
    /// Otherwise returns false and sets span to default.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public bool TryGetContinuousSpan(out Span<T> span)
    {
        // Non contiguous data returns false before the length limit is tested.
        if (!IsContinuous)
        {
            span = default;
            return false;
        }
        if (Length > 2146435072L)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(Length));
        return TryGetContinuousSpan(0, (int)Length, out span);
    }
    
    /// <summary>
    /// If the data is continuous sets the span to a 1D <see cref="Span{T}"/> of the specified data range and returns true.
    /// Otherwise returns false and sets span to default.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified range is outside the data range.</exception>
    public bool TryGetContinuousSpan(int offset, int length, out Span<T> span)
    {
        if (IsContinuous)
        {
            // Checked only after the contiguity test; for strided data no check is done and false
            // is returned.
            checkOffsetLength(offset, length);

            span = new Span<T>(Pointer + offset, length);
            return true;
        }

        span = default;
        return false;
    }
    
    /// <summary>
    /// Gets a <see cref="PinnedSpanL{T}"/> representing a portion of the data in this span.
    /// <br/>The child has the same stride as this span.
    /// </summary>
    /// <param name="offset">The initial linear offset.</param>
    /// <param name="length">The length of the child span.</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified range is outside the data range.</exception>
    public PinnedSpanL<T> GetSpanL(long offset, long length)
    {
        // The child offset and length are counted in logical elements, then scaled by the stride.
        checkOffsetLength(offset, length);

        return new PinnedSpanL<T>(Pointer + offset * Stride, length, Stride);
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan{T}"/> representing the complete data in this span. 
    /// <br/>The child has the same stride as this span.
    /// </summary>
    public PinnedSpan<T> GetSpan()
    {
        if (Length > 2146435072L)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(Length));
        // Throws when Length exceeds the limit of the int sized span.
        return new PinnedSpan<T>(Pointer, (int)Length, Stride);
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan{T}"/> representing a portion of the data in this span.
    /// <br/>The child has the same stride as this span.
    /// </summary>
    /// <param name="offset">The initial linear offset.</param>
    /// <param name="length">The length of the child span.</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified range is outside the data range.</exception>
    public PinnedSpan<T> GetSpan(long offset, int length)
    {
        checkOffsetLength(offset, length);

        return new PinnedSpan<T>(Pointer + offset * Stride, length, Stride);
    }

    /// <summary>
    /// Gets a 2D <see cref="PinnedSpan2D{T}"/> representing the complete data in this <see cref="PinnedSpanL{T}"/>. 
    /// </summary>
    /// <param name="size">The size of the span (width, height).</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified size is greater than the data count.</exception>
    public PinnedSpan2D<T> GetSpan2D(Index2 size)
    {
        // Only the total count is checked against Length, assuming rows lie back to back at the
        // current stride.
        if ((long)size.X * size.Y > Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));
        // The row stride is the element stride times the width, so rows follow each other without
        // padding.
        return new PinnedSpan2D<T>(Pointer, size, new LongIndex2(Stride, Stride*size.X));
    }

    /// <summary>
    /// Gets a 3D <see cref="PinnedSpan3D{T}"/> representing the complete data in this span. 
    /// <br/>To create arbitrary formats use <see cref="GetSpan3D(QUARONEX.LibGo.Indices.Index3)"/> and <see cref="PinnedSpan3D{T}.GetSpan3D(in QUARONEX.LibGo.Indices.IndexBoundingBox)"/>.
    /// </summary>
    /// <param name="size">The size of the span (width, height, depth).</param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the specified size is greater than the data count.</exception>
    public PinnedSpan3D<T> GetSpan3D(Index3 size)
    {
        if ((long)size.X * size.Y * size.Z > Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));
        // Strides are (s, s*X, s*X*Y), a dense layout at the base stride; the product is computed
        // in long.
        return new PinnedSpan3D<T>(Pointer, size, new LongIndex3(Stride, Stride*size.X, Stride*size.X*size.Y));
    }

    /// <summary>
    /// Copies the data of this span to the target.
    /// Fully accounts for the stride.
    /// </summary>
    /// <param name="target"></param>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the target keeps insufficient data.</exception>
    public void CopyTo(in PinnedSpanL<T> target)
    {
        // Lengths must match exactly; a larger target is also rejected.
        if (Length != target.Length) ThrowHelper.ThrowArgumentOutOfRangeException(nameof(target));
        if (IsContinuous && target.IsContinuous)
        {
            // Byte count for MemoryCopy; both spans are dense here so one block copy is valid.
            var size = Length * sizeof(T);
            Buffer.MemoryCopy(Pointer, target.Pointer, size, size);
        }
        else
        {
            // Each side is stepped with its own stride, so mixed layouts are copied element by
            // element.
            for (long i = 0; i < Length; i++)
                *(target.Pointer + i * target.Stride) = *(Pointer + i * Stride);
        }
    }

    /// <summary>Sets the value at index, interpreted as a closed interval.</summary>
    /// <exception cref="IndexOutOfRangeException">If the indices are invalid.</exception>
    public void SetRange(in IndexStartEndL indexExtent, T value)
    {
        // Range is checked, then filled; an inverted range writes nothing.
        CheckIndexRange(indexExtent);
        SetRangeUnsafe(in indexExtent, value);
    }

    /// <summary>
    /// Sets the value at index, interpreted as a closed interval.
    /// <br/> Errors due to end &lt; start or out of bounds indices are not checked.
    /// </summary>
    public void SetRangeUnsafe(in IndexStartEndL indexExtent, T value)
    {
        // End is inclusive; the loop needs a positive stride to end.
        var end = Pointer + indexExtent.End * Stride;
        var p = Pointer + indexExtent.Start * Stride;
        while (p <= end)
        {
            *p = value;
            p += Stride;
        }
    }

    /// <summary>
    /// Gets an enumerator that iterates over all elements of the span.
    /// </summary>
    public Enumerator GetEnumerator()
        => new Enumerator(this);

    /// <summary>
    /// An enumerator that iterates over all elements of the span.
    /// </summary>
    public ref struct Enumerator
    {
        private readonly PinnedSpanL<T> span;
        private readonly T* end;
        private T* ptr;

        /// <summary>
        /// Constructs an enumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Enumerator(PinnedSpanL<T> span)
        {
            this.span = span;
            // One past the last logical element in stride steps.
            this.end = span.Pointer + span.Length * span.Stride;
            // Starts one stride before the first element because MoveNext advances before each
            // read.
            this.ptr = span.Pointer - span.Stride;
        }

        /// <summary>
        /// Moves to the next item.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool MoveNext()
        {
            ptr += span.Stride;
            // Ends when the pointer reaches the end; a positive stride is assumed.
            return ptr < end;
        }
    }
}
