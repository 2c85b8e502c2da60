/*
 * Configures a pixel-shader group keyed by EffectMode, and its only code is a constructor. That
 * constructor hands the Direct3D 11 device, the ResView3DEffects.SurfacePsRpc2 resource and a
 * fixed table of ShaderInfo entries to the PixelShaderGroup base constructor. Each entry pairs one
 * EffectMode value with the number 384, which is the same in every entry. The value is either a
 * single named mode or a bitwise OR of Flag members. The table holds 37 entries, grouped by which
 * of the light, incons, shadow and shadow-cascade flags they carry, with the fog and viewshed
 * flags varied inside each group. SurfacePsRpc3Group builds an identical table and differs only in
 * the resource it passes, so a change to one list is not reflected in the other unless it is made
 * there too.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Declares no fields, properties or overrides, so all of its behaviour comes from
    /// PixelShaderGroup&lt;EffectMode&gt;. The class only supplies the base with a resource and a
    /// mode table. The generic argument makes EffectMode the key type, so every ShaderInfo.Create
    /// call below has to receive an EffectMode value. Combined entries are built by OR-ing the Flag
    /// members, for example WithColors | FogFlag | ViewshedsFlag, rather than by OR-ing the single
    /// named modes such as Fog or Viewsheds.
    /// </summary>
    public class SurfacePsRpc2Group : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// The body is empty, so all work happens in the base call, and the device is only passed
        /// through. The table follows some rules. Eight entries use a single named mode: None,
        /// WithColors, Fog, Viewsheds, Light, Incons, Shadow and ShadowCascades. Each of the other
        /// 29 entries includes WithColors. Each entry with InconsFlag also carries LightFlag, and
        /// each entry with ShadowCascadesFlag also carries ShadowFlag. Not every flag combination
        /// is listed: WithColors | LightFlag alone and WithColors | FogFlag alone, for example,
        /// have no entry. A new combination needs its own ShaderInfo.Create line built from the OR
        /// of its flags, in the same form as the existing lines, here and in SurfacePsRpc3Group.
        /// </summary>
        public SurfacePsRpc2Group(Vortice.Direct3D11.ID3D11Device device) 
            : base(device, ResView3DEffects.SurfacePsRpc2,
                  [
                  //       3pOff
                  ShaderInfo.Create(EffectMode.None,                                                                                                               384          ),

                  ShaderInfo.Create(EffectMode.WithColors,                                                                                                         384         ), // 10_
                  ShaderInfo.Create(EffectMode.Fog,                                                                                                                384         ), // _F_
                  ShaderInfo.Create(EffectMode.Viewsheds,                                                                                                          384         ), // __V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag,                                                         384        ), // WF_ V
                                
                  ShaderInfo.Create(EffectMode.Light,                                                                                                              384        ), // ___ L_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,                                                             384        ), // WF_ L_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                                       384        ), // W_ L_V 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                   384        ), // WF_ L_V

                  ShaderInfo.Create(EffectMode.Incons,                                                                                                             384        ), // ___ _I_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag,                                     384        ), // WF_ L_I_ 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,                                384        ), // W_ L_I_V 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,            384        ), // WF_ L_I_V 

                  ShaderInfo.Create(EffectMode.Shadow,                                                                                                             384         ), // ___S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag,                                                           384         ), // WF__S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                                                     384        ), // W_ _S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                                 384        ), // WF_ _S_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag,                                                         384        ), // W_ L_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,                                     384        ), // WF_ L_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                               384        ), // W_ L_S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,           384        ), // WF_ L_S_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,                                   384        ), // W_ L_I_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,               384        ), // WF_ L_I_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,         384        ), // W_ L_I_S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,    384        ), // WF_ L_I_S_V

                  // ShadowCascades
                  ShaderInfo.Create(EffectMode.ShadowCascades,                                                                                                     384        ), // ___ _S_C -- iSc_Bits
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,                             384        ), // WF_ _S_C


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,                         384        ), // W_ _S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,    384        ), // WF_ _S_C_V


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,                           384        ), // W_ L_S_C
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,       384        ), // WF_ L_S_C


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384        ), // W_ L_S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384        ), // WF_ L_S_C_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,     384        ), // W_ L_I_S_C
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384        ), // WF_ L_I_S_C

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384 ), // W_ L_I_S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384 ) // WF_ L_I_S_C_V

                  ])
                {}

    }
}
