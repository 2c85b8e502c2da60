/*
 * Describes one table of a data source: its connection, name, query, geometry kind, spatial
 * reference, columns and supported filters, all fixed at construction.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature;

/// <summary>
/// Contains the properties of a feature table of a data source.
/// </summary>
public sealed class FeatureTableInfo
{
    public readonly string Connection;
    public readonly string TableName;
    public readonly string TableQuery;

    public readonly GeometryType GeometryType;
    public readonly bool ZAware;
    public readonly bool Measured;
    public readonly ISpatRef SpatialReference;

    private readonly DataColumn[] columns;
    public int ColumnCount => columns.Length; // Do not use Columns.Count in a loop of 5500 columns to avoid O(n^2)!
    public DataColumn this[int idx] => columns[idx];
    /// <summary>
    /// Returns a fresh copy so callers cannot rearrange the stored array, while the indexer and
    /// ColumnCount read it directly without copying.
    /// </summary>
    public DataColumn[] GetColumns()
    {
        var ret = new DataColumn[columns.Length];
        columns.CopyTo(ret, 0);
        return ret;
    }

    public readonly bool SupportsFilterWhereClause;
    public readonly bool SupportsFilterExtent;
    public readonly bool SupportsWorkingUnitFilter;

    public FeatureTableInfo(string connection, string tableName, string tableQuery,
        GeometryType geometryType, bool zAware, bool measured, ISpatRef spatialReference,
        DataColumn[] columns,
        bool supportsFilterWhereClause, bool supportsFilterExtent, bool supportsWorkingUnitFilter)
    {
        Connection = connection;
        TableName = tableName;
        TableQuery = tableQuery;
        GeometryType = geometryType;
        ZAware = zAware;
        Measured = measured;
        SpatialReference = spatialReference;
        // The passed array is stored as given, not copied, so later changes to it by the caller
        // show through the indexer and GetColumns.
        this.columns = columns;
        SupportsFilterWhereClause = supportsFilterWhereClause;
        SupportsFilterExtent = supportsFilterExtent;
        SupportsWorkingUnitFilter = supportsWorkingUnitFilter;
    }
}
