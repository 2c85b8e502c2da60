/*
 * Provides a strided view over pinned unmanaged memory made of a raw pointer, an item count and a
 * step in elements, so item i lives at Pointer[i * Stride]. The checked accessors validate against
 * Length before dereferencing, while the Unsafe variants skip the check and rely on the caller.
 * Slices, 2D/3D reshapes and span conversions derive new pointers and strides from these three
 * fields without copying. Data is copied only when a packed result is requested from a strided
 * view, or by CopyTo. Static helpers add linear interpolation between neighbouring items.
 */
using System.Collections;
using System.Diagnostics;
using System.Numerics;
using System.Runtime;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public static class PinnedSpan
{
    /// <summary>
    /// Blends items (int)p and (int)p + 1 linearly. For example, p = 3.25 reads items 3 and 4 with
    /// weights 0.75 and 0.25. There is no bounds check, so item (int)p + 1 must exist even when p
    /// is integral, because that item is still read and multiplied by weight 0.
    /// </summary>
    public static unsafe float GetLinearUnsafe(this in PinnedSpan<float> image, float p)
    {
        var b0 = (int)p;
        var b1 = b0 + 1;
        var wb1 = p - b0;
        var wb0 = 1 - wb1;

        var pixel0 = *(image.Pointer + b0 * image.Stride);
        var pixel1 = *(image.Pointer + b1 * image.Stride);

        return wb0 * pixel0 + wb1 * pixel1;
    }

    /// <summary>
    /// Same interpolation as the float overload, applied to both Vector2 components.
    /// </summary>
    public static unsafe Vector2 GetLinearUnsafe(this in PinnedSpan<Vector2> image, float p)
    {
        var b0 = (int)p;
        var b1 = b0 + 1;
        var wb1 = p - b0;
        var wb0 = 1 - wb1;

        var pixel0 = *(image.Pointer + b0 * image.Stride);
        var pixel1 = *(image.Pointer + b1 * image.Stride);

        return wb0 * pixel0 + wb1 * pixel1;
    }


    /// <summary>
    /// Same interpolation, scaling all three Vector3 components.
    /// </summary>
    public static unsafe Vector3 GetLinearUnsafe(this in PinnedSpan<Vector3> image, float p)
    {
        var b0 = (int)p;
        var b1 = b0 + 1;
        var wb1 = p - b0;
        var wb0 = 1 - wb1;

        var pixel0 = *(image.Pointer + b0 * image.Stride);
        var pixel1 = *(image.Pointer + b1 * image.Stride);

        return wb0 * pixel0 + wb1 * pixel1;
    }

    public static unsafe double GetLinearUnsafe(this in PinnedSpan<double> image, float p)
    {
        var b0 = (int)p;
        var b1 = b0 + 1;
        // The weights are widened to double so the blend runs in double precision, although the
        // position p is still a float.
        double wb1 = p - b0;
        var wb0 = 1 - wb1;

        var pixel0 = *(image.Pointer + b0 * image.Stride);
        var pixel1 = *(image.Pointer + b1 * image.Stride);

        return wb0 * pixel0 + wb1 * pixel1;
    }
}

