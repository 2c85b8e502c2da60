// Each entry holds the Brotli-compressed Direct3D bytecode of one shader group: the plain stand-in shaders of Shaders/*.hlsl,
// compiled by tools/build-shaders.sh (which also sets the lengths the groups list), since the original shaders are not in the
// first commit.
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace QUARONEX.LibViewer.View3D.Effects;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[DebuggerNonUserCode]
public class ResView3DEffects
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("QUARONEX.LibViewer.View3D.Effects.ResView3DEffects", typeof(ResView3DEffects).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	public static byte[] BoreholeMainPs => (byte[])ResourceManager.GetObject("BoreholeMainPs", resourceCulture);
	public static byte[] BoreholeMainVs => (byte[])ResourceManager.GetObject("BoreholeMainVs", resourceCulture);
	public static byte[] BoreholeTopVs => (byte[])ResourceManager.GetObject("BoreholeTopVs", resourceCulture);
	public static byte[] CopyTexturePs => (byte[])ResourceManager.GetObject("CopyTexturePs", resourceCulture);
	public static byte[] CopyTextureVs => (byte[])ResourceManager.GetObject("CopyTextureVs", resourceCulture);
	public static byte[] DirectVolumePs => (byte[])ResourceManager.GetObject("DirectVolumePs", resourceCulture);
	public static byte[] DirectVolumeVs => (byte[])ResourceManager.GetObject("DirectVolumeVs", resourceCulture);
	public static byte[] EyeDomeLightingPs => (byte[])ResourceManager.GetObject("EyeDomeLightingPs", resourceCulture);
	public static byte[] EyeDomeLightingVs => (byte[])ResourceManager.GetObject("EyeDomeLightingVs", resourceCulture);
	public static byte[] InstStandardVs => (byte[])ResourceManager.GetObject("InstStandardVs", resourceCulture);
	public static byte[] InstStandardVsColTex => (byte[])ResourceManager.GetObject("InstStandardVsColTex", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTex => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTex", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexObjectSpace => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexObjectSpace", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexObjectSpaceVertColor", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexTDD => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexTDD", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexTDDVertColor => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexTDDVertColor", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexTangent => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexTangent", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexNormTexTangentVertColor => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexNormTexTangentVertColor", resourceCulture);
	public static byte[] InstStandardVsColTexOrmTexVertColor => (byte[])ResourceManager.GetObject("InstStandardVsColTexOrmTexVertColor", resourceCulture);
	public static byte[] InstStandardVsColTexVertColor => (byte[])ResourceManager.GetObject("InstStandardVsColTexVertColor", resourceCulture);
	public static byte[] InstStandardVsUnlit => (byte[])ResourceManager.GetObject("InstStandardVsUnlit", resourceCulture);
	public static byte[] InstStandardVsUnlitColTex => (byte[])ResourceManager.GetObject("InstStandardVsUnlitColTex", resourceCulture);
	public static byte[] InstStandardVsUnlitColTexVertColor => (byte[])ResourceManager.GetObject("InstStandardVsUnlitColTexVertColor", resourceCulture);
	public static byte[] InstStandardVsUnlitVertColor => (byte[])ResourceManager.GetObject("InstStandardVsUnlitVertColor", resourceCulture);
	public static byte[] InstStandardVsVertColor => (byte[])ResourceManager.GetObject("InstStandardVsVertColor", resourceCulture);
	public static byte[] IsoSurfacePs => (byte[])ResourceManager.GetObject("IsoSurfacePs", resourceCulture);
	public static byte[] IsoSurfaceVs => (byte[])ResourceManager.GetObject("IsoSurfaceVs", resourceCulture);
	public static byte[] PerfTestPs => (byte[])ResourceManager.GetObject("PerfTestPs", resourceCulture);
	public static byte[] PerfTestVs => (byte[])ResourceManager.GetObject("PerfTestVs", resourceCulture);
	public static byte[] PointNLinesVs => (byte[])ResourceManager.GetObject("PointNLinesVs", resourceCulture);
	public static byte[] SeismicPs => (byte[])ResourceManager.GetObject("SeismicPs", resourceCulture);
	public static byte[] SeismicVs => (byte[])ResourceManager.GetObject("SeismicVs", resourceCulture);
	public static byte[] SimpleInstVs => (byte[])ResourceManager.GetObject("SimpleInstVs", resourceCulture);
	public static byte[] SimpleInstVsNormal => (byte[])ResourceManager.GetObject("SimpleInstVsNormal", resourceCulture);
	public static byte[] SkyDomePs => (byte[])ResourceManager.GetObject("SkyDomePs", resourceCulture);
	public static byte[] SkyDomeVs => (byte[])ResourceManager.GetObject("SkyDomeVs", resourceCulture);
	public static byte[] StandardPs => (byte[])ResourceManager.GetObject("StandardPs", resourceCulture);
	public static byte[] StandardPsColTex => (byte[])ResourceManager.GetObject("StandardPsColTex", resourceCulture);
	public static byte[] StandardPsColTexOrmTex => (byte[])ResourceManager.GetObject("StandardPsColTexOrmTex", resourceCulture);
	public static byte[] StandardPsColTexOrmTexNormTex => (byte[])ResourceManager.GetObject("StandardPsColTexOrmTexNormTex", resourceCulture);
	public static byte[] StandardPsColTexOrmTexNormTexObjectSpace => (byte[])ResourceManager.GetObject("StandardPsColTexOrmTexNormTexObjectSpace", resourceCulture);
	public static byte[] StandardPsColTexOrmTexNormTexTDD => (byte[])ResourceManager.GetObject("StandardPsColTexOrmTexNormTexTDD", resourceCulture);
	public static byte[] StandardVs => (byte[])ResourceManager.GetObject("StandardVs", resourceCulture);
	public static byte[] StandardVsColTex => (byte[])ResourceManager.GetObject("StandardVsColTex", resourceCulture);
	public static byte[] StandardVsColTexOrmTex => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTex", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexObjectSpace => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexObjectSpace", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexObjectSpaceVertColor => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexObjectSpaceVertColor", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexTDD => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexTDD", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexTDDVertColor => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexTDDVertColor", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexTangent => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexTangent", resourceCulture);
	public static byte[] StandardVsColTexOrmTexNormTexTangentVertColor => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexNormTexTangentVertColor", resourceCulture);
	public static byte[] StandardVsColTexOrmTexVertColor => (byte[])ResourceManager.GetObject("StandardVsColTexOrmTexVertColor", resourceCulture);
	public static byte[] StandardVsColTexVertColor => (byte[])ResourceManager.GetObject("StandardVsColTexVertColor", resourceCulture);
	public static byte[] StandardVsUnlit => (byte[])ResourceManager.GetObject("StandardVsUnlit", resourceCulture);
	public static byte[] StandardVsUnlitColTex => (byte[])ResourceManager.GetObject("StandardVsUnlitColTex", resourceCulture);
	public static byte[] StandardVsUnlitColTexVertColor => (byte[])ResourceManager.GetObject("StandardVsUnlitColTexVertColor", resourceCulture);
	public static byte[] StandardVsUnlitVertColor => (byte[])ResourceManager.GetObject("StandardVsUnlitVertColor", resourceCulture);
	public static byte[] StandardVsVertColor => (byte[])ResourceManager.GetObject("StandardVsVertColor", resourceCulture);
	public static byte[] StereoCombinePs => (byte[])ResourceManager.GetObject("StereoCombinePs", resourceCulture);
	public static byte[] StereoCombineVs => (byte[])ResourceManager.GetObject("StereoCombineVs", resourceCulture);
	public static byte[] SurfacePs => (byte[])ResourceManager.GetObject("SurfacePs", resourceCulture);
	public static byte[] SurfacePsRpc1 => (byte[])ResourceManager.GetObject("SurfacePsRpc1", resourceCulture);
	public static byte[] SurfacePsRpc2 => (byte[])ResourceManager.GetObject("SurfacePsRpc2", resourceCulture);
	public static byte[] SurfacePsRpc3 => (byte[])ResourceManager.GetObject("SurfacePsRpc3", resourceCulture);
	public static byte[] SurfacePsRpc4 => (byte[])ResourceManager.GetObject("SurfacePsRpc4", resourceCulture);
	public static byte[] SurfacePsRpc5 => (byte[])ResourceManager.GetObject("SurfacePsRpc5", resourceCulture);
	public static byte[] SurfaceVs => (byte[])ResourceManager.GetObject("SurfaceVs", resourceCulture);
}
