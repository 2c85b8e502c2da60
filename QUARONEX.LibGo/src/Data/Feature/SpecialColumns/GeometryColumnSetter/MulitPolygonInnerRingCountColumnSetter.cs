/*
 * Writes the inner ring count of a DMultiPolygon into one DataColumn of a feature row, or
 * DBNull.Value when the geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class MulitPolygonInnerRingCountColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public MulitPolygonInnerRingCountColumnSetter(DataColumn column)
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
                // The geometry must be a DMultiPolygon; any other type throws
                // InvalidCastException.
                feature.SetField(column, ((DMultiPolygon)newGeometry).getInnerRingCnt());
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
