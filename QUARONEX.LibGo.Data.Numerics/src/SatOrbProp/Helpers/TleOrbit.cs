/*
 * Groups a satellite's name, its parsed orbital elements and their Julian epoch.
 */
using QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate;
using QUARONEX.LibGo.Helpers;
using TimeJulian = QUARONEX.LibGo.Helpers.TimeJulian;

namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Helpers;


/// <summary>
/// TleEntry.CreateOrbit fills the epoch from line one's 14-character epoch field.
/// </summary>
public record TleOrbit(string SatelliteName, ElementSet ElementSet, TimeJulian EpochTimeJulian);
