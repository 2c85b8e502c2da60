/*
 * Three present-interval choices with the explicit values 0, 1 and 2.
 */
using Vortice.DXGI;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum PresentInterval
	{
		None = 0,
		One  = 1,
		Immediate = 2
	}
}
