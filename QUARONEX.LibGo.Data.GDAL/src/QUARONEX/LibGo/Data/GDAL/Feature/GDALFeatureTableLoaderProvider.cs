/*
 * Connects GDAL/OGR vector formats to the feature-table framework. It registers the file
 * extensions it handles, builds a table info source for a connection by briefly opening an OGR
 * data source, and hands out GDALFeatureTableLoader instances for given loader settings. The only
 * state is the priority, which is fixed at construction.
 */
using System;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Data.GDAL.Feature
{
    /// <summary>
    /// A feature table loader provider for GDAL loaders.
    /// </summary>
    public sealed class GDALFeatureTableLoaderProvider : IFeatureTableLoaderProvider
    {
        /// <summary>
        /// The priority of this provider.
        /// </summary>
        public int Priority { get; }

        /// <inheritdoc />
        public void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {
            extensions.Add(new KnownFileExtension(".shp", "Shape", true));
            extensions.Add(new KnownFileExtension(".gpkg", "GeoPackage", true));
            extensions.Add(new KnownFileExtension(".dxf", "AutoCAD DXF", false));
            extensions.Add(new KnownFileExtension(".gml", "GML", true));
            extensions.Add(new KnownFileExtension(".kml", "KML", false));
            extensions.Add(new KnownFileExtension(".gpx", "GPX", false));
            extensions.Add(new KnownFileExtension(".geojson", "GeoJSON", true));
            extensions.Add(new KnownFileExtension(".osm", "OpenStreetMap XML", false));
            extensions.Add(new KnownFileExtension(".pbf", "OpenStreetMap PBF", false));
            extensions.Add(new KnownFileExtension(".000", "S-57 / ENC", false));

            // The PDF extension is added only when running as a 64-bit process, so a 32-bit
            // process gets the other ten extensions but not ".pdf".
            if (Environment.Is64BitProcess)
            {
                extensions.Add(new KnownFileExtension(".pdf", "PDF", false));
            }
        }

        /// <inheritdoc />
        public bool TryGetFullConnectionString(string partialConnectionString, out string? fullConnectionString)
        {
            // The input is passed back unchanged and false is returned, so this provider never
            // offers a completed connection string.
            fullConnectionString = partialConnectionString;
            return false;
        }

        /// <summary>
        /// Creates a new instance of this provider.
        /// </summary>
        /// <param name="priority">A <see cref="int"/> between 0 and 20000</param>
        public GDALFeatureTableLoaderProvider(int priority = 1000)
        {
            // Stored as given with no range check; the default is 1000.
            this.Priority = priority;
        }

        /// <inheritdoc />
        public IFeatureTableInfoSource? GetFeatureTableInfoSource(string connection)
        {
            // A connection such as "Roads_METADATA.xml" matches in any letter case and yields null
            // before GDAL is touched; a null or empty connection skips this test and goes on to
            // OpenDataSource.
            if (!string.IsNullOrEmpty(connection) && connection.EndsWith("_metadata.xml", StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // When OpenDataSource gives back null, this method returns null rather than throwing.
            OgrDataSource? ogrDataSource = OgrDataSource.OpenDataSource(connection!, false);

            if (ogrDataSource is not null)
            {
                // The finally runs after the info source's constructor, so the layer source is
                // still held while it is built and is released whether construction returns or
                // throws.
                try
                {
                    return new OgrFeatureTableInfoSource(ogrDataSource);
                }
                finally
                {
                    ogrDataSource.ReleaseLayerSource();
                }
            }
            else
            {
                return null;
            }
        }

        /// <inheritdoc />
        public FeatureTableLoader CreateLoader(
            string connection,
            string name,
            string query,
            SpecialColumnNames specialColumnNames,
            string? filterWhereClause,
            DGeometry? filterGeometry,
            WorkingUnitFilter? workingUnitFilter,
            Setting<GeometryType> shapeTypeSetting,
            Setting<bool> zAwareSetting,
            Setting<ISpatRef> srcSpatRefSetting,
            OverrideColumnProperty[] overrideColumnProperties)
        {
            // Every argument is forwarded unchanged; Create derives the file path from the
            // connection.
            return GDALFeatureTableLoader.Create(
                connection,
                name,
                query,
                specialColumnNames,
                filterWhereClause,
                filterGeometry,
                workingUnitFilter,
                shapeTypeSetting,
                zAwareSetting,
                srcSpatRefSetting,
                overrideColumnProperties
                );
        }
    }
}
