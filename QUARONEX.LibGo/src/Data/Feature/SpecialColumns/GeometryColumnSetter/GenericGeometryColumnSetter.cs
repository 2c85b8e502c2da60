/*
 * Writes a geometry into one feature column in a stored form of type T. When a geometry is given,
 * the converter produces that form for the target spatial reference; a null geometry sets the
 * column to DBNull without calling the converter.
 */
using System;
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class GenericGeometryColumnSetter<T> : IGeometryColumnValueSetter
{
  private readonly DataColumn column;
  private readonly IGeometryConverter<T> converter;
  private readonly ISpatRef targetSpatRef;

  public GenericGeometryColumnSetter(DataColumn column, IGeometryConverter<T> converter, ISpatRef targetSpatRef)
  {
    this.column = column;
    this.converter = converter;
    this.targetSpatRef = targetSpatRef;
  }

  /// <summary>
  /// Compares against the column's current Ordinal, which is its position in its table.
  /// </summary>
  public bool IsColumnUsed(int columnIdx)
  {
    return column.Ordinal == columnIdx;
  }

  public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
  {
    if (newGeometry != null)
      feature[column] = converter.ToSource(newGeometry, targetSpatRef);
    else
      feature[column] = DBNull.Value;
  }
}
