/*
 * Typed vertex buffer that passes sizeof(TV) as the element size to the base, created either from
 * a data pointer or empty with a longLived flag.
 */
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class VertexBuffer<TV> : VertexBuffer where TV : unmanaged, IVertexData
{
    public unsafe VertexBuffer(ID3D11Device device, nint dataPointer, int elementCount) : base(device, dataPointer, elementCount, sizeof(TV))
    {
    }

    public unsafe VertexBuffer(ID3D11Device device, int elementCount, bool longLived) : base(device, elementCount, sizeof(TV), longLived)
    {
    }
}
