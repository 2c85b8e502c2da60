/*
 * Static script functions that take a DGeometry and return a point or a measure of it. A null
 * geometry gives a zero vector or 0 rather than an exception. Area, length and perimeter pick the
 * property that matches the runtime type and give 0 for any other type. Metric measures and
 * meridian convergence come from SpatRefHelpers. The class inherits from StringEx and is the base
 * of FeatureExpression, so row expressions get these functions too.
 */
using System.Linq;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.CoordinateSystems;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Provides script attributes for geometries.
    /// </summary>
    public class GeometryEx : StringEx
    {
        /// <summary>
        /// Each function carries a Category attribute with the same group name.
        /// </summary>
        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector3 BoundingBoxCenter(DGeometry geometry)
        {
            if (geometry == null)
                return DVector3.Zero;

            return geometry.GetBoundingBox().getCenter();
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector2 Center(DGeometry geometry)
        {
            if (geometry == null)
                return DVector2.Zero;

            // Gives the first label point, not the bounding box centre. LabelPoints needs at least
            // one entry, because First throws on an empty sequence.
            return geometry.LabelPoints.First();
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector3 BoundingBoxMin(DGeometry geometry)
        {
            if (geometry == null)
                return DVector3.Zero;

            return geometry.GetBoundingBox().Min;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector3 BoundingBoxMax(DGeometry geometry)
        {
            if (geometry == null)
                return DVector3.Zero;

            return geometry.GetBoundingBox().Max;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double Area(DGeometry geometry)
        {
            // A null geometry fails every type test and gets 0, the same as a type with no area.
            if (geometry is DMultiPolygon)
                return (geometry as DMultiPolygon).Area;
            if (geometry is DSinglePolygon)
                return (geometry as DSinglePolygon).Area;
            if (geometry is DRing)
                return (geometry as DRing).Area;

            return 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double Length(DGeometry geometry)
        {
            // The checks run in this order, and the first type that matches supplies the length.
            // Polygons give TotalLength, not OuterPerimeter.
            if (geometry is DPolyline)
                return (geometry as DPolyline).TotalLength;
            if (geometry is DPath)
                return (geometry as DPath).Length;
            if (geometry is DMultiPolygon)
                return (geometry as DMultiPolygon).TotalLength;
            if (geometry is DSinglePolygon)
                return (geometry as DSinglePolygon).TotalLength;

            return 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double MetricLength(DGeometry geometry)
        {
            double? metricArea, metricLength;
            // Both measures are computed in one call, and the one not needed is discarded. A null
            // length (no metric value) gives 0.
            SpatRefHelpers.GetMetricMeasures(geometry, out metricArea, out metricLength);
            return metricLength ?? 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double MetricArea(DGeometry geometry)
        {
            double? metricArea, metricLength;
            // As in MetricLength, a null area gives 0.
            SpatRefHelpers.GetMetricMeasures(geometry, out metricArea, out metricLength);
            return metricArea ?? 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double OuterPerimeter(DGeometry geometry)
        {
            // Only DMultiPolygon has an outer perimeter here. A DSinglePolygon or any other type
            // gives 0.
            if (geometry is DMultiPolygon)
                return (geometry as DMultiPolygon).OuterPerimeter;

            return 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector3 StartPoint(DGeometry geometry)
        {
            if (geometry == null)
                return DVector3.Zero;
            // Uses the first entry of AllPoints3D. An empty point list makes First throw.
            return geometry.AllPoints3D.First();
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static DVector3 EndPoint(DGeometry geometry)
        {
            if (geometry == null)
                return DVector3.Zero;
            // Uses the last entry of AllPoints3D, so for a closed ring it usually equals
            // StartPoint.
            return geometry.AllPoints3D.Last();
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double PointCount(DGeometry geometry)
        {
            // Returned as a double so scripts get the same numeric type as the other functions. A
            // null geometry gives 0.
            return geometry?.PointCount ?? 0;
        }

        [System.ComponentModel.Category("Geometry Properties")]
        public static double GetMeridianConvergence(DGeometry geometry)
        {
            // Geographic coordinates, or a missing spatial reference, give a convergence of 0.
            if (geometry?.SpatRef == null || geometry.SpatRef.IsGeographic())
                return 0;

            // The convergence is taken at the centre of the extent, so one value stands for the
            // whole geometry.
            return SpatRefHelpers.GetMeridianConvergence(new DPoint(geometry.Extent.Center, geometry.SpatRef));
        }
    }
}
