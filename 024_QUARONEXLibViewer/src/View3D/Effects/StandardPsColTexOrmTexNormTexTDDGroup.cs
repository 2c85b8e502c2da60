using Vortice.Direct3D11;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Pixel-shader group for the surface effect with colour, ORM and normal textures. It binds
    /// each EffectMode combination to an offset in the
    /// ResView3DEffects.StandardPsColTexOrmTexNormTexTDD resource. Choosing a variant is left to
    /// the PixelShaderGroup base class. This class only supplies the device, the resource and the
    /// table of mode and offset pairs. The class holds no state of its own, so any change of
    /// behaviour comes from editing that table. Every table entry sets WithColors, either directly
    /// or through a combined value such as EffectMode.Fog, EffectMode.Light or EffectMode.Shadow.
    /// The only exceptions are EffectMode.None and EffectMode.AlphaClip. So a mode that leaves out
    /// WithColors but sets another feature has no entry of its own here.
    /// </summary>
    public class StandardPsColTexOrmTexNormTexTDDGroup : PixelShaderGroup<EffectMode>
    {
        public StandardPsColTexOrmTexNormTexTDDGroup(ID3D11Device device)
            : base(device,
               ResView3DEffects.StandardPsColTexOrmTexNormTexTDD,
               new ShaderInfo<EffectMode>[]{
               ShaderInfo.Create<EffectMode>(EffectMode.None, 516u),
               ShaderInfo.Create<EffectMode>(EffectMode.AlphaClip, 1336u),
               ShaderInfo.Create<EffectMode>(EffectMode.WithColors, 2768u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip | EffectMode.WithColors), 2852u),
               ShaderInfo.Create<EffectMode>(EffectMode.Fog, 3004u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.FogFlag)), 3088u),
               ShaderInfo.Create<EffectMode>(EffectMode.Viewsheds, 4840u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.ViewshedsFlag)), 4924u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag), 5064u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.ViewshedsFlag))), 5148u),
               ShaderInfo.Create<EffectMode>(EffectMode.Light, 7476u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.LightFlag)), 7560u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag), 7636u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.LightFlag))), 7720u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag), 9480u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.ViewshedsFlag))), 9520u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ViewshedsFlag))), 9612u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ViewshedsFlag)))), 9668u),
               ShaderInfo.Create<EffectMode>(EffectMode.Incons, 7396u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.InconsFlag))), 7480u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag), 7556u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag))), 7640u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag))), 9400u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag)))), 9440u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag)))), 9532u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag))))), 9588u),
               ShaderInfo.Create<EffectMode>(EffectMode.Shadow, 3836u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.ShadowFlag)), 3920u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag), 4060u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.ShadowFlag))), 4144u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag), 5892u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 5976u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 6116u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 6200u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag), 8592u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.LightFlag | EffectMode.ShadowFlag))), 8676u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ShadowFlag))), 8768u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ShadowFlag)))), 8852u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 10552u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 10664u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 10740u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 10824u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag))), 8512u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag)))), 8596u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag)))), 8688u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag))))), 8772u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 10472u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 10584u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 10660u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))))), 10744u),
               ShaderInfo.Create<EffectMode>(EffectMode.ShadowCascades, 5784u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 5868u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 6008u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 6092u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))), 7840u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 7924u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 8064u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 8148u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 10456u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 10568u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 10644u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 10728u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 12472u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 12584u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 12660u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 12744u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 10376u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 10488u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 10564u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))))), 10648u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 12392u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 12504u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 12580u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))))), 12664u),
               ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap, 516u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip | EffectMode.DirectXNormalMap), 1336u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.DirectXNormalMap), 2768u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.DirectXNormalMap)), 2852u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.DirectXNormalMap), 3004u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.DirectXNormalMap))), 3088u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)), 4840u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 4924u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 5064u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 5148u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap)), 7480u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap))), 7564u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.DirectXNormalMap))), 7640u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap)))), 7724u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 9484u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 9524u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 9616u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 9672u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap))), 7400u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap)))), 7484u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap)))), 7560u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap))))), 7644u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 9404u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 9444u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 9536u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 9592u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)), 3836u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 3920u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 4060u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 4144u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 5892u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 5976u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 6116u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 6200u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 8596u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 8680u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 8772u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))))), 8856u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 10556u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 10668u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 10744u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 10828u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 8516u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 8600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 8692u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))))), 8776u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 10476u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 10588u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 10664u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 10748u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))), 5784u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 5868u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 6008u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 6092u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 7840u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 7924u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 8064u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 8148u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 10460u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 10572u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 10648u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 10732u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 12476u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 12588u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 12664u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 12748u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 10380u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 10492u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 10568u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))))), 10652u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 12396u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 12508u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 12584u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))))), 12668u)})
        {
        }
    }
}
