/*
 * Four base-height choices numbered 0–3; ZValue is the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum BaseHeight
	{
		ZValue,
		Attribute,
		DEM,
		DefaultHeight,
	}
}
