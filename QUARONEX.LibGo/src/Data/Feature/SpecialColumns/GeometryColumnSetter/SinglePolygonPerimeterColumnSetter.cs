/*
 * Writes the TotalLength of a DSinglePolygon into one DataColumn of a feature row, or DBNull.Value
 * when the geometry is null; IsColumnUsed matches by the column's ordinal.
 */
using QUARONEX.LibGo.Vector;
using System.Data;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.GeometryColumnSetter
{
    public class SinglePolygonPerimeterColumnSetter : IGeometryColumnValueSetter
    {
        private readonly DataColumn column;

        public SinglePolygonPerimeterColumnSetter(DataColumn column)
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
                // The geometry must be a DSinglePolygon; any other type throws
                // InvalidCastException.
                feature.SetField(column, ((DSinglePolygon)newGeometry).TotalLength);
            }
            else
            {
                feature[column] = System.DBNull.Value;
            }
        }
    }
}
