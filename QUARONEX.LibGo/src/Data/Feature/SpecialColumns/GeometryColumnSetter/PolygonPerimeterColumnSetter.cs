/*
 * Refreshes a column with the TotalLength of a geometry's polygon components whenever the
 * feature's geometry is set, or writes DBNull when there are none.
 */
using System;
using System.Data;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter;

public class PolygonPerimeterColumnSetter:IGeometryColumnValueSetter
{
    private readonly DataColumn column;

    public PolygonPerimeterColumnSetter(DataColumn column)
    {
        this.column = column;
    }
    
    public bool IsColumnUsed(int columnIdx)
    {
        return column.Ordinal == columnIdx;
    }

    public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
    {
        var polyGeometry = DGeometry.GetPolygonComponents(newGeometry);
        // A geometry with no polygon components clears the column to DBNull.
        if (polyGeometry != null)
            feature.SetField(column, polyGeometry.TotalLength);
        else
            feature[column] = DBNull.Value;
    }
}
