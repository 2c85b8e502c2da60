/*
 * Adds PostgreSQL support to the connection-provider system. Strings that start with
 * "PostgreSQL:", compared case-insensitively, get a PgSQL connection wrapper or feature table
 * loader, and anything else is declined with null or false. Creating the provider also installs a
 * PostGIS geometry converter on GeometryConverter.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.PgSQL
{
    public class WrappedPgSQLConnectionProvider : WrappedDBConnectionProvider
    {
        /// <summary>
        /// The priority is passed to the base, with 700 as the default; the converter registration
        /// happens each time a provider is constructed.
        /// </summary>
        public WrappedPgSQLConnectionProvider(int priority = 700) : base(priority)
        {
            GeometryConverter.InitPostgisConverter(new PostgisGeometryConverter(1000));
        }

        public override WrappedDBConnection? OpenConnection(string connectionStr)
        {
            // Only prefixed strings are handled; null tells the caller that this provider does not
            // recognise the string.
            if (connectionStr.StartsWith("PostgreSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WrappedPgSQLConnection(connectionStr);
            }
            else
                return null;
        }

        public override FeatureTableLoader CreateLoader(string connection, string? name, string? query, SpecialColumnNames specialColumnNames, string filterWhereClause,
            DGeometry? filterGeometry, WorkingUnitFilter? workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
            Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        {
            // Uses the same prefix test as OpenConnection, so a string that opens here also gets a
            // PgSQL loader.
            if (connection.StartsWith("PostgreSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new PgSQLFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter,
                                                   shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
            }
            else
                return null;
        }

        /// <summary>
        /// Adds nothing: this provider registers no file extensions.
        /// </summary>
        public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {

        }

        /// <summary>
        /// The string is passed through unchanged in both branches, and only the return value says
        /// whether it is a PostgreSQL connection string.
        /// </summary>
        public override bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            if (partialConnectionString.StartsWith("PostgreSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                fullConnectionString = partialConnectionString;
                return true;
            }
            else
            {
                fullConnectionString = partialConnectionString;
                return false;
            }
        }
    }
}
