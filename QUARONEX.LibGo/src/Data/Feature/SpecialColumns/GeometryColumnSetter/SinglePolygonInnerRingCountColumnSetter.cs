/*
 * Writes the inner ring count of a DSinglePolygon into one DataColumn of a feature row, or
 * DBNull.Value when the geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class SinglePolygonInnerRingCountColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public SinglePolygonInnerRingCountColumnSetter(DataColumn column)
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
                // The count is the length of InRings; a geometry that is not a DSinglePolygon
                // throws InvalidCastException.
                feature.SetField(column, ((DSinglePolygon)newGeometry).InRings.Length);
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
