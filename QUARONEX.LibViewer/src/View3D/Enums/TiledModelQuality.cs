/*
 * Three quality levels numbered 0–2; Low is the zero default.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum TiledModelQuality
	{
		Low,
		Medium,
		High,
	}
}
