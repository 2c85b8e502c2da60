/*
 * Point-symbol resource that draws a shared model file at each symbol instance. The constructor
 * gets a shared model usage from the default pool and creates its resources, logging any load
 * errors. It also gets an instanced renderer for that model and passes the model's bounding box,
 * up axis and transparency to FinishInit. Buffered drawing goes through the instance renderer,
 * immediate drawing calls the model directly, and hit tests run in double precision. Dispose
 * releases the model's resources and both usages.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.View3D.Drawables.Components.DrawableModel;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System.Numerics;
using Silk.NET.Maths;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Symbols;

public sealed class ModelPointSymbol3DResource : PointSymbol3DResource
{
    private readonly SharedUsage<Model> modelUsage;
    private readonly SharedUsage<BufferedInstanceRenderer> bufferedInstanceRendererUsage;

    public ModelPointSymbol3DResource(DXContent content, ModelPointSymbol3D modelPointSymbol3D) :
        base(modelPointSymbol3D)
    {
        var errorLogger = new ImportErrorLogger();

        modelUsage = ModelLoader.LoadShared(SharedModelsPool.Default, modelPointSymbol3D.ModelFilePath);
        modelUsage.Resource.CreateResources(content.NormalResourceCache, errorLogger);

        errorLogger.GlobalLogErrorIfAny();

        bufferedInstanceRendererUsage =
            content.GetBufferedInstanceRenderer(modelUsage.Resource);

        var bBox = modelUsage.Resource.BBox;
        FinishInit(modelPointSymbol3D, bBox.ToFloat(), 1, modelUsage.Resource.ModelUpAxis,
            modelUsage.Resource.HasHalfTransparencies,
            modelPointSymbol3D.Shading, modelPointSymbol3D.CastAndReceiveShadows &&
                                        modelPointSymbol3D.ScaleUnit == SizeUnit.Meter); //shadow only for world units
    }

    public override void RenderInternal(ViewSettings view, ID3D11DeviceContext context,
        EffectMode effectMode, in InstanceMatrix matrix)
    {
        // The effect mode is adjusted by MatrixIsMirror before drawing.
        effectMode = EffectModeHelpers.Inverse(effectMode, MatrixIsMirror);
        bufferedInstanceRendererUsage.Resource.DrawInstanceBuffered(view, context, effectMode, in matrix);
    }

    public override void RenderInternalImmediate(ViewSettings view, ID3D11DeviceContext context,
        EffectMode effectMode, in InstanceMatrix matrix)
    {
        effectMode = EffectModeHelpers.Inverse(effectMode, MatrixIsMirror);
        modelUsage.Resource.Draw(view, context, effectMode, in matrix);
    }

    public override bool IntersectsInternal(ViewSettings view, in Matrix4x4 invMatrix, in Ray ray, out float closestDist)
    {
        // Starts at float.MaxValue so any hit is closer; Intersects lowers it through the ref
        // parameter.
        closestDist = float.MaxValue;
        var model = modelUsage.Resource;
        // The inverse matrix and ray are converted to double before testing against the model.
        var invMatrixD = invMatrix.ToDouble();
        var rayD = ray.ToDouble();
        return model.Intersects(in invMatrixD, in rayD, ref closestDist);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            // The model's resources are released first, then its shared usage, then the renderer
            // usage.
            modelUsage.Resource.DisposeResources();
            modelUsage.Dispose();

            bufferedInstanceRendererUsage.Dispose();
        }
    }
}
