/*
 * Lets Npgsql read and write PostGIS geometry and geography columns directly as DGeometry types,
 * and separately converts between raw PostGIS values and DGeometry. A resolver factory gives
 * Npgsql a scalar resolver and an array resolver. Each resolver builds its mapping table on first
 * lookup, and the array table is built on top of the scalar one. Every scalar mapping uses a
 * streaming converter that buffers the whole value and decodes or encodes extended WKB. The
 * converter class instead wraps and unwraps PostgisRawGeometry bytes, and two static helpers
 * translate between GeometryType values and PostGIS type names.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Npgsql.Internal;
using Npgsql.Internal.Postgres;
using Npgsql.TypeMapping;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.PgSQL;

/// <summary>
/// geographyAsDefault is passed to both resolvers and only changes which PostGIS type name gets its
/// mappings added first.
/// </summary>
internal sealed class PostgisGeometryTypeInfoResolverFactory(bool geographyAsDefault) : PgTypeInfoResolverFactory
{
	public override IPgTypeInfoResolver CreateResolver() => new Resolver(geographyAsDefault);
	public override IPgTypeInfoResolver CreateArrayResolver() => new ArrayResolver(geographyAsDefault);

	private class Resolver(bool geographyAsDefault) : IPgTypeInfoResolver
	{
		protected readonly bool _geographyAsDefault = geographyAsDefault;

		TypeInfoMappingCollection? _mappings;
		/// <summary>
		/// Built once on first lookup and then reused by every later call.
		/// </summary>
		protected TypeInfoMappingCollection Mappings => _mappings ??= AddMappings(new(), _geographyAsDefault);

		public PgTypeInfo? GetTypeInfo(Type? type, DataTypeName? dataTypeName, PgSerializerOptions options)
			=> Mappings.Find(type, dataTypeName, options);

		static TypeInfoMappingCollection AddMappings(TypeInfoMappingCollection mappings, bool geographyAsDefault)
		{
			// With geographyAsDefault true the order is geography then geometry, so every type
			// below is registered for geography first.
			foreach (var typeName in geographyAsDefault
				? new[] { "geography", "geometry" }
				: new[] { "geometry", "geography" })
			{
				// Only the base DGeometry mapping is flagged as default for each name, so a column
				// read without a requested type yields DGeometry, while subtypes apply when the
				// caller asks for them.
				mappings.AddType<DGeometry>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DGeometry>()), isDefault: true);
				mappings.AddType<DPoint>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DPoint>()));
				mappings.AddType<DMultiPoint>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DMultiPoint>()));
				mappings.AddType<DLine>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DLine>()));
				mappings.AddType<DRing>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DRing>()));
				mappings.AddType<DPolyline>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DPolyline>()));
				mappings.AddType<DSinglePolygon>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DSinglePolygon>()));
				mappings.AddType<DMultiPolygon>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DMultiPolygon>()));
				mappings.AddType<DGeometryCollection>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new DGeometryStreamingConverter<DGeometryCollection>()));
			}
			return mappings;
		}
	}

	private sealed class ArrayResolver(bool geographyAsDefault)
		: Resolver(geographyAsDefault), IPgTypeInfoResolver
	{
		TypeInfoMappingCollection? _mappings;
		/// <summary>
		/// Hides the base property with its own table, created over the scalar table so that array
		/// mappings can find their element mappings.
		/// </summary>
		new TypeInfoMappingCollection Mappings
			=> _mappings ??= AddMappings(new(base.Mappings), _geographyAsDefault);

		/// <summary>
		/// Declared new, and the class lists IPgTypeInfoResolver again, so interface calls from
		/// Npgsql reach this lookup instead of the base one.
		/// </summary>
		public new PgTypeInfo? GetTypeInfo(Type? type, DataTypeName? dataTypeName, PgSerializerOptions options)
			=> Mappings.Find(type, dataTypeName, options);

		static TypeInfoMappingCollection AddMappings(TypeInfoMappingCollection mappings, bool geographyAsDefault)
		{
			foreach (var typeName in geographyAsDefault
				? new[] { "geography", "geometry" }
				: new[] { "geometry", "geography" })
			{
				mappings.AddArrayType<DGeometry>(typeName);
				mappings.AddArrayType<DPoint>(typeName);
				mappings.AddArrayType<DMultiPoint>(typeName);
				mappings.AddArrayType<DLine>(typeName);
				mappings.AddArrayType<DRing>(typeName);
				mappings.AddArrayType<DPolyline>(typeName);
				mappings.AddArrayType<DSinglePolygon>(typeName);
				mappings.AddArrayType<DMultiPolygon>(typeName);
				mappings.AddArrayType<DGeometryCollection>(typeName);
			}
			return mappings;
		}
	}
}

/// <summary>
/// Decodes into DGeometry and then casts to T, so reading a stored shape that is not a T throws
/// InvalidCastException.
/// </summary>
internal sealed class DGeometryStreamingConverter<T> : PgStreamingConverter<T> where T : DGeometry
{
	public override T Read(PgReader reader)
	{
		// All remaining bytes of the value go into a temporary buffer, disposed when the method
		// returns, and are parsed as one span.
		using var bufferHandler = BufferHandler.CreateTemp<byte>();
		reader.GetStream().ReadRestOfStream(bufferHandler);
		Span<byte> s = bufferHandler.GetSpan();
		return (T)GeometryConverter.EWkbConverter.FromSource(s, null, null, null, null, out int _);
	}

	/// <summary>
	/// Runs synchronously and wraps the result in a completed ValueTask; the token is not
	/// consulted.
	/// </summary>
	public override ValueTask<T> ReadAsync(PgReader reader, CancellationToken cancellationToken = default)
		=> new(Read(reader));

	public override Size GetSize(SizeContext context, T value, ref object? writeState)
	{
		// A missing spatial reference or EPSG code becomes 0.
		var epsg = value.SpatRef?.GetEPSG() ?? 0;
		// Must match the byte count Write produces, because Npgsql uses it as the value's length.
		return value.GetWkbSize(WkbStyle.EWkb, epsg);
	}

	public override void Write(PgWriter writer, T value)
	{
		var buffer = GeometryConverter.EWkbConverter.ToSource(value, value.SpatRef);
		writer.GetStream(true).Write(buffer, 0, buffer.Length);
	}

	public override ValueTask WriteAsync(PgWriter writer, T value, CancellationToken cancellationToken = default)
	{
		Write(writer, value);
		return default;
	}
}

/// <summary>
/// Converts between PostgisRawGeometry and DGeometry for the generic conversion layer; Priority
/// defaults to 1000.
/// </summary>
public class PostgisGeometryConverter : IGeometryConverter<object?>
{
	public int Priority { get; }
	public PostgisGeometryConverter(int priority = 1000)
	{
		Priority = priority;
	}

	/// <summary>
	/// The direction is reversed: this is true when a PostgisRawGeometry fits the given type, so
	/// both object and PostgisRawGeometry qualify.
	/// </summary>
	public bool IsPossibleSourceType(Type type) => type.IsAssignableFrom(typeof(PostgisRawGeometry));

	public DGeometry? FromSource(object? obj, ISpatRef? spatRef)
		=> FromSource(obj, spatRef, spatRef, null,null);

	public DGeometry? FromSource(object? obj, ISpatRef? sourceSpatRef, ISpatRef? targetSpatRef, GeometryType? geometryType, ICoordTransform? transform)
	{
		// Any other object, including null, yields null.
		if (obj is PostgisRawGeometry rawGeo)
		{
			return GeometryConverter.WkbConverter.FromSource(rawGeo.EWkb, sourceSpatRef, targetSpatRef, geometryType, transform);
		}
		return null;
	}

	public object? ToSource(DGeometry? geo, ISpatRef? spatRef)
	{
		if (geo == null)
			return null;
		// Encodes standard (Normal style) WKB in the host's byte order, and the result is wrapped
		// unchanged.
		var bytes = GeometryConverter.WkbConverter.ToSource(geo, spatRef, WkbStyle.Normal, BitConverter.IsLittleEndian);
		if (bytes == null)
			return null;
		return new PostgisRawGeometry(bytes);
	}

	/// <summary>
	/// Polyline maps to MULTILINESTRING; values not listed fall back to GEOMETRY.
	/// </summary>
	public static string GetPostGisType(GeometryType geometryType) => geometryType switch
	{
		GeometryType.MultiPolygon => "MULTIPOLYGON",
		GeometryType.SinglePolygon => "POLYGON",
		GeometryType.Polyline => "MULTILINESTRING",
		GeometryType.Line => "LINESTRING",
		GeometryType.MultiPoint => "MULTIPOINT",
		GeometryType.Point => "POINT",
		GeometryType.GeometryCollection => "GEOMETRYCOLLECTION",
		_ => "GEOMETRY"
	};

	/// <summary>
	/// The match ignores case, so "point" gives Point; unmatched names, including null, give
	/// Unknown.
	/// </summary>
	public static GeometryType GetGeometryType(string postGisType) => 
		"MULTIPOLYGON".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.MultiPolygon :
		"POLYGON".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.Polygon :
		 "MULTILINESTRING".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.Polyline :
		 "LINESTRING".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.Line :
		 "MULTIPOINT".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.MultiPoint :
		 "POINT".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.Point :
		 "GEOMETRYCOLLECTION".Equals(postGisType, StringComparison.OrdinalIgnoreCase) ? GeometryType.GeometryCollection :
		 GeometryType.Unknown;
}
