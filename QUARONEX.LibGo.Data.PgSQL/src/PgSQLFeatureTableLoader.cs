/*
 * Loads feature tables from PostgreSQL by specializing the generic SQL loader in three ways. After
 * the base column checks, it tags DataTable columns from the insert command's Npgsql parameter
 * types. It opens connections through the PostgreSQL connection wrapper, and it extends the base
 * filter WHERE clause with a PostGIS ST_Intersects test against the filter geometry. Each
 * GetWithAdjusted method builds a fresh loader that copies every setting but the one it replaces.
 * ImportFromXml reads the same settings through the base XML helper and hands them to the
 * constructor.
 */
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Xml;
using Npgsql;
using NpgsqlTypes;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace QUARONEX.LibGo.Data.PgSQL
{
    /// <summary>
    /// Feature table loader for PostgreSQL.
    /// </summary>
    public sealed class PgSQLFeatureTableLoader : SqlFeatureTableLoader
    {
        /// <summary>
        /// Forwards every argument to the base unchanged, passing null for the base's second
        /// parameter.
        /// </summary>
        public PgSQLFeatureTableLoader(string connection,
                                          string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause,
                                          DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter,
                                          Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
                                          Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
            : base(connection, null, name, query, specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
        {
        }

        protected override void CheckColumnDefinitions(DbDataAdapter adapter, DataTable dataTable)
        {
            // Base checks run first, and the loop below only adds settings to the columns.
            base.CheckColumnDefinitions(adapter, dataTable);

            // Column tagging is driven by the insert command's parameters, so when there is no
            // insert command only the base checks apply.
            if (adapter.InsertCommand != null)
            {
                foreach (NpgsqlParameter parameter in adapter.InsertCommand.Parameters)
                {
                    // timestamptz values are treated as UTC instants, so the matching DataTable
                    // column is switched to UTC mode.
                    if (parameter.NpgsqlDbType == NpgsqlDbType.TimestampTz)
                    {
                        dataTable.Columns[parameter.SourceColumn].DateTimeMode = DataSetDateTime.Utc;
                    }
                    else if (parameter.NpgsqlDbType.HasFlag(NpgsqlDbType.Array))
                    {
                        // XOR clears the Array flag and leaves the element type; for example, a
                        // parameter typed Array | Integer yields Integer, which maps to int below.
                        NpgsqlDbType nonArrayDbType = parameter.NpgsqlDbType ^ NpgsqlDbType.Array;
                        Type? type = null;

                        if (nonArrayDbType == NpgsqlDbType.Integer)
                            type = typeof(int);
                        else if (nonArrayDbType == NpgsqlDbType.Smallint)
                            type = typeof(short);
                        if (nonArrayDbType == NpgsqlDbType.Double)
                            type = typeof(double);
                        if (nonArrayDbType == NpgsqlDbType.Bigint)
                            type = typeof(long);
                        if (nonArrayDbType == NpgsqlDbType.Real)
                            type = typeof(float);
                        else if (nonArrayDbType is NpgsqlDbType.Varchar or NpgsqlDbType.Char or NpgsqlDbType.Text or NpgsqlDbType.Name)
                            type = typeof(string);

                        // Element types outside the mapped set, such as numeric or boolean arrays,
                        // leave the column untagged.
                        if (type != null)
                        {
                            // The element type is stored in the column's ExtendedProperties under
                            // the ArrayElementType key, so code reading the table can look it up
                            // there.
                            dataTable.Columns[parameter.SourceColumn].ExtendedProperties.Add(ExtendedColumnProperty.ArrayElementType, type);
                        }
                    }
                }
            }
        }

        public override WrappedDBConnection OpenConnection()
        {
            // Each call returns a new wrapper over the loader's stored connection string.
            return new WrappedPgSQLConnection(Connection);
        }

        public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
        {
            // Same settings with a different connection string; the current loader is left
            // unchanged.
            return new PgSQLFeatureTableLoader(adjustedConnection, Name, Query, SpecialColumnNames, FilterWhereClause, FilterGeometry, WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public override FeatureTableLoader GetWithAdjustedWhereClause(string newFilterWhereClause)
        {
            // Same settings with a replaced attribute filter.
            return new PgSQLFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, newFilterWhereClause, FilterGeometry, WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public override FeatureTableLoader GetWithAdjustedFilterGeometry(DGeometry? newFilterGeometry)
        {
            return new PgSQLFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, FilterWhereClause, newFilterGeometry, WorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter? newWorkingUnitFilter)
        {
            return new PgSQLFeatureTableLoader(Connection, Name, Query, SpecialColumnNames, FilterWhereClause, FilterGeometry, newWorkingUnitFilter, ShapeTypeSetting, ZAwareSetting, SrcSpatRefSetting, OverrideColumnProperties);
        }

        /// <summary>
        /// Spatial filtering is offered only when no custom SQL query is set.
        /// </summary>
        public override bool SupportsFilterGeometry => String.IsNullOrEmpty(Query);

        public override string GetFullFilterWhereClause(DataColumnCollection dataColumnCollection,
                                               SpecialColumnNames specialColumnNames, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting)
        {
            // Starts from the attribute filter built by the base; the spatial test is appended
            // only for layers whose geometry type is set and is not None.
            string fullWhereClause = base.GetFullFilterWhereClause(dataColumnCollection, specialColumnNames, shapeTypeSetting, zAwareSetting, srcSpatRefSetting);

            if (shapeTypeSetting.IsSet && shapeTypeSetting.Value != GeometryType.None)
            {
                // The filter geometry is fetched in the source spatial reference and made valid
                // first; if there is no filter geometry, the base clause is returned as it is.
                DGeometry? spatialFilter = GetFilterGeometry(srcSpatRefSetting.Value);

                DGeometry? spatialFilterValid = spatialFilter?.GetValid();

                if (spatialFilterValid != null)
                {
                    // SRID 0 is used when no source spatial reference is set.
                    int epsg = 0;
                    if (srcSpatRefSetting.Value != null)
                        epsg = srcSpatRefSetting.Value.GetEPSG();

                    string? spatialFilterStr;

                    // Envelopes become a PostGIS box, with coordinates written in round-trip
                    // format and invariant culture so that a comma-decimal locale cannot break the
                    // SQL; for example, min (1.5, 2), max (3, 4) and EPSG 2056 give
                    // ST_SetSRID(ST_MakeBox2D(ST_MakePoint(1.5,2),ST_MakePoint(3,4)),2056).
                    if (spatialFilterValid is DEnvelope envFilter)
                    {
                        Extent extent = envFilter.Extent;
                        spatialFilterStr = $"ST_SetSRID(ST_MakeBox2D(ST_MakePoint({extent.Min.X.ToString("R", CultureInfo.InvariantCulture)}," +
                                                                                   $"{extent.Min.Y.ToString("R", CultureInfo.InvariantCulture)})," +
                                                                   $"ST_MakePoint({extent.Max.X.ToString("R", CultureInfo.InvariantCulture)}," +
                                                                                $"{extent.Max.Y.ToString("R", CultureInfo.InvariantCulture)})),{epsg})";
                    }
                    else
                    {
                        // Use this alternative if using Npgsql provider.  It doesnt support the normal WKB binds.
                        spatialFilterStr = $"ST_GeomFromWKB(decode('{GeometryConverter.WkbConverter.ToSource(spatialFilterValid, null).BytesToHex()}', 'hex'), {epsg})";
                    }

                    // The geometry expression is chosen by column priority: HEXEWKB, EWKB and
                    // native PostGIS columns are used as they are, WKB and WKT columns are
                    // converted with the same SRID, and X/Y columns are used only for point
                    // layers.
                    string? geometryColStr = null;

                    DataColumn? dataColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Geometry_HEXEWKB]];
                    if (dataColumn == null)
                        dataColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Geometry_EWKB]];
                    if (dataColumn == null)
                        dataColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Geometry_Postgis]];

                    if (dataColumn != null)
                    {
                        // Double quotes keep the column name's exact case in PostgreSQL.
                        geometryColStr = '\"' + dataColumn.ColumnName + '\"';
                    }
                    else
                    {
                        dataColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Geometry_WKB]];
                        if (dataColumn != null)
                        {
                            geometryColStr = $"ST_GeomFromWKB(\"{dataColumn.ColumnName}\",{epsg})";
                        }
                        else
                        {
                            dataColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Geometry_WKT]];
                            if (dataColumn != null)
                            {
                                geometryColStr = $"ST_GeomFromText(\"{dataColumn.ColumnName}\",{epsg})";
                            }
                            else if (shapeTypeSetting.Value == GeometryType.Point)
                            {
                                DataColumn? xColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Point_X]];
                                DataColumn? yColumn = dataColumnCollection[specialColumnNames[SpecialColumn.Point_Y]];
                                if (xColumn != null && yColumn != null)
                                {
                                    // Builds the point from the X and Y columns and gives it the
                                    // filter's SRID, so both sides of ST_Intersects share one
                                    // SRID.
                                    geometryColStr = $"ST_SetSRID(ST_MakePoint(\"{xColumn.ColumnName}\",\"{yColumn.ColumnName}\"),{epsg})";
                                }
                            }
                        }
                    }

                    // When no usable geometry column is found, no spatial condition is added and
                    // the base clause is returned unchanged.
                    if (geometryColStr != null)
                    {
                        string spatialWhereClause = $"ST_Intersects({geometryColStr}, {spatialFilterStr})";

                        // The base clause is wrapped in parentheses before AND so that an OR
                        // inside it cannot bind to the spatial test; for example, "a=1 OR b=2"
                        // becomes "(a=1 OR b=2) AND ST_Intersects(...)".
                        if (String.IsNullOrEmpty(fullWhereClause))
                            fullWhereClause = spatialWhereClause;
                        else
                            fullWhereClause = '(' + fullWhereClause + ") AND " + spatialWhereClause;
                    }
                }
            }

            return fullWhereClause;
        }

        /// <summary>
        /// Hides the base ImportFromXml so that callers get a PgSQL loader; every setting comes
        /// from the shared base XML reader.
        /// </summary>
        public new static PgSQLFeatureTableLoader? ImportFromXml(ExportImportSettings importSettings, XmlNode xmlNode, ImportErrorLogger errorLogger)
        {
            ImportInfoFromXml(importSettings, xmlNode, errorLogger,
                              out string? connection, out string? name, out string? query, out SpecialColumnNames? specialColumnNames,
                              out string? filterWhereClause, out DGeometry? filterGeometry, out WorkingUnitFilter? workingUnitFilter,
                              out Setting<GeometryType> shapeTypeSetting, out Setting<bool> zAwareSetting, out Setting<ISpatRef> srcSpatRefSetting,
                              out OverrideColumnProperty[]? overrideColumnProperties);

            return new PgSQLFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, filterGeometry, workingUnitFilter, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
        }
    }
}
