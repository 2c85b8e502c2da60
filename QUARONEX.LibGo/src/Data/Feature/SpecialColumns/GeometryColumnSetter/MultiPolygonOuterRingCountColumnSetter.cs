/*
 * Counts the polygons in a geometry's polygon components and stores that count as an int; when
 * GetPolygonComponents returns null, it writes DBNull.
 */
using System;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class MultiPolygonOuterRingCountColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public MultiPolygonOuterRingCountColumnSetter(DataColumn column)
  {
    this.column = column;
  }

  public bool IsColumnUsed(int columnIdx)
  {
    return column.Ordinal == columnIdx;
  }

  public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
  {
    DMultiPolygon polygons = DGeometry.GetPolygonComponents(newGeometry);

    // A multipolygon of three polygons stores 3, whether or not any of them has holes.
    if (polygons != null)
      feature.SetField<int>(column, polygons.Polygons.Length);
    else
      feature[column] = DBNull.Value;
  }
}
