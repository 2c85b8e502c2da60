/*
 * Draws one tube line as a single triangle-strip mesh using the effect and material of the tube
 * base class. The mesh's buffers are loaded on the effect's device in the constructor, and Draw,
 * GetMeshes for picking and Dispose all work on that one mesh.
 */
using System.Collections.Generic;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers;

public class TubeLineBuffer : TubeBaseLineBuffer
{
    protected readonly SimpleTriangleStripMesh<VertexPositionNormal> Mesh;

    public TubeLineBuffer(DXContent content, DVector3 origin, VertexPositionNormal[] vertices, DrawSymbolMode drawSymbolMode, float extrusionHeight, LineSymbol3D lineSymbol3D) : base(content, origin, drawSymbolMode, extrusionHeight, lineSymbol3D)
    {
        this.Mesh = new SimpleTriangleStripMesh<VertexPositionNormal>(vertices);
        this.Mesh.LoadBuffers(Effect.Device);
    }

    protected override void Draw(ID3D11DeviceContext context)
    {
        this.Mesh.DrawMesh(context, Effect);
    }

    protected override IEnumerable<BaseSimpleMesh> GetMeshes()
    {
        yield return Mesh;
    }

    public override void Dispose()
    {
        this.Mesh.Dispose();
    }
}
