using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Helpers
{
    public readonly unsafe partial struct UnsafeSpan2D<T> where T : unmanaged
    {
        /// <summary>
        /// Element x of row y; rows are RowPitch bytes apart. The index is checked in DEBUG builds
        /// only.
        /// </summary>
        public ref T this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                testIndex(x, y);
                return ref *(T*)(pointer + y * RowPitch + (long)x * sizeof(T));
            }
        }
    }

    public readonly unsafe partial struct UnsafeSpan3D<T> where T : unmanaged
    {
        /// <summary>
        /// Element x of row y of slice z; rows are RowPitch and slices SlicePitch bytes apart. The
        /// index is checked in DEBUG builds only.
        /// </summary>
        public ref T this[int x, int y, int z]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                testIndex(x, y, z);
                return ref *(T*)(pointer + z * SlicePitch + y * RowPitch + (long)x * sizeof(T));
            }
        }
    }
}
