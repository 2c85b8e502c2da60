/*
 * Writes the Y coordinate of a point geometry into a column on each geometry change, or DBNull for
 * no geometry.
 */
using System;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class YPositionColumnSetter:IGeometryColumnValueSetter
{
    private readonly DataColumn column;

    public YPositionColumnSetter(DataColumn column)
    {
        this.column = column;
    }
    public bool IsColumnUsed(int columnIdx)
    {
        return column.Ordinal == columnIdx;
    }

    public void SetGeometryColumnValue(FeatureRow feature, DGeometry? newGeometry)
    {
        if (newGeometry != null)
            feature.SetField(column, ((DPoint)newGeometry).Y);
        else
            feature[column] = DBNull.Value;
    }
}
