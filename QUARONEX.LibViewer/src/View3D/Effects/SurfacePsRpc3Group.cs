/*
 * Configures a pixel-shader group keyed by EffectMode through a single constructor. The
 * constructor passes the Direct3D 11 device, the ResView3DEffects.SurfacePsRpc3 resource and a
 * table of ShaderInfo entries to the PixelShaderGroup base constructor. Each of the 37 entries
 * combines an EffectMode value with the number 384, and that number is the same in all of them.
 * The mode values and their order match SurfacePsRpc2Group line for line, and the resource is the
 * only argument that differs. Adding or removing a mode here therefore leaves the other group's
 * table unchanged until the same edit is made there.
 */
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Has no members of its own beyond the constructor, so lookups and any other behaviour belong
    /// to PixelShaderGroup&lt;EffectMode&gt;. The class exists to bind the base to the
    /// SurfacePsRpc3 resource and to this mode list. The type argument fixes EffectMode as the key,
    /// which is why each table entry is an EffectMode value. Those values are either one named mode
    /// or a bitwise OR of the Flag members such as FogFlag, LightFlag, InconsFlag, ShadowFlag,
    /// ShadowCascadesFlag and ViewshedsFlag.
    /// </summary>
    public class SurfacePsRpc3Group : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// The empty body means the base call does all the setup, and the device argument is only
        /// handed on. The table is built in groups: a base group without light, incons or shadow
        /// flags, then groups that add LightFlag, InconsFlag, ShadowFlag and ShadowCascadesFlag,
        /// each varying FogFlag and ViewshedsFlag inside. Every entry with InconsFlag also has
        /// LightFlag, and every entry with ShadowCascadesFlag also has ShadowFlag. Apart from the
        /// eight single named modes, each entry includes WithColors. Some combinations are absent,
        /// for example WithColors | ViewshedsFlag alone or WithColors | LightFlag | InconsFlag
        /// without fog or viewsheds. A missing combination has no line in this table.
        /// </summary>
        public SurfacePsRpc3Group(Vortice.Direct3D11.ID3D11Device device) 
            : base(device, ResView3DEffects.SurfacePsRpc3,
                    [
                    //       3pOn           
                    ShaderInfo.Create(EffectMode.None,                                                                                                               384          ),

                    ShaderInfo.Create(EffectMode.WithColors,                                                                                                         384        ), // 10_
                    ShaderInfo.Create(EffectMode.Fog,                                                                                                                384        ), // _F_
                    ShaderInfo.Create(EffectMode.Viewsheds,                                                                                                          384        ), // __V
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag,                                                         384        ), // WF_ V
                                
                    ShaderInfo.Create(EffectMode.Light,                                                                                                              384        ), // ___ L_
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,                                                             384        ), // WF_ L_
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                                       384        ), // W_ L_V 
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                   384        ), // WF_ L_V

                    ShaderInfo.Create(EffectMode.Incons,                                                                                                             384        ), // ___ _I_
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag,                                     384        ), // WF_ L_I_ 
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,                                384        ), // W_ L_I_V 
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,            384        ), // WF_ L_I_V 

                    ShaderInfo.Create(EffectMode.Shadow,                                                                                                             384        ), // ___S
                    ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag,                                                           384        ), // WF__S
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

                    ]) { }

    }

}
