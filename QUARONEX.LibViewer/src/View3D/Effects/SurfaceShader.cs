/*
 * Builds two sets of Direct3D 11 pixel shaders for surface rendering, both taken from the embedded
 * effect resources. Each class hands its base group three things: the device, one resource
 * (SurfacePs or SurfacePsRpc1), and a table pairing EffectMode values with a number. Both tables
 * list the same 37 EffectMode combinations in the same order. They differ only in the resource and
 * in the number, which is 0x05ec in every SurfacePs entry and 0x0180 in every SurfacePsRpc1 entry.
 * Neither class adds fields or methods, so all loading and selection behaviour comes from
 * PixelShaderGroup<EffectMode>.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Pixel shader group backed by the SurfacePs resource. Its table is a fixed list of mode
    /// combinations, not every possible combination of EffectMode flags. A mode that is missing
    /// here has no entry in this group's table. To support a new mode, a maintainer has to add it
    /// to this array.
    /// </summary>
    public class SurfacePsGroup : PixelShaderGroup<EffectMode> {
        /// <summary>
        /// The table starts with the single named modes: None, WithColors, Fog, Viewsheds, Light,
        /// Incons, Shadow and ShadowCascades. Around each named mode it adds combinations built
        /// from flags. Every combination spelled out with flags includes WithColors. InconsFlag
        /// appears only alongside LightFlag, and ShadowCascadesFlag only alongside ShadowFlag. For
        /// example, there is no spelled-out entry with InconsFlag but without LightFlag, so such a
        /// mode gets no row from this list. Each row passes 0x05ec as its second argument.
        /// </summary>
        public SurfacePsGroup(ID3D11Device device):base(device, ResView3DEffects.SurfacePs, new ShaderInfo<EffectMode>[] {
            ShaderInfo.Create(EffectMode.None,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors,  0x05ec),
            ShaderInfo.Create(EffectMode.Fog,  0x05ec),
            ShaderInfo.Create(EffectMode.Viewsheds,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.Light,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.Incons,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.Shadow,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.ShadowCascades,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x05ec),
    }) {
        }
    }

    /// <summary>
    /// Pixel shader group backed by the SurfacePsRpc1 resource. It mirrors SurfacePsGroup entry for
    /// entry, in the same order. Only the resource and the per-entry number (0x0180 instead of
    /// 0x05ec) differ. The two arrays are separate literals, so editing one list leaves the other
    /// unchanged. The two groups then cover different sets of modes unless both lists are changed
    /// together.
    /// </summary>
    public class SurfacePsRpc1Group : PixelShaderGroup<EffectMode> {
        /// <summary>
        /// The same 37 rows as the SurfacePs table, for instance None, Fog, Light, Shadow,
        /// ShadowCascades and the full WithColors, FogFlag, LightFlag, InconsFlag, ShadowFlag,
        /// ShadowCascadesFlag and ViewshedsFlag set. Each row passes 0x0180 as its second argument.
        /// The constructor body is empty, so the device and this table are all the group receives
        /// from here.
        /// </summary>
        public SurfacePsRpc1Group(ID3D11Device device):base(device, ResView3DEffects.SurfacePsRpc1, new ShaderInfo<EffectMode>[] {
            ShaderInfo.Create(EffectMode.None,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors,  0x0180),
            ShaderInfo.Create(EffectMode.Fog,  0x0180),
            ShaderInfo.Create(EffectMode.Viewsheds,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.Light,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.Incons,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.Shadow,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.ShadowCascades,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.InconsFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag | EffectMode.ViewshedsFlag,  0x0180),
    }) {
        }
    }

}
