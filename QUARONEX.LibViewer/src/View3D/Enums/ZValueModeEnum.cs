/*
 * Bit values where Defaults (3) combines ZMin and ZMax; ZAware is zero.
 */
namespace QUARONEX.LibViewer.View3D.Enums
{
	public enum ZValueModeEnum
	{
        ZAware = 0,
        ZMin = 1 << 0,
		ZMax = 1 << 1,
		Defaults = ZMin | ZMax,
        AttributeValues = 1 << 2
    }
}
