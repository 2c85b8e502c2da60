/*
 * Builds an index buffer from a span: New checks the width and pins the data, and the base
 * constructor creates the native buffer with default usage and records the count, size and DXGI
 * format.
 */
using System;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;

/// <summary>
/// Direct3D 11 index buffer of 16- or 32-bit indices.
/// </summary>
public class IndexBuffer : ID3D11Buffer
{
    public readonly int ElementCount;
    public readonly int ElementSize;
    public readonly Format Format;

    /// <summary>
    /// Byte size is count times width, so 300 ushort indices take 600 bytes.
    /// </summary>
    protected IndexBuffer(ID3D11Device device, nint dataPointer, int elementCount, int elementSize)
        : base(VertexBuffer.CreateNative(device, new BufferDescription((uint)(elementCount * elementSize), BindFlags.IndexBuffer, ResourceUsage.Default), dataPointer))
    {
        ElementCount = elementCount;
        ElementSize = elementSize;
        // Any width but 2 maps to 32-bit, and New rejects widths other than 2 and 4 before they
        // get here.
        Format = elementSize == 2 ? Format.R16_UInt : Format.R32_UInt;
    }

    /// <summary>
    /// The element type gives the index width: ushort for 16-bit, int or uint for 32-bit indices.
    /// </summary>
    public static unsafe IndexBuffer<T> New<T>(ID3D11Device device, ReadOnlySpan<T> data) where T : unmanaged
    {
        if (sizeof(T) != 2 && sizeof(T) != 4)
            throw new ArgumentException("Indices must be 16 or 32 bits wide.", nameof(data));

        // The pointer is valid only while pinned, so the buffer is made inside this block.
        fixed (T* ptr = data)
        {
            return new IndexBuffer<T>(device, (nint)ptr, data.Length);
        }
    }
}

public class IndexBuffer<T> : IndexBuffer where T : unmanaged
{
    public unsafe IndexBuffer(ID3D11Device device, nint dataPointer, int elementCount) : base(device, dataPointer, elementCount, sizeof(T))
    {
    }
}
