/*
 * Each value is a power of two from 512 to 8192; none is zero.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum ShadowMapQuality
	{
		VeryLow = 512,
		Low = 1024,
		Medium = 2048,
		High = 4096,
		Ultra = 8192
	}
}
