/*
 * Plugs the JSON loader into feature table loading. It recognizes connections that start with
 * "Json:", ignoring case, and returns a JsonFeatureTableInfoSource or a JsonFeatureTableLoader for
 * them. It also turns paths ending in ".json" into such connections. Creating a provider installs
 * JSON and text coordinate geometry converters on GeometryConverter.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Data.Json.Geometry;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using Newtonsoft.Json.Linq;

namespace QUARONEX.LibGo.Data.Json.Feature
{
    public sealed class JsonFeatureTableLoaderProvider : IFeatureTableLoaderProvider
    {
        /// <summary>
        /// No extensions are registered here; .json paths are recognized through
        /// TryGetFullConnectionString instead.
        /// </summary>
        public void AddSupportedFileExtensions(KnownFileExtensions extensions)
        {
        }

        public bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
        {
            if (partialConnectionString.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
            {
                // For example, "data.json" becomes "JSON:data.json", which the case-insensitive
                // "Json:" checks below accept.
                fullConnectionString = "JSON:" + partialConnectionString;
                return true;
            }

            fullConnectionString = partialConnectionString;
            return false;
        }
        
        public int Priority { get; }

        public JsonFeatureTableLoaderProvider(int priority = 399)
        {
            Priority = priority;
            // These converters are installed on GeometryConverter itself, so each new provider
            // replaces them for all later geometry conversion.
            GeometryConverter.InitJsonObjectConverter(new JsonObjectGeometryConverter(1000));
            GeometryConverter.InitJsonStringConverter(new JsonStringGeometryConverter(1000));
            GeometryConverter.InitTextCoordinateListConverter(new TextCoordinateListConverter(1000));
        }

        public IFeatureTableInfoSource GetFeatureTableInfoSource(string connection)
        {
            if (connection.StartsWith("Json:", StringComparison.InvariantCultureIgnoreCase))
                return new JsonFeatureTableInfoSource(connection);

            // Null tells the caller that this provider does not handle the connection.
            return null;
        }

        public FeatureTableLoader CreateLoader(string connection, string name, string query,
            SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry,
            WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting,
            Setting<ISpatRef> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
        {
            if (connection.StartsWith("Json:", StringComparison.InvariantCultureIgnoreCase))
            {
                var filePath = JsonFeatureTableInfoSource.ExtractFilePath(connection);
                // A null name selects the root table, which loads the whole file. The query, the
                // filter arguments and the working unit filter are not passed on.
                return new JsonFeatureTableLoader(connection, filePath, name ?? JsonFeatureTableInfoSource.RootTable, specialColumnNames,
                    shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
            }

            return null;
        }
    }
}
