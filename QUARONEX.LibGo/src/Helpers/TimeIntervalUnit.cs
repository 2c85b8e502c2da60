/*
 * Calendar and clock units, from Year (0) down to MilliSecond.
 */
namespace QUARONEX.LibGo.Helpers
{
	public enum TimeIntervalUnit
	{
		Year	 = 0,
		Month,
		Day,
		Hour,
		Minute,
		Second,
		MilliSecond
	}
}
