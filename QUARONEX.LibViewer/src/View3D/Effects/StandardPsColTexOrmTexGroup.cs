/*
 * Registers the pixel shader variants of one effect, each keyed by an EffectMode flag combination,
 * by passing a device, one shared shader resource and a fixed list of ShaderInfo entries to the
 * generic PixelShaderGroup base. The class adds no state or logic of its own, so the constructor's
 * list is the whole of its behaviour. Any lookup or creation of variants happens in the base
 * class, which receives that list unchanged. To change which modes this effect supports, edit the
 * list.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;

using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Pixel shader group for the coloured, textured, lit 3D surface effect. It exposes one shader
    /// variant per supported EffectMode combination, with all variants read from the single
    /// StandardPsColTexOrmTex resource. Only the combinations listed in the constructor have a
    /// variant here, so a mode built from any other set of flags has no entry in this group. When a
    /// new flag is added to EffectMode, every combination that should honour it needs its own entry
    /// below, next to a matching shader in the resource.
    /// </summary>
    public class StandardPsColTexOrmTexGroup : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// The list has 74 entries, and each passes 600u as its second argument, so that value does
        /// not tell the entries apart. The list is grouped by the highest flag involved, in the
        /// order Fog, Viewsheds, Light, Incons, Shadow, ShadowCascades. Each group opens with that
        /// named mode and then gives explicit flag sums, usually in pairs without and with
        /// AlphaClip. Every explicit sum includes WithColors. InconsFlag appears only alongside
        /// LightFlag, and ShadowCascadesFlag appears only alongside ShadowFlag. A new combination
        /// should follow these pairings and go in the group of its highest flag.
        /// </summary>
        public StandardPsColTexOrmTexGroup(ID3D11Device device) : base(device, ResView3DEffects.StandardPsColTexOrmTex,
            [
                ShaderInfo.Create(EffectMode.None, 600u),                     //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip, 600u),                //  Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors, 600u),               //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.Fog, 600u),                      //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.Viewsheds, 600u),                //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 600u),  //  Resource Index:  600
                ShaderInfo.Create(EffectMode.Light, 600u),                    // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 600u),   // Resource Index: 600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.Incons, 600u),                    // Resource Index:   600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index: 600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.Shadow, 600u),                   // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag, 600u),   // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 600u),    // Resource Index: 600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 600u),   // Resource Index: 600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600u),  //   Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u), //  Resource Index: 600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u), //   Resource Index: 600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.ShadowCascades, 600u),   // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u), //  Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),  // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600u),   // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),    //  Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),    // Resource Index:  600
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u), // Resource Index:  600
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600u),  // Resource Index:  600
            ])
        {
        }
    }
}
