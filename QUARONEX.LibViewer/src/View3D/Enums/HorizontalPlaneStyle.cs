/*
 * Three plane styles numbered 0–2; Off is the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum HorizontalPlaneStyle
	{
		Off,
		Simple,
		Water
	}
}
