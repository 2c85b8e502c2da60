/*
 * Two small value types for the drawable model code: a binding that loads a model's index accessor
 * into a Direct3D 11 buffer and records the buffer, format and byte offset, and a line segment
 * given by two float endpoints.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Mathematics;
using Silk.NET.Maths;
using System;
using System.Numerics;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel
{
    public readonly struct IndexBufferBindingEx
    {
        public readonly ModelPrimitivesIndices Indices;
        public readonly ID3D11Buffer Buffer;
        public readonly Format Format;
        public readonly int ByteOffset;

        /// <summary>
        /// Loading goes through the accessor's LoadResource, which also receives the
        /// bufferBytesLoaded counter; null indices give an empty binding with no buffer and
        /// Format.Unknown.
        /// </summary>
        public IndexBufferBindingEx(ID3D11Device device, ModelPrimitivesIndices indices, ref long bufferBytesLoaded)
        {
            if (indices != null)
            {
                Indices = indices;
                Indices.Accessor.LoadResource(device, out Buffer, out _, out ByteOffset, ref bufferBytesLoaded);
                Format = Indices.Accessor.Format;
            }
            else
            {
                Indices = null;
                Buffer = null;
                Format = Format.Unknown;
                ByteOffset = 0;
            }
        }
    }

    public struct LineSegmentPos
    {
        public Vector3 A;
        public Vector3 B;

        public LineSegmentPos(Vector3 a, Vector3 b)
        {
            A = a;
            B = b;
        }
    }
}
