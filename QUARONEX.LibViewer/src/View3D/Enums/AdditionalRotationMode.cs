/*
 * Two-state switch, Off (0) or On (1), for an added rotation.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum AdditionalRotationMode
	{
		Off,
		On,
	}
}
