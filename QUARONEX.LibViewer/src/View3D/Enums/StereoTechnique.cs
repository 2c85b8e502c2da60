/*
 * Eight techniques numbered 0–7. Member 3 is marked Obsolete but keeps its slot, so the later
 * members stay at 4–7.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum StereoTechnique
	{
		Disabled,
		Anaglyph,
		SideBySide,
        [System.Obsolete]
		NVIDIA3dVision,
        DirectXStereo,
		OculusRift,
        SteamVR,
        OpenXR
    }
}
