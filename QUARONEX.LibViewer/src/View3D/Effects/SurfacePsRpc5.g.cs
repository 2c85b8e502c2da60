using QUARONEX.LibViewer.View3D.Effects;
using Vortice.Direct3D11;

using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects;

/// <summary>
/// Pixel shader group for SurfacePsRpc5.
/// </summary>
public class SurfacePsRpc5Group : PixelShaderGroup<EffectMode>
{
    public SurfacePsRpc5Group(ID3D11Device device) : base(device, ResView3DEffects.SurfacePsRpc5,
        ShaderInfo.Create(EffectMode.None, 384),
        ShaderInfo.Create(EffectMode.WithColors, 384),
        ShaderInfo.Create(EffectMode.Fog, 384),
        ShaderInfo.Create(EffectMode.Viewsheds, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.Light, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.Incons, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.Shadow, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.ShadowCascades, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),
        ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384))
    { }
}
