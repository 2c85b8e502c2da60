/*
 * Base class for expressions compiled at run time that compute a value from a feature row. It also
 * holds static helpers that such expressions can call for date conversion and value lookup.
 */
using System;
using System.Globalization;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public abstract class FieldExpression : GeometryEx
{
	public abstract object GetValue(SearchProvider provider, FeatureRowCache rowCache, FeatureRow row);

	private object GetValueTest(SearchProvider provider, FeatureRowCache rowCache, FeatureRow row)
	{
		return null;
	}

	public static string DateTimeToString(object dateTime, string format)
	{
		return Convert.ToDateTime(dateTime, CultureInfo.InvariantCulture).ToString(format);
	}

	public static DateTime MilliSecondsToDateTime(object ms)
	{
		// Counts milliseconds from the Unix epoch in UTC; 86400000 gives 1970-01-02 00:00 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Convert.ToInt64(ms, CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Returns the output of the first pair whose input equals the given input, or the default when
	/// none does. For example, MapValue(2, "?", (1, "a"), (2, "b")) gives "b".
	/// </summary>
	public static TR MapValue<TI, TR>(TI input, TR defaultOutput, params (TI input, TR output)[] map)
	{
		foreach (var (mapInput, mapOutput) in map)
		{
			if (Equals(mapInput, input))
			{
				return mapOutput;
			}
		}

		return defaultOutput;
	}

	public static TR MapValueIgnoreCase<TR>(string input, TR defaultOutput, params (string input, TR output)[] map)
	{
		foreach (var (mapInput, mapOutput) in map)
		{
			// Same first-match rule, but the strings are compared ordinally without regard to
			// case.
			if (string.Equals(mapInput, input, StringComparison.OrdinalIgnoreCase))
			{
				return mapOutput;
			}
		}

		return defaultOutput;
	}
}
