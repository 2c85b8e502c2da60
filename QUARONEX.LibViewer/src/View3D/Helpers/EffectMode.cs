using System;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers
{
	[Flags]
	public enum EffectMode
	{
		None               = 0,
		/// <summary>
		/// The low three bits are a field under ClipPlanesMask, not single flags; ClipPlanes6 puts
		/// 6 in it. Test it with the mask, not HasFlag.
		/// </summary>
		ClipPlanes6        = 6,
		ClipPlanesMask     = 7,
		Morph              = 1 << 3,  // useful for Terrain-Morphing (+rotational-Shadows)
		FlipTexcY          = 1 << 4,  // inversed Y (eg sat-exch-satellite-pic flip texcY)
		AlphaClip          = 1 << 9,  // e.g. for Textures with opacity <255 (not used by ModelRGB/Multi-RGB)
		WithColors         = 1 << 10,
		FogFlag            = 1 << 11,
		/// <summary>
		/// Composite values such as Fog, Light and Shadow also carry WithColors, so clearing a
		/// composite also clears WithColors.
		/// </summary>
		Fog                = WithColors | FogFlag,
		LightFlag          = 1 << 12,
		Light              = WithColors | LightFlag,
		InconsFlag         = 1 << 13, // inconsistent facing
		Incons             = Light | InconsFlag, 
		ShadowFlag         = 1 << 14, // single shadowmap texture
		Shadow             = WithColors | ShadowFlag, 
		ShadowCascadesFlag = 1 << 15, // 8-level shadowmap texture (use it with the single shadow-flag)
		/// <summary>
		/// ShadowCascades includes the single Shadow flag, so checks for Shadow also match
		/// cascades.
		/// </summary>
		ShadowCascades     = Shadow | ShadowCascadesFlag,
        ViewshedsFlag      = 1 << 16,
        Viewsheds          = WithColors | ViewshedsFlag,
        ViewshedSoftFlag   = 1 << 17,
        ViewshedSoft       = Viewsheds | ViewshedSoftFlag,
        ViewshedNoNormalCheckFlag = 1 << 18,
        DirectXNormalMap   = 1 << 19,
		ViewshedNoNormalCheck = Viewsheds | ViewshedNoNormalCheckFlag,
        Wireframe          = 1 << 21,
        OneSided           = 1 << 22,
        DoubleSided        = 1 << 23,
        InversedFacing     = 1 << 24,
        AlphaBlending      = 1 << 25,
        /// <summary>
        /// int.MaxValue sets every bit but the sign bit.
        /// </summary>
        Everything         = int.MaxValue,
	}
}
