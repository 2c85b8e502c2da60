/*
 * Stores the number of points in a geometry's point components as an int, or DBNull when
 * GetPointComponents returns null.
 */
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class MulitPointCountColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public MulitPointCountColumnSetter(DataColumn column)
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
    DMultiPoint multiPoint = DGeometry.GetPointComponents(newGeometry);

    if (multiPoint != null)
      feature.SetField<int>(column, multiPoint.Points.Length);
    else
      feature[column] = System.DBNull.Value;
  }
}
