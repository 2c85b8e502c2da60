/*
 * Five members numbered 0–4; vpX is the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum VPType
	{
		vpX,
		vpY,
		vpZ,
		vp3D,
		vpShadowMap,
	}
}
