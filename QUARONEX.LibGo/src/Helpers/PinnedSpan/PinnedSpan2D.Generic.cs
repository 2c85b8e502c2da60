/*
 * Describes a 2D grid of unmanaged values at a raw pointer, with element (x, y) at Pointer + x *
 * Stride.X + y * Stride.Y, so one struct can describe a packed buffer, a padded layout or a
 * sub-rectangle without copying. Checked accessors compare indices with Size and throw, while the
 * Unsafe ones skip the check. Explicit ISpan2D members forward to the public methods. Copy helpers
 * take the fastest path the stride layout allows, and GetSpan2D plus the row and column getters
 * hand out views over the same memory, which Enumerator walks row by row.
 */
using System.Runtime.CompilerServices;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;
using System.Numerics;

namespace QUARONEX.LibGo.Helpers.PinnedSpan;

public readonly partial struct PinnedSpan2D<T>: ISpan2D<T> where T : unmanaged
{
    /// <summary>
    /// Address of element (0, 0); nothing in this struct frees the memory it points to.
    /// </summary>
    public readonly unsafe T* Pointer;
    public readonly Index2 Size;
    /// <summary>
    /// Steps are counted in elements, not bytes, because arithmetic on T* already scales by
    /// sizeof(T).
    /// </summary>
    public readonly LongIndex2 Stride;
    public unsafe bool IsNull => Pointer == null;
    /// <summary>
    /// True only for row-major packing with no row padding: Size (4, 3) needs Stride (1, 4), while
    /// Stride (1, 5) leaves a gap after each row and fails.
    /// </summary>
    public bool IsContinuous => Stride.X == 1 && Stride.Y == Size.X;
    
    /// <summary>
    /// All pixels of the span, from (0, 0).
    /// </summary>
    public IndexExtent GetFullIndexExtent() => new IndexExtent(0, 0, Size.X - 1, Size.Y - 1);

    public unsafe PinnedSpan2D(T* pointer, Index2 size, LongIndex2 stride)
    {
        Pointer = pointer;
        Size = size;
        Stride = stride;
    }

    /// <summary>
    /// The explicit ISpan2D members below only forward, so their behaviour follows the public
    /// GetRefValue, GetRefValueUnsafe, GetValue and SetValue methods.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    ref T ISpan2D<T>.GetDangerousRefValue(int x, int y)
    {
        return ref GetRefValue(x, y);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    ref T ISpan2D<T>.GetDangerousRefValue(Index2 index)
    {
        return ref GetRefValue(index);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    ref T ISpan2D<T>.GetDangerousRefValueUnsafe(int x, int y)
    {
        return ref GetRefValueUnsafe(x, y);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    ref T ISpan2D<T>.GetDangerousRefValueUnsafe(Index2 index)
    {
        return ref GetRefValueUnsafe(index);
    }

    Index2 ISpan2D.GetSize()
    {
        return Size;
    }
        
    T ISpan2D<T>.this[int x, int y]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => GetValue(x, y);
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => SetValue(x, y, value);
    }
        
    /// <summary>
    /// Only the Index2 indexer is public; the (x, y) indexer is reachable through ISpan2D only.
    /// </summary>
    public T this[Index2 index]
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        get => GetValue(index);
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        set => SetValue(index, value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe T GetValue(int x, int y)
    {
        CheckIndex(x, y);
        // The offset is computed in long because the strides are long; e.g. Stride (1, 10) with x
        // 3 and y 2 reads Pointer + 23.
        return *(Pointer + x * Stride.X + y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe T GetValue(Index2 index)
    {
        CheckIndex(index);
        return *(Pointer + index.X * Stride.X + index.Y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe T GetValueUnsafe(int x, int y)
    {
        // No bounds check: the caller must keep 0 <= x < Size.X and 0 <= y < Size.Y, or memory
        // outside the view is read.
        return *(Pointer + x * Stride.X + y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe T GetValueUnsafe(Index2 index)
    {
        return *(Pointer + index.X * Stride.X + index.Y * Stride.Y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe bool TryGetValue(int x, int y, out T value)
    {
        // Out-of-range indices give false and default(T) instead of an exception.
        if (IsValidIndex(x, y))
        {
            value = *(Pointer + x * Stride.X + y * Stride.Y);
            return true;
        }
        value = default;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe bool TryGetValue(Index2 index, out T value)
    {
        if (IsValidIndex(index))
        {
            value = *(Pointer + index.X * Stride.X + index.Y * Stride.Y);
            return true;
        }
        value = default;
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe void SetValue(int x, int y, T value)
    {
        // The check runs before the write, so an invalid index throws without touching memory.
        CheckIndex(x, y);
        *(Pointer + x * Stride.X + y * Stride.Y) = value;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe void SetValue(Index2 index, T value)
    {
        CheckIndex(index);
        *(Pointer + index.X * Stride.X + index.Y * Stride.Y) = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe void SetValueUnsafe(int x, int y, T value)
    {
        *(Pointer + x * Stride.X + y * Stride.Y) = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public unsafe void SetValueUnsafe(Index2 index, T value)
    {
        *(Pointer + index.X * Stride.X + index.Y * Stride.Y) = value;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(int x, int y)
    {
        // Casting to uint turns a negative index into a value above any int Size, so one
        // comparison per axis rejects both below 0 and too large; & evaluates both sides without
        // short-circuiting.
        return (uint)x < (uint)Size.X & (uint)y < (uint)Size.Y;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public bool IsValidIndex(Index2 index)
    {
        return (uint)index.X < (uint)Size.X & (uint)index.Y < (uint)Size.Y;
    }
        
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(int x, int y)
    {
        if ((uint)x >= (uint)Size.X | (uint)y >= (uint)Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndex(Index2 index)
    {
        if ((uint)index.X >= (uint)Size.X | (uint)index.Y >= (uint)Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }
    /// <summary>
    /// End is inclusive, so an extent ending at Size - 1 on each axis is the largest that passes.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public void CheckIndexRange(in IndexExtent indexExtent)
    {
        if (indexExtent.Start.X < 0 | indexExtent.End.X >= Size.X |
            indexExtent.Start.Y < 0 | indexExtent.End.Y >= Size.Y)
        {
            ThrowHelper.ThrowIndexOutOfRangeException();
        }
    }

    /// <summary>
    /// With the Conditional attribute, calls to this method are removed at compile time unless
    /// ENABLE_DEBUG_CHECKS is defined, so Unsafe paths pay for the check only in such builds.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [System.Diagnostics.Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexUnsafe(int x, int y)
    {
        CheckIndex(x, y);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [System.Diagnostics.Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexUnsafe(Index2 index)
    {
        CheckIndex(index);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    [System.Diagnostics.Conditional("ENABLE_DEBUG_CHECKS")]
    public void CheckIndexRangeUnsafe(in IndexExtent indexExtent)
    {
        CheckIndexRange(in indexExtent);
    }

    /// <summary>
    /// Only the Sizes must match, not the Strides, so this can copy between differently laid-out
    /// views element by element.
    /// </summary>
    public void CopyTo(in PinnedSpan2D<T> target)
    {
        if (!Size.Equals(target.Size))
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(target));

        for (int y = 0; y < Size.Y; y++)
            for (int x = 0; x < Size.X; x++)
                target.SetValueUnsafe(x, y, GetValueUnsafe(x, y));
    }

    public unsafe T[] CreateContinuousArrayCopy(bool pinned = false)
    {
        long longLength = (long)Size.X * Size.Y;
        // Counts above this limit are rejected before the cast to int, which would otherwise wrap
        // around.
        if (longLength > 2146435072L)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(longLength));
        }

        int length = (int)longLength;
        // Skipping zero-initialisation is fine because every slot is written below; pinned: true
        // asks the GC to keep the array at a fixed address.
        T[] copy = GC.AllocateUninitializedArray<T>(length, pinned);

        // Picks one of three paths: a single block copy when packed, a copy per row when X is
        // contiguous, and element-by-element copying otherwise.
        if (IsContinuous)
        {
            Span<T> source = new Span<T>(Pointer, length);
            Span<T> target = copy.AsSpan();
            source.CopyTo(target);
        }
        else if (Stride.X == 1)
        {
            Span<T> target = copy.AsSpan();
            for (int y = 0; y < Size.Y; y++)
            {
                Span<T> source = new Span<T>(Pointer + y * Stride.Y, Size.X);
                // Row y lands at y * Size.X in the packed copy; e.g. with Size.X 4, row 2 starts
                // at index 8.
                source.CopyTo(target.Slice(y * Size.X, Size.X));
            }
        }
        else
        {
            fixed (T* targetPointer = copy)
            {
                int i = 0;
                for (int y = 0; y < Size.Y; y++)
                {
                    T* sourcePointer = Pointer + y * Stride.Y;
                    for (int x = 0; x < Size.X; x++)
                    {
                        // The target index i only ever increases, so the copy comes out packed
                        // whatever the source strides are.
                        targetPointer[i++] = *(sourcePointer + x * Stride.X);
                    }
                }
            }
        }
        return copy;
    }

    /// <summary>
    /// A packed view yields a span straight over the pointer, so later writes through the view show
    /// up in it. Any other layout yields a span over a fresh pinned copy, which does not follow
    /// later writes.
    /// </summary>
    public unsafe ReadOnlySpan<T> CreateContinuousReadOnlySpan()
    {
        if (IsContinuous)
        {
            long longLength = (long)Size.X * Size.Y;
            if (longLength > 2146435072L)
            {
                ThrowHelper.ThrowArgumentOutOfRangeException("longLength");
            }

            int length = (int)longLength;
            return new ReadOnlySpan<T>(Pointer, length);
        }
        return new ReadOnlySpan<T>(CreateContinuousArrayCopy(pinned: true));
    }

    /// <summary>
    /// Only packed views succeed; strided ones return false with a default span instead of copying.
    /// </summary>
    public unsafe bool TryGetContinuousSpan(out Span<T> span)
    {
        if (IsContinuous)
        {
            long longLength = (long)Size.X * Size.Y;
            if (longLength > 2146435072L)
            {
                ThrowHelper.ThrowArgumentOutOfRangeException(nameof(longLength));
            }

            int length = (int)longLength;
            span = new Span<T>(Pointer, length);
            return true;
        }
        span = default;
        return false;
    }

    public unsafe PinnedSpan<T> GetRowSpan(int y)
    {
        // Comparing uint with int widens both to long, and a negative y cast to uint is large, so
        // it still fails here.
        if ((uint)y >= Size.Y)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException("y");
        }

        // The row keeps Stride.X as its step, so it is valid when X is strided too.
        return new PinnedSpan<T>(Pointer + y * Stride.Y, Size.X, Stride.X);
    }

    public unsafe PinnedSpan<T> GetColumnSpan(int x)
    {
        if ((uint)x >= Size.X)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(x));
        }

        // A column steps by Stride.Y, so its elements are generally not adjacent in memory.
        return new PinnedSpan<T>(Pointer + x * Stride.X, Size.Y, Stride.Y);
    }

    /// <summary>
    /// The sub-view shares memory and the parent's Stride; only the origin moves, e.g. Start (2, 1)
    /// with Stride (1, 10) starts at Pointer + 12.
    /// </summary>
    public unsafe PinnedSpan2D<T> GetSpan2D(in IndexExtent indexExtent)
    {
        if (indexExtent.isEmpty)
        {
            ThrowHelper.ThrowArgumentOutOfRangeException(nameof(indexExtent));
        }
        CheckIndexRange(in indexExtent);

        return new PinnedSpan2D<T>(
            Pointer + indexExtent.Start.X * Stride.X + indexExtent.Start.Y * Stride.Y,
            indexExtent.Size, Stride);
    }

    public unsafe void SetAll(T value)
    {
        for (int y = 0; y < Size.Y; y++)
        {
            // Loops up to the address of the row's last element, which assumes a positive
            // Stride.X; with Size.X 0 the limit lies before the row start, so nothing is written.
            T* pointerMax = Pointer + (Size.X - 1) * Stride.X + y * Stride.Y;
            T* pointer = Pointer + y * Stride.Y;
            while (pointer <= pointerMax)
            {
                *pointer = value;
                pointer += Stride.X;
            }
        }
    }

    public void SetRange(in IndexExtent indexExtent, T value)
    {
        CheckIndexRange(in indexExtent);
        SetRangeUnsafe(in indexExtent, value);
    }
        
    /// <summary>
    /// No range check: Start and End are used as given, with End inclusive on both axes.
    /// </summary>
    public unsafe void SetRangeUnsafe(in IndexExtent indexExtent, T value)
    {
        for (int y = indexExtent.Start.Y; y <= indexExtent.End.Y; y++)
        {
            T* pointerMax = Pointer + indexExtent.End.X * Stride.X + y * Stride.Y;
            T* pointer = Pointer + indexExtent.Start.X * Stride.X + y * Stride.Y;
            while (pointer <= pointerMax)
            {
                *pointer = value;
                pointer += Stride.X;
            }
        }
    }

    /// <summary>
    /// Returns an enumerator positioned before element (0, 0).
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    public Enumerator GetEnumerator() => new Enumerator(this);

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    void ISpan2D<T>.SetRange(in IndexExtent indexExtent, T value)
    {
        SetRange(in indexExtent, value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    void ISpan2D<T>.SetRangeUnsafe(in IndexExtent indexExtent, T value)
    {
        SetRangeUnsafe(in indexExtent, value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
    void ISpan2D.CheckIndexRange(in IndexExtent indexExtent)
    {
        CheckIndexRange(in indexExtent);
    }

    /// <summary>
    /// Keeps a raw pointer to the current element and the one-past-end address of the current row.
    /// For example, Size (2, 2) with Stride (1, 5) visits Pointer, Pointer + 1, Pointer + 5 and
    /// Pointer + 6, then returns false.
    /// </summary>
    public ref struct Enumerator
    {
        private readonly PinnedSpan2D<T> span;
        private int y;
        private unsafe T* endOfRow;
        private unsafe T* ptr;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal unsafe Enumerator(PinnedSpan2D<T> span)
        {
            this.span = span;
            this.y = 0;
            this.endOfRow = span.Pointer + span.Size.X * span.Stride.X;
            // Starting one step before (0, 0) lets the first MoveNext land exactly on it.
            this.ptr = span.Pointer - span.Stride.X;
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe bool MoveNext()
        {
            ptr += span.Stride.X;
            // A loop rather than a single test, so rows with Size.X of 0 are all skipped within
            // one call.
            while (ptr >= endOfRow)
            {
                // Returns false once all Size.Y rows are done; an empty Size.Y yields no
                // element.
                if (++y >= span.Size.Y)
                {
                    return false;
                }
                ptr = span.Pointer + y * span.Stride.Y;
                endOfRow = ptr + span.Size.X * span.Stride.X;
            }
            // When Size.X is positive and Size.Y is 0, the loop above is skipped, so this test is
            // what returns false.
            return y < span.Size.Y;
        }
    }
}
