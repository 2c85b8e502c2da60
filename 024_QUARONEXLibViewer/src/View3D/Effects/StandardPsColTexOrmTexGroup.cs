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
                ShaderInfo.Create(EffectMode.None, 384u),                     //  Resource Index:  516
                ShaderInfo.Create(EffectMode.AlphaClip, 384u),                //  Resource Index:  1336
                ShaderInfo.Create(EffectMode.WithColors, 384u),               //  Resource Index:  2768
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors, 384u),    // Resource Index:  2852
                ShaderInfo.Create(EffectMode.Fog, 384u),                      //  Resource Index:  3004
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag, 384u),  // Resource Index:  3088
                ShaderInfo.Create(EffectMode.Viewsheds, 384u),                //  Resource Index:  4840
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  4924
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 384u),    // Resource Index:  5064
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 384u),  //  Resource Index:  5148
                ShaderInfo.Create(EffectMode.Light, 384u),                    // Resource Index:  6272
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag, 384u),    // Resource Index:  6356
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384u),   // Resource Index: 6416
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384u), // Resource Index:  6500
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8312
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8352
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8444
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8500
                ShaderInfo.Create(EffectMode.Incons, 384u),                    // Resource Index:   6192
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag, 384u),  // Resource Index:  6276
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 384u),  // Resource Index:  6336
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 384u),  // Resource Index:  6420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8232
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index: 8272
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  8364
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  8420
                ShaderInfo.Create(EffectMode.Shadow, 384u),                   // Resource Index:  3836
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag, 384u),   // Resource Index:  3920
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384u),    // Resource Index: 4060
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384u),  // Resource Index:  4144
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  //  Resource Index:  5892
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  5976
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  6116
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  6200
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384u),    // Resource Index:  7384
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384u), // Resource Index:  7468
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 384u),   // Resource Index: 7560
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 384u),  // Resource Index:  7644
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  //  Resource Index:  9388
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  9500
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  9576
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  9660
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384u), // Resource Index:  7304
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384u),  // Resource Index:  7388
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384u),  //   Resource Index:  7480
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384u),  // Resource Index:  7564
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u), //  Resource Index: 9308
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u), //   Resource Index: 9420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  9496
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  9580
                ShaderInfo.Create(EffectMode.ShadowCascades, 384u),   // Resource Index:  5784
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),    // Resource Index:  5868
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  6008
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  6092
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  7840
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  7924
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  8064
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  8148
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  9248
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u), //  Resource Index:  9360
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u), // Resource Index:  9436
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  9520
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),    // Resource Index:  11308
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  11420
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  11496
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  11580
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  9168
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u), // Resource Index:  9280
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),  // Resource Index:  9356
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384u),   // Resource Index:  9440
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),    //  Resource Index:  11228
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),    // Resource Index:  11340
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u), // Resource Index:  11416
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384u),  // Resource Index:  11500
            ])
        {
        }
    }
}
