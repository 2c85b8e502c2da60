/*
 * Lets Npgsql read and write PostGIS geometry and geography columns as PostgisRawGeometry, passing
 * the bytes through without parsing them. A factory supplies a scalar resolver and an array
 * resolver. Their tables are built on first use and register the type under both PostGIS names, in
 * an order set by geographyAsDefault. The array table is built on top of the scalar one. The
 * streaming converter copies the whole value into a byte array on read and writes those bytes back
 * unchanged.
 */
using QUARONEX.LibGo.Helpers;
using Npgsql.Internal;
using Npgsql.Internal.Postgres;
using Npgsql.TypeMapping;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.Data.PgSQL;

internal sealed class PostgisRawGeometryTypeInfoResolverFactory(bool geographyAsDefault) : PgTypeInfoResolverFactory
{
	public override IPgTypeInfoResolver CreateResolver() => new Resolver(geographyAsDefault);
	public override IPgTypeInfoResolver CreateArrayResolver() => new ArrayResolver(geographyAsDefault);

	private class Resolver(bool geographyAsDefault) : IPgTypeInfoResolver
	{
		protected readonly bool _geographyAsDefault = geographyAsDefault;

		TypeInfoMappingCollection? _mappings;
		protected TypeInfoMappingCollection Mappings => _mappings ??= AddMappings(new(), _geographyAsDefault);

		public PgTypeInfo? GetTypeInfo(Type? type, DataTypeName? dataTypeName, PgSerializerOptions options)
			=> Mappings.Find(type, dataTypeName, options);

		static TypeInfoMappingCollection AddMappings(TypeInfoMappingCollection mappings, bool geographyAsDefault)
		{
			foreach (var typeName in geographyAsDefault
				? new[] { "geography", "geometry" }
				: new[] { "geometry", "geography" })
			{
				// As the only mapping and the default for both names, PostgisRawGeometry is what
				// these columns yield when no type is requested.
				mappings.AddType<PostgisRawGeometry>(typeName, (options, mapping, _)
					=> mapping.CreateInfo(options, new PostgisRawGeometryStreamingConverter()), isDefault: true);
			}
			return mappings;
		}
	}

	private sealed class ArrayResolver(bool geographyAsDefault)
		: Resolver(geographyAsDefault), IPgTypeInfoResolver
	{
		TypeInfoMappingCollection? _mappings;
		new TypeInfoMappingCollection Mappings
			=> _mappings ??= AddMappings(new(base.Mappings), _geographyAsDefault);

		public new PgTypeInfo? GetTypeInfo(Type? type, DataTypeName? dataTypeName, PgSerializerOptions options)
			=> Mappings.Find(type, dataTypeName, options);

		static TypeInfoMappingCollection AddMappings(TypeInfoMappingCollection mappings, bool geographyAsDefault)
		{
			foreach (var typeName in geographyAsDefault
				? new[] { "geography", "geometry" }
				: new[] { "geometry", "geography" })
			{
				mappings.AddArrayType<PostgisRawGeometry>(typeName);
			}
			return mappings;
		}
	}
}

internal sealed class PostgisRawGeometryStreamingConverter : PgStreamingConverter<PostgisRawGeometry>
{
	public override PostgisRawGeometry Read(PgReader reader)
	{
		// Takes every remaining byte of the column value and places the array in the wrapper
		// unchanged.
		return new PostgisRawGeometry(reader.GetStream().ReadRestOfStream());
	}

	/// <summary>
	/// Synchronous underneath; the cancellation token is not consulted.
	/// </summary>
	public override ValueTask<PostgisRawGeometry> ReadAsync(PgReader reader, CancellationToken cancellationToken = default)
		=> new(Read(reader));

	public override Size GetSize(SizeContext context, PostgisRawGeometry value, ref object? writeState)
	{
		// Exactly the stored byte count, which matches what Write sends.
		return value.EWkb.Length;
	}

	public override void Write(PgWriter writer, PostgisRawGeometry value)
	{
		var buffer = value.EWkb;
		writer.GetStream(true).Write(buffer, 0, buffer.Length);
	}

	public override ValueTask WriteAsync(PgWriter writer, PostgisRawGeometry value, CancellationToken cancellationToken = default)
	{
		Write(writer, value);
		return default;
	}
}
