using System.Collections.Immutable;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.CoordinateSystems
{
    /// <summary>
    /// Contains helper methods to calculate various measurements using geodesic methods rather than approximation techniques that assume a flat (ie Euclidean geometry) surface.
    /// This gives very accurate measurements over very long distances and are suitable for calculations spanning multiple countries and continents.
    /// </summary>
    public static partial class EllipsoidalMeasurements
    {
        /// <summary>
        /// The semi-major axis (in meters) of the reference ellipsoid upon which the computations are based.
        /// Note that the is also the value of earth's equatorial radius.
        /// </summary>
        public const double SemiMajor = 6378137.0000d;
        /// <summary>
        /// The semi-minor axis (in meters) of the reference ellipsoid upon which the computations are based.
        /// Note that the is also the value of earth's polar radius.
        /// </summary>
        public const double SemiMinor = 6356752.314245d;

        /// <summary>
        /// Computed from Flattening, about 298.257223563 for WGS84. A const may refer to one
        /// declared after it.
        /// </summary>
        public const double InvFlattening = 1 / Flattening;

        public const double Flattening = 0.003352810664775694;

        /// <summary>
        /// SemiMajor squared, stored as a literal. It must stay consistent with SemiMajor and
        /// SemiMinor, because the area constants are derived from it.
        /// </summary>
        public const double SemiMajorSquared = 40680631590769.0000;

        public const double SemiMinorSquared = 40408299984659.1601;

        private static readonly double pi;
        private static readonly double twoPi;
        private static readonly double ae;

        private static readonly double qa;
        private static readonly double qb;
        private static readonly double qc;
        private static readonly double qbarA;
        private static readonly double qbarB;
        private static readonly double qbarC;
        private static readonly double qbarD;
        private static readonly double m_Qp;

        /// <summary>
        /// The computed surface area (in square metres) of the ellipsoid used for the area calculation.
        /// </summary>
        private static readonly double earthArea;

        /// <summary>
        /// Ray and ellipsoid intersection. It solves A·t² + B·t + C = 0 for the point + t·direction
        /// that lies on x²/a² + y²/a² + z²/b² = 1. A zero direction makes A zero and the division
        /// meaningless.
        /// </summary>
        public static DVector3 IntersectWithEllipsoid(DVector3 point, DVector3 direction, double semiMajorAxis = SemiMajor, double semiMinorAxis = SemiMinor)
        {
            double a_sq = semiMajorAxis * semiMajorAxis;
            double b_sq = semiMinorAxis * semiMinorAxis;
            double x0 = point.X, y0 = point.Y, z0 = point.Z;
            double dx = direction.X, dy = direction.Y, dz = direction.Z;

            double A = (dx * dx) / a_sq + (dy * dy) / a_sq + (dz * dz) / b_sq;
            double B = 2.0 * ((x0 * dx) / a_sq + (y0 * dy) / a_sq + (z0 * dz) / b_sq);
            double C = (x0 * x0) / a_sq + (y0 * y0) / a_sq + (z0 * z0) / b_sq - 1.0;

            double discriminant = B * B - 4.0 * A * C;
            if (discriminant < 0.0)
                throw new InvalidOperationException("No intersection with the ellipsoid.");

            double sqrtDiscriminant = Math.Sqrt(discriminant);
            double t1 = (-B + sqrtDiscriminant) / (2.0 * A);
            double t2 = (-B - sqrtDiscriminant) / (2.0 * A);

            // Choose the smallest non-negative t (nearest positive intersection).
            double t;
            // If the origin lies inside the ellipsoid, one root is negative and the forward root
            // is used. If both roots are negative, the surface is behind the ray, so the method
            // throws.
            if (t1 >= 0.0 && t2 >= 0.0)
                t = Math.Min(t1, t2);
            else if (t1 >= 0.0)
                t = t1;
            else if (t2 >= 0.0)
                t = t2;
            else
                throw new InvalidOperationException("No intersection with the ellipsoid.");

            DVector3 intersection = new DVector3()
            {
                X = x0 + t * dx,
                Y = y0 + t * dy,
                Z = z0 + t * dz
            };

            return intersection;
        }

        static EllipsoidalMeasurements()
        {
            pi = Math.PI;
            const double piBy2 = Math.PI / 2.0;

            // Set up spheroid parameters
            double a = SemiMajorSquared;
            // Here a holds a² and f holds e² = 1 − b²/a², not the flattening, despite the names.
            // The series below expand in e².
            double f = 1 - SemiMinorSquared / a;
            twoPi = pi + pi;
            double f2 = f * f;
            double f3 = f * f2;

            // ae = a²(1 − e²) = b², the authalic scale factor. earthArea = 4π·Q(π/2)·b² is the
            // ellipsoid's surface area.
            ae = a * (1.0 - f);
            qa = (2.0 / 3.0) * f;
            qb = (3.0 / 5.0) * f2;
            qc = (4.0 / 7.0) * f3;
            qbarA = -1.0 - qa - qb - qc;
            qbarB = (2.0 / 9.0) * f + (2.0 / 5.0) * f2 + (4.0 / 7.0) * f3;
            qbarC = -(3.0 / 25.0) * f2 - (12.0 / 35.0) * f3;
            qbarD = (4.0 / 49.0) * f3;
            m_Qp = getQ(piBy2);

            // Calculate area
            earthArea = 4.0 * pi * m_Qp * ae;
            if (earthArea < 0.0)
            {
                earthArea = -earthArea;
            }
        }

        public static bool GetMeasures(DGeometry inputGeometry, out double? areaM2, out double? lengthM, bool zAware = false)
        {
            return GetMeasures(inputGeometry, out areaM2, out lengthM, zAware, true, out _);
        }

        public static bool GetMeasures(DGeometry inputGeometry, out double? areaM2, out double? lengthM, bool zAware,
            bool handleMultiPartsSeparately, out UsedMeasureSpatRefs usedSpatialReferences)
        {
            areaM2 = null;
            lengthM = null;

            // Without a spatial reference there is no way to reach WGS84, so the planar metric
            // path is used.
            if (inputGeometry is null || inputGeometry.SpatRef is null)
            {
                return SpatRefHelpers.GetMetricMeasures(inputGeometry, out areaM2, out lengthM, zAware, handleMultiPartsSeparately, out usedSpatialReferences);
            }

            int startUtmZone, endUtmZone;

            // Multipart geometries are measured part by part, so each part can choose the metric
            // or the ellipsoidal method. Nested calls pass false, so they do not split again.
            if (handleMultiPartsSeparately
                && (inputGeometry is DMultiPolygon dMultiPolygon && dMultiPolygon.Polygons.Length > 1
                    || inputGeometry is DPolyline dPolyline && dPolyline.Lines.Length > 1
                    || inputGeometry is DGeometryCollection))
            {
                bool returnValue = true;

                areaM2 = 0;
                lengthM = 0;
                usedSpatialReferences = new UsedMeasureSpatRefs();

                foreach (DGeometry geometry in inputGeometry.EnumerateParts())
                {
                    returnValue &= GetMeasures(geometry, out double? currentArea, out double? currentLength, zAware, false, out UsedMeasureSpatRefs subPartUsedSpatRefs);
                    // Any part that returns a null area or length turns the running nullable sum
                    // null.
                    areaM2 += currentArea;
                    lengthM += currentLength;
                
                    usedSpatialReferences.Add(subPartUsedSpatRefs);
                }

                return returnValue;
            }

            startUtmZone = 0;
            endUtmZone = 0;

            using var coordTransformation = CoordTransformCache.GetCachedReprojectionTransform(inputGeometry.SpatRef, SpatRefHelpers.GcsWgs84, true);

            Extent geometryExtent = inputGeometry.Extent;

            if (coordTransformation is not null)
            {
                geometryExtent = geometryExtent.ProjectExtent(coordTransformation.Transform);
            }

            // A projection can produce an infinite or NaN width. In that case the zones stay 0 and
            // the metric path is used.
            if (!double.IsInfinity(geometryExtent.Width) && !double.IsNaN(geometryExtent.Width))
            {
                try
                {
                    startUtmZone = SpatRefHelpers.GetDefaultUtmZone(geometryExtent.UpperLeft, out _);
                    endUtmZone = SpatRefHelpers.GetDefaultUtmZone(geometryExtent.Max, out _);
                }
                catch
                {
                    startUtmZone = endUtmZone = 0;
                }
            }

            // if the geometry extent is almost in same utm zone, then we will not be using ellipsoidal method
            if (endUtmZone - startUtmZone < 3)
            {
                bool returnValue = SpatRefHelpers.GetMetricMeasures(inputGeometry, out areaM2, out lengthM, zAware, handleMultiPartsSeparately, out usedSpatialReferences);
                return returnValue;
            }

            usedSpatialReferences = new UsedMeasureSpatRefs();
            usedSpatialReferences.AddEllipsoidal();

            // For DEnvelope input, force conversion into a multi-polygon before handling it with the other IDGeometry types.
            if (inputGeometry is DEnvelope inputEnvelope)
            {
                // An envelope has no ring of its own, so it is turned into a polygon before the
                // type dispatch below.
                inputGeometry = new DMultiPolygon(inputEnvelope.Extent, inputEnvelope.SpatRef);
            }

            if (coordTransformation is not null)
            {
                // The area and length formulas expect WGS84 degrees, with X as longitude and Y as
                // latitude.
                inputGeometry = inputGeometry.CreateTransformed(coordTransformation.Transform);
            }

            // note that for point type, there is no corresponding measure type defined, therefore no calculation will be made for such case

            if (inputGeometry is DMultiPolygon multiPolygon)
            {
                areaM2 = ComputeArea(multiPolygon);
                lengthM = ComputeLength(multiPolygon.ToPolyline(false, false));
            }
            else if (inputGeometry is DSinglePolygon singlePolygon)
            {
                areaM2 = ComputeArea(singlePolygon);
                lengthM = ComputeLength(singlePolygon.ToPolyline(false, false));
            }
            else if (inputGeometry is DRing ring)
            {
                areaM2 = ComputeArea(ring);
                lengthM = ComputeLength(ring.ToLine(false, false));
            }
            else if (inputGeometry is DPolyline polyline)
            {
                lengthM = ComputeLength(polyline);
            }
            else if (inputGeometry is DLine line)
            {
                lengthM = ComputeLength(line);
            }

            // Points and other geometry types fall through with null measures and still return
            // true.
            return true;
        }

        /// <summary>
        /// Computes the measurement of the surface area of a given ring.
        /// </summary>
        /// <returns>The measurement of the surface area in square metres.</returns>
        public static double ComputeArea(DRing ring)
        {
            double area = ComputeArea(ring.Points);
            return area;
        }

        /// <summary>
        /// Computes the measurement of the surface area of a given single polygon.
        /// </summary>
        /// <returns>The measurement of the surface area in square metres.</returns>
        public static double ComputeArea(DSinglePolygon singlePolygon)
        {
            double area = ComputeArea(singlePolygon.ExRing.Points);
            foreach (DRing inRing in singlePolygon.InRings)
            {
                // Holes are subtracted. Each ring's area is always non-negative, whichever way the
                // ring winds.
                area -= ComputeArea(inRing);
            }
            return area;
        }

        /// <summary>
        /// Computes the measurement of the surface area of a given multi polygon.
        /// </summary>
        /// <returns>The measurement of the surface area in square metres.</returns>
        public static double ComputeArea(DMultiPolygon multiPolygon)
        {
            return multiPolygon.Polygons.Sum(ComputeArea);
        }

        /// <summary>
        /// Computes the measurement of the length of a given line.
        /// </summary>
        /// <returns>The measurement of the length in metres.</returns>
        public static double ComputeLength(DLine line)
        {
            double length = ComputeLength(line.Points);
            return length;
        }

        /// <summary>
        /// Computes the measurement of the length of a given polyline.
        /// </summary>
        /// <returns>The measurement of the length in metres.</returns>
        public static double ComputeLength(DPolyline polyline)
        {
            return polyline.Lines.Sum(ComputeLength);
        }

        /// <summary>
        /// Compute the current line section measure
        /// </summary>
        /// <returns>Distance in meters</returns>        
        public static double ComputeLength(ImmutableArray<DVector2> points)
        {
            if (points.Length < 2)
            {
                return 0;
            }

            double distance = 0;

            for (int i = 1; i < points.Length; ++i)
            {
                distance += ComputeDistance(points[i - 1], points[i]);
            }

            return distance;
        }

        /// <summary>
        /// Compute ellipsoidal area of polygon.
        /// </summary>
        /// <remarks>
        /// Based on method described in "Some Algorithms for Polygons on a Sphere",
        /// Chamberlain and Duquette, JPL Publication 07-03, 2007,
        /// http://trs-new.jpl.nasa.gov/dspace/handle/2014/40409
        /// </remarks>
        /// <returns>Area in square meters.</returns>
        private static double ComputeArea(ImmutableArray<DVector2> points)
        {
            // Need at least three distinct points to make a polygon.
            if (points.Length < 4)
            {
                return 0;
            }

            int nPts = points.Length;

            // Starting at the last vertex closes the polygon with the segment from the last point
            // to the first.
            double lamOld = Deg2Rad(points[^1].X);
            double phiOld = Deg2Rad(points[^1].Y);
            double QbarOld = getQbar(phiOld);

            double total = 0.0;
            for (int i = 0; i < nPts; i++)
            {
                double lam0 = lamOld;
                double phi0 = phiOld;
                double Qbar0 = QbarOld;

                lamOld = Deg2Rad(points[i].X);
                phiOld = Deg2Rad(points[i].Y);
                QbarOld = getQbar(phiOld);

                double lam = lamOld;
                double phi = phiOld;
                double Qbar1 = QbarOld;

                // BEGIN STUPID ALGORITHM SECTION
                // The following section has been added to handle polygons (e.g. countries)
                // that span longitude 180 (i.e. -180).  Subsequent segments may be specified
                // as continuing across 180 by having the longitude increase beyond 180 or 
                // decrease below -180.  
                //

                if (lam0 > lam)
                {
                    // Shifts the longitude by 2π until the segment spans at most π. This keeps an
                    // edge that crosses the antimeridian from wrapping round the globe. Example: a
                    // step from 179° to −179° is treated as 2°, not 358°.
                    while (((lam0 - lam) > Math.PI))
                    {
                        lam += twoPi;
                    }
                }
                else
                {
                    if (lam > lam0)
                    {
                        while (((lam - lam0) > Math.PI))
                        {
                            lam0 += twoPi;
                        }
                    }
                }
                // The shifted longitude becomes the start of the next edge, so a run of edges may
                // keep moving past ±180.
                lamOld = lam;
                double dlam = lam - lam0;
                //
                //  END STUPID ALGORITHM SECTION
                double dphi = phi - phi0;

                // The difference quotient of Qbar becomes unstable as dphi approaches 0, so Q at
                // the midpoint latitude is used instead.
                if (Math.Abs(dphi) > 0.000001)
                {
                    total += dlam * (m_Qp - (Qbar1 - Qbar0) / dphi);
                }
                else
                {
                    /* Rarely, algorithm is unstable around dphi == 0         */
                    /* use alternate formula in this case                     */
                    total += dlam * (m_Qp - getQ((phi0 + phi) / 2.0));
                }
            }

            total *= ae;

            // Area can't be negative
            if (total < 0.0)
            {
                total = -total;
            }

            // Area can't be more than the earth
            if (total > earthArea)
            {
                total = earthArea;
            }

            // If clockwise, area will be greater than half the surface area of the sphere - since
            // area on the outside will be measured instead.  Hence, invert it when this occurs
            if (total > earthArea / 2.0)
            {
                total = earthArea - total;
            }

            return total;
        }

        /// <summary>
        /// Series in sin x for the authalic latitude function, using the coefficients set up in the
        /// static constructor.
        /// </summary>
        private static double getQ(double x)
        {
            double sinx = Math.Sin(x);
            double sinx2 = sinx * sinx;

            return sinx * (1.0 + sinx2 * (qa + sinx2 * (qb + sinx2 * qc)));
        }

        private static double getQbar(double x)
        {
            double cosx = Math.Cos(x);
            double cosx2 = cosx * cosx;

            return cosx * (qbarA + cosx2 * (qbarB + cosx2 * (qbarC + cosx2 * qbarD)));
        }
        private static double Deg2Rad(double deg)
        {
            return (deg / 180.0) * pi;
        }
    }
}
