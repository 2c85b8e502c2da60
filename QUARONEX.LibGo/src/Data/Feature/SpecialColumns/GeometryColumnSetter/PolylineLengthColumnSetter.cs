/*
 * Writes the TotalLength of a DPolyline into one DataColumn of a feature row, or DBNull.Value when
 * the geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class PolylineLengthColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public PolylineLengthColumnSetter(DataColumn column)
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
                // The geometry must be a DPolyline; any other type throws InvalidCastException.
                feature.SetField(column, ((DPolyline)newGeometry).TotalLength);
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
