/*
 * Quality levels as powers of two from 1 to 8; no member is zero.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum ExtTexQuality
	{
		Low = 1,
		Normal = 2,
		High = 4,
		Ultra = 8,
	}
}
