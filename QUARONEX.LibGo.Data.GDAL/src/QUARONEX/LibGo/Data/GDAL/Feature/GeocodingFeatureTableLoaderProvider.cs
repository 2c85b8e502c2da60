/*
 * Claims connection strings that start with "Geocoding", ignoring case. For those, it hands out a
 * table-info source and a GeocodingFeatureTableLoader, and it returns null for any other
 * connection. It registers no file extensions and never completes a partial connection string.
 */
using System;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public sealed class GeocodingFeatureTableLoaderProvider : IFeatureTableLoaderProvider
{
    public int Priority { get; }

    public void AddSupportedFileExtensions(KnownFileExtensions extensions) { }

    /// <summary>
    /// It always returns false and echoes the input, so partial connection strings are never
    /// expanded here.
    /// </summary>
    public bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
    {
        fullConnectionString = partialConnectionString;
        return false;
    }

    public IFeatureTableInfoSource? GetFeatureTableInfoSource(string connection)
    {
        // The prefix test is the same one used in CreateLoader. A connection such as
        // "geocoding:..." matches both, because the comparison ignores case.
        if (connection.StartsWith("Geocoding", StringComparison.InvariantCultureIgnoreCase))
        {
            return new OgrGeocodingFeatureTableInfoSource(connection);
        }
        return null;
    }

    public FeatureTableLoader? CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames, string filterWhereClause, DGeometry filterGeometry,
        WorkingUnitFilter workingUnitFilter, Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef?> srcSpatRefSetting, OverrideColumnProperty[] overrideColumnProperties)
    {
        if (connection.StartsWith("Geocoding", StringComparison.InvariantCultureIgnoreCase))
        {
            return new GeocodingFeatureTableLoader(connection, name, query, specialColumnNames, filterWhereClause, filterGeometry, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties);
        }
        return null;
    }

    /// <summary>
    /// The default priority is 100.
    /// </summary>
    public GeocodingFeatureTableLoaderProvider(int priority = 100)
    {
        Priority = priority;
    }
}
