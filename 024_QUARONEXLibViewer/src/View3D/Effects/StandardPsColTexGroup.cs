using System;
using QUARONEX.LibGo;
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Direct3D11.Shader;
using Vortice.Mathematics;
using Buffer = System.Buffer;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Pixel shader group for the colour/texture path. It maps each supported EffectMode
    /// combination to a precompiled shader in the embedded StandardPsColTex resource. The table and
    /// the resource must change together, because the numbers here are positions in that resource's
    /// data. A rebuilt resource with a different layout needs new numbers here. The table does not
    /// grow by itself: a combination that is not listed has no entry in this group.
    /// </summary>
    public class StandardPsColTexGroup : PixelShaderGroup<EffectMode>
    {        
        public StandardPsColTexGroup(ID3D11Device device) : 
            base(device, ResView3DEffects.StandardPsColTex, new[] {
                ShaderInfo.Create(EffectMode.None, 384),                                //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip, 384),                          //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors, 384),                         //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.Fog,   384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.Viewsheds, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.Light, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag, 384), //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,  384),  //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384),  //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000    
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.Incons, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag, 384),    //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 384),    //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384),
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384),
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000

                //Shadow Mapped
                ShaderInfo.Create(EffectMode.Shadow, 384),  //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,  384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),     //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),     //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),     //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000

                //Shadow Mapped Cascades
                ShaderInfo.Create(EffectMode.ShadowCascades, 384),  //0000 0001 1000 0000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384),  //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 384), //0000 0001 1000 0000
            }) { }
    }
}
