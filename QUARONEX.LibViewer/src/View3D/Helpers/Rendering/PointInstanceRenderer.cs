/*
 * Draws one point type with a fixed material. A single instance gets its world matrix set on each
 * call, while a batch takes its per-instance matrices from a vertex buffer. Alpha blending is
 * added to the caller's effect mode when the material is partly transparent.
 */
using QUARONEX.LibGo.Drawing.Vector;

using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

public class PointInstanceRenderer : IInstanceRenderer
{
  public readonly PointType PointType;
  private MaterialShaderData materialShaderData;
  public bool HasHalfTransparencies;

  public PointInstanceRenderer(PointType pointType, in MaterialShaderData materialShaderData)
  {
    PointType = pointType;
    this.materialShaderData = materialShaderData;

    // Any opacity below 1, e.g. 0.5, marks the material as needing alpha blending.
    HasHalfTransparencies = materialShaderData.OpacityFactor < 1;
  }

  public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix matrixData)
  {
    DXContent content = view.Content;
    SharedShaderParameters shared = content.SharedShaderParameters;
    shared.Material.SetValue(context, materialShaderData);

    shared.WorldMatrix.SetValue(context, matrixData);

    effectMode = EffectModeHelpers.AddAlphaBlending(effectMode, HasHalfTransparencies);

    content.DrawPoint(view, context, PointType, effectMode);
  }

  public void DrawInstanced(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, VertexBuffer<InstanceMatrix> vib)
  {
    DXContent content = view.Content;

    SharedShaderParameters shared = content.SharedShaderParameters;
    shared.Material.SetValue(context, materialShaderData);

    // Per-instance transforms come from vib, so the shared world matrix is reset to identity
    // instead of keeping the last single-instance matrix.
    shared.SetWorldMatrixToIdentity(context);

    effectMode = EffectModeHelpers.AddAlphaBlending(effectMode, HasHalfTransparencies);

    content.DrawPoints(view, context, PointType, effectMode, vib);
  }

  /// <summary>
  /// Forwards the interface call to the public Draw.
  /// </summary>
  void IInstanceRenderer.Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode, in InstanceMatrix world) => Draw(view, context, effectMode, in world);
}
