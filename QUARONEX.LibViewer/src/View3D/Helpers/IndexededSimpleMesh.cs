/*
 * Wraps a vertex array and an index list as a mesh whose triangles each take three consecutive
 * indices. The base class manages the vertex buffer, and this class adds the GPU index buffer.
 * LoadBuffers must run before drawing, because the indexed draw calls use both buffers.
 * UnloadBuffers releases them again.
 */
using System.Numerics;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public sealed class IndexededSimpleMesh<TV> : BaseSimpleMesh<TV> where TV : unmanaged, IVertexPosition
{
    readonly Indices indices;
    IndexBuffer? indexBuffer;

    public int IndexCount => indices.Length;
    public IndexBuffer? IndexBuffer => indexBuffer;

    /// <summary>
    /// The base gets indices.Length / 3 through integer division, so 10 indices give 3 triangles
    /// and the tenth index is ignored.
    /// </summary>
    public IndexededSimpleMesh(TV[] vertices, Indices indices) : base(vertices, indices.Length / 3)
    {
        this.indices = indices;
    }

    public override void LoadBuffers(ID3D11Device device)
    {
        base.LoadBuffers(device);

        // The ??= keeps an already created index buffer, so calling LoadBuffers twice does not
        // create a second one.
        indexBuffer ??= indices.CreateBuffer(device)!;
    }

    public override void UnloadBuffers()
    {
        base.UnloadBuffers();
        MiscHelpers.Dispose(ref indexBuffer);
    }

    public override void GetTriangle(int i, out Vector3 a, out Vector3 b, out Vector3 c)
    {
        // Triangle i uses index slots 3i to 3i+2; for example, triangle 2 reads the vertices named
        // by indices[6], indices[7] and indices[8].
        i *= 3;
        a = vertices[indices[i]].Position;
        b = vertices[indices[i + 1]].Position;
        c = vertices[indices[i + 2]].Position;
    }

    public override void DrawMesh(ID3D11DeviceContext context, EffectBase<TV> effect)
    {
        effect.DrawIndexed(context, vertexBuffer, indexBuffer);
    }

    public void DrawMeshInstanced<TI>(ID3D11DeviceContext context, InstancedEffectBase<TV, TI> effect, VertexBuffer<TI> vib) where TI : unmanaged, IInstance
    {
        effect.DrawIndexedInstanced(context, vib, vertexBuffer, indexBuffer!);
    }
}
