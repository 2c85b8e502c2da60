/*
 * Lists the layers of an OGR data source and reports per-table metadata. The layer names are
 * captured once at construction. Each metadata request opens the data source from the stored
 * connection string, reads one layer or one SQL query layer, and then disposes the layer and
 * releases the source in that order.
 */
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Data.GDAL.Feature;

public class OgrFeatureTableInfoSource : IFeatureTableInfoSource
{
    public string Connection { get; }
    /// <summary>
    /// The list is fixed at construction, so layers added to the source later do not appear.
    /// </summary>
    private readonly string[] tableNames;

    public int TableCount => tableNames.Length;

    public string GetTableName(int idx)
    {
        // An index outside 0..TableCount-1 throws IndexOutOfRangeException.
        return tableNames[idx];
    }

    public string[] GetTableNames()
    {
        // The internal array itself is returned, not a copy, so changes made by a caller show up
        // in this instance.
        return tableNames;
    }

    public FeatureTableInfo GetTableInfo(int idx)
    {
        return GetTableInfoByName(tableNames[idx]);
    }

    public FeatureTableInfo GetTableInfoByName(string tableName)
    {
        // A fresh data source is opened for each call instead of keeping the one from
        // construction. It is released in the finally block even if the layer lookup throws.
        var ds = OgrDataSource.OpenDataSource(Connection, false);
        try
        {
            var layer = ds.GetLayerByName(tableName);
            try
            {
                return layer.GetFeatureTableInfo();
            }
            finally
            {
                layer.Dispose();
            }
        }
        finally
        {
            ds.ReleaseLayerSource();
        }
    }

    public bool SupportsQuery => true;

    public FeatureTableInfo GetQueryTableInfo(string name, string query)
    {
        var ds = OgrDataSource.OpenDataSource(Connection, false);
        try
        {
            // The query is run as an OGR SQL layer. The name parameter is not used in building the
            // result.
            var layer = ds.OpenQueryLayer(query);
            try
            {
                return layer.GetFeatureTableInfo();
            }
            finally
            {
                layer.Dispose();
            }
        }
        finally
        {
            ds.ReleaseLayerSource();
        }
    }

    public OgrFeatureTableInfoSource(OgrDataSource ds)
    {
        Connection = ds.Connection;
        tableNames = ds.GetLayerNames();
    }
}
