/*
 * Treats the vertex array as a triangle strip, in which every run of three neighbouring vertices
 * forms a triangle. Drawing uses plain non-indexed calls on the base vertex buffer.
 */
using System.Numerics;
using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers;

public sealed class SimpleTriangleStripMesh<TV> : BaseSimpleMesh<TV> where TV : unmanaged, IVertexPosition
{
    /// <summary>
    /// A strip of n vertices holds n - 2 triangles; for example, 5 vertices give 3.
    /// </summary>
    public SimpleTriangleStripMesh(TV[] vertices) : base(vertices, vertices.Length - 2) { }

    /// <summary>
    /// Triangle i is vertices i, i+1 and i+2, so neighbouring triangles share two vertices.
    /// </summary>
    public override void GetTriangle(int i, out Vector3 a, out Vector3 b, out Vector3 c)
    {
        a = vertices[i].Position;
        b = vertices[i + 1].Position;
        c = vertices[i + 2].Position;
    }

    public override void DrawMesh(ID3D11DeviceContext context, EffectBase<TV> effect)
    {
        effect.Draw(context, vertexBuffer);
    }

    public void DrawMeshInstanced<TI>(ID3D11DeviceContext context, InstancedEffectBase<TV, TI> effect, VertexBuffer<TI> vib) where TI : unmanaged, IInstance
    {
        effect.DrawInstanced(context, vib, vertexBuffer);
    }
}
