/*
 * Four color modes numbered 1–4; no member has the value 0.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum StereoColorMode
    {
        SideBySide = 1,
        UnchangedColors = 2,
        AdjustedColors = 3,
        GrayScale = 4,
    }
}
