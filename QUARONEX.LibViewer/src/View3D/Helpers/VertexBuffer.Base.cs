using System;
using System.Runtime.InteropServices;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Direct3D 11 vertex buffer that knows its element count and stride, so it can be bound and drawn
/// directly.
/// </summary>
public class VertexBuffer : ID3D11Buffer
{
    public readonly int ElementCount;
    public readonly int ElementSize;

    /// <summary>
    /// Creates a buffer filled from dataPointer that the GPU only reads.
    /// </summary>
    protected VertexBuffer(ID3D11Device device, nint dataPointer, int elementCount, int elementSize)
        : base(CreateNative(device, new BufferDescription((uint)(elementCount * elementSize), BindFlags.VertexBuffer, ResourceUsage.Default), dataPointer))
    {
        ElementCount = elementCount;
        ElementSize = elementSize;
    }

    /// <summary>
    /// Creates an empty buffer; a long-lived one is updated with UpdateSubresource, any other is
    /// dynamic and written by mapping it with WriteDiscard.
    /// </summary>
    protected VertexBuffer(ID3D11Device device, int elementCount, int elementSize, bool longLived)
        : base(CreateNative(device, longLived
                ? new BufferDescription((uint)(elementCount * elementSize), BindFlags.VertexBuffer, ResourceUsage.Default)
                : new BufferDescription((uint)(elementCount * elementSize), BindFlags.VertexBuffer, ResourceUsage.Dynamic, CpuAccessFlags.Write),
            0))
    {
        ElementCount = elementCount;
        ElementSize = elementSize;
    }

    public static unsafe VertexBuffer<TV> New<TV>(ID3D11Device device, ReadOnlySpan<TV> data) where TV : unmanaged, IVertexData
    {
        fixed (TV* ptr = data)
        {
            return new VertexBuffer<TV>(device, (nint)ptr, data.Length);
        }
    }

    /// <summary>
    /// Creates the native buffer and hands its reference over to the wrapper that is being constructed.
    /// </summary>
    internal static nint CreateNative(ID3D11Device device, BufferDescription description, nint dataPointer)
    {
        using ID3D11Buffer buffer = device.CreateBuffer(description, dataPointer);
        Marshal.AddRef(buffer.NativePointer);
        return buffer.NativePointer;
    }
}
