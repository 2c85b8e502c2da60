/*
 * Values 1, 2, 4 and 8 match the numbers in their names; no member is zero.
 */
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum MultiSampleMode
	{
		None = 1,
		TwoSamples = 2,
		FourSamples = 4,
		EightSamples = 8,
	}
}
