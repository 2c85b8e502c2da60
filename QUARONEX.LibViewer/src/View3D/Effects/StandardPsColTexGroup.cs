/*
 * Sets up the pixel shaders for the colour/texture path by passing three things to the base
 * PixelShaderGroup<EffectMode>: a Direct3D 11 device, the StandardPsColTex resource and a fixed
 * list of ShaderInfo entries. Each entry pairs one EffectMode combination with the value 600. The
 * class adds no members of its own, so loading and lookup are left entirely to the base type. This
 * table is used only as the constructor argument. The entries fall into three commented blocks:
 * plain, shadow mapped, and shadow mapped cascades. The plain and shadow blocks open with
 * standalone named modes, and every block's later entries are built from WithColors and the Flag
 * members, with or without AlphaClip.
 */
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
        /// <summary>
        /// Every entry with InconsFlag also carries LightFlag, and every entry with
        /// ShadowCascadesFlag also carries ShadowFlag, so no listed combination sets either of
        /// those flags alone. Every entry passes 600. Each trailing comment is that same number
        /// written as 16 binary digits (512 + 64 + 16 + 8 = 600), not a separate value.
        /// </summary>
        public StandardPsColTexGroup(ID3D11Device device) : 
            base(device, ResView3DEffects.StandardPsColTex, new[] {
                ShaderInfo.Create(EffectMode.None, 600),                                //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip, 600),                          //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors, 600),                         //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.Fog,   600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.Viewsheds, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.Light, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag, 600), //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,  600),  //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 600),  //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000    
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.Incons, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag, 600),    //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 600),    //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600),
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600),
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000

                //Shadow Mapped
                ShaderInfo.Create(EffectMode.Shadow, 600),  //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,  600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),     //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),     //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),     //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000

                //Shadow Mapped Cascades
                ShaderInfo.Create(EffectMode.ShadowCascades, 600),  //0000 0010 0101 1000 
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600),  //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
                ShaderInfo.Create(EffectMode.AlphaClip | EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag, 600), //0000 0010 0101 1000
            }) { }
    }
}
