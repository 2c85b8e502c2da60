/*
 * Wraps one attribute's GPU vertex buffer together with its stride and offset, and SetBinding
 * appends it to caller-supplied arrays. A null attribute yields an empty binding with no buffer,
 * which SetBinding skips, so the streams that are present pack into consecutive slots starting at
 * numBuffers.
 */
using System;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;

public readonly struct VertexBufferBindingEx
{
    public readonly ModelPrimitivesAttribute Attribute;
    public readonly ID3D11Buffer Buffer;
    public readonly int ByteStride;
    public readonly int ByteOffset;

    public VertexBufferBindingEx(ID3D11Device device, ModelPrimitivesAttribute attribute, ref long bufferBytesLoaded)
    {
        if (attribute != null)
        {
            Attribute = attribute;
            // Accessor.LoadResource supplies the buffer, stride and offset, and receives the
            // shared byte counter by reference.
            Attribute.Accessor.LoadResource(device, out Buffer, out ByteStride, out ByteOffset, ref bufferBytesLoaded);
        }
        else
        {
            Attribute = null;
            Buffer = null;
            ByteStride = 0;
            ByteOffset = 0;
        }
    }

    public void SetBinding(ref int numBuffers, ID3D11Buffer[] ptrNativeBuffer, Span<int> ptrStride, Span<int> ptrOffset)
    {
        if (Buffer != null)
        {
            ptrNativeBuffer[numBuffers] = Buffer;
            ptrStride[numBuffers] = ByteStride;
            ptrOffset[numBuffers] = ByteOffset;
            numBuffers++;
        }
    }
}
