/*
 * Registers the EOLi loader with the feature table framework. Both factory methods answer only for
 * connection strings starting with "EOLi:" (case-insensitive) and return null otherwise, leaving
 * the string to other providers. No file extensions are registered, and partial connection strings
 * are never completed.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibGo.Data.Feature;

public sealed class EOLiFeatureTableLoaderProvider : IFeatureTableLoaderProvider
{
    public EOLiFeatureTableLoaderProvider(int priority = 398)
    {
        Priority = priority;
    }

    public int Priority { get; }

    public void AddSupportedFileExtensions(KnownFileExtensions extensions)
    {
    }

    public bool TryGetFullConnectionString(string partialConnectionString, out string fullConnectionString)
    {
        // The partial string is passed through unchanged, and false tells the caller no completion
        // was made.
        fullConnectionString = partialConnectionString;
        return false;
    }

    public IFeatureTableInfoSource GetFeatureTableInfoSource(string connection)
    {
        return connection.StartsWith(EOLiFeatureTableLoader.PrefixEOLi, StringComparison.InvariantCultureIgnoreCase) ? new EOLiFeatureTableInfoSource(connection) : null;
    }

    public FeatureTableLoader CreateLoader(string connection, string name, string query, SpecialColumnNames specialColumnNames,
        string filterWhereClause, DGeometry filterGeometry, WorkingUnitFilter workingUnitFilter,
        Setting<GeometryType> shapeTypeSetting, Setting<bool> zAwareSetting, Setting<ISpatRef> srcSpatRefSetting,
        OverrideColumnProperty[] overrideColumnProperties)
    {
        // The file path is extracted up front; it is null when the connection points to a web
        // address.
        return connection.StartsWith(EOLiFeatureTableLoader.PrefixEOLi, StringComparison.InvariantCultureIgnoreCase) // check prefix
            ? new EOLiFeatureTableLoader(connection, EOLiFeatureTableInfoSource.ExtractFilePath(connection), name, specialColumnNames, shapeTypeSetting, zAwareSetting, srcSpatRefSetting, overrideColumnProperties)
            : null;
    }
}
