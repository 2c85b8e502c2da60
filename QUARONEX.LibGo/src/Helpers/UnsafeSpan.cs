using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Similar to Span&lt;T&gt; supports an IntPtr data source
    /// (Span&lt;T&gt; doesn't)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public readonly unsafe struct UnsafeSpan1D<T> where T : unmanaged
    {
        /// <summary>
        /// Exposing this as a direct field is really bad design (2020).
        /// For the moment here it increases performance at least slightly.
        /// </summary>
        private readonly T* pointer;

        public readonly int Length;

        public readonly object Parent;

        /// <summary>
        /// The view does not own data. Parent keeps the owner reachable while the view exists.
        /// </summary>
        public UnsafeSpan1D(IntPtr data, int length, object parent)
        {
            pointer = (T*)data.ToPointer();
            Length = length;
            Parent = parent;
        }

        public void Clear(T val)
        {
            for (int x = 0; x < Length; x++)
                pointer[x] = val;
        }

        [Conditional("DEBUG")]
        private void testIndex(int index)
        {
            // (uint)Length: a.Length == 0 GOOD
            if ((uint)index >= (uint)Length)
            {
                UnsafeSpanHelper.ThrowIndexOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// 2D abstraction on a raw block of memory. The stride is the size of the memory of a row of
    /// elements in bytes.
    /// </summary>
    /// <typeparam name="T">The type of the elements in the rectangle.</typeparam>
    public readonly unsafe partial struct UnsafeSpan2D<T> where T : unmanaged
    {
        /// <summary>
        /// Exposing this as a direct field is really bad design (2020).
        /// For the moment here it increases performance at least slightly.
        /// </summary>
        private readonly byte* pointer;

        /// <summary>
        /// the width of this <see cref="UnsafeSpan2D{T}"/> instance
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// the height of this <see cref="UnsafeSpan2D{T}"/> instance
        /// </summary>
        public readonly int Height;

        /// <summary>
        /// the row pitch
        /// </summary>
        public readonly long RowPitch;

        public readonly object Parent;

        /// <summary>
        /// Rows are rowPitch bytes apart, which may be more than width * sizeof(T) when rows are
        /// padded.
        /// </summary>
        public UnsafeSpan2D(IntPtr data, int width, int height, long rowPitch, object parent)
        {
            pointer = (byte*)data.ToPointer();
            Width = width;
            Height = height;
            RowPitch = rowPitch;
            Parent = parent;
        }

        /// <summary>
        /// Clears the buffer to a specified value
        /// </summary>
        /// <param name="val">The specified clearing value</param>
        public void Clear(T val)
        {
            // Row-major order, so memory is walked forward one row at a time.
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    this[x, y] = val;
                }
            }
        }

        [Conditional("DEBUG")]
        private void testIndex(int x, int y)
        {
            // (uint)Width: x.Width == 0 GOOD
            // (uint)Height: y.Height == 0 GOOD
            if ((uint)x >= (uint)Width || (uint)y >= (uint)Height)
            {
                UnsafeSpanHelper.ThrowIndexOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// 3D abstraction on a raw block of memory. The RowPitch and the SlicePitch are the sizes of
    /// the rows and slices in this <see cref="UnsafeSpan3D{T}"/> structure, respectively, in bytes.
    /// </summary>
    /// <typeparam name="T">The type of elements this <see cref="UnsafeSpan3D{T}"/> contains.</typeparam>
    public readonly unsafe partial struct UnsafeSpan3D<T> where T : unmanaged
    {
        /// <summary>
        /// Exposing this as a direct field is really bad design (2020).
        /// For the moment here it increases performance at least slightly.
        /// </summary>
        private readonly byte* pointer;

        /// <summary>
        /// the width of this <see cref="UnsafeSpan3D{T}"/> instance
        /// </summary>
        public readonly int Width;

        /// <summary>
        /// the height of this <see cref="UnsafeSpan3D{T}"/> instance
        /// </summary>
        public readonly int Height;

        /// <summary>
        /// the depth of this <see cref="UnsafeSpan3D{T}"/> instance
        /// </summary>
        public readonly int Depth;

        /// <summary>
        /// the row pitch
        /// </summary>
        public readonly long RowPitch;

        /// <summary>
        /// the slice pitch
        /// </summary>
        public readonly long SlicePitch;

        public readonly object Parent;

        /// <summary>
        /// Both pitches are in bytes, so rows and slices may carry padding.
        /// </summary>
        public UnsafeSpan3D(IntPtr data, int width, int height, int depth, long rowPitch, long slicePitch, object parent)
        {
            pointer = (byte*)data.ToPointer();
            Width = width;
            Height = height;
            Depth = depth;
            RowPitch = rowPitch;
            SlicePitch = slicePitch;
            Parent = parent;
        }

        /// <summary>
        /// Clears the buffer to a specified value
        /// </summary>
        /// <param name="val">The specified clearing value</param>
        public void Clear(T val)
        {
            // Slice, then row, then column, following the memory layout.
            for (int z = 0; z < Depth; z++)
            {
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        this[x, y, z] = val;
                    }
                }
            }
        }

        [Conditional("DEBUG")]
        private void testIndex(int x, int y, int z)
        {
            // (uint)Width: x.Width == 0 GOOD
            // (uint)Height: y.Height == 0 GOOD
            // (uint)Depth: z.Depth == 0 GOOD
            if ((uint)x >= (uint)Width || (uint)y >= (uint)Height || (uint)z >= (uint)Depth)
            {
                UnsafeSpanHelper.ThrowIndexOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Internal helper class containing throw functions
    /// </summary>
    public static class UnsafeSpanHelper
    {
        public static void ThrowIndexOutOfRangeException()
        {
            throw CreateIndexOutOfRangeException();
        }

        /// <summary>
        /// Kept out of line, so callers that can throw stay small enough to be inlined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Exception CreateIndexOutOfRangeException()
        {
            return new IndexOutOfRangeException();
        }
    }
}
