/*
 * Adds the resolver factory that maps PostGIS geometry and geography columns to PostgisRawGeometry
 * on an Npgsql type mapper, and returns the mapper for chaining.
 */
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Npgsql.Internal;
using Npgsql.Internal.Postgres;
using Npgsql.TypeMapping;

namespace QUARONEX.LibGo.Data.PgSQL;

public static class PostgisRawGeometryExtensions
{
	public static INpgsqlTypeMapper UsePostgisRawGeometry(this INpgsqlTypeMapper mapper, bool geographyAsDefault = false)
	{
		mapper.AddTypeInfoResolverFactory(new PostgisRawGeometryTypeInfoResolverFactory(geographyAsDefault));
		return mapper;
	}
}
