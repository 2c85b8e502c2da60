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
        public StandardPsColTexOrmTexGroup(ID3D11Device device) : base(device, ResView3DEffects.StandardPsColTexOrmTex,
            [
                ShaderInfo.Create(EffectMode.None, 516u),                     //  Resource Index:  516
                ShaderInfo.Create(EffectMode.AlphaClip, 1336u),                //  Resource Index:  1336
                ShaderInfo.Create(EffectMode.WithColors, 2768u),               //  Resource Index:  2768
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors, 2852u),    // Resource Index:  2852
                ShaderInfo.Create(EffectMode.Fog, 3004u),                      //  Resource Index:  3004
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag, 3088u),  // Resource Index:  3088
                ShaderInfo.Create(EffectMode.Viewsheds, 4840u),                //  Resource Index:  4840
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ViewshedsFlag, 4924u),  // Resource Index:  4924
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 5064u),    // Resource Index:  5064
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 5148u),  //  Resource Index:  5148
                ShaderInfo.Create(EffectMode.Light, 6272u),                    // Resource Index:  6272
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag, 6356u),    // Resource Index:  6356
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 6416u),   // Resource Index: 6416
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 6500u), // Resource Index:  6500
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 8312u), // Resource Index:  8312
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 8352u), // Resource Index:  8352
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 8444u), // Resource Index:  8444
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 8500u), // Resource Index:  8500
                ShaderInfo.Create(EffectMode.Incons, 6192u),                    // Resource Index:   6192
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag, 6276u),  // Resource Index:  6276
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 6336u),  // Resource Index:  6336
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 6420u),  // Resource Index:  6420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 8232u), // Resource Index:  8232
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 8272u),  // Resource Index: 8272
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 8364u),  // Resource Index:  8364
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 8420u),  // Resource Index:  8420
                ShaderInfo.Create(EffectMode.Shadow, 3836u),                   // Resource Index:  3836
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag, 3920u),   // Resource Index:  3920
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 4060u),    // Resource Index: 4060
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 4144u),  // Resource Index:  4144
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 5892u),  //  Resource Index:  5892
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 5976u),  // Resource Index:  5976
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 6116u), // Resource Index:  6116
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 6200u),  // Resource Index:  6200
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 7384u),    // Resource Index:  7384
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 7468u), // Resource Index:  7468
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 7560u),   // Resource Index: 7560
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 7644u),  // Resource Index:  7644
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9388u),  //  Resource Index:  9388
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9500u),  // Resource Index:  9500
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9576u), // Resource Index:  9576
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9660u),  // Resource Index:  9660
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 7304u), // Resource Index:  7304
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 7388u),  // Resource Index:  7388
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 7480u),  //   Resource Index:  7480
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 7564u),  // Resource Index:  7564
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9308u), //  Resource Index: 9308
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9420u), //   Resource Index: 9420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9496u), // Resource Index:  9496
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 9580u),  // Resource Index:  9580
                ShaderInfo.Create(EffectMode.ShadowCascades, 5784u),   // Resource Index:  5784
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 5868u),    // Resource Index:  5868
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 6008u),  // Resource Index:  6008
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 6092u),  // Resource Index:  6092
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 7840u),  // Resource Index:  7840
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 7924u), // Resource Index:  7924
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 8064u), // Resource Index:  8064
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 8148u),  // Resource Index:  8148
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9248u),  // Resource Index:  9248
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9360u), //  Resource Index:  9360
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9436u), // Resource Index:  9436
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9520u),  // Resource Index:  9520
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11308u),    // Resource Index:  11308
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11420u),  // Resource Index:  11420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11496u),  // Resource Index:  11496
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11580u),  // Resource Index:  11580
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9168u),  // Resource Index:  9168
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9280u), // Resource Index:  9280
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9356u),  // Resource Index:  9356
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9440u),   // Resource Index:  9440
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11228u),    //  Resource Index:  11228
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11340u),    // Resource Index:  11340
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11416u), // Resource Index:  11416
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 11500u),  // Resource Index:  11500
            ])
        {
        }
    }
}
