namespace QUARONEX.LibGo.Data.Odbc
{
    using QUARONEX.LibGo.CoordinateSystems;
    using QUARONEX.LibGo.Data.Feature;
    using QUARONEX.LibGo.Data.Feature.SpecialColumns;
    using QUARONEX.LibGo.Vector;
    using QUARONEX.LibGo.Helpers;
    using QUARONEX.LibGo.Xml;

    /// <summary>
    /// A feature table loader for ODBC support.
    /// </summary>
    public sealed class OdbcFeatureTableLoader : SqlFeatureTableLoader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OdbcFeatureTableLoader"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="name">The name.</param>
        /// <param name="query">The query.</param>
        /// <param name="specialColumnNames">The names of special columns, or null if not applicable.</param>
        /// <param name="filterWhereClause">The filter where clause.</param>
        /// <param name="workingUnitFilter">The WorkinUnitFilter definition.</param>
        /// <param name="shapeType">Initial geometry shape type.</param>
        /// <param name="zAware">Has Z-values?</param>
        /// <param name="srcSpatRef">The source spatial ref.</param>
        /// <param name="overrideColumnProperties">The override definitions of columns or empty or null if not used.</param>
        public OdbcFeatureTableLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, 
            WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeType, Setting<bool> zAware, Setting<ISpatRef> srcSpatRef,
            OverrideColumnProperty[] overrideColumnProperties)
            : base(connection, null, name, query, specialColumnNames, filterWhereClause, null, workingUnitFilter, shapeType, zAware, srcSpatRef, overrideColumnProperties)
        {
        }

        /// <summary>
        /// Creates an open DB connection to the database.
        /// </summary>
        /// <returns></returns>
        public override WrappedDBConnection OpenConnection()
        {
            // Each call opens a new connection, and the constructor opens it straight away, so the
            // caller owns the result and must dispose it. The stored connection string is passed
            // through unchanged; the wrapper strips any "ODBC.NET:" marker itself.
            return new WrappedOdbcConnection(Connection);
        }

        /// <summary>
        /// Returns a new instance with the given connection string, but all details of the current instance are kept.
        /// </summary>
        /// <param name="adjustedConnection">The adjusted connection.</param>
        /// <returns>New instance of FeatureTableLoader with the given connection and all other settings have been kept from the current instance.</returns>
        public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
        {
            // Only the connection changes. The loader is rebuilt through the public constructor,
            // so the base always gets null in the two slots this class never supplies, including
            // the filter geometry.
            return new OdbcFeatureTableLoader(adjustedConnection, Name, Query, SpecialColumnNames, FilterWhereClause, WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        /// <summary>
        /// Returns a new instance with the given filter where clause, but all details of the current instance are kept.
        /// </summary>
        /// <param name="newFilterWhereClause">New filter where clause.</param>
        /// <returns>New instance of FeatureTableLoader with the given where clause and all other settings have been kept from the current instance.</returns>
        public override FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause)
        {
            // Same rebuild as above with only the where clause swapped. The current instance is
            // never modified, so existing holders of it keep the old filter.
            return new OdbcFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, newFilterWhereClause, WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        /// <summary>
        /// Returns a new instance with the given WorkingUnitFilter, but all details of the current instance are kept.
        /// </summary>
        /// <param name="newWorkingUnitFilter">New WorkingUnitFilter.</param>
        /// <returns>New instance of FeatureTableLoader with the given WorkingUnitFilter and all other settings have been kept from the current instance.</returns>
        public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter newWorkingUnitFilter)
        {
            // Same rebuild again, with only the working unit filter replaced.
            return new OdbcFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, FilterWhereClause, newWorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        /// <summary>
        /// Imports the definition from an XML and returns the OdbcFeatureTableLoader.
        /// </summary>
        /// <param name="importSettings">Import settings.</param>
        /// <param name="xmlNode">The XML element.</param>
        /// <param name="errorLogger">Error logger (if null: error will be thrown).</param>
        /// <returns>The new instance.</returns>
        public new static OdbcFeatureTableLoader ImportFromXml(ExportImportSettings importSettings, System.Xml.XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            string connection, name, query;
            SpecialColumnNames specialColumnNames;
            string filterWhereClause;
            DGeometry filterGeometry;
            WorkingUnitFilter workingUnitFilter;
            Setting<GeometryType> shapeType;
            Setting<bool> zAware;
            Setting<ISpatRef> srcSpatRef;
            OverrideColumnProperty[] overrideColumnProperties;

            // The shared XML reader also yields a filter geometry. This loader has no constructor
            // slot for it, so it is read here and then dropped.
            ImportInfoFromXml(importSettings, xmlNode, errorLogger, out connection, out name, out query, out specialColumnNames,
                out filterWhereClause, out filterGeometry, out workingUnitFilter, out shapeType, out zAware, out srcSpatRef, out overrideColumnProperties);

            return new OdbcFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, workingUnitFilter, shapeType, zAware, srcSpatRef, overrideColumnProperties);
        }
    }
}
