/*
 * Base for Direct3D 11 effects over an unmanaged vertex type: it holds the device, shared shader
 * parameters and the vertex type's input layout, and binds vertex data to input slot 0 before
 * drawing. Spans are uploaded to a short-lived vertex buffer; prebuilt buffers draw directly,
 * optionally through an index buffer. Subclasses supply resource cleanup.
 */
using System;
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects;

public abstract class EffectBase<TV> : IDisposable
    where TV : unmanaged, IVertex
{
    #region Public Members

    public readonly ID3D11Device Device;
    public readonly SharedShaderParameters SharedParameters;

    public readonly InputElementDescription[] InputElements;

    #endregion

    #region Constructor

    protected EffectBase(ID3D11Device device, SharedShaderParameters sharedParameters)
    {
        Device = device;
        SharedParameters = sharedParameters;
        // The layout comes from a static member of the vertex type, so each vertex type supplies
        // its own.
        InputElements = TV.VertexElements;
    }

    #endregion

    #region Implementation

    protected abstract void Dispose(bool disposing);

    #endregion

    #region Draw

    public void DrawUserPrimitives(ID3D11DeviceContext context, ReadOnlySpan<TV> data)
    {
        // An empty span skips both buffer creation and the draw.
        if (data.Length > 0)
        {
            // A new buffer is built for every call and released right after the draw.
            using (var vb = VertexBuffer.New(Device, data))
            {
                Draw(context, vb);
            }
        }
    }

    public void Draw(ID3D11DeviceContext context, VertexBuffer<TV> vb)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize, 0);
        context.Draw(vb.ElementCount, 0);
    }

    public void DrawIndexed(ID3D11DeviceContext context, VertexBuffer<TV> vb, IndexBuffer ib)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize, 0);
        context.IASetIndexBuffer(ib, ib.Format, 0);
        // Indices start at 0 with base vertex 0, so stored index values address vertices in vb
        // directly.
        context.DrawIndexed(ib.ElementCount, 0, 0);
    }

    #endregion

    #region Interface IDisposable Support

    public void Dispose()
    {
        Dispose(true);
        // Runs after subclass cleanup, so no finalizer repeats it.
        GC.SuppressFinalize(this);
    }

    #endregion
}
