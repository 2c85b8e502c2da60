using System.Diagnostics;
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

/// <summary>
/// A span around unmanaged memory. The encompassed data can be interpreted as a 3D array.
/// Use <see cref="PinnedSpanL{T}.GetSpan3D"/> to construct.
/// Note that the span has value semantics.
/// </summary>
public readonly unsafe struct PinnedSpan3D<T> where T : unmanaged
{
    /// <summary>The pointer to the first valid element.</summary>
    public readonly T* Pointer;

    /// <summary>The size. Child spans have the same stride but a smaller size.</summary>
    public readonly Index3 Size;

    /// <summary>The stride.</summary>
    public readonly LongIndex3 Stride;

    /// <summary>
    /// A null pointer marks a default or released span; no other member checks it before
    /// dereferencing.
    /// </summary>
    public bool IsNull => Pointer == null;

    /// <summary>Whether all data elements form a single continuous memory block.</summary>
    public bool IsContinuous => Stride.X == 1 && Stride.Y == Size.X && Stride.Z == Stride.Y * Size.Y;

    public PinnedSpan3D(T* pointer, Index3 size, LongIndex3 stride)
    {
        this.Pointer = pointer;
        this.Size = size;
        this.Stride = stride;
    }

    /// <summary>
    /// Gets a value at the specified index.
    /// An exception is thrown if the index is outside the span range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValue(Index3 index)
    {
        // The check precedes the pointer arithmetic so an out of range index never reaches memory.
        CheckIndex(in index); // throws
        // The offset is computed in long because the strides are long, so large volumes do not
        // overflow int. For index (2,3,1) and strides (1,10,100) the element is at Pointer+132.
        return *(Pointer + (index.X * Stride.X + index.Y * Stride.Y + index.Z * Stride.Z));
    }

    /// <summary>
    /// Gets a value at the specified index.
    /// There is no check whether the index is inside the span range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public T GetValueUnsafe(Index3 index)
    {
        // Caller guarantees the index is in range; a negative or too large index reads outside the
        // block without any error.
        return *(Pointer + (index.X * Stride.X + index.Y * Stride.Y + index.Z * Stride.Z));
    }

    /// <summary>
    /// Sets a value at the specified index.
    /// An exception is thrown if the index is outside the span range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValue(Index3 index, T value)
    {
        CheckIndex(in index); // throws
        *(Pointer + (index.X * Stride.X + index.Y * Stride.Y + index.Z * Stride.Z)) = value;
    }

    /// <summary>
    /// Sets a value at the specified index.
    /// There is no check whether the index is inside the span range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void SetValueUnsafe(Index3 index, T value)
    {
        *(Pointer + (index.X * Stride.X + index.Y * Stride.Y + index.Z * Stride.Z)) = value;
    }

    /// <summary>
    /// Tries to get a value at the specified index.
    /// </summary>
    /// <returns>False if the index is outside the span range.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool TryGetValue(Index3 index, out T value)
    {
        // The same unsigned comparison as CheckIndex, so negative indices report false instead of
        // throwing.
        if (IsValidIndex(in index))
        {
            value = *(Pointer + (index.X * Stride.X + index.Y * Stride.Y + index.Z * Stride.Z));
            return true;
        }
        value = default;
        return false;
    }

    /// <summary>
    /// Returns true if the index is in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(in Index3 index)
    {
        // Casting to uint maps negative values to very large ones, so one comparison per axis
        // covers both bounds. The non-short-circuit & keeps the check branch free.
        return (uint) index.X < (uint) Size.X & (uint) index.Y < (uint) Size.Y & (uint) index.Z < (uint) Size.Z;
    }

    /// <summary>
    /// Throws an exception if the index is not in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(in Index3 index)
    {
        // Uses | rather than || so all three axes are tested without branching; negative values
        // fail through the uint cast.
        if ((uint) index.X >= (uint) Size.X | (uint) index.Y >= (uint) Size.Y | (uint) index.Z >= (uint) Size.Z) ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>
    /// Throws an exception if the index range (bounding box) is not in range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(in IndexBoundingBox indexExtent)
    {
        // End is inclusive, so End must be strictly below Size. A box with End smaller than Start
        // passes this check and must be rejected by the caller if that matters.
        if (indexExtent.Start.X < 0 | indexExtent.End.X >= Size.X | indexExtent.Start.Y < 0 | indexExtent.End.Y >= Size.Y | indexExtent.Start.Z < 0 | indexExtent.End.Z >= Size.Z) ThrowHelper.ThrowIndexOutOfRangeException();
    }

    /// <summary>Does not throw an exception in release builds.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexUnsafe(in Index3 index)
    {
        // Removed entirely from calls unless ENABLE_DEBUG_CHECKS is defined, including argument
        // evaluation at the call site.
        CheckIndex(in index);
    }

    /// <summary>Does not throw an exception in release builds.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexRangeUnsafe(in IndexBoundingBox indexExtent)
    {
        // Like CheckIndexUnsafe, calls vanish unless ENABLE_DEBUG_CHECKS is defined.
        CheckIndexRange(in indexExtent);
    }

    /// <summary>
    /// Copies the data to a new continuous memory block and returns that.
    /// </summary>
    public T[] CreateContinuousArrayCopy(bool pinned = false)
    {
        // The product is taken in long so that sizes like 2000x2000x1000 do not wrap before the
        // limit check.
        var longLength = (long) Size.X * Size.Y * Size.Z;
        // 2146435072 is the limit the code enforces before casting to int and allocating the
        // array.
        if (longLength > 2146435072L)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(longLength));
        var length = (int) longLength;
        // The array is left uninitialized because every element is overwritten by one of the three
        // copy paths below.
        var array = GC.AllocateUninitializedArray<T>(length, pinned);
        if (IsContinuous)
        {
            // Only valid when IsContinuous holds, so the whole block is one run of length elements
            // starting at Pointer.
            var source = new Span<T>(Pointer, length);
            var target = array.AsSpan();
            source.CopyTo(target);
        }
        else if (Stride.X == 1)
        {
            // With X stride 1 each row is contiguous, so rows are copied one at a time. Row (y,z)
            // lands at target offset Size.X*(y+z*Size.Y).
            var target = array.AsSpan();
            for (var z = 0; z < Size.Z; z++)
            for (var y = 0; y < Size.Y; y++)
            {
                var sourceRow = new Span<T>(Pointer + (y * Stride.Y + z * Stride.Z), Size.X);
                sourceRow.CopyTo(target.Slice(Size.X * (y + z * Size.Y), Size.X));
            }
        }
        else
        {
            // Fixed pins the new array for the raw pointer writes; general strides force an
            // element by element copy.
            fixed (T* targetPointer = array)
            {
                // The target is filled in x fastest, then y, then z, matching the contiguous
                // layout.
                var targetIndex = 0;
                for (var z = 0; z < Size.Z; z++)
                for (var y = 0; y < Size.Y; y++)
                {
                    var sourcePointer = Pointer + (y * Stride.Y + z * Stride.Z);
                    for (var x = 0; x < Size.X; x++)
                        targetPointer[targetIndex++] = *(sourcePointer + x * Stride.X);
                }
            }
        }

        return array;
    }

    /// <summary>
    /// Returns the data as a <see cref="ReadOnlySpan{T}"/>.
    /// If the data is not continuous in memory, the data will be copied.
    /// </summary>
    public ReadOnlySpan<T> CreateContinuousReadOnlySpan()
    {
        // Only the contiguous case can return a view on the original memory; otherwise a copy is
        // returned.
        if (IsContinuous)
        {
            var longLength = (long) Size.X * Size.Y * Size.Z;
            if (longLength > 2146435072L)
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(longLength));
            return new ReadOnlySpan<T>(Pointer, (int) longLength);
        }

        // The copy is allocated pinned so the returned span refers to memory that does not move.
        return new ReadOnlySpan<T>(CreateContinuousArrayCopy(pinned: true));
    }

    /// <summary>
    /// If the data is continuous sets the span to a 1D <see cref="Span{T}"/> of the data and returns true.
    /// Otherwise returns false and sets span to default.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public bool TryGetContinuousSpan(out Span<T> span)
    {
        // For non contiguous data no span is created and false is returned without any copying.
        if (IsContinuous)
        {
            var longLength = (long) Size.X * Size.Y * Size.Z;
            if (longLength > 2146435072L)
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(longLength));
            span = new Span<T>(Pointer, (int) longLength);
            return true;
        }

        span = default;
        return false;
    }

    /// <summary>
    /// Gets a span along an X axis.
    /// The y and z index are fixed.
    /// </summary>
    public PinnedSpan<T> GetXSpan(int y, int z)
    {
        // Only the fixed coordinates are checked; the returned span covers the full X extent.
        if ((uint) y >= (uint) Size.Y | (uint) z >= (uint) Size.Z) ThrowHelper.ThrowIndexOutOfRangeException();
        // The child keeps the X stride, so it may be non contiguous.
        return new PinnedSpan<T>(Pointer + (y * Stride.Y + z * Stride.Z), Size.X, Stride.X);
    }

    /// <summary>
    /// Gets a span along a Y axis.
    /// The x and z index are fixed.
    /// </summary>
    public PinnedSpan<T> GetYSpan(int x, int z)
    {
        if ((uint) x >= (uint) Size.X | (uint) z >= (uint) Size.Z) ThrowHelper.ThrowIndexOutOfRangeException();
        return new PinnedSpan<T>(Pointer + (x * Stride.X + z * Stride.Z), Size.Y, Stride.Y);
    }

    /// <summary>
    /// Gets a span along a Z axis.
    /// The x and y index are fixed.
    /// </summary>
    public PinnedSpan<T> GetZSpan(int x, int y)
    {
        if ((uint) x >= (uint) Size.X | (uint) y >= (uint) Size.Y) ThrowHelper.ThrowIndexOutOfRangeException();
        return new PinnedSpan<T>(Pointer + (x * Stride.X + y * Stride.Y), Size.Z, Stride.Z);
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan2D{T}"/> spanning the XY axes (Width, Height).
    /// The Z index is fixed.
    /// </summary>
    public PinnedSpan2D<T> GetXYSpan2D(int z)
    {
        if ((uint) z >= (uint) Size.Z) ThrowHelper.ThrowIndexOutOfRangeException();
        // Moving the base pointer by z*Stride.Z and dropping the Z stride gives the plane at that
        // depth.
        return new PinnedSpan2D<T>(Pointer + z * Stride.Z, new Index2(Size.X, Size.Y), new LongIndex2(Stride.X, Stride.Y));
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan2D{T}"/> spanning the XZ axes (Width, Length).
    /// The Y index is fixed.
    /// </summary>
    public PinnedSpan2D<T> GetXZSpan2D(int y)
    {
        if ((uint) y >= (uint) Size.Y) ThrowHelper.ThrowIndexOutOfRangeException();
        return new PinnedSpan2D<T>(Pointer + y * Stride.Y, new Index2(Size.X, Size.Z), new LongIndex2(Stride.X, Stride.Z));
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan2D{T}"/> spanning the YZ axes (Height, Length).
    /// The X index is fixed.
    /// </summary>
    public PinnedSpan2D<T> GetYZSpan2D(int x)
    {
        if ((uint) x >= (uint) Size.X) ThrowHelper.ThrowIndexOutOfRangeException();
        return new PinnedSpan2D<T>(Pointer + x * Stride.X, new Index2(Size.Y, Size.Z), new LongIndex2(Stride.Y, Stride.Z));
    }

    /// <summary>
    /// Gets a <see cref="PinnedSpan3D{T}"/> over the specified range.
    /// To create arbitrary formats use <see cref="PinnedSpanL{T}.GetSpan3D"/> and <see cref="GetSpan3D(in QUARONEX.LibGo.Indices.IndexBoundingBox)"/>
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException">Thrown if out of bounds or empty.</exception>
    public PinnedSpan3D<T> GetSpan3D(in IndexBoundingBox indexExtent)
    {
        // An empty box is rejected before the range check, so zero sized children cannot be
        // created here.
        if (indexExtent.IsEmpty)
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(indexExtent));
        CheckIndexRange(in indexExtent);
        // The child starts at the box origin, keeps the parent strides and takes the box size, so
        // it stays inside the parent memory.
        return new PinnedSpan3D<T>(Pointer + (indexExtent.Start.X * Stride.X + indexExtent.Start.Y * Stride.Y + indexExtent.Start.Z * Stride.Z), indexExtent.Size, Stride);
    }

    /// <summary>Sets the value at index, interpreted as a closed interval.</summary>
    /// <exception cref="IndexOutOfRangeException">Thrown if out of bounds.</exception>
    public void SetRange(in IndexBoundingBox indexExtent, T value)
    {
        // Checks bounds only; an inverted box then writes nothing because the loops do not run.
        CheckIndexRange(indexExtent);
        SetRangeUnsafe(indexExtent, value);
    }

    /// <summary>
    /// Sets the value at index, interpreted as a closed interval.
    /// <br/> Errors due to end &lt; start or out of bounds indices are not checked.
    /// </summary>
    public void SetRangeUnsafe(in IndexBoundingBox indexExtent, T value)
    {
        // Both loops use <= because End is inclusive on every axis.
        for (var z = indexExtent.Start.Z; z <= indexExtent.End.Z; z++)
        for (var y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
        {
            // Pointer comparison is used per row so the inner loop needs no index multiply;
            // Stride.X must be positive for the loop to end.
            var end = Pointer + indexExtent.End.X * Stride.X + y * Stride.Y + z * Stride.Z;
            var p = Pointer + indexExtent.Start.X * Stride.X + y * Stride.Y + z * Stride.Z;
            while (p <= end)
            {
                *p = value;
                p += Stride.X;
            }
        }
    }

    /// <summary>
    /// Gets an enumerator that iterates over all elements of the span in a 
    /// storage order dependent on the stride but ascending in an absolute
    /// sense.
    /// </summary>
    public Enumerator GetEnumerator()
        => new Enumerator(this);

    /// <summary>
    /// An enumerator that iterates over all elements of the span in a 
    /// storage order dependent on the stride but ascending in an absolute
    /// sense.
    /// </summary>
    public ref struct Enumerator
    {
        /// <summary>
        /// The enumerator walks rows in X, then advances y, then z, recomputing the row start from
        /// the strides.
        /// </summary>
        private readonly PinnedSpan3D<T> span;
        private int y;
        private int z;
        /// <summary>
        /// One past the last element of the current row; reaching it triggers the move to the next
        /// row.
        /// </summary>
        private T* endOfRow;
        private T* ptr;

        /// <summary>
        /// Constructs an enumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Enumerator(PinnedSpan3D<T> span)
        {
            this.span = span;
            this.y = 0;
            this.z = 0;
            this.endOfRow = span.Pointer + span.Size.X * span.Stride.X;
            // Starts one step before the first element because MoveNext advances before each read.
            this.ptr = span.Pointer - span.Stride.X;
        }

        /// <summary>
        /// Moves to the next item.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool MoveNext()
        {
            // Advancing first matches the constructor starting one step back, so the first call
            // lands on Pointer.
            if (span.Size.X <= 0 | span.Size.Y <= 0 | span.Size.Z <= 0)
                return false;
            ptr += span.Stride.X;
            // Compares pointers, so the X stride must be positive for the row end to be reached.
            if (ptr >= endOfRow)
            {
                y++;
                if (y >= span.Size.Y)
                {
                    y = 0;
                    z++;
                    // Returning here ends iteration after the last row; a span with any size of
                    // zero has already ended at the check above.
                    if (z >= span.Size.Z)
                        return false;
                }

                // The row start is computed from the base, not from the previous pointer, so
                // padding between rows is skipped.
                ptr = span.Pointer + y * span.Stride.Y + z * span.Stride.Z;
                endOfRow = ptr + span.Size.X * span.Stride.X;
            }

            return true;
        }
    }
}
