/*
 * Wraps an index accessor and flags its buffer view for use as an index buffer. The factory
 * methods allocate a buffer view, register it with the given disposables list for later disposal,
 * and choose 16- or 32-bit storage. CreatePinnedSpan reads the stored indices through
 * ModelPrimitivesIndicesSpan, whatever their width. Convert8BitTo16Bit and CreateCompactCopy each
 * build a new instance in a fresh buffer.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Buffers;
using System.Collections.Generic;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public class ModelPrimitivesIndices
    {
        public readonly ModelAccessor Accessor;

        public static ModelPrimitivesIndices Create32bitIndices(IDisposablesList disposables, int count)
        {
            return ModelPrimitivesIndices.CreateIndices(disposables, count, Format.R32_UInt);
        }

        public static ModelPrimitivesIndices Create16bitIndices(IDisposablesList disposables, int count)
        {
            return ModelPrimitivesIndices.CreateIndices(disposables, count, Format.R16_UInt);
        }

        /// <summary>
        /// Chooses 32-bit indices when vertexCout is 65535 or more, otherwise 16-bit.
        /// </summary>
        public static ModelPrimitivesIndices CreateIndices(IDisposablesList disposables, int indexCount, int vertexCout)
        {
            return ModelPrimitivesIndices.CreateIndices(disposables, indexCount, vertexCout >= ushort.MaxValue ? Format.R32_UInt : Format.R16_UInt);
        }

        /// <summary>
        /// Allocates a buffer sized from the format, with contents left for the caller to fill. For
        /// example, R16_UInt has 16 bits per element, which is 2 bytes per index, so 100 indices
        /// take 200 bytes.
        /// </summary>
        public static ModelPrimitivesIndices CreateIndices(IDisposablesList disposables, int count, Format format)
        {
            int bitsPerPixel = (int)FormatHelper.GetBitsPerPixel(format);
            int bytesPerIndex = bitsPerPixel / 8;

            int byteCount = count * bytesPerIndex;

            ModelBufferView bufferView = disposables.RegisterDisposable(new ModelBufferView(byteCount, bytesPerIndex));
            var accessor = new ModelAccessor(bufferView, 0, format, count, -1);

            return new ModelPrimitivesIndices(accessor);
        }

        /// <summary>
        /// Copies the list into a new managed array of the narrowest width that holds
        /// maxVertexIndex. The 16-bit path casts each value to ushort, so maxVertexIndex must
        /// really be the largest index in the list.
        /// </summary>
        public static ModelPrimitivesIndices CreateIndices(IDisposablesList disposables, List<int> indices, int maxVertexIndex)
        {
            ModelAccessor accessor;

            if (maxVertexIndex <= ushort.MaxValue)
            {
                ushort[] indsus = new ushort[indices.Count];
                for (int i = 0; i < indsus.Length; i++)
                {
                    indsus[i] = (ushort)indices[i];
                }
                accessor = ModelAccessor.CreateFromManaged(disposables, indsus, Format.R16_UInt);
            }
            else
            {
                accessor = ModelAccessor.CreateFromManaged(disposables, indices.ToArray(), Format.R32_UInt);
            }

            return new ModelPrimitivesIndices(accessor);
        }

        public ModelPrimitivesIndices(ModelAccessor accessor)
        {
            this.Accessor = accessor;
            this.Accessor.BufferView.AddBindFlag(BindFlags.IndexBuffer);
        }

        /// <summary>
        /// Only element sizes of 1, 2 and 4 bytes can be read; any other size throws. The span
        /// keeps the accessor's byte stride, so interleaved storage is read correctly.
        /// </summary>
        public ModelPrimitivesIndicesSpan CreatePinnedSpan()
        {
            if (Accessor.ElementSizeInBytes != 4 &&
               Accessor.ElementSizeInBytes != 2 &&
               Accessor.ElementSizeInBytes != 1)
                throw new Exception("Only 8, 16 and 32 bit indices supported.");

            return new ModelPrimitivesIndicesSpan(Accessor.GetMemory(),
                                        Accessor.ElementSizeInBytes == 4 ? IndicesSpanDataType.Ind32Bit : Accessor.ElementSizeInBytes == 2 ? IndicesSpanDataType.Ind16Bit : IndicesSpanDataType.Ind8Bit,
                                        Accessor.ByteStride, Accessor.Count);
        }

        /// <summary>
        /// The indices widened from 8 to 16 bits, which Direct3D 11 index buffers need.
        /// </summary>
        public ModelPrimitivesIndices Convert8BitTo16Bit(IDisposablesList disposables)
        {
            var result = Create16bitIndices(disposables, Accessor.Count);
            // The new 16-bit buffer is reinterpreted as ushorts, so each source byte is written to
            // its own 2-byte slot.
            var target = System.Runtime.InteropServices.MemoryMarshal.Cast<byte, ushort>(result.Accessor.GetSpan());
            using (var source = CreatePinnedSpan())
            {
                for (int i = 0; i < source.Count; i++)
                    target[i] = (ushort)source[i];
            }
            return result;
        }

        public ModelPrimitivesIndices CreateCompactCopy(IDisposablesList disposables)
        {
            return new ModelPrimitivesIndices(Accessor.CreateCompactCopy(disposables));
        }
    }
}
