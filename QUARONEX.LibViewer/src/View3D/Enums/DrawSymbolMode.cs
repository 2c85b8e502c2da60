/*
 * Flags where On (3) sets both Bottom (1) and Top (2); Off is 0.
 */
using System;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	[Flags]
	public enum DrawSymbolMode
	{
		Off,
		On = Top | Bottom,
		Bottom = 1 << 0,
		Top = 1 << 1,
	}
}
