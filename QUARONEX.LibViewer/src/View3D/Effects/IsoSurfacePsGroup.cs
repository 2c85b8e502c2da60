/*
 * Declares the shader groups for the 3D view's effects. Each class passes the device, a pixel or
 * vertex shader resource from ResView3DEffects and a list of EffectMode variants to its
 * PixelShaderGroup or VertexShaderGroup base. None of the classes adds members of its own, so all
 * of their work happens in the base constructor. Most effects have both a pixel group and a vertex
 * group, such as the iso-surface, seismic and sky-dome groups.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// The list has thirteen EffectMode keys, and the combined keys are built from the Flag
    /// members. Every entry that sets ShadowCascadesFlag also sets ShadowFlag and WithColors.
    /// </summary>
    public class IsoSurfacePsGroup : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// Within a group, every entry passes the same number. Every pixel group uses 384, while
        /// the vertex groups use 3880, 3624 or 3200.
        /// </summary>
        public IsoSurfacePsGroup(ID3D11Device device) : base(device, ResView3DEffects.IsoSurfacePs, [
            ShaderInfo.Create(EffectMode.None, 384U),
            ShaderInfo.Create(EffectMode.WithColors, 384U),
            ShaderInfo.Create(EffectMode.Fog, 384U),
            ShaderInfo.Create(EffectMode.Light, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384U),
            ShaderInfo.Create(EffectMode.Shadow, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 384U),
            ShaderInfo.Create(EffectMode.ShadowCascades, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 384U),
        ])
        { }
    }

    /// <summary>
    /// Fog, light and shadow keys are listed only in pixel groups. This vertex group offers just
    /// None and ClipPlanes6.
    /// </summary>
    public class IsoSurfaceVsGroup : VertexShaderGroup<EffectMode>
    {
        public IsoSurfaceVsGroup(ID3D11Device device) : base(device, ResView3DEffects.IsoSurfaceVs, [
            ShaderInfo.Create(EffectMode.None, 3880U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3880U),
        ])
        { }
    }

    public class PerfTestPsGroup : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// This single entry combines WithColors, LightFlag and DoubleSided, and DoubleSided
        /// appears in no other group here.
        /// </summary>
        public PerfTestPsGroup(ID3D11Device device) : base(device, ResView3DEffects.PerfTestPs, [
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.DoubleSided, 384U),
        ])
        { }
    }

    public class PerfTestVsGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Unlike the iso-surface and seismic vertex groups, this one has no ClipPlanes6 variant.
        /// </summary>
        public PerfTestVsGroup(ID3D11Device device) : base(device, ResView3DEffects.PerfTestVs, [
            ShaderInfo.Create(EffectMode.None, 3880U),
        ])
        { }
    }

    public class PointNLinesVsGroup : VertexShaderGroup<EffectMode>
    {
        public PointNLinesVsGroup(ID3D11Device device) : base(device, ResView3DEffects.PointNLinesVs, [
            ShaderInfo.Create(EffectMode.None, 3880U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3880U),
        ])
        { }
    }

    public class SeismicPsGroup : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// These five entries match the first five iso-surface pixel entries, with no shadow or
        /// cascade keys.
        /// </summary>
        public SeismicPsGroup(ID3D11Device device) : base(device, ResView3DEffects.SeismicPs, [
            ShaderInfo.Create(EffectMode.None, 384U),
            ShaderInfo.Create(EffectMode.WithColors, 384U),
            ShaderInfo.Create(EffectMode.Fog, 384U),
            ShaderInfo.Create(EffectMode.Light, 384U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 384U),
        ])
        { }
    }

    public class SeismicVsGroup : VertexShaderGroup<EffectMode>
    {
        public SeismicVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SeismicVs, [
            ShaderInfo.Create(EffectMode.None, 3880U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3880U),
        ])
        { }
    }

    public class SimpleInstVsGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// Both SimpleInst vertex groups pass 3624, where the other two-key vertex groups pass
        /// 3880.
        /// </summary>
        public SimpleInstVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SimpleInstVs, [
            ShaderInfo.Create(EffectMode.None, 3624U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3624U),
        ])
        { }
    }

    public class SimpleInstVsNormalGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// This group has the same keys and number as SimpleInstVsGroup but loads a different
        /// resource.
        /// </summary>
        public SimpleInstVsNormalGroup(ID3D11Device device) : base(device, ResView3DEffects.SimpleInstVsNormal, [
            ShaderInfo.Create(EffectMode.None, 3624U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3624U),
        ])
        { }
    }

    public class SkyDomePsGroup : PixelShaderGroup<EffectMode>
    {
        public SkyDomePsGroup(ID3D11Device device) : base(device, ResView3DEffects.SkyDomePs, [
            ShaderInfo.Create(EffectMode.None, 384U),
        ])
        { }
    }

    public class SkyDomeVsGroup : VertexShaderGroup<EffectMode>
    {
        /// <summary>
        /// The sky dome vertex group lists only None, so it has no clip-plane variant. It is the
        /// only group here to pass 3200.
        /// </summary>
        public SkyDomeVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SkyDomeVs, [
            ShaderInfo.Create(EffectMode.None, 3200U),
        ])
        { }
    }
}
