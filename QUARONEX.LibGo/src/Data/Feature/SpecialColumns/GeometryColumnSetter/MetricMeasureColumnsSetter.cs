/*
 * Computes a geometry's ellipsoidal area and length in one call and writes them into any number of
 * area and length columns. Each value is scaled by its column's own factor. A missing measure sets
 * its columns to DBNull, and any failure sets them all to DBNull before the exception is rethrown.
 */
using System;
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class MetricColumnInfo
{
  public readonly DataColumn Column;
  /// <summary>
  /// Multiplier applied to the raw measure; for example, an area of 25000 with Factor 0.0001 is
  /// written as 2.5.
  /// </summary>
  public readonly double Factor;

  public MetricColumnInfo(DataColumn column, double factor)
  {
    this.Column = column;
    this.Factor = factor;
  }
}

public class MetricMeasureColumnsSetter : IGeometryColumnValueSetter
{
  private readonly MetricColumnInfo[] areaColumns;
  private readonly MetricColumnInfo[] lengthColumns;

  public MetricMeasureColumnsSetter(MetricColumnInfo[] areaColumns, MetricColumnInfo[] lengthColumns)
  {
    this.areaColumns = areaColumns;
    this.lengthColumns = lengthColumns;
  }

  /// <summary>
  /// True when the index matches any area or length column; when both arrays are empty, the result
  /// is always false.
  /// </summary>
  public bool IsColumnUsed(int columnIdx)
  {
    foreach (var areaColumn in areaColumns)
    {
      if (areaColumn.Column.Ordinal == columnIdx)
        return true;
    }
    foreach (var lineColumn in lengthColumns)
    {
      if (lineColumn.Column.Ordinal == columnIdx)
        return true;
    }
    return false;
  }

  public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
  {
    try
    {
      EllipsoidalMeasurements.GetMeasures(newGeometry, out double? area, out double? length, false);
      // Area columns are written before length columns. If a write throws midway, the catch below
      // blanks both sets, so the row never keeps a mix of new and stale values.
      foreach (var areaColumn in areaColumns)
      {
        if (area.HasValue)
          feature.SetField<double>(areaColumn.Column, area.Value*areaColumn.Factor);
        else
          feature[areaColumn.Column] = DBNull.Value;
      }
      foreach (var lineColumn in lengthColumns)
      {
        if (length.HasValue)
          feature.SetField<double>(lineColumn.Column, length.Value * lineColumn.Factor);
        else
          feature[lineColumn.Column] = DBNull.Value;
      }
    }
    catch (Exception)
    {
      //clear columns after unexpected error
      foreach (var areaColumn in areaColumns)
        feature[areaColumn.Column] = DBNull.Value;
      foreach (var lineColumn in lengthColumns)
        feature[lineColumn.Column] = DBNull.Value;
      throw;
    }
  }
}
