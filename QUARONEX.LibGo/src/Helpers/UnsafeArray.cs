/*
 * Fixed-length array of unmanaged T in memory from AllocHGlobal, read and written through a
 * ref-returning indexer and released by Dispose. Copies of the struct share the same Pointer.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers
{
    public readonly unsafe struct UnsafeArray<T> : IDisposable where T : unmanaged
    {
        public readonly int Length;
        public readonly T* Pointer;

        public UnsafeArray(int length)
        {
            Length = length;
            Pointer = (T*) Marshal.AllocHGlobal(sizeof(T) * length).ToPointer();
        }

        [Conditional("ENABLE_DEBUG_CHECKS")]
        private void checkIndex(int i)
        {
            // The uint cast turns a negative i into a huge value, so -1 becomes 4294967295 and one
            // comparison rejects both ends. The check exists only in builds that define
            // ENABLE_DEBUG_CHECKS.
            if ((uint) i >= Length)
            {
                ThrowHelper.ThrowIndexOutOfRangeException();
            }
        }

        public ref T this[int i]
        {
            get
            {
                checkIndex(i);
                return ref Pointer[i];
            }
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal(new IntPtr(Pointer));
        }
    }
}
