/*
 * Five viewport modes numbered 0–4; only3D is the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum ViewportMode
	{
		only3D,
		ZViewportAnd3D,
		smallViewports,
		bigViewports,
		onlyZViewport,
	}
}
