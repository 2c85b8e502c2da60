/*
 * Draws several tube rings as separate triangle-strip meshes that share one effect and the
 * material from the tube base class. Each input vertex array becomes a mesh whose buffers are
 * loaded on the effect's device during construction. Draw, picking through GetMeshes, and Dispose
 * all walk the same array in order.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using System.Collections.Generic;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public class MultiTubeLineBuffer : TubeBaseLineBuffer
{
    /// <summary>
    /// One mesh per input vertex array, at the same index.
    /// </summary>
    protected readonly SimpleTriangleStripMesh<VertexPositionNormal>[] Meshes;

    public MultiTubeLineBuffer(DXContent content, DVector3 origin, VertexPositionNormal[][] vertices, DrawSymbolMode drawSymbolMode, float extrusionHeight, LineSymbol3D lineSymbol3D) : base(content, origin, drawSymbolMode, extrusionHeight, lineSymbol3D)
    {
        Meshes = new SimpleTriangleStripMesh<VertexPositionNormal>[vertices.Length];
        for (var i = 0; i < Meshes.Length; i++)
        {
            Meshes[i] = new SimpleTriangleStripMesh<VertexPositionNormal>(vertices[i]);
            Meshes[i].LoadBuffers(Effect.Device);
        }
    }

    protected override void Draw(ID3D11DeviceContext context)
    {
        foreach (var mesh in Meshes) mesh.DrawMesh(context, Effect);
    }

    protected override IEnumerable<BaseSimpleMesh> GetMeshes()
    {
        return Meshes;
    }

    public override void Dispose()
    {
        foreach (var mesh in Meshes) mesh.Dispose();
    }
}
