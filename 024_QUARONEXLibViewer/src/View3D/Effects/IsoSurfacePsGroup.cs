using QUARONEX.LibViewer.View3D.Helpers;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Only the feature combinations listed here have a variant in this group. Every combination
    /// that includes shadows also includes colours, and the ones that include cascades also include
    /// shadows.
    /// </summary>
    public class IsoSurfacePsGroup : PixelShaderGroup<EffectMode>
    {
        /// <summary>
        /// Each entry pairs an EffectMode with a number from the shared IsoSurfacePs resource.
        /// Adding a mode means adding both the mode and its matching number in the same entry.
        /// </summary>
        public IsoSurfacePsGroup(ID3D11Device device) : base(device, ResView3DEffects.IsoSurfacePs, [
            ShaderInfo.Create(EffectMode.None, 604U),
            ShaderInfo.Create(EffectMode.WithColors, 2912U),
            ShaderInfo.Create(EffectMode.Fog, 3148U),
            ShaderInfo.Create(EffectMode.Light, 5892U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 6080U),
            ShaderInfo.Create(EffectMode.Shadow, 3980U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag, 4204U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag, 7052U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag, 7212U),
            ShaderInfo.Create(EffectMode.ShadowCascades, 5928U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 6152U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 8972U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag | EffectMode.ShadowFlag | EffectMode.ShadowCascadesFlag, 9132U),
        ])
        { }
    }

    /// <summary>
    /// Vertex variants depend only on clipping, so fog, lighting and shadow flags have no separate
    /// entry here.
    /// </summary>
    public class IsoSurfaceVsGroup : VertexShaderGroup<EffectMode>
    {
        public IsoSurfaceVsGroup(ID3D11Device device) : base(device, ResView3DEffects.IsoSurfaceVs, [
            ShaderInfo.Create(EffectMode.None, 3028U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3484U),
        ])
        { }
    }

    /// <summary>
    /// There is a single fixed variant: colours, lighting and double-sided faces are always on
    /// together for this test.
    /// </summary>
    public class PerfTestPsGroup : PixelShaderGroup<EffectMode>
    {
        public PerfTestPsGroup(ID3D11Device device) : base(device, ResView3DEffects.PerfTestPs, [
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.LightFlag | EffectMode.DoubleSided, 3264U),
        ])
        { }
    }

    public class PerfTestVsGroup : VertexShaderGroup<EffectMode>
    {
        public PerfTestVsGroup(ID3D11Device device) : base(device, ResView3DEffects.PerfTestVs, [
            ShaderInfo.Create(EffectMode.None, 2720U),
        ])
        { }
    }

    /// <summary>
    /// As with the other vertex groups, only the unclipped variant and the six-plane clipping
    /// variant are registered.
    /// </summary>
    public class PointNLinesVsGroup : VertexShaderGroup<EffectMode>
    {
        public PointNLinesVsGroup(ID3D11Device device) : base(device, ResView3DEffects.PointNLinesVs, [
            ShaderInfo.Create(EffectMode.None, 2776U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3228U),
        ])
        { }
    }

    /// <summary>
    /// This mirrors the first five iso-surface pixel variants but has no shadow or cascade entries,
    /// so seismic data only has the colour, fog and lighting combinations.
    /// </summary>
    public class SeismicPsGroup : PixelShaderGroup<EffectMode>
    {
        public SeismicPsGroup(ID3D11Device device) : base(device, ResView3DEffects.SeismicPs, [
            ShaderInfo.Create(EffectMode.None, 604U),
            ShaderInfo.Create(EffectMode.WithColors, 3760U),
            ShaderInfo.Create(EffectMode.Fog, 3996U),
            ShaderInfo.Create(EffectMode.Light, 6740U),
            ShaderInfo.Create(EffectMode.WithColors | EffectMode.FogFlag | EffectMode.LightFlag, 6928U),
        ])
        { }
    }

    public class SeismicVsGroup : VertexShaderGroup<EffectMode>
    {
        public SeismicVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SeismicVs, [
            ShaderInfo.Create(EffectMode.None, 3152U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3604U),
        ])
        { }
    }

    /// <summary>
    /// The plain instancing vertex shader. SimpleInstVsNormalGroup registers its own resource with
    /// different numbers, so the two groups cannot share entries.
    /// </summary>
    public class SimpleInstVsGroup : VertexShaderGroup<EffectMode>
    {
        public SimpleInstVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SimpleInstVs, [
            ShaderInfo.Create(EffectMode.None, 2672U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3124U),
        ])
        { }
    }

    public class SimpleInstVsNormalGroup : VertexShaderGroup<EffectMode>
    {
        public SimpleInstVsNormalGroup(ID3D11Device device) : base(device, ResView3DEffects.SimpleInstVsNormal, [
            ShaderInfo.Create(EffectMode.None, 2936U),
            ShaderInfo.Create(EffectMode.ClipPlanes6, 3388U),
        ])
        { }
    }

    /// <summary>
    /// The sky dome registers only EffectMode.None, with no variants for colours, fog, lighting or
    /// clipping.
    /// </summary>
    public class SkyDomePsGroup : PixelShaderGroup<EffectMode>
    {
        public SkyDomePsGroup(ID3D11Device device) : base(device, ResView3DEffects.SkyDomePs, [
            ShaderInfo.Create(EffectMode.None, 2664U),
        ])
        { }
    }

    public class SkyDomeVsGroup : VertexShaderGroup<EffectMode>
    {
        public SkyDomeVsGroup(ID3D11Device device) : base(device, ResView3DEffects.SkyDomeVs, [
            ShaderInfo.Create(EffectMode.None, 2280U),
        ])
        { }
    }
}
