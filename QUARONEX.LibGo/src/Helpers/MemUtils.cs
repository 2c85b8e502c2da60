/*
 * Allocates unmanaged memory at a chosen alignment and frees it through a pointer stored just
 * below the aligned address. AlignedMemory owns one such block for its lifetime.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// https://stackoverflow.com/questions/2354522/allocating-aligned-memory-with-allochglobal
    /// </summary>
    public static class MemUtils
    {
        /// <summary>
        /// Allocates mask plus pointer-size extra bytes and rounds the address up to the alignment,
        /// which must be a power of two. On 64-bit with align 16, a block at 0x1008 gives
        /// 0x1008+8+15 = 0x101F, masked to 0x1010. The original pointer is then stored in the 8
        /// bytes just below 0x1010, which FreeMemory reads back.
        /// </summary>
        public static nint AllocateMemory(long sizeInBytes, int align = 16)
        {
            unsafe
            {
                int mask = align - 1;
                IntPtr mem = Marshal.AllocHGlobal((System.IntPtr)(sizeInBytes + mask + IntPtr.Size));
                if (mem == IntPtr.Zero) return IntPtr.Zero;
                long tmp = (long)((byte*)(void*)mem + IntPtr.Size + mask) & ~mask;
                ((IntPtr*)(void*)tmp)[-1] = mem;
                return (System.IntPtr)((void*)tmp);
            }
        }

        /// <summary>
        /// Accepts only pointers returned by AllocateMemory, since it reads the original pointer
        /// from the slot just below the aligned address.
        /// </summary>
        public static void FreeMemory(IntPtr alignedBuffer)
        {
            unsafe
            {
                if (alignedBuffer == IntPtr.Zero) return;
                Marshal.FreeHGlobal(((IntPtr*)(void*)alignedBuffer)[-1]);
            }
        }

        /// <summary>
        /// Fills bytes with no alignment requirement. A negative size is cast to a huge uint.
        /// </summary>
        public static void ClearMemory(IntPtr dest, byte value, int sizeInBytesToClear)
        {
            unsafe
            {
                Unsafe.InitBlockUnaligned(dest.ToPointer(), value, (uint)sizeInBytesToClear);
            }
        }
    }

    /// <summary>
    /// Encapsulates aligned memory via alloc/free
    /// </summary>
    public sealed partial class AlignedMemory : System.IDisposable
    {
        public long SizeInBytes;
        public nint Data { get; private set; }

        public AlignedMemory(long sizeInBytes, int align = 16)
        {
            SizeInBytes = sizeInBytes;
            this.Data = MemUtils.AllocateMemory(sizeInBytes, align);
        }

        /// <summary>
        /// Frees the block if Dispose was never called. Dispose suppresses this finalizer.
        /// </summary>
        ~AlignedMemory()
        {
            FreeMemory();
        }

        public void Dispose()
        {
            FreeMemory();
            System.GC.SuppressFinalize(this);
        }
    }
}
