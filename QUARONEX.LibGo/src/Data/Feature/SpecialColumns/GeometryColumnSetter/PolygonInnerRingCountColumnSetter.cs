/*
 * Stores the total number of inner rings across all polygons of a geometry, or DBNull when the
 * geometry has no polygon components.
 */
using System;
using System.Linq;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class PolygonInnerRingCountColumnSetter : IGeometryColumnValueSetter
{
  private readonly DataColumn column;

  public PolygonInnerRingCountColumnSetter(DataColumn column)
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

    // Sums InRings per polygon: two polygons with one and two holes give 3, and polygons without
    // holes give 0.
    if (polygons != null)
      feature.SetField<int>(column, polygons.Polygons.Sum(p => p.InRings.Length));
    else
      feature[column] = DBNull.Value;
  }
}
