/*
 * Describes and rebuilds feature-table loaders that read from a MicrosoftSQL connection string,
 * each returning an already opened WrappedMicrosoftSqlConnection from OpenConnection. The loader's
 * settings are fixed at construction: each GetWithAdjusted method builds a new loader that copies
 * every setting but one, so the original is never changed. ImportFromXml reads the same settings
 * from XML through the base helper and feeds them to the constructor.
 */
using System.Xml;

using Microsoft.Data.SqlClient;

using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Data.SqlClient
{
    /// <summary>
    /// Loads a FeatureTable from a MicrosoftSQL database table
    /// </summary>
    public sealed class MicrosoftSqlFeatureTableLoader : SqlFeatureTableLoader
    {
        /// <summary>
        /// Always returns null, so no file path is ever derived from a MicrosoftSQL connection
        /// string.
        /// </summary>
        public static string ExtractFilePath(string connection) => null;

        /// <summary>
        /// The base gets null for its second argument and for the argument between the where clause
        /// and the working-unit filter, so these loaders never carry those values.
        /// </summary>
        public MicrosoftSqlFeatureTableLoader(string connection, string name, string query,
            SpecialColumnNames specialColumnNames, string filterWhereClause, WorkingUnitFilter workingUnitFilter,
            Setting<GeometryType> shapeType, Setting<bool> zAware, Setting<ISpatRef> srcSpatRef, OverrideColumnProperty[] overrideColumnProperties)
            : base(connection, null, name, query, specialColumnNames, filterWhereClause, null, workingUnitFilter, shapeType, zAware,
                srcSpatRef, overrideColumnProperties)
        {
            // We do no implement a relative path feature since we can't access the file
        }

        /// <summary>
        /// Each call opens a new server connection, because the wrapper opens it in its
        /// constructor; connection failures surface here as exceptions.
        /// </summary>
        public override WrappedDBConnection OpenConnection()
        {
            return new WrappedMicrosoftSqlConnection(Connection);
        }

        public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
        {
            // Copies every setting except the connection string.
            return new MicrosoftSqlFeatureTableLoader(adjustedConnection, Name, Query, SpecialColumnNames, FilterWhereClause,
                WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public override FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause)
        {
            return new MicrosoftSqlFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, newFilterWhereClause,
                WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
        {
            return new MicrosoftSqlFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, FilterWhereClause,
                newWorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public static new MicrosoftSqlFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode,
            ImportErrorLogger errorLogger)
        {
            // The filter geometry read from the XML is discarded, since the constructor has no
            // place for it.
            ImportInfoFromXml(importSettings, xmlNode, errorLogger, out string connection, out string name, out string query,
                out SpecialColumnNames specialColumnNames,
                out string filterWhereClause, out DGeometry _, out WorkingUnitFilter workingUnitFilter, out Setting<GeometryType> shapeType,
                out Setting<bool> zAware, out Setting<ISpatRef> srcSpatRef, out OverrideColumnProperty[] overrideColumnProperties);
            return new MicrosoftSqlFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, workingUnitFilter,
                shapeType, zAware, srcSpatRef, overrideColumnProperties);
        }
    }
}
