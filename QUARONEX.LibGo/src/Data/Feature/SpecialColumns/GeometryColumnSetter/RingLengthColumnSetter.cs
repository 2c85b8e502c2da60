/*
 * Writes the Length of a DRing into one DataColumn of a feature row, or DBNull.Value when the
 * geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class RingLengthColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public RingLengthColumnSetter(DataColumn column)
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
                // The geometry must be a DRing; any other type throws InvalidCastException.
                feature.SetField(column, ((DRing)newGeometry).Length);
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
