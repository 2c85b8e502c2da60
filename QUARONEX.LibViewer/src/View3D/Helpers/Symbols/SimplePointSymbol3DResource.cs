/*
 * Turns a SimplePointSymbol3D into a renderable resource. A material is built from the symbol's
 * color, roughness and metallic values, then drawn by a PointInstanceRenderer wrapped in a
 * BufferedInstanceRenderer with the default batch size. RenderInternal queues instances for
 * batched drawing, while RenderInternalImmediate bypasses the batch and draws at once. Hit tests
 * transform the ray into the symbol's unit space. They first test the [-1, 1] cube and then, for
 * cone, cylinder, pyramid and sphere types, refine the result against the matching mesh from the
 * content.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System.Numerics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols;

public sealed class SimplePointSymbol3DResource : PointSymbol3DResource
{
    private readonly BufferedInstanceRenderer bufferedInstanceRenderer;
    private readonly BaseSimpleMesh intersectMesh;

    public SimplePointSymbol3DResource(DXContent content, SimplePointSymbol3D simplePointSymbol3D) : base(simplePointSymbol3D)
    {
        var shaderData = new MaterialShaderData(simplePointSymbol3D.Color.ToColor4())
        {
            RoughnessFactor = simplePointSymbol3D.Roughness,
            MetallicFactor = simplePointSymbol3D.Metallic,
            AlphaClipOff = 0.00f,
        };

        var type = simplePointSymbol3D.PointType;
        var instanceRenderer = new PointInstanceRenderer(type, in shaderData);
        this.bufferedInstanceRenderer = new BufferedInstanceRenderer(instanceRenderer);

        // Other point types get no mesh, and their hit tests rely on the cube alone.
        this.intersectMesh = type switch
        {
            PointType.Cone => content.MeshCone,
            PointType.Cylinder => content.MeshCylinder,
            PointType.Pyramid => content.MeshPyramid,
            PointType.Sphere => content.MeshSphere,
            _ => null
        };

        // Same unit cube as the hit test's first stage.
        var bbox = new Vortice.Mathematics.BoundingBox(new Vector3(-1.0f), new Vector3(+1.0f));
        base.FinishInit
        (
            in simplePointSymbol3D,
            in bbox,
            0.50f,
            ModelUpAxis.Z,
            instanceRenderer.HasHalfTransparencies,
            simplePointSymbol3D.Shading && SimplePointSymbol3D.IsPointTypeRelevantForShadows(type),
            simplePointSymbol3D.CastAndReceiveShadows && simplePointSymbol3D.ScaleUnit == SizeUnit.Meter && SimplePointSymbol3D.IsPointTypeRelevantForShadows(type)
        );
    }

    public override void RenderInternal(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix matrix)
    {
        // The effect mode is adjusted for mirrored matrices before buffering, so mirrored and
        // non-mirrored instances land in separate batches whenever Inverse changes the mode.
        effectMode = EffectModeHelpers.Inverse(effectMode, this.MatrixIsMirror);
        this.bufferedInstanceRenderer.DrawInstanceBuffered(view, context, effectMode, in matrix);
    }

    public override void RenderInternalImmediate(ViewSettings view, Vortice.Direct3D11.ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix matrix)
    {
        effectMode = EffectModeHelpers.Inverse(effectMode, this.MatrixIsMirror);
        this.bufferedInstanceRenderer.Renderer.Draw(view, context, effectMode, in matrix);
    }

    public override bool IntersectsInternal(ViewSettings view, in System.Numerics.Matrix4x4 invMatrix, in Vortice.Mathematics.Ray ray, out float closestDist)
    {
        // The ray is transformed by the inverse instance matrix, so the reported distance is in
        // unit-cube space.
        RayEx.Transform(in ray, in invMatrix, out var iray);
        var bboxUnit = new Vortice.Mathematics.BoundingBox(new Vector3(-1.0f), new Vector3(+1.0f));
        // This cheap box test rejects misses. On a box hit with a mesh present, the mesh result
        // replaces both the flag and the distance, so a ray that grazes the box corner outside a
        // sphere reports no hit.
        bool intersects = Collision.RayIntersectsBox(in iray, in bboxUnit, out closestDist);
        if (intersects && this.intersectMesh is not null)
        {
            intersects = this.intersectMesh.IntersectsRay(in iray, out closestDist);
        }
        return intersects;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // Disposing empties any batch still pending in the buffered renderer.
            this.bufferedInstanceRenderer.Dispose();
        }
    }
}
