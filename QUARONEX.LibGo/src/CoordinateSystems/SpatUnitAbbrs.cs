using System.Data.Common;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems;

/// <summary>
/// Metric length unit for conversion to other metric length units
/// </summary>
public enum MetricLengthUnit
{
	/// <summary>
	/// Automatic is the first member, so a default MetricLengthUnit or MetricAreaUnit means
	/// Automatic.
	/// </summary>
	Automatic,
	Meter,
	Kilometer
}

/// <summary>
/// Metric area unit for conversion to other metric area units
/// </summary>
public enum MetricAreaUnit
{
	Automatic,
	SqareMeter,
	Hectare,
	SqareKilometer
}

/// <summary>
/// Possible abbreviations of length/distance unit names
/// </summary>
public enum UnitLengthAbbr
{
	mm,
	m,
	km,
	DD,
	DM,
	DMS,
	cm
}

/// <summary>
/// Possible abbreviations of area unit names
/// </summary>
public enum UnitAreaAbbr
{
	m2,
	ha,
	km2,
	DD2
}
