/*
 * Three color modes numbered 0–2; each Colormap name is an alias for the matching ColorRamp value.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum DrawableColorMode
	{
		ConstantColor,
		LocalColorRamp,
		GlobalColorRamp,
		LocalColormap = LocalColorRamp,
		GlobalColormap = GlobalColorRamp
	}
}
