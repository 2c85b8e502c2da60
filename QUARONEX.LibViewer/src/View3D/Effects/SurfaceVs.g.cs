using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;

using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// Vertex shader group for SurfaceVs.
/// </summary>
public class SurfaceVsGroup : VertexShaderGroup<EffectMode>
{
    public SurfaceVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SurfaceVs,
        ShaderInfo.Create(EffectMode.None, 5308),
        ShaderInfo.Create(EffectMode.ClipPlanes6, 5308),
        ShaderInfo.Create(EffectMode.Morph, 5308),
        ShaderInfo.Create(EffectMode.ClipPlanes6 | EffectMode.Morph, 5308))
    { }
}
