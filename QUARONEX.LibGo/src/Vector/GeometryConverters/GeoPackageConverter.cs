using System.Runtime.CompilerServices;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using static System.Runtime.InteropServices.MemoryMarshal;

namespace QUARONEX.LibGo.Vector.GeometryConverters;

/// <summary>
/// See https://postgis.net/javadoc/org/postgis/binary/package-summary.html,
/// https://trac.osgeo.org/postgis/wiki/UsersWikiExamplesUseBinaryCursor
/// </summary>
[Flags]
public enum GeoPackageGeometryFlag : byte
{
	/// <summary>
	/// Bits of the GeoPackage binary header flags byte.
	/// </summary>
	Nothing = 0,
	/// <summary>
	/// Set means the header and body are little endian.
	/// </summary>
	LittleEndian = 0x01,
	/// <summary>
	/// The envelope code uses bits one to three as a number, so compare the masked value rather
	/// than testing single flags.
	/// </summary>
	EnvelopeXY = 0x02, // minx, maxx, miny, maxy [this is implemented]
	/// <summary>
	/// Has z-dimension
	/// </summary>
	EnvelopeXYZ = 0x04, // minx, maxx, miny, maxy, minz, maxz
	/// <summary>
	/// Has m-dimension
	/// </summary>
	EnvelopeXYM = 0x06, // minx, maxx, miny, maxy, minm, maxm
	/// <summary>
	/// This envelope code needs thirty two bytes of doubles.
	/// </summary>
	EnvelopeXYZM = 0x08, // minx, maxx, miny, maxy, minz, maxz, minm, maxm
	/// <summary>
	///   valid if input is empty. LSB shall be set plus Reserved1 and Reserved2 shall be zero.
	/// </summary>
	EmptyGeometry = 0x10,

	/// <summary>
	/// valid if is GeoPackageBinaryExtended
	/// </summary>
	// ReSharper disable once IdentifierTypo
	ExtendedGeoPackageBinary = 32,
	/// <summary>
	/// Both reserved bits must remain zero.
	/// </summary>
	Reserved1 = 64,
	Reserved2 = 128,

	// names the GDAL GeoPackage converter uses for the envelope codes
	EnvelopeXy = EnvelopeXY,
	EnvelopeZ = EnvelopeXYZ,
	EnvelopeYZ = EnvelopeXYM,
	EnvelopeXyz = EnvelopeXYZM,
}

#pragma warning disable CS0618
/// <summary>
/// Converts between the internal geometry and an external representation T.
/// </summary>
public interface IGeometryConverter<T>
{
	/// <summary>
	/// Converters are chosen by priority, highest first.
	/// </summary>
	int Priority { get; }

	/// <summary>
	/// Checks whether an object of this type can be read by this converter.
	/// </summary>
	bool IsPossibleSourceType(Type type);

	/// <summary>
	/// Reads without transform, assigning the given spatial reference.
	/// </summary>
	DGeometry FromSource(T obj, ISpatRef spatRef);

	/// <summary>
	/// Parses the input and transforms the points. Throws 'ExceptionTransformationRange' on error.
	/// </summary>
	DGeometry FromSource(T obj, ISpatRef sourceSpatRef, ISpatRef targetSpatRef,
		GeometryType? geometryType,
		ICoordTransform transform);

	/// <summary>
	/// Writes the geometry in the converter's format.
	/// </summary>
	T ToSource(DGeometry geo, ISpatRef spatRef);
}
#pragma warning restore CS0618
