/*
 * Base for effects that draw many instances of one mesh, with per-vertex data in input slot 0 and
 * per-instance data in slot 1. Every draw method binds the mesh buffer, plus the index buffer
 * where one is given, and then binds one or more instance buffers. The overloads that take several
 * instance buffers bind the mesh once and issue one draw per instance buffer. Derived classes
 * release their own resources through Dispose(bool).
 */
using System;
using System.Collections.Generic;
using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

public abstract class InstancedEffectBase<TV, TI> : IDisposable
    where TV : unmanaged, IVertex where TI : unmanaged, IInstance
{
    #region member fields
    public readonly ID3D11Device Device;
    public readonly InputElementDescription[] InputElements;
    #endregion

    protected InstancedEffectBase(ID3D11Device device)
    {
        Device = device;
        // Vertex elements come first and instance elements after them, matching the vertex buffer
        // in slot 0 and the instance buffer in slot 1.
        InputElements = [.. TV.VertexElements, .. TI.InstanceElements];
    }

    protected abstract void Dispose(bool disposing);

    /// <summary>
    /// Uploads both spans into temporary buffers for a single draw and disposes the buffers right
    /// after. Nothing is drawn if either span is empty.
    /// </summary>
    public void DrawUserPrimitivesInstanced(ID3D11DeviceContext context, ReadOnlySpan<TI> instanceData, ReadOnlySpan<TV> data)
    {
        if (instanceData.Length > 0 && data.Length > 0) {
            using (var vb = VertexBuffer.New(Device, data)) {
                using (var vib = VertexBuffer.New(Device, instanceData)) {
                    DrawInstanced(context, vib, vb);
                }
            }
        }
    }

    public void DrawIndexedInstanced(ID3D11DeviceContext context,
        VertexBuffer<TI> vib, VertexBuffer<TV> vb, IndexBuffer ib)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);
        context.IASetVertexBuffer(1, vib, vib.ElementSize);

        context.IASetIndexBuffer(ib, ib.Format, 0);
        // Draws every index in ib once per element of vib, starting at the first index, the first
        // vertex and the first instance.
        context.DrawIndexedInstanced(ib.ElementCount, vib.ElementCount, 0, 0, 0);
    }

    public void DrawInstanced(ID3D11DeviceContext context,
        VertexBuffer<TI> vib, VertexBuffer<TV> vb)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);
        context.IASetVertexBuffer(1, vib, vib.ElementSize);
        context.DrawInstanced(vb.ElementCount, vib.ElementCount, 0, 0);
    }


    public void DrawIndexedInstanced(ID3D11DeviceContext context,
        VertexBuffer<TI>[] vibs, VertexBuffer<TV> vb, IndexBuffer ib)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);
        context.IASetIndexBuffer(ib, ib.Format, 0);

        foreach (var vib in vibs) {
            context.IASetVertexBuffer(1, vib, vib.ElementSize);
            context.DrawIndexedInstanced(ib.ElementCount, vib.ElementCount, 0, 0, 0);
        }
    }

    public void DrawIndexedInstanced(ID3D11DeviceContext context,
        IEnumerable<DrawInstancesInfo<TI>> vibs, VertexBuffer<TV> vb, IndexBuffer ib)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);
        context.IASetIndexBuffer(ib, ib.Format, 0);

        foreach (var d in vibs) {
            int instanceCount, elementStep;
            // InstanceStep thins out the instance data by widening the stride. With 10 elements
            // and a step of 3, the stride is three elements and 10 / 3 = 3 instances read elements
            // 0, 3 and 6. A step equal to or above the element count draws only element 0.
            if (d.InstanceStep < d.Buffer.ElementCount) {
                instanceCount = d.Buffer.ElementCount / d.InstanceStep;
                elementStep = d.Buffer.ElementSize * d.InstanceStep;
            }
            else {
                instanceCount = 1;
                elementStep = d.Buffer.ElementSize;
            }

            context.IASetVertexBuffer(1, d.Buffer, elementStep);
            context.DrawIndexedInstanced(ib.ElementCount, instanceCount, 0, 0, 0);
        }
    }


    public void DrawInstanced(ID3D11DeviceContext context,
        VertexBuffer<TI>[] vibs, VertexBuffer<TV> vb)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);

        foreach (var vib in vibs) {
            context.IASetVertexBuffer(1, vib, vib.ElementSize);
            context.DrawInstanced(vb.ElementCount, vib.ElementCount, 0, 0);
        }
    }

    public void DrawInstanced(ID3D11DeviceContext context,
        IEnumerable<DrawInstancesInfo<TI>> vibs, VertexBuffer<TV> vb)
    {
        context.IASetVertexBuffer(0, vb, vb.ElementSize);

        foreach (var d in vibs) {
            int instanceCount, elementStep;
            // Uses the same stepping as the indexed overload, but issues a plain draw of
            // vb.ElementCount vertices per instance.
            if (d.InstanceStep < d.Buffer.ElementCount) {
                instanceCount = d.Buffer.ElementCount / d.InstanceStep;
                elementStep = d.Buffer.ElementSize * d.InstanceStep;
            }
            else {
                instanceCount = 1;
                elementStep = d.Buffer.ElementSize;
            }

            context.IASetVertexBuffer(1, d.Buffer, elementStep);
            context.DrawInstanced(vb.ElementCount, instanceCount, 0, 0);
        }
    }

    #region Dispose
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