public readonly unsafe struct PinnedSpan<T> : IEnumerable<T> where T : unmanaged
{
    public readonly T* Pointer;
    public readonly int Length;
    /// <summary>
    /// This is the step in elements, not bytes, between consecutive items. A value of 1 means the
    /// items are packed, which enables the block-copy and Span&lt;T&gt; paths below.
    /// </summary>
    public readonly long Stride;

    public bool IsNull => Pointer == null;
    public bool IsContinuous => Stride == 1;

    public IndexStartEnd GetFullIndexExtent() => new IndexStartEnd(Length);

    public PinnedSpan(T* pointer, int length, long stride)
    {
        Pointer = pointer;
        Length = length;
        Stride = stride;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValue(int index)
    {
        CheckIndex(index);
        return Pointer[index * Stride];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValueUnsafe(int index) => Pointer[index * Stride];

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(int index, T value)
    {
        CheckIndex(index);
        Pointer[index * Stride] = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(int index, T value) => Pointer[index * Stride] = value;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(int index, out T value)
    {
        if (IsValidIndex(index))
        {
            value = Pointer[index * Stride];
            return true;
        }

        value = default;
        return false;
    }

    /// <summary>
    /// The unsigned cast folds the negative check into one comparison. Index -1 becomes 4294967295,
    /// which fails against any Length.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(int index) => (uint)index < (uint)Length;

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(int index)
    {
        if ((uint)index >= (uint)Length)
            ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// End is inclusive, so the largest accepted extent ends at Length - 1. The non-short-circuit |
    /// evaluates both bounds without a branch.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(IndexStartEnd indexExtent)
    {
        if (indexExtent.Start < 0 | indexExtent.End >= Length)
            ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// These calls are removed unless ENABLE_DEBUG_CHECKS is defined. That lets the Unsafe paths be
    /// verified in debug builds at no cost otherwise.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexUnsafe(int index) => CheckIndex(index);

    [Conditional("ENABLE_DEBUG_CHECKS")]
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRangeUnsafe(IndexStartEnd indexExtent) => CheckIndexRange(indexExtent);

    /// <summary>
    /// Rejects an offset outside 0..Length and a length beyond the items that remain. With Length
    /// 10 and offset 8, two items remain, so length 3 throws on length. The remainder is computed
    /// in long.
    /// </summary>
    private void checkOffsetLength(int offset, int length)
    {
        var l = (long)Length - offset;
        if (offset < 0 | l < 0)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(offset));
        if (length > l)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(length));
    }

    public T[] CreateContinuousArrayCopy(bool pinned = false) => CreateContinuousArrayCopy(0, Length, pinned);

    /// <summary>
    /// Produces a packed copy of length items starting at offset. When Stride is 1 it is one span
    /// copy; otherwise a gather steps Stride elements in the source for each target slot. The array
    /// can be left uninitialized because every slot is written, and pinned requests a pinned-heap
    /// array.
    /// </summary>
    public T[] CreateContinuousArrayCopy(int offset, int length, bool pinned = false)
    {
        checkOffsetLength(offset, length);

        var array = GC.AllocateUninitializedArray<T>(length, pinned);
        if (IsContinuous)
        {
            var span = new Span<T>(Pointer + offset, length);
            span.CopyTo(array);
        }
        else
        {
            // The array is fixed for the gather loop because it is written through a pointer and a
            // non-pinned array could otherwise move during the writes.
            fixed (T* dst = array)
            {
                var src = Pointer + offset * Stride;
                for (int i = 0; i < length; i++)
                    dst[i] = src[i * Stride];
            }
        }

        return array;
    }

    public ReadOnlySpan<T> CreateContinuousReadOnlySpan() => CreateContinuousReadOnlySpan(0, Length);

    /// <summary>
    /// A contiguous view returns a span over the original memory, so it sees later writes. A
    /// strided view returns a span over a new pinned copy that is detached from the source.
    /// </summary>
    public ReadOnlySpan<T> CreateContinuousReadOnlySpan(int offset, int length)
    {
        if (IsContinuous)
        {
            checkOffsetLength(offset, length);
            return new ReadOnlySpan<T>(Pointer + offset, length);
        }

        return new ReadOnlySpan<T>(CreateContinuousArrayCopy(offset, length, true));
    }

    public bool TryGetContinuousSpan(out Span<T> span)
        => TryGetContinuousSpan(0, Length, out span);

    /// <summary>
    /// Succeeds only when Stride is 1, because Span&lt;T&gt; cannot express gaps between items. On
    /// false the caller must use the strided accessors.
    /// </summary>
    public bool TryGetContinuousSpan(int offset, int length, out Span<T> span)
    {
        if (IsContinuous)
        {
            checkOffsetLength(offset, length);
            span = new Span<T>(Pointer + offset, length);
            return true;
        }

        span = default;
        return false;
    }


    /// <summary>
    /// The offset counts items, so it is scaled by Stride. For example, Stride 3 and offset 2 start
    /// the slice 6 elements past Pointer, and the slice keeps the same stride.
    /// </summary>
    public PinnedSpan<T> GetSpan(int offset, int length)
    {
        checkOffsetLength(offset, length);
        return new PinnedSpan<T>(Pointer + offset * Stride, length, Stride);
    }


    public PinnedSpanL<T> GetSpanL() => new PinnedSpanL<T>(Pointer, Length, Stride);

    public PinnedSpanL<T> GetSpanL(int offset, int length)
    {
        checkOffsetLength(offset, length);
        return new PinnedSpanL<T>(Pointer + offset * Stride, length, Stride);
    }

    /// <summary>
    /// Reads the items as a row-major grid in which X steps by Stride and Y by a whole row, Stride
    /// * size.X. With Stride 2 and size (4, 3), the steps are 2 and 8 and the grid needs 12 items.
    /// </summary>
    public PinnedSpan2D<T> GetSpan2D(Index2 size)
    {
        if (((long)size.X * size.Y) > Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));

        return new PinnedSpan2D<T>(Pointer, size, new(Stride, Stride * size.X));
    }

    /// <summary>
    /// Adds a third step on top of the 2D layout, one full plane of Stride * size.X * size.Y
    /// elements.
    /// </summary>
    public PinnedSpan3D<T> GetSpan3D(Index3 size)
    {
        if (((long)size.X * size.Y * size.Z) > Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(size));

        return new PinnedSpan3D<T>(Pointer, size, new(Stride, Stride * size.X, Stride * size.X * size.Y));
    }

    /// <summary>
    /// The lengths must match exactly. When both sides are packed, the data moves as one block of
    /// Length * sizeof(T) bytes; otherwise each item is copied through both strides.
    /// </summary>
    public void CopyTo(in PinnedSpan<T> target)
    {
        if (Length != target.Length)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(target));

        if (IsContinuous && target.IsContinuous)
        {
            long length = (long)Length * sizeof(T);
            Buffer.MemoryCopy(Pointer, target.Pointer, length, length);
        }
        else
        {
            for (long i = 0; i < Length; i++)
                target.Pointer[i * target.Stride] = Pointer[i * Stride];
        }
    }

    public void SetRange(in IndexStartEnd indexExtent, T value)
    {
        CheckIndexRange(indexExtent);
        SetRangeUnsafe(indexExtent, value);
    }

    /// <summary>
    /// Writes value to every item from Start through End inclusive by moving the pointer Stride
    /// elements at a time. Without CheckIndexRange, the caller must keep the extent inside the
    /// span.
    /// </summary>
    public void SetRangeUnsafe(in IndexStartEnd indexExtent, T value)
    {
        var last = Pointer + indexExtent.End * Stride;
        for (var first = Pointer + indexExtent.Start * Stride; first <= last; first += Stride)
            *first = value;
    }

    #region enumerable interface

    /// <summary>
    /// The interface iterators capture a copy of the span and read each item with GetValueUnsafe. A
    /// foreach over a PinnedSpan&lt;T&gt; variable binds to the public GetEnumerator instead.
    /// </summary>
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        for (int i = 0; i < Length; i++)
            yield return GetValueUnsafe(i);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        for (int i = 0; i < Length; i++)
            yield return GetValueUnsafe(i);
    }

    public Enumerator GetEnumerator() => new Enumerator(this);

    public ref struct Enumerator
    {
        private readonly PinnedSpan<T> span;
        private readonly T* end;

        private T* ptr;

        /// <summary>
        /// ptr starts one step before the first item so that the first MoveNext lands on it, and
        /// end is one step past the last item. With Length 3 and Stride 2, ptr visits offsets 0, 2
        /// and 4, and reaching 6 stops the loop; with Length 0, the first MoveNext returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Enumerator(PinnedSpan<T> span)
        {
            this.span = span;
            end = span.Pointer + span.Length * span.Stride;
            ptr = span.Pointer - span.Stride;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool MoveNext()
        {
            ptr += span.Stride;
            return ptr < end;
        }
    }

    #endregion enumerable interface
}
