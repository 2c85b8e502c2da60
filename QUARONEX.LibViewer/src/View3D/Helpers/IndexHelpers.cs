/*
 * Stores mesh indices at one of two element widths and turns them into a GPU index buffer.
 * CreateIndices picks 16-bit storage when the highest vertex index fits in a ushort and 32-bit
 * storage otherwise. Both subclasses read back as int through the indexer and report their width
 * through Is32Bit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Helpers;


public abstract class Indices
{
    public static Indices CreateIndices(List<int> indices, int maxVertexIndex)
    {
        // For example, a maximum index of 65535 selects ushort and 65536 selects int; the casts
        // below rely on no entry exceeding maxVertexIndex.
        if (maxVertexIndex <= UInt16.MaxValue)
        {
            ushort[] shorts = new ushort[indices.Count];
            for (int i = 0; i < shorts.Length; i++)
            {
                shorts[i] = (ushort)indices[i];
            }
            return new UShortIndices(shorts);
        }
        else
        {
            return new IntIndices(indices.ToArray());
        }
    }

    public abstract int this[int i] { get; }
    public abstract int Length { get; }
    public abstract bool Is32Bit { get; }
    public abstract IndexBuffer CreateBuffer(ID3D11Device d3dDevice);
}

public sealed class IntIndices : Indices
{
    private readonly int[] indices;
    public IntIndices(int[] indices)
    {
        // Keeps the caller's array without copying, so later changes to it show through this
        // object.
        this.indices = indices;
    }

    public override int this[int i] => this.indices[i];
    public override int Length => this.indices.Length;
    public override bool Is32Bit => true;
    public override IndexBuffer CreateBuffer(ID3D11Device d3dDevice) => IndexBuffer.New(d3dDevice, new ReadOnlySpan<int>(this.indices));
}

public sealed class UShortIndices : Indices
{
    private readonly ushort[] indices;
    public UShortIndices(ushort[] indices)
    {
        this.indices = indices;
    }

    public override int this[int i] => this.indices[i];
    public override int Length => this.indices.Length;
    public override bool Is32Bit => false;
    public override IndexBuffer CreateBuffer(ID3D11Device d3dDevice) => IndexBuffer.New(d3dDevice, new ReadOnlySpan<ushort>(this.indices));
}
