using System;

using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.SqlClient
{
    public class WrappedMicrosoftSqlConnectionProvider : WrappedDBConnectionProvider
    {
        /// <summary>
        /// The default priority is 801; the base class decides how it ranks against other
        /// providers.
        /// </summary>
        public WrappedMicrosoftSqlConnectionProvider(int priority = 801) : base(priority)
        {
        }

        /// <summary>
        /// Provide a connection if connection string belongs to this provider. If not return null.
        /// </summary>
        public override WrappedDBConnection OpenConnection(string connectionStr)
        {
            // The prefix check ignores case, so "microsoftsql:" is recognised as well; any other
            // string yields null so another provider can handle it.
            if (connectionStr.StartsWith("MicrosoftSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WrappedMicrosoftSqlConnection(connectionStr);
            }
            return null;
        }

        /// <summary>
        /// Create a loader if connection string belongs to this provider. If not return null.
        /// </summary>
        public override FeatureTableLoader CreateLoader(string connection, string name, string query,
            SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter,
            Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        {
            // Uses the same case-insensitive prefix test as OpenConnection, so a string opens and
            // loads with the same provider.
            if (connection.StartsWith("MicrosoftSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                return new MicrosoftSqlFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause,
                    workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
            }
            return null;
        }

        /// <summary>
        /// Add the files extensions which this provider can create a loader from to the list of known extensions
        /// </summary>
        public override void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {
            // do nothig since we do not open files directly
        }

        public override bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            // A prefixed string is already complete and is returned unchanged.
            if (partialConnectionString.StartsWith("MicrosoftSQL:", StringComparison.InvariantCultureIgnoreCase))
            {
                fullConnectionString = partialConnectionString;
                return true;
            }
            // The output is set on both paths; on false it simply echoes the input.
            fullConnectionString = partialConnectionString;
            return false;
        }
    }
}
