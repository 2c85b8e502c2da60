/*
 * High bits OR-ed onto a uint geometry type code to mark that an SRID, M or Z is present.
 */
namespace QUARONEX.LibGo.Vector.GeometryConverters;

/// <summary>
/// See https://postgis.net/javadoc/org/postgis/binary/package-summary.html,
/// https://trac.osgeo.org/postgis/wiki/UsersWikiExamplesUseBinaryCursor
/// </summary>
[Flags]
public enum EWkbModifier : uint
{
	HasSRID = 0x20000000,
	HasMDim = 0x40000000,
	HasZDim = 0x80000000,
}
