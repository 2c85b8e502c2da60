/*
 * Shared numeric constants for coordinate and time calculations. They are named for Earth
 * oblateness, the J2000 Julian date, century and day lengths and the astronomical unit, plus
 * radian/degree factors and multiples of pi.
 */
using System;

namespace QUARONEX.LibGo.CoordinateSystems;

public static class C2
{
	public const double EARTH_OBLATENESS = 0.0033528106647474805;

	public const double J2000 = 2451545.0;

	public const double JULIAN_CENTURY = 36525.0;

	public const double SOLAR_DAY = 86400.0;

	public const double AU = 149597870.0;

	public const double RA2DE = 180.0 / Math.PI;

	public const double DE2RA = Math.PI / 180.0;

	public const double PI = 3.141592653589793;

	public const double PIO2 = Math.PI / 2.0;

	public const double TWOPI = Math.PI * 2.0;

	public const double X3PIO2 = Math.PI * 3.0 / 2.0;
}
