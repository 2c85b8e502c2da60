/*
 * Byte-sized culling flags. OneSidedInversed is 5 and DoubleSidedInversed is 6.
 * DoubleSidedInconsistent is 10, which combines DoubleSided (2) with bit value 8, a bit that has
 * no name of its own.
 */
using System;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	[Flags]
	public enum CullModeEx : byte
	{
		None                     = 0,// = Vortice.Direct3D11.CullMode.None
		OneSided                 = 1,// = Vortice.Direct3D11.CullMode.Back
		DoubleSided              = 2,// = Vortice.Direct3D11.CullMode.None
		Inversed                 = 4,
		DoubleSidedInconsistent = 10,
        OneSidedInversed = OneSided | Inversed,
        DoubleSidedInversed = DoubleSided | Inversed,
    }
}
