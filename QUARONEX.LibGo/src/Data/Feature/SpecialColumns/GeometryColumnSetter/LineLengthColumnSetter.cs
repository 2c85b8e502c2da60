/*
 * Fills one numeric column with the total length of a geometry's line components, or with DBNull
 * when ToPolyline yields no polyline.
 */
using System;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class LineLengthColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public LineLengthColumnSetter(DataColumn column)
  {
    this.column = column;
  }


  /// <summary>
  /// Compares against the column's current Ordinal, so the match follows the column's present
  /// position in its table.
  /// </summary>
  public bool IsColumnUsed(int columnIdx)
  {
    return column.Ordinal == columnIdx;
  }

  public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
  {
    DPolyline lineComponents = DGeometry.ToPolyline(newGeometry, false, false);

    if (lineComponents != null)
      feature.SetField<double>(column, lineComponents.TotalLength);
    else
      feature[column] = DBNull.Value;
  }
}
