/*
 * Builds a point from up to three numeric columns, then transforms it and moves it to the target
 * reference. A null column or missing column leaves that coordinate as new() set it. A row with
 * all three columns null therefore still yields a point, not null.
 */
using System;
using System.Data;
using System.Globalization;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter
{
    public class XYZColumnToPointConverter : IColumnToGeometryConverter
    {
        private readonly DataColumn xColumn;
        private readonly DataColumn yColumn;
        private readonly DataColumn zColumn;
        private readonly bool zAware;
        public XYZColumnToPointConverter(DataColumn xColumn, DataColumn yColumn, DataColumn zColumn, bool zAware)
        {
            this.xColumn = xColumn;
            this.yColumn = yColumn;
            this.zColumn = zColumn;
            this.zAware = zAware;
        }

        public DGeometry GetGeometryFromColumn(FeatureRow feature, ISpatRef sourceSpatRef,
            ISpatRef targetSpatRef, ICoordTransform transform)
        {
            DVector3 coordinate = new();
            if (xColumn != null && !feature.IsNull(xColumn))
            {
                // Parsing uses the invariant culture, so text such as "12.5" reads the same in any
                // locale.
                coordinate.X = Convert.ToDouble(feature[xColumn], CultureInfo.InvariantCulture);
            }
            if (yColumn != null && !feature.IsNull(yColumn))
            {
                coordinate.Y = Convert.ToDouble(feature[yColumn], CultureInfo.InvariantCulture);
            }
            if (zColumn != null && !feature.IsNull(zColumn))
            {
                coordinate.Z = Convert.ToDouble(feature[zColumn], CultureInfo.InvariantCulture);
            }
            // zAware alone decides whether the point carries Z, whether or not a Z column was
            // given.
            var point = new DPoint(coordinate, sourceSpatRef, zAware);
            if (transform != null)
                point = point.CreateTransformedPoint(transform);
            // Compares by reference, so a distinct but equal target instance still goes through
            // the adjustment.
            if (!ReferenceEquals(targetSpatRef, point.SpatRef))
                point = point.CreateAdjustedPoint(targetSpatRef, point.IsZAware);
            return point;
        }

        public bool ColumnUsed(int columnIdx)
        {
            // True when any configured column has this ordinal; absent columns never match.
            return xColumn != null && xColumn.Ordinal == columnIdx
                   || yColumn != null && yColumn.Ordinal == columnIdx
                   || zColumn != null && zColumn.Ordinal == columnIdx;
        }
    }
}
