/*
 * Builds a polygon for a feature from columns holding its corner coordinates. The number of
 * columns chooses the layout: 3 for one X/Y/Z corner, 4 or 6 for two opposite corners of an
 * axis-aligned rectangle without or with Z, and 8 for four X/Y corners. The ring is then
 * transformed and moved to the target reference by Adjust. If all columns are null the result is
 * null; if only some are null, a warning is logged and the result is null.
 */
using System;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Feature.SpecialColumns.ColumnToGeometryConverter
{
    public class CornerColumnsToPolygonConverter : IColumnToGeometryConverter
    {
        private readonly DataColumn[] columns;
        public CornerColumnsToPolygonConverter(DataColumn[] columns)
        {
            this.columns = columns;
        }

        public bool ColumnUsed(int columnIdx)
        {
            // True when any corner column has this ordinal.
            return columns.Any(c => c.Ordinal == columnIdx);
        }

        public DGeometry GetGeometryFromColumn(FeatureRow feature, ISpatRef sourceSpatRef, ISpatRef targetSpatRef, ICoordTransform transform)
        {
            if (columns.All(c=>feature.IsNull(c)))
                return null;
            if (columns.Any(c=>feature.IsNull(c)))
            {
                GlobalLog.LogWarning($"Corner geometry invalid for feature {feature.GetFeatureKey()}");
                return null;
            }

            // From one corner the ring gets only three points: e.g. (10,20,5) yields (10,20),
            // (11,20), (11,21) and the closing (10,20).
            if (columns.Length == 3)
            {
                var c1 = new DPoint(Convert.ToDouble(feature[columns[0]]), Convert.ToDouble(feature[columns[1]]), Convert.ToDouble(feature[columns[2]]), sourceSpatRef);
                var c2 = new DPoint(c1.X+1, c1.Y, c1.Z, sourceSpatRef);
                var c3 = new DPoint(c1.X + 1, c1.Y + 1, c1.Z, sourceSpatRef);
                var polygon = CreatePolygon(sourceSpatRef, c1, c2, c3);
                // Moves the ring from the source reference into the target reference.
                return Adjust(polygon, transform, targetSpatRef);
            }
            else if (columns.Length == 4)
            {
                // Example: corners (0,0) and (4,3) give (0,0), (0,3), (4,3), (4,0), closed back to
                // (0,0).
                var c1 = new DPoint(Convert.ToDouble(feature[columns[0]]), Convert.ToDouble(feature[columns[1]]), sourceSpatRef);
                var c2 = new DPoint(Convert.ToDouble(feature[columns[2]]), Convert.ToDouble(feature[columns[3]]), sourceSpatRef);
                var polygon = CreatePolygon(sourceSpatRef, c1, new DPoint(c1.X, c2.Y, sourceSpatRef), c2, new DPoint(c2.X, c1.Y, sourceSpatRef));
                return Adjust(polygon, transform, targetSpatRef);
            }
            else if(columns.Length == 6)
            {
                var c1 = new DPoint(Convert.ToDouble(feature[columns[0]]), Convert.ToDouble(feature[columns[1]]), Convert.ToDouble(feature[columns[2]]), sourceSpatRef);
                var c2 = new DPoint(Convert.ToDouble(feature[columns[3]]), Convert.ToDouble(feature[columns[4]]), Convert.ToDouble(feature[columns[5]]), sourceSpatRef);
                // The two added corners take the first corner's Z, while the second corner keeps
                // its own.
                var polygon = CreatePolygon(sourceSpatRef, c1, new DPoint(c1.X, c2.Y, c1.Z, sourceSpatRef), c2, new DPoint(c2.X, c1.Y, c1.Z, sourceSpatRef));
                return Adjust(polygon, transform, targetSpatRef);
            }
            else if (columns.Length == 8)
            {
                // Four X/Y corners (UL, UR, LR, LL), the order GeometryConverterEntry passes.
                var c = Enumerable.Range(0, 4).Select(i => new DPoint(Convert.ToDouble(feature[columns[2 * i]]), Convert.ToDouble(feature[columns[2 * i + 1]]), sourceSpatRef)).ToArray();
                var polygon = CreatePolygon(sourceSpatRef, c);
                return Adjust(polygon, transform, targetSpatRef);
            }
            else
                throw new ArgumentException("Corner numbers invalid.");
        }

        /// <summary>
        /// Closed ring through the corners, with heights when the first corner has one.
        /// </summary>
        private static DSinglePolygon CreatePolygon(ISpatRef spatRef, params DPoint[] corners)
        {
            // The first corner is appended again so the ring is closed.
            var points = corners.Select(c => c.Vec2).Append(corners[0].Vec2).ToImmutableArray();
            DRing ring = corners[0].IsZAware
                ? DRing.Create(points, corners.Select(c => c.Z).Append(corners[0].Z).ToImmutableArray(), spatRef)
                : DRing.Create(points, spatRef);
            return new DSinglePolygon(ring);
        }

        /// <summary>
        /// Transforms first, then re-references the result whenever its reference is not the same
        /// instance as the target, so an equal but distinct instance still triggers the adjustment.
        /// </summary>
        private static DGeometry Adjust(DGeometry polygon, ICoordTransform transform, ISpatRef targetSpatRef)
        {
            if (transform != null)
                polygon = polygon.CreateTransformed(transform);
            if (!ReferenceEquals(targetSpatRef, polygon.SpatRef))
                polygon = polygon.CreateAdjusted(targetSpatRef, polygon.IsZAware);
            return polygon;
        }
    }
}
