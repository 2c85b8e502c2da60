using System;
using System.Collections.Generic;
using System.Data;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    /// <summary>
    /// A loader for feature tables read through GDAL.
    /// </summary>
    public sealed class GDALFeatureTableLoader : FeatureTableLoader
    {

        /// <summary>
        /// Tries to extract the file path from the supplied connection string.
        /// </summary>
        /// <param name="connection">Connection to try to get file path from.</param>
        /// <returns>
        /// The file path as a string if the connection is a valid rooted path.
        /// Otherwise <c>null</c>.
        /// </returns>
        public static string? ExtractFilePath(string connection)
        {
            // Only a rooted, valid and normalised path counts as a file path; any other connection
            // string yields null, so the loader then carries no file path.
            if (PathEx.IsPathRootedValidNormal(connection))
            {
                return connection;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true if this table is a temporary feature table.
        /// A temporary feature table might be used to enhance runtime performance
        /// for an expensive SQL SELECT query. Temporary tables are typically readonly.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If object is disposed.</exception>
        public override bool IsTempFeatureTable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a bool that indicates if the underlying provider is likely to support filter by where clause.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If object is disposed.</exception>
        public override bool SupportsFilterWhereClause
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a bool that indicates if the underlying provider is likely to support filter by geometry.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If object is disposed.</exception>
        public override bool SupportsFilterGeometry
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Opens a feature table loader and returns a new <see cref="GDALFeatureTableLoader"/>.
        /// This method never throws any exception.
        /// </summary>
        /// <param name="connection">The connection string.</param>
        /// <param name="name">The name of the feature table.</param>
        /// <param name="query">SQL query to retrieve the data.</param>
        /// <param name="specialColumnNames">The special column names.</param>
        /// <param name="filterWhereClause">An optional where clause to restrict the features.</param>
        /// <param name="filterGeometry">An optional geometry to restrict the features based on their spatial extent.</param>
        /// <param name="workingUnitFilter">An optional <see cref="WorkingUnitFilter"/>.</param>
        /// <param name="shapeTypeSetting">The required shape type.</param>
        /// <param name="zAwareSetting">A <c>Setting</c> that indicates if the <c>GeometryType</c> is
        /// supposed to be Z-aware or not. This should always have the value <c>True</c> if the world geometries
        /// should have M-Ccoordinates.</param>
        /// <param name="srcSpatRefSetting">A <c>Setting</c> for the geometries original spatial reference
        /// until transformed by a FwTransform from an ICoordTransform object.</param>
        /// <param name="overrideColumnProperties">An optional array of user-defined column descriptions.</param>
        public static GDALFeatureTableLoader Create(
            string connection,
            string name,
            string query = null,
            SpecialColumnNames specialColumnNames = null,
            string? filterWhereClause = null,
            DGeometry? filterGeometry = null,
            WorkingUnitFilter? workingUnitFilter = null,
            Setting<GeometryType> shapeTypeSetting = default,
            Setting<bool> zAwareSetting = default,
            Setting<ISpatRef> srcSpatRefSetting = default,
            OverrideColumnProperty[] overrideColumnProperties = null)
        {
            // The file path is derived here once, so every clone made through Create recomputes it
            // from whatever connection it is given.
            string? filePath = ExtractFilePath(connection);

            // Create does no validation and catches nothing itself, so it stays free of exceptions
            // only as far as ExtractFilePath and the base constructor throw none.
            return new GDALFeatureTableLoader(
                connection,
                filePath,
                name,
                query,
                specialColumnNames,
                filterWhereClause,
                filterGeometry,
                workingUnitFilter,
                shapeTypeSetting,
                zAwareSetting,
                srcSpatRefSetting,
                overrideColumnProperties);
        }

        /// <summary>
        /// Private so that loaders are only built through Create, which keeps the file path
        /// consistent with the connection.
        /// </summary>
        private GDALFeatureTableLoader(
            string connection,
            string? filePath,
            string name,
            string query,
            SpecialColumnNames specialColumnNames,
            string? filterWhereClause,
            DGeometry? filterGeometry,
            WorkingUnitFilter? workingUnitFilter,
            Setting<GeometryType> shapeTypeSetting,
            Setting<bool> zAwareSetting,
            Setting<ISpatRef> srcSpatRefSetting,
            OverrideColumnProperty[] overrideColumnProperties) : base(
                connection,
                filePath,
                name,
                query,
                specialColumnNames,
                filterWhereClause,
                filterGeometry,
                workingUnitFilter,
                shapeTypeSetting,
                zAwareSetting,
                srcSpatRefSetting,
                overrideColumnProperties)
        {
        }

        /// <summary>
        /// Does the actual work for the corresponding methods Create* in <c>IFeatureTableLoader</c>.
        /// Returns a new feature table instance for accessing a new table on disk or database.
        /// </summary>
        /// <param name="geoType">Geometry type.</param>
        /// <param name="zAware">True if the world geometry should have Z-coordinate.</param>
        /// <param name="fields">Non-special columns/fields of the new feature class/table.</param>
        /// <param name="srcSpatRef">Spatial reference of geometries to be added.</param>
        /// <param name="destSpatRef">Spatial reference of new feature table. Only required if the new data layer requires an SRS (e.g. shape files).</param>
        /// <param name="creationOptions">A <see cref="FeatureTableCreationOptions"/> that
        /// can modify how the feature table is created.</param>
        /// <param name="fieldMapping">Mapping from provider field names to feature table column names.</param>
        /// <returns>A new <see cref="FeatureTable"/> instance.</returns>
        protected override FeatureTable CreateNewInternal(
            GeometryType geoType,
            bool zAware,
            List<DataColumn> fields,
            ISpatRef? srcSpatRef,
            ISpatRef? destSpatRef,
            out Dictionary<string, string>? fieldMapping,
            FeatureTableCreationOptions? creationOptions)
        {
            // A fresh FeatureTable is handed to the shared helper, which fills it in; fieldMapping
            // is whatever the helper reports for renamed provider fields.
            return GDALFeatureTableHelpers.CreateNew(
                new FeatureTable(), this, geoType, zAware, fields, srcSpatRef, destSpatRef, out fieldMapping, creationOptions);
        }

        /// <summary>
        /// Gets a clone of this object, but using the adjusted connection string.
        /// This method is useful when the adjusted connection property is required but the clone should be closed.
        /// </summary>
        /// <param name="adjustedConnection">The new (adjusted) connection string of the clone.</param>
        /// <returns>A clone of this object, but using the adjusted connection string.</returns>
        public override FeatureTableLoader GetWithAdjustedConnection(string adjustedConnection)
        {
            // The file path is derived again from the adjusted connection, so a connection that is
            // not a rooted valid path leaves the clone without one.
            return Create(
                adjustedConnection,
                this.Name,
                this.Query,
                this.SpecialColumnNames,
                this.FilterWhereClause,
                this.FilterGeometry,
                this.WorkingUnitFilter,
                this.ShapeTypeSetting,
                this.ZAwareSetting,
                this.SrcSpatRefSetting,
                this.OverrideColumnProperties);
        }

        /// <summary>
        /// Gets a clone of this object, but using the new where clause filter.
        /// </summary>
        /// <param name="newFilterWhereClause">A problem-free filter where clause.</param>
        /// <returns>A clone of this loader but using <paramref name="newFilterWhereClause"/>.</returns>
        public override FeatureTableLoader GetWithAdjustedWhereClause(string? newFilterWhereClause)
        {
            // All other settings are carried over unchanged; passing null removes the attribute
            // filter from the clone.
            return Create(
                this.Connection,
                this.Name,
                this.Query,
                this.SpecialColumnNames,
                newFilterWhereClause,
                this.FilterGeometry,
                this.WorkingUnitFilter,
                this.ShapeTypeSetting,
                this.ZAwareSetting,
                this.SrcSpatRefSetting,
                this.OverrideColumnProperties);
        }

        /// <summary>
        /// Gets a clone of this object, but using the new filter geometry.
        /// </summary>
        /// <param name="newFilterGeometry">A filter geometry in the NativeSpatialReference of this instance.</param>
        /// <returns>A clone of this loader but using <paramref name="newFilterGeometry"/>.</returns>
        public override FeatureTableLoader GetWithAdjustedFilterGeometry(DGeometry? newFilterGeometry)
        {
            // The geometry is passed on as given and is not transformed, so it must already be in
            // the native spatial reference; null removes the spatial filter.
            return Create(
                this.Connection,
                this.Name,
                this.Query,
                this.SpecialColumnNames,
                this.FilterWhereClause,
                newFilterGeometry,
                this.WorkingUnitFilter,
                this.ShapeTypeSetting,
                this.ZAwareSetting,
                this.SrcSpatRefSetting,
                this.OverrideColumnProperties);
        }

        /// <summary>
        /// Gets a clone of this object, but using the new working unit filter.
        /// </summary>
        /// <param name="newWorkingUnitFilter">New filter that may overload <see cref="FilterWhereClause"/>.</param>
        /// <returns>A clone of this loader but using <paramref name="newWorkingUnitFilter"/>.</returns>
        public override FeatureTableLoader GetWithAdjustedWorkingUnitFilter(WorkingUnitFilter? newWorkingUnitFilter)
        {
            // The where clause is kept as it is alongside the new filter; null removes the working
            // unit filter from the clone.
            return Create(
                this.Connection,
                this.Name,
                this.Query,
                this.SpecialColumnNames,
                this.FilterWhereClause,
                this.FilterGeometry,
                newWorkingUnitFilter,
                this.ShapeTypeSetting,
                this.ZAwareSetting,
                this.SrcSpatRefSetting,
                this.OverrideColumnProperties);
        }

        /// <summary>
        /// Does the actual work for the corresponding method <see cref="OpenExisting(ProcessInfo,ISpatRef)"/>.
        /// </summary>
        /// <param name="processInfo">Additional information for where to print the generated operation strings.</param>
        /// <param name="destSpatRef">The output spatial reference.</param>
        /// <param name="fwTransform">Transform used to transform result geometries from <see cref="SrcSpatRef"/> to 
        /// <paramref name="destSpatRef"/>.</param>
        /// <param name="bwTransform">Transform used to transform filter geometry from
        /// <paramref name="destSpatRef"/> to <see cref="SrcSpatRef"/>.</param>
        /// <returns>A feature layer representing the geodata.</returns>
        protected override FeatureTable OpenExistingInternal(ProcessInfo processInfo, ISpatRef? destSpatRef, ICoordTransform? fwTransform, ICoordTransform? bwTransform)
        {
            // Opening is delegated to the shared helper with an empty FeatureTable; the transforms
            // map results forward and the filter geometry backward.
            return GDALFeatureTableHelpers.OpenExisting(processInfo, new FeatureTable(), this, destSpatRef, fwTransform, bwTransform);
        }

        /// <inheritdoc/>
        protected override Type getExportType()
        {
            // The base loader type is reported as the export type rather than this sealed GDAL
            // class.
            return typeof(FeatureTableLoader);
        }
    }
}
