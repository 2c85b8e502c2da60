/*
 * Writes the number of points in a feature's geometry into a column each time the geometry is set,
 * or DBNull when the geometry is null.
 */
using System;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class VertexCountColumnSetter:IGeometryColumnValueSetter
{
    private readonly DataColumn column;

    public VertexCountColumnSetter(DataColumn column)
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
            feature.SetField(column, newGeometry.AllPoints.Count());
        else
            feature[column] = DBNull.Value;
    }
}
