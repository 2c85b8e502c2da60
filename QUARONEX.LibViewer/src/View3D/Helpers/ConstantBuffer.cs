using System;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Dynamic constant buffer holding one value of T; its size is rounded up to the 16 bytes Direct3D
/// requires.
/// </summary>
public class ConstantBuffer<T> : ID3D11Buffer where T : unmanaged
{
    public unsafe ConstantBuffer(ID3D11Device device)
        : base(VertexBuffer.CreateNative(device, Description(sizeof(T)), 0))
    {
    }

    internal static BufferDescription Description(int size)
    {
        return new BufferDescription((uint)((size + 15) & ~15), BindFlags.ConstantBuffer, ResourceUsage.Dynamic, CpuAccessFlags.Write);
    }

    public unsafe void SetValue(ID3D11DeviceContext context, in T value)
    {
        var mapped = context.Map(this, MapMode.WriteDiscard);
        try
        {
            Unsafe.Write((void*)mapped.DataPointer, value);
        }
        finally
        {
            context.Unmap(this);
        }
    }
}

/// <summary>
/// Dynamic constant buffer holding a fixed number of T (an HLSL array); T must be a multiple of 16 bytes,
/// as HLSL places each array element on a 16-byte boundary.
/// </summary>
public class ArrayConstantBuffer<T> : ID3D11Buffer where T : unmanaged
{
    public readonly int ElementCount;

    public unsafe ArrayConstantBuffer(ID3D11Device device, int elementCount)
        : base(VertexBuffer.CreateNative(device, ConstantBuffer<T>.Description(sizeof(T) * elementCount), 0))
    {
        ElementCount = elementCount;
    }

    /// <summary>
    /// Writes the values from the first element on; more values than the buffer holds throw.
    /// </summary>
    public unsafe void SetValue(ID3D11DeviceContext context, ReadOnlySpan<T> values)
    {
        if (values.Length > ElementCount)
            throw new ArgumentOutOfRangeException(nameof(values));

        var mapped = context.Map(this, MapMode.WriteDiscard);
        try
        {
            values.CopyTo(new Span<T>((void*)mapped.DataPointer, ElementCount));
        }
        finally
        {
            context.Unmap(this);
        }
    }
}
