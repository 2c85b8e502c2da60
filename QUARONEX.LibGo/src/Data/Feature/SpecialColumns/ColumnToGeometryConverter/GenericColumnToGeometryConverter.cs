/*
 * Turns one column's value of type T into a geometry through an IGeometryConverter<T>. The
 * converter receives the source and target references, the optional geometry type and the
 * transform, and a null column gives a null geometry.
 */
using System.Data;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter
{
    public class GenericColumnToGeometryConverter<T> : IColumnToGeometryConverter
    {
        private readonly DataColumn column;
        private readonly GeometryType? geometryType;
        private readonly IGeometryConverter<T> converter;
        public GenericColumnToGeometryConverter(DataColumn column, GeometryType? geometryType, IGeometryConverter<T> converter)
        {
            this.column = column;
            this.geometryType = geometryType;
            this.converter = converter;
        }

        public DGeometry GetGeometryFromColumn(FeatureRow feature, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, ICoordTransform transform)
        {
            if (feature.IsNull(column))
                return null;
            // Null has already been handled, so the typed read only sees stored values.
            var value = feature.Field<T>(column);
            return converter.FromSource(value, sourceSpatRef, targetSpatRef, geometryType, transform);
        }

        public bool ColumnUsed(int columnIdx)
        {
            // Only the single source column counts as used.
            return column.Ordinal == columnIdx;
        }
    }
}
