/*
 * Stores the Area of a geometry's polygon components as a double, or DBNull when
 * GetPolygonComponents returns null.
 */
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class PolygonAreaColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public PolygonAreaColumnSetter(DataColumn column)
  {
    this.column = column;
  }


  /// <summary>
  /// Matches by the column's current Ordinal in its table.
  /// </summary>
  public bool IsColumnUsed(int columnIdx)
  {
    return column.Ordinal == columnIdx;
  }

  public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
  {
    DMultiPolygon polygons = DGeometry.GetPolygonComponents(newGeometry);

    if (polygons != null)
      feature.SetField<double>(column, polygons.Area);
    else
      feature[column] = System.DBNull.Value;
  }
}
