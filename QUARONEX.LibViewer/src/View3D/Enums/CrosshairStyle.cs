/*
 * Flags where Both (3) equals CenteredCross | HorizontalLine and Disabled sets no bit.
 */
using System;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	[Flags]
	public enum CrosshairStyle
	{
		Disabled = 0,
		CenteredCross = 1,
		HorizontalLine = 2,
		Both = 3
	}
}
