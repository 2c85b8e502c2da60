/*
 * A disposable, pinned, read/write view of index data stored as 8-, 16- or 32-bit unsigned
 * integers at a given byte stride. Without memory it acts as an identity list, where entry i is i.
 * Callers create it with using, so that Dispose releases the pin. As an unsafe struct, a copy
 * shares the same pointer and pin.
 */
using QUARONEX.LibGo.Helpers;
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public unsafe struct ModelPrimitivesIndicesSpan : IDisposable
    {
        private MemoryHandle memoryHandle;

        private readonly byte* ptr;
        private readonly IndicesSpanDataType type;
        private readonly int byteStride;

        public readonly int Count;

        /// <summary>
        /// Identity span for unindexed data: there is no memory to pin, and the indexer returns i
        /// for each i below count.
        /// </summary>
        public ModelPrimitivesIndicesSpan(int count)
        {
            this.memoryHandle = default(MemoryHandle);
            this.ptr = null;
            this.type = IndicesSpanDataType.Ind32Bit;
            this.byteStride = 4;
            this.Count = count;
        }

        /// <summary>
        /// Pins the memory so that the raw pointer stays valid until Dispose.
        /// </summary>
        public ModelPrimitivesIndicesSpan(Memory<byte> memory, IndicesSpanDataType type, int byteStride, int count)
        {
            this.memoryHandle = memory.Pin();
            this.ptr = (byte*)memoryHandle.Pointer;
            this.type = type;
            this.byteStride = byteStride;
            this.Count = count;
        }

        /// <summary>
        /// Reads entry i at i * byteStride from the start. Sixteen- and 8-bit entries are read
        /// unsigned, so a 16-bit entry holds values up to 65535.
        /// </summary>
        public readonly int this[int i]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
            get
            {
                testIndex(i);

                if (ptr == null)
                    return i;

                byte* p = ptr + i * byteStride;

                if (type == IndicesSpanDataType.Ind32Bit)
                {
                    return *(int*)p;
                }
                else if (type == IndicesSpanDataType.Ind16Bit)
                {
                    return *(ushort*)p;
                }
                else
                {
                    return *p;
                }
            }
        }

        /// <summary>
        /// Writing needs real storage, so an identity span throws. The value is truncated to the
        /// stored width: 70000 written to a 16-bit span is stored as 4464.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public readonly void SetIndex(int i, int value)
        {
            if (ptr == null)
                ThrowHelper.ThrowNullReferenceException();

            testIndex(i);

            byte* p = ptr + i * byteStride;

            if (type == IndicesSpanDataType.Ind32Bit)
            {
                *(int*)p = value;
            }
            else if (type == IndicesSpanDataType.Ind16Bit)
            {
                *(ushort*)p = (ushort)value;
            }
            else
            {
                *p = (byte)value;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        private readonly void testIndex(int index)
        {
            // The unsigned cast makes negative indices large, so a single comparison rejects them
            // together with those at or above Count.
            if ((uint)index >= (uint)Count)
                ThrowHelper.ThrowIndexOutOfRangeException();
        }

        public void Dispose()
        {
            this.memoryHandle.Dispose();
        }
    }
}
