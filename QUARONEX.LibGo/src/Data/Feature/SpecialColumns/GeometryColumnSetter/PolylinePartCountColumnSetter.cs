/*
 * Stores the number of lines in a geometry's line components as an int, or DBNull when
 * GetLineComponents returns null.
 */
using System;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class PolylinePartCountColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public PolylinePartCountColumnSetter(DataColumn column)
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
    DPolyline polyline = DGeometry.GetLineComponents(newGeometry);

    if (polyline != null)
      feature.SetField<int>(column, polyline.Lines.Length);
    else
      feature[column] = DBNull.Value;
  }
}
