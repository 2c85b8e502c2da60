/*
 * Builds a pixel shader group for one compiled effect resource,
 * ResView3DEffects.StandardPsColTexOrmTexNormTex, keyed by EffectMode flag combinations. The class
 * adds no behaviour of its own: everything happens in the constructor, which hands the device,
 * that resource and a fixed table of ShaderInfo entries to the PixelShaderGroup<EffectMode> base.
 * Each entry pairs one bitwise-OR combination of EffectMode flags with the same second argument,
 * 600. The table is the only thing to edit when a flag combination must be added to or dropped
 * from this group.
 */
using QUARONEX.LibViewer.View3D;
using SDX=Vortice.Direct3D;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Closes PixelShaderGroup over EffectMode, so the table passed in the constructor is keyed by
    /// EffectMode values built with bitwise OR. The group therefore lists only the specific
    /// combinations written below, not every possible mix of flags. For example, Fog | AlphaClip
    /// without WithColors, and Light | Fog without WithColors, do not appear. Shadow flags with
    /// Light but without WithColors do not appear either. When another part of the viewer needs a
    /// new mix of flags for this effect, that exact combination has to be added here.
    /// </summary>
    public class StandardPsColTexOrmTexNormTexGroup : PixelShaderGroup<EffectMode>
    {
        #region Construction

        /// <summary>
        /// The array is laid out in blocks. It starts with single flags, such as None, AlphaClip,
        /// Fog, Viewsheds, Light, Incons, Shadow, ShadowCascades and DirectXNormalMap. These are
        /// followed by WithColors combinations that step through AlphaClip, Fog and Viewsheds on
        /// top of Light, Light | Incons, Shadow and Shadow | ShadowCascades. The second half
        /// largely repeats that pattern with DirectXNormalMap added. Because | is commutative, the
        /// order in which flags are written does not matter: WithColors | AlphaClip | Shadow and
        /// Shadow | AlphaClip | WithColors are the same value. So check a new entry by its set of
        /// flags, not by its text, before treating it as new. Every entry here passes 600 as its
        /// second argument.
        /// </summary>
        public StandardPsColTexOrmTexNormTexGroup(Vortice.Direct3D11.ID3D11Device device)

            : base(device, ResView3DEffects.StandardPsColTexOrmTexNormTex,
            new ShaderInfo<EffectMode>[] {
                ShaderInfo.Create<EffectMode>(EffectMode.None, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.AlphaClip, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.Fog, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.AlphaClip, 600)
                , 
                ShaderInfo.Create<EffectMode>(EffectMode.Light, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.AlphaClip, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Viewsheds, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.AlphaClip, 600),

                 ShaderInfo.Create<EffectMode>(EffectMode.Incons, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.AlphaClip, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds | EffectMode.AlphaClip, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.Shadow, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog  | EffectMode.Shadow, 600),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip, 600),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip, 600),
                
                
                 ShaderInfo.Create<EffectMode>(EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog  | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip | EffectMode.ShadowCascades, 600),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.ShadowCascades, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.ShadowCascades| EffectMode.Viewsheds, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 600),
              
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds| EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 600),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.DirectXNormalMap, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light| EffectMode.Incons| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons| EffectMode.DirectXNormalMap | EffectMode.AlphaClip, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip |EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog |EffectMode.Shadow| EffectMode.DirectXNormalMap  | EffectMode.AlphaClip, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip |EffectMode.Shadow|  EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog |EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.DirectXNormalMap, 600),
                
            
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),

                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip| EffectMode.DirectXNormalMap, 600),
                
                
                 ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
              ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Fog | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors  | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Viewsheds  | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Viewsheds  | EffectMode.Shadow| EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),


                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light  | EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.AlphaClip | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
            
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),



                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),

                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow| EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Light | EffectMode.Incons| EffectMode.Shadow| EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.AlphaClip | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow  | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
             
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600),
                
                ShaderInfo.Create<EffectMode>(EffectMode.WithColors | EffectMode.Fog | EffectMode.Light | EffectMode.Incons | EffectMode.Shadow | EffectMode.Viewsheds | EffectMode.AlphaClip | EffectMode.ShadowCascades| EffectMode.DirectXNormalMap, 600)

                 ,

            })
        {
        }

        #endregion
    }
}
