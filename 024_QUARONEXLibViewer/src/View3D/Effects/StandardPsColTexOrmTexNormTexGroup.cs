using QUARONEX.LibViewer.View3D;
using SDX=Vortice.Direct3D;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    public class StandardPsColTexOrmTexNormTexGroup : PixelShaderGroup<EffectMode>
    {
        #region Construction

        public StandardPsColTexOrmTexNormTexGroup(Vortice.Direct3D11.ID3D11Device device)

            : base(device, ResView3DEffects.StandardPsColTexOrmTexNormTex,
            new ShaderInfo<EffectMode>[] {
                ShaderInfo.Create<EffectMode>(EffectMode.None, 516),
                ShaderInfo.Create<EffectMode>(EffectMode.AlphaClip, 1336),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors, 2768),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip, 2852),
                ShaderInfo.Create<EffectMode>(EffectMode.Fog, 3004),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog, 3088),
                ShaderInfo.Create<EffectMode>(EffectMode.Viewsheds, 4840),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds, 4924),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds, 5064),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.AlphaClip, 5148)
                , 
                ShaderInfo.Create<EffectMode>(EffectMode.Light, 7096),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip, 7180),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light, 7256),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.AlphaClip, 7340),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Viewsheds, 9140),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Viewsheds, 9180),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds, 9272),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.AlphaClip, 9328),

                 ShaderInfo.Create<EffectMode>(EffectMode.Incons, 7016),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons, 7100),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons, 7176),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.AlphaClip, 7260),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Viewsheds, 9060),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds, 9100),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds, 9192),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds | EffectMode.AlphaClip, 9248),



                ShaderInfo.Create<EffectMode>(EffectMode.Shadow, 3836),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow, 3920),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog  | EffectMode.Shadow, 4060),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow, 4144),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow, 5892),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow, 5976),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow, 6116),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip, 6200),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow, 8212),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow, 8296),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow, 8388),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip, 8472),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds, 10212),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds, 10324),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds, 10400),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip, 10484),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow, 8132),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow, 8216),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow, 8308),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip, 8392),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds, 10132),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds, 10244),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds, 10320),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip, 10404),
                
                
                 ShaderInfo.Create<EffectMode>(EffectMode.ShadowCascades, 5784),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades, 5868),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog  | EffectMode.Shadow | EffectMode.ShadowCascades, 6008),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades, 6092),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades, 7840),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow | EffectMode.ShadowCascades, 7924),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades, 8064),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip | EffectMode.ShadowCascades, 8148),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow | EffectMode.ShadowCascades, 10076),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades, 10188),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.ShadowCascades, 10264),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades, 10348),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades, 12132),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 12244),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 12320),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades, 12404),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.ShadowCascades, 9996),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.ShadowCascades, 10108),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.ShadowCascades, 10184),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades, 10268),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades, 12052),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.ShadowCascades| EffectMode.Viewsheds, 12164),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 12240),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades, 12324),
                
                ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap, 516),
                ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 1336),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors| EffectMode.DirectXNormalMap, 2768),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 2852),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog| EffectMode.DirectXNormalMap, 3004),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 3088),
              
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 4840),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 4924),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 5064),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds| EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 5148),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.DirectXNormalMap, 7100),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 7184),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.DirectXNormalMap, 7260),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 7344),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 9144),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 9184),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 9276),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 9332),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light| EffectMode.Incons| EffectMode.DirectXNormalMap, 7020),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap, 7104),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap, 7180),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 7264),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 9064),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 9104),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 9196),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 9252),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow| EffectMode.DirectXNormalMap, 3836),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip |EffectMode.Shadow| EffectMode.DirectXNormalMap, 3920),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow| EffectMode.DirectXNormalMap, 4060),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog |EffectMode.Shadow| EffectMode.DirectXNormalMap  | EffectMode.AlphaClip, 4144),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 5892),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip |EffectMode.Shadow|  EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 5976),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 6116),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog |EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 6200),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.DirectXNormalMap, 8216),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow| EffectMode.DirectXNormalMap, 8300),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow| EffectMode.DirectXNormalMap, 8392),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 8476),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10216),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10328),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10404),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 10488),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.DirectXNormalMap, 8136),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.DirectXNormalMap, 8220),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.DirectXNormalMap, 8312),
                
            
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 8396),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10136),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10248),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 10324),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 10408),
                
                
                 ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 5784),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 5868),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 6008),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 6092),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 7840),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 7924),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 8064),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 8148),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10080),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10192),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10268),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10352),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12136),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12248),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12324),
            
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12408),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10000),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10112),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10188),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 10272),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12056),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12168),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12244),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 12328)

                 ,

            })
        {
        }

        #endregion
    }
}
