using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Registers the pixel-shader variants for the feature-off set. Each entry pairs an EffectMode
    /// combination with a fixed offset inside the embedded resource ResView3DEffects.SurfacePsRpc2,
    /// so every number here is tied to that exact resource build. If the resource is rebuilt,
    /// recheck every offset against the new data, because a stale offset points into the wrong
    /// bytes. SurfacePsRpc3Group lists the same combinations against its own resource. Keep the two
    /// tables in step when adding or removing a variant so that turning the feature on or off never
    /// changes which combinations exist.
    /// </summary>
    public class SurfacePsRpc2Group : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// Single-feature rows use the named modes (None, WithColors, Fog, Viewsheds, Light,
        /// Incons, Shadow, ShadowCascades). Every row that mixes features spells out the Flag
        /// values and includes WithColors. Every ShadowCascadesFlag row also carries ShadowFlag,
        /// and every mixed InconsFlag row also carries LightFlag, so only those pairings get a
        /// registered variant. Rows are grouped by feature, not sorted by offset: Incons at 12260
        /// comes after Light at 12340, and Shadow at 9208 comes after Viewsheds at 9916. Ordering
        /// by offset is therefore not a rule this list keeps. The trailing comments are shorthand
        /// letter codes for the flags, separate from the values passed. When adding a row, copy the
        /// flag expression exactly, because the comment is not checked against it. None is the one
        /// offset, 516, shared unchanged with the feature-on table.
        /// </summary>
        public SurfacePsRpc2Group(Vortice.Direct3D11.ID3D11Device device) 
            : base(device, ResView3DEffects.SurfacePsRpc2,
                  [
                  //       3pOff
                  ShaderInfo.Create(EffectMode.None,                                                                                                               516          ),

                  ShaderInfo.Create(EffectMode.WithColors,                                                                                                         8152         ), // 10_
                  ShaderInfo.Create(EffectMode.Fog,                                                                                                                8376         ), // _F_
                  ShaderInfo.Create(EffectMode.Viewsheds,                                                                                                          9916         ), // __V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag,                                                         10140        ), // WF_ V
                                
                  ShaderInfo.Create(EffectMode.Light,                                                                                                              12340        ), // ___ L_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,                                                             12500        ), // WF_ L_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                                       14100        ), // W_ L_V 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag,                                   14288        ), // WF_ L_V

                  ShaderInfo.Create(EffectMode.Incons,                                                                                                             12260        ), // ___ _I_
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag,                                     12420        ), // WF_ L_I_ 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,                                14020        ), // W_ L_I_V 
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,            14208        ), // WF_ L_I_V 

                  ShaderInfo.Create(EffectMode.Shadow,                                                                                                             9208         ), // ___S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag,                                                           9432         ), // WF__S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                                                     10972        ), // W_ _S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                                 11196        ), // WF_ _S_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag,                                                         13472        ), // W_ L_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,                                     13632        ), // WF_ L_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,                               15256        ), // W_ L_S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,           15416        ), // WF_ L_S_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,                                   13392        ), // W_ L_I_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,               13552        ), // WF_ L_I_S
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,         15176        ), // W_ L_I_S_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,    15336        ), // WF_ L_I_S_V

                  // ShadowCascades
                  ShaderInfo.Create(EffectMode.ShadowCascades,                                                                                                     11044        ), // ___ _S_C -- iSc_Bits
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,                             11268        ), // WF_ _S_C


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,                         12920        ), // W_ _S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,    13144        ), // WF_ _S_C_V


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,                           15320        ), // W_ L_S_C
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,       15480        ), // WF_ L_S_C


                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 17176        ), // W_ L_S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 17336        ), // WF_ L_S_C_V

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,     15240        ), // W_ L_I_S_C
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 15400        ), // WF_ L_I_S_C

                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 17096 ), // W_ L_I_S_C_V
                  ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 17256 ) // WF_ L_I_S_C_V

                  ])
                {}

    }
}
