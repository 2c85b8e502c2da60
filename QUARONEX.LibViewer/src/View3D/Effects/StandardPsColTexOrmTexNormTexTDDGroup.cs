/*
 * Registers the pixel-shader variants of one surface effect by passing a Direct3D 11 device, the
 * ResView3DEffects.StandardPsColTexOrmTexNormTexTDD resource and a fixed table of EffectMode keys
 * to the PixelShaderGroup base constructor. The class adds no fields or methods, so everything
 * after construction happens in the base class. Each key is an EffectMode value built with bitwise
 * OR, and every entry pairs its key with the same value, 600u. The table runs through fog,
 * viewshed, light, incons, shadow and shadow-cascade combinations, then goes through those groups
 * again with DirectXNormalMap added.
 */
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
        /// <summary>
        /// Most keys are followed by the same key with AlphaClip added, so the keys come in pairs.
        /// The nested parentheses do not change a key, because OR is associative and commutative:
        /// AlphaClip | (WithColors | FogFlag) gives the same value as AlphaClip | WithColors |
        /// FogFlag. Throughout the table, a key that names InconsFlag also names LightFlag, and a
        /// key that names ShadowCascadesFlag also names ShadowFlag. Adding a variant means adding
        /// another ShaderInfo.Create entry to this array.
        /// </summary>
        public StandardPsColTexOrmTexNormTexTDDGroup(ID3D11Device device)
            : base(device,
               ResView3DEffects.StandardPsColTexOrmTexNormTexTDD,
               new ShaderInfo<EffectMode>[]{
               ShaderInfo.Create<EffectMode>(EffectMode.None, 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.AlphaClip, 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.WithColors, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip | EffectMode.WithColors), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.Fog, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.FogFlag)), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.Viewsheds, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.ViewshedsFlag)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.Light, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.LightFlag)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.LightFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.Incons, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.InconsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.Shadow, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.ShadowFlag)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.ShadowFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.LightFlag | EffectMode.ShadowFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ShadowFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.ShadowFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ViewshedsFlag)))))), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.ShadowCascades, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag))))))), 600u),
               ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap, 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip | EffectMode.DirectXNormalMap), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.DirectXNormalMap), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors | EffectMode.DirectXNormalMap)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors | EffectMode.FogFlag | EffectMode.DirectXNormalMap), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.LightFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag | (EffectMode.InconsFlag | (EffectMode.ShadowFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | EffectMode.DirectXNormalMap))))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap))))))), 600u),
               ShaderInfo.Create<EffectMode>((EffectMode.AlphaClip
                           | (EffectMode.WithColors
                           | (EffectMode.FogFlag
                           | (EffectMode.LightFlag
                           | (EffectMode.InconsFlag
                           | (EffectMode.ShadowFlag
                           | (EffectMode.ShadowCascadesFlag
                           | (EffectMode.ViewshedsFlag | EffectMode.DirectXNormalMap)))))))), 600u)})
        {
        }
    }
}
