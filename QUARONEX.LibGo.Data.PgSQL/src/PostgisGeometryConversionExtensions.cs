/*
 * Registers the DGeometry mappings on an Npgsql type mapper, and keeps one data source per
 * connection string, each set up for raw PostGIS values and optional logging.
 */
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Npgsql;
using Npgsql.Internal;
using Npgsql.Internal.Postgres;
using Npgsql.TypeMapping;

namespace QUARONEX.LibGo.Data.PgSQL;

public static class PostgisGeometryConversionExtensions
{
	public static INpgsqlTypeMapper UsePostgisGeometryConversion(this INpgsqlTypeMapper mapper, bool geographyAsDefault = false)
	{
		mapper.AddTypeInfoResolverFactory(new PostgisGeometryTypeInfoResolverFactory(geographyAsDefault));
		return mapper;
	}
}

public static class DataSourceCache
{
	/// <summary>
	/// The key is the exact connection string, so strings that differ only in spacing or option
	/// order get separate data sources.
	/// </summary>
	private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, NpgsqlDataSource> dataSources
		= new System.Collections.Concurrent.ConcurrentDictionary<string, NpgsqlDataSource>();

	/// <summary>
	/// Both flags are read only when a source is first built; changing them later leaves cached
	/// sources as they are.
	/// </summary>
	public static bool UseLoggerFactory = true;
	public static bool EnableParameterLogging = false;

	public static NpgsqlDataSource GetDataSource(string connectionString)
	{
		return dataSources.GetOrAdd(connectionString, c =>
		{
			var builder = new NpgsqlDataSourceBuilder(c);
			// Uses the raw-bytes mapping with geometry registered before geography, not the
			// DGeometry mapping.
			builder.UsePostgisRawGeometry();
			if (UseLoggerFactory)
				builder.UseLoggerFactory(GlobalLog.LoggerFactory);
			if (EnableParameterLogging)
				builder.EnableParameterLogging();
			
			var source = builder.Build();
			return source;
		});
	}
}
