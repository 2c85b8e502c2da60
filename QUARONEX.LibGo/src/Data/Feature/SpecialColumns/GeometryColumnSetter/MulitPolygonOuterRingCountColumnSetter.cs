/*
 * Writes the number of polygon parts of a DMultiPolygon into one DataColumn of a feature row, or
 * DBNull.Value when the geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class MulitPolygonOuterRingCountColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public MulitPolygonOuterRingCountColumnSetter(DataColumn column)
        {
            this.column = column;
        }

        public bool IsColumnUsed(int columnIdx)
        {
            return column.Ordinal == columnIdx;
        }

        public void SetGeometryColumnValue(FeatureRow feature, DGeometry newGeometry)
        {
            if (newGeometry != null)
            {
                // The count is the length of the Polygons array; a geometry that is not a
                // DMultiPolygon throws InvalidCastException.
                feature.SetField(column, ((DMultiPolygon)newGeometry).Polygons.Length);
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
