/*
 * Four scaling choices numbered 0–3, with Off as the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum AdditionalScalingMode
	{
		Off,
		ScaleToSizeZ,
		ScaleToSize,
		Scale,
    }
}
