/*
 * Describes the tables of a database as feature table info. The constructor keeps only the
 * connection string and the table-name list read from the given connection, so this object never
 * holds an open connection. Each info request opens a new connection from that string, reads the
 * column schema of the table or of a supplied query, and asks the connection for the geometry
 * column, spatial reference, shape type and Z flag. These are then combined into a
 * FeatureTableInfo.
 */
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature.SpecialColumns;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature;

public class DBFeatureTableInfoSource : IFeatureTableInfoSource
{
  public string Connection { get; }

  private readonly string[] tableNames;

  public int TableCount => tableNames.Length;

  public string GetTableName(int idx) => tableNames[idx];

  public string[] GetTableNames() => tableNames;

  /// <summary>
  /// Both lookups pass a null query, so the schema comes from the table's own query and the result
  /// allows a where clause.
  /// </summary>
  public FeatureTableInfo GetTableInfo(int idx) => getFeatureTableInfo(tableNames[idx], null);

  public FeatureTableInfo GetTableInfoByName(string tableName) => getFeatureTableInfo(tableName, null);

  public bool SupportsQuery { get; } = true;

  public FeatureTableInfo GetQueryTableInfo(string name, string query) => getFeatureTableInfo(name, query);

  private FeatureTableInfo getFeatureTableInfo(string tableName, string tableQuery)
  {
    using (WrappedDBConnection conn = WrappedDBConnection.OpenConnection(Connection))
    {
      // Appending "WHERE 1 = 2" makes the table query match no rows, so only its column layout is
      // read. A custom query is used exactly as given, without this filter.
      string query = tableQuery != null ? tableQuery : (conn.GetTableQuery(tableName) + " WHERE 1 = 2");
      var schemaTable = conn.GetSchemaTable(query);
      DataColumn[] dataColumns = new DataColumn[schemaTable.Columns.Count];
      schemaTable.Columns.CopyTo(dataColumns, 0);

      conn.GetGeometryInfo(tableName, dataColumns, out SpecialColumn geomColumnId, out string geomColumnName, out ISpatRef geometrySpatRef, out GeometryType shapeType, out bool zAware);

      // A plain table (no custom query) takes a where clause; extent and working-unit filters are not offered.
      return new FeatureTableInfo(Connection, tableName, tableQuery, shapeType, zAware, false, geometrySpatRef, dataColumns, tableQuery == null, false, false);
    }
  }

  public DBFeatureTableInfoSource(WrappedDBConnection connection)
  {
    Connection = connection.ConnectionString;
    // The names are read once here; GetTableNames returns this same array, so callers share it.
    tableNames = connection.GetTableNames(true);
  }
}
