/*
 * Static geometry helpers for the vector library: angle conversion and normalization, conversion
 * between polar or spherical angles and vectors, reprojection of extents through a coordinate
 * transform, handling of geographic x values near the ±180 line, length and area sums, point
 * insertion and removal in paths and rings held as parallel point and height arrays, line joining,
 * ellipse construction and selection of spatial relation predicates. Extent projection samples
 * points of the extent, transforms each one, and grows an empty extent around the results. When
 * the target reference is geographic, each transformed x is shifted by 360 toward a reference x,
 * so the result does not span the whole globe. The relation factory picks a predicate delegate for
 * each relation and returns null when the fixed dimensions of the two geometry types rule the
 * relation out. It also reports the check mode and an optional prepared-geometry delegate through
 * out parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers;

public static partial class GeometryHelpers
{
    /// <summary>
    /// Convert into radian
    /// </summary>
    /// <param name="angle">a angle in degree</param>
    /// <returns></returns>
    public static float DegreeToRadian(this float angle)
    {
        // Degrees times π/180 in float precision; e.g. 90 gives π/2 and 180 gives π.
        return MathF.PI * angle / 180f;
    }
    /// <summary>
    /// convert into radian
    /// </summary>
    /// <param name="angle">a angle in degree</param>
    /// <returns></returns>
    public static double DegreeToRadian(this double angle)
    {
        // Double-precision counterpart of the float overload; 45.0 gives π/4.
        return Math.PI * angle / 180.0;
    }
    /// <summary>
    /// Convert into degree
    /// </summary>
    /// <param name="angle">a angle in radian</param>
    /// <returns></returns>
    public static double RadianToDegree(double angle)
    {
        // Multiplies by 180/π; e.g. π/2 gives 90. Unlike DegreeToRadian this is not an extension
        // method, so it is called as GeometryHelpers.RadianToDegree(x).
        return angle * (180.0 / Math.PI);
    }
    /// <summary>
    /// Normalize an angle to the range [0..360).
    /// </summary>
    /// <param name="angle">angle in degrees</param>
    /// <returns></returns>
    public static double NormalizeAngle(this double angle)
    {
        // The C# remainder keeps the sign of the dividend, so -30 % 360 is -30, and the next step
        // lifts it to 330; 725 becomes 5.
        angle = angle % 360.0;
        if (angle < 0.0)
            angle += 360.0;
        return angle;
    }
    /// <summary>
    /// Normalize an angle to the range [0..360).
    /// </summary>
    /// <param name="angle">angle in degrees</param>
    /// <returns></returns>
    public static float NormalizeAngle(this float angle)
    {
        // Float version with the same sign handling: -370f % 360f is -10f, which becomes 350f.
        angle = angle % 360.0f;
        if (angle < 0.0f)
            angle += 360.0f;
        return angle;
    }
    /// <summary>
    /// Computes the always positive module value of a double. It is the distance value to 
    /// the next multiple of the specified max value.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public static double Modulus(double value, double max)
    {
        // Subtracts the largest multiple of max that is not above value. For value -7 and max 5,
        // Floor(-1.4) is -2, so value becomes -7 + 10 = 3. The check that follows adds max once if
        // a negative value is still left.
        value -= Math.Floor((double)(value / max)) * max;
        if (value < 0.0)
            value += max;
        return value;
    }
    /// <summary>
    /// Calculates the vector for specified angles.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="phi"></param>
    /// <returns></returns>
    public static DVector2 AnglesToVector(double r, double phi)
    {
        // phi is taken in degrees and measured from +X toward +Y, on a circle of radius r; e.g. r
        // 2 and phi 90 give (0, 2) up to rounding.
        phi = GeometryHelpers.DegreeToRadian(phi);
        return new DVector2()
        {
            X = r * Math.Cos(phi),
            Y = r * Math.Sin(phi)
        };
    }
    /// <summary>
    /// Calculates the vector for specified angles.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="theta"></param>
    /// <param name="phi"></param>
    /// <returns></returns>
    public static DVector3 AnglesToVector(double r, double theta, double phi)
    {
        // Spherical form with both angles in degrees: theta is the polar angle from +Z and phi the
        // azimuth from +X toward +Y. theta 0 gives (0, 0, r); theta 90 with phi 0 gives (r, 0, 0).
        // VectorToAngles performs the inverse.
        theta = GeometryHelpers.DegreeToRadian(theta);
        phi = GeometryHelpers.DegreeToRadian(phi);
        return new DVector3()
        {
            X = r * Math.Sin(theta) * Math.Cos(phi),
            Y = r * Math.Sin(theta) * Math.Sin(phi),
            Z = r * Math.Cos(theta)
        };
    }

    /// <summary>
    /// Variant in which itheta is an elevation above the XY plane and iphi is measured from +Y
    /// toward +X, both in degrees: itheta 0 and iphi 0 give (0, r, 0), and itheta 90 gives (0, 0,
    /// r).
    /// </summary>
    public static DVector3 AnglesToVector2(double r, double itheta, double iphi)
    {
        itheta = GeometryHelpers.DegreeToRadian(itheta);
        iphi = GeometryHelpers.DegreeToRadian(iphi);
        return new DVector3()
        {
            X = r * Math.Cos(itheta) * Math.Sin(iphi),
            Y = r * Math.Cos(itheta) * Math.Cos(iphi),
            Z = r * Math.Sin(itheta)
        };
    }
    /// <summary>
    /// Calculates the vector for specified angles.
    /// </summary>
    /// <param name="r"></param>
    /// <param name="altitude"></param>
    /// <param name="azimuth"></param>
    /// <returns></returns>
    public static DVector3 AnglesToVector3(double r, double altitude, double azimuth)
    {
       // Maps altitude and azimuth in degrees onto the spherical form, with theta = 90 + altitude
       // and phi = -90 - azimuth. Altitude 0 and azimuth 0 give theta 90 and phi -90, i.e. (0, -r,
       // 0). A positive altitude makes cos(theta) negative, so the point moves toward -Z.
       return GeometryHelpers.AnglesToVector(r, 90.0 + altitude, -90.0 - azimuth);
    }

    /// <summary>
    /// Longitude and latitude in degrees to a point on a sphere of radius r, with +Z toward
    /// latitude 90: lon 0 and lat 0 give (r, 0, 0), and lat 90 gives (0, 0, r).
    /// </summary>
    public static DVector3 AnglesToVector4(double r, double lon, double lat)
    {
        lon = GeometryHelpers.DegreeToRadian(lon);
        lat = GeometryHelpers.DegreeToRadian(lat);
        return new DVector3()
        {
            X = r * Math.Cos(lat) * Math.Cos(lon),
            Y = r * Math.Cos(lat) * Math.Sin(lon),
            Z = r * Math.Sin(lat)
        };
    }
    /// <summary>
    /// Calculates the angle between two longitude/latitude vectors
    /// </summary>
    /// <param name="dd1"></param>
    /// <param name="dd2"></param>
    /// <returns></returns>
    public static double AngleBetweenLonLats(DVector2 dd1, DVector2 dd2)
    {
        // Spherical law of cosines for the central angle, reading X as longitude and Y as latitude
        // in degrees: cos d = sin φ1 sin φ2 + cos φ1 cos φ2 cos Δλ. Example: (0,0) and (90,0) give
        // 0 + 1·1·cos 90° = 0, so the result is 90 degrees.
        return GeometryHelpers.RadianToDegree(
                MiscHelpers.AcosSafe(
                    Math.Sin(GeometryHelpers.DegreeToRadian(dd1.Y)) * Math.Sin(GeometryHelpers.DegreeToRadian(dd2.Y)) +
                    Math.Cos(GeometryHelpers.DegreeToRadian(dd1.Y)) * Math.Cos(GeometryHelpers.DegreeToRadian(dd2.Y)) *
                    Math.Cos(GeometryHelpers.DegreeToRadian(dd2.X - dd1.X))));
    }
    /// <summary>
    /// Deconstructs a vector into its constituent angles.
    /// </summary>
    /// <param name="vec"></param>
    /// <param name="r"></param>
    /// <param name="theta"></param>
    /// <param name="phi"></param>
    public static void VectorToAngles(DVector3 vec, out double r, out double theta, out double phi)
    {
        // Inverse of the three-argument AnglesToVector. r is the length, theta the polar angle
        // from +Z and phi the azimuth from +X; both are in degrees, with phi in [0, 360).
        r = vec.Length();
        double horizontalLength = Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
        // On the Z axis the azimuth is undefined, so theta is set directly to 180 for negative Z
        // and 0 otherwise, and phi to 0; a zero vector also lands here with theta 0.
        if (horizontalLength == 0.0)
        {
            theta = vec.Z < 0.0 ? 180 : 0;
            phi = 0.0;
        }
        else
        {
            // π/2 minus the elevation atan(z/h) gives the polar angle; e.g. (1,0,1) has h 1 and
            // atan 1 = π/4, so theta is 45 degrees.
            theta = Math.PI / 2 - Math.Atan(vec.Z / horizontalLength);
            // acos(x/h) only covers 0..π, so a negative Y mirrors it to 2π − phi; e.g. (0,-1,0)
            // gives acos 0 = π/2, then 3π/2, which is 270 degrees.
            phi = MiscHelpers.AcosSafe(vec.X / horizontalLength);
            if (vec.Y < 0.0)
                phi = Math.PI * 2.0 - phi;

            theta = RadianToDegree(theta);
            phi = RadianToDegree(phi);
        }
    }

    /// <summary>
    /// Same decomposition in an altitude/azimuth frame. Altitude is the negated elevation, so
    /// vectors with positive Z get a negative altitude. Azimuth is measured from +Y toward +X, in
    /// degrees within [0, 360).
    /// </summary>
    public static void VectorToAngles3(DVector3 vec, out double r, out double altitude, out double azimuth)
    {
        r = vec.Length();
        var d = Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
        if (d == 0.0)
        {
            // Straight up or down: altitude is -90 for Z ≥ 0, which includes the zero vector, and
            // 90 for negative Z; azimuth is 0.
            altitude = vec.Z < 0.0 ? 90 : -90;
            azimuth = 0.0;
        }
        else
        {
            altitude = -Math.Atan(vec.Z / d);
            // acos(y/d) gives 0..180 degrees from +Y, and a negative X mirrors it; e.g. (-1,0,0)
            // gives acos 0 = 90, then 270 degrees.
            azimuth = MiscHelpers.AcosSafe(vec.Y / d);
            if (vec.X < 0.0)
                azimuth = Math.PI * 2.0 - azimuth;

            azimuth = GeometryHelpers.RadianToDegree(azimuth);
            altitude = GeometryHelpers.RadianToDegree(altitude);
        }
    }
    /// <summary>
    /// Returns angles phi and theta from a vector and its right vector.
    /// </summary>
    /// <param name="vec"></param>
    /// <param name="vRight"></param>
    /// <param name="r"></param>
    /// <param name="theta"></param>
    /// <param name="phi"></param>
    public static void VectorToAngles2(DVector3 vec, DVector3 vRight, out double r, out double theta, out double phi)
    {
        // Here theta is an elevation above the XY plane, not a polar angle, and phi is measured
        // from +Y toward +X; both are in degrees, with phi in [0, 360).
        r = vec.Length();
        double d = Math.Sqrt(vec.X * vec.X + vec.Y * vec.Y);
        // Near-vertical vectors, with a horizontal length below 1e-5, have no usable azimuth of
        // their own. phi is therefore taken from vRight: its azimuth from +Y minus 90 degrees,
        // wrapped into [0, 360). vRight.Y goes to AcosSafe without division, so vRight is expected
        // to have unit length. E.g. vRight (1,0,0) gives acos 0 = 90, and 90 − 90 = 0.
        if (d < 1E-05f)
        {
            theta = vec.Z < 0.0 ? -90 : 90;
            phi = MiscHelpers.AcosSafe(vRight.Y);
            if (vRight.X < 0.0)
                phi = Math.PI * 2.0 - phi;

            phi = GeometryHelpers.RadianToDegree(phi) - 90.0;
            if (phi < 0.0)
                phi = phi + 360.0;
        }
        else
        {
            // Ordinary case: theta = atan(z/d) is the elevation; e.g. (0,1,1) gives theta 45 and
            // phi acos(1) = 0.
            theta = Math.Atan(vec.Z / d);
            phi = MiscHelpers.AcosSafe(vec.Y / d);
            if (vec.X < 0.0)
                phi = Math.PI * 2.0 - phi;

            theta = GeometryHelpers.RadianToDegree(theta);
            phi = GeometryHelpers.RadianToDegree(phi);
        }
    }

    /// <summary>
    /// Compass-style bearing of a 2D vector in degrees, in [0, 360): 0 along +Y and 90 along +X,
    /// growing clockwise. A zero vector returns 0.
    /// </summary>
    public static double GetAzimuth(this DVector2 v)
    {
        double l = v.Length();
        if (l == 0.0)
            return 0;

        // asin(x/l) yields only -90..90 degrees, which is correct in the upper half-plane alone;
        // the branches below move the other quadrants into place.
        double d = MiscHelpers.AsinSafe(v.X / l);
        d *= 360.0 / (2 * Math.PI); //2*PI = 360
        // Examples: (0,-1) gives asin 0 = 0, and Y < 0 makes it 180. (-1,-1) gives -45, and Y < 0
        // makes it 225. (-1,1) gives -45, and X < 0 makes it 315.
        if (v.Y < 0)
            d = 180.0 - d;			// mirror controversal values
        else if (v.X < 0)
            d = 360 + d;			// make 0...360 values

        return d;
    }

    public static Extent ProjectExtent(this Extent extent, ISpatRef fromSpatRef, ISpatRef toSpatRef)
    {
        // When the references are equal or no transform applies, the extent comes back unchanged.
        // Otherwise the transform created here belongs to this method and is disposed once the
        // projected extent has been computed.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(fromSpatRef, toSpatRef))
        {
            var transform = SpatRefHelpers.GetReprojectionTransform(fromSpatRef, toSpatRef);
            var prjExtent = ProjectExtent(extent, transform);
            transform.Dispose();
            return prjExtent;
        }

        return extent;
    }

    public static Extent ProjectExtent(this Extent extent, ICoordTransform coordTransform, double refX = Double.NaN)
    {
        // A null transform is treated as identity, and an empty extent stays empty.
        if (coordTransform == null) return extent;
        if (extent.isEmpty) return Extent.Empty;
        // With a geographic target and no refX from the caller, the transformed center's X becomes
        // the reference. Sample points are later shifted by ±360 toward it, so an extent that
        // straddles the ±180 line stays compact. SetSpatRef is tested before TargetSpatRef is
        // read.
        if (coordTransform.SetSpatRef && Double.IsNaN(refX) && coordTransform.TargetSpatRef != null &&
            coordTransform.TargetSpatRef.IsGeographic())
        {
            refX = coordTransform.Transform(extent.Center).X;
        }

        bool checkX = !double.IsNaN(refX);
        // Starts empty and grows through Include around each of the eight sampled points, so edges
        // that bend under the transform also contribute their midpoints.
        var result = Extent.Empty;
        //use upper left, so that flips will not occur (well, unless an edge of the extent is being crossed) 
        foreach (var point in EnumerateExtentCornersAndMids(extent))
        {
            var transformed = coordTransform.Transform(point);
            // Moves x by 360 when it lies more than 180 away from refX; e.g. with refX 170, x -175
            // becomes 185.
            if (checkX) GeometryHelpers.CheckGeographicX(ref transformed.X, refX);
            result.Include(in transformed);
        }
        return result;
    }

    public static bool TryProjectExtent(this Extent extent, out Extent outExtent, ICoordTransform coordTransform, double refX = Double.NaN)
    {
        // Same sampling as ProjectExtent, but built on TryTransform. Any point that fails,
        // including the center used for refX, makes the whole result Empty and returns false.
        if (coordTransform == null) { outExtent = extent; return true; }
        if (extent.isEmpty) { outExtent = Extent.Empty; return true; }
        if (coordTransform.SetSpatRef && Double.IsNaN(refX) && coordTransform.TargetSpatRef != null &&
            coordTransform.TargetSpatRef.IsGeographic())
        {
            if (!coordTransform.TryTransform(extent.Center, out var cpt)) { outExtent = Extent.Empty; return false; }
            refX = cpt.X;
        }

        bool checkX = !double.IsNaN(refX);
        outExtent = Extent.Empty;
        foreach (var point in EnumerateExtentCornersAndMids(extent))
        {
            if (!coordTransform.TryTransform(point, out var transformed)) { outExtent = Extent.Empty; return false; }
            if (checkX) GeometryHelpers.CheckGeographicX(ref transformed.X, refX);
            outExtent.Include(in transformed);
        }
        return true;
    }

    public static Extent ProjectAtLeastPartOfExtent(this Extent extent, ISpatRef fromSpatRef, ISpatRef toSpatRef, int extraStepCount)
    {
        // Wrapper like the spatial-reference overload of ProjectExtent: it creates, uses and
        // disposes a reprojection transform, or returns the extent unchanged.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(fromSpatRef, toSpatRef))
        {
            var transform = SpatRefHelpers.GetReprojectionTransform(fromSpatRef, toSpatRef);
            var prjExtent = ProjectAtLeastPartOfExtent(extent, transform, extraStepCount);
            transform.Dispose();
            return prjExtent;
        }

        return extent;
    }

    /// <summary>
    /// Tolerant projection for extents whose points may not all transform. It samples a grid,
    /// ignores points that fail, and returns the bounds of the rest, which is Empty if none
    /// transform.
    /// </summary>
    public static Extent ProjectAtLeastPartOfExtent(Extent extent, ICoordTransform coordTransform, int extraStepCount, double refX = Double.NaN)
    {
        if (coordTransform == null) return extent;
        if (extent.isEmpty) return Extent.Empty;
        // Unlike ProjectExtent, a failed transform of the center only leaves refX unset, so no
        // seam correction is applied.
        if (coordTransform.SetSpatRef && Double.IsNaN(refX) && coordTransform.TargetSpatRef != null &&
            coordTransform.TargetSpatRef.IsGeographic() && coordTransform.TryTransform(extent.Center, out var cpt))
        {
            refX = cpt.X;
        }

        var result = Extent.Empty;
        bool checkX = !double.IsNaN(refX);
        // extraStepCount 0 samples the four corners only; 1 also adds the edge midpoints and the
        // center, forming a 3×3 grid.
        foreach (var point in EnumerateDensifiedPointsInExtent(extent, extraStepCount))
        {
            if (coordTransform.TryTransform(point, out var transformed))
            {
                if (checkX)
                {
                    GeometryHelpers.CheckGeographicX(ref transformed.X, refX);
                    //y could not be transformed if transform was wrong. In that case, skip
                    if (transformed.Y < -90 || transformed.Y > 90) continue;
                }
                result.Include(in transformed);
            }
        }
        return result;
    }

    public static IEnumerable<DVector2> EnumerateExtentCornersAndMids(Extent extent)
    {
        // Order: the four corners, then the midpoints of the top, bottom, right and left edges.
        // The callers here only build a bounding union with a fixed refX, so the order does not
        // change their result.
        yield return extent.UpperLeft;
        yield return extent.Max;
        yield return extent.Min;
        yield return extent.LowerRight;
        yield return new DVector2(extent.Center.X, extent.Max.Y);
        yield return new DVector2(extent.Center.X, extent.Min.Y);
        yield return new DVector2(extent.Max.X, extent.Center.Y);
        yield return new DVector2(extent.Min.X, extent.Center.Y);
    }

    public static IEnumerable<DVector2> EnumerateDensifiedPointsInExtent(Extent extent, int extraStepCount)
    {
        // segCnt segments per axis give segCnt + 1 sample rows and columns, which is
        // (extraStepCount + 2)² points in total. E.g. extraStepCount 2 on a width of 30 gives
        // xStep 10 and x values min, min+10, min+20 and max.
        int segCnt = extraStepCount + 1;
        var xStep = extent.Width / segCnt;
        var yStep = extent.Height / segCnt;
        var yPos = extent.Min.Y;
        for (int ry = 0; ry <= segCnt; ry++)
        {
            // The last row and column are pinned to Max rather than to the accumulated sum, so
            // rounding in the repeated step additions cannot leave the far edge short or long.
            if (ry == segCnt) yPos = extent.Max.Y;
            var xPos = extent.Min.X;
            for (int rx = 0; rx <= segCnt; rx++)
            {
                if (rx == segCnt) xPos = extent.Max.X;
                yield return new DVector2(xPos, yPos);
                xPos += xStep;
            }
            yPos += yStep;
        }
    }

    public static bool EnvelopeIntersects(DEnvelope extent1, DEnvelope extent2)
    {
        // When the references differ, extent2 is reprojected into extent1's reference. For a
        // geographic target it is also shifted by 360 when its center lies more than 180 degrees
        // from extent1's center, so envelopes on opposite sides of the ±180 line can still meet.
        // E.g. centers 179 and -178 differ by -357, so prjExt moves to around 182.
        if (!SpatRefHelpers.IsEqualOrCannotTransform(extent1.SpatRef, extent2.SpatRef))
        {
            var transform = SpatRefHelpers.GetReprojectionTransform(extent2.SpatRef, extent1.SpatRef);
            var prjExt = extent2.CreateTransformedEnvelope(transform).Extent;
            if (transform.SetSpatRef && transform.TargetSpatRef != null && transform.TargetSpatRef.IsGeographic())
            {
                if (prjExt.Center.X - extent1.Extent.Center.X < -180)
                    prjExt.Offset(360, 0);
                else if (prjExt.Center.X - extent1.Extent.Center.X > 180)
                    prjExt.Offset(-360, 0);
            }
            // The transform is released before the test, since only the projected extent is needed
            // from here on.
            transform.Dispose();
            return Extent.Intersects(extent1.Extent, in prjExt);
        }
        return Extent.Intersects(extent1.Extent, extent2.Extent);
    }

    public static bool LineSegmentPathIntersect(DVector2 A, DVector2 C,
        ImmutableArray<DVector2> path, CoordinatePrecision precision,
        out DVector2 isec)
    {
        // Tests segment A–C against each consecutive pair of path vertices in order and stops at
        // the first hit. isec is therefore the crossing with the earliest such path segment, not
        // necessarily the one nearest A. A path with fewer than two points never intersects.
        for (int i = 1; i < path.Length; i++)
        {
            if (GeometryHelpers.LineSegmentIntersect(A, C,
                    path[i - 1], path[i], precision, out isec))
                return true;
        }
        isec = default;
        return false;
    }

    public static bool LineSegmentPathIntersect(DVector2 A, DVector2 C,
        DVector2[] path, CoordinatePrecision precision,
        out DVector2 isec)
    {
        // Array overload with the same first-hit order and the same default isec when nothing is
        // found.
        for (int i = 1; i < path.Length; i++)
        {
            if (GeometryHelpers.LineSegmentIntersect(A, C,
                    path[i - 1], path[i], precision, out isec))
                return true;
        }
        isec = default;
        return false;
    }

    #region Length and area
    public static double ComputeLength(DPath path, DVector3 scale)
    {
        // Materializes the path's 3D points and passes them, with the per-axis scale, to the
        // overload that takes a point array.
        return ComputeLength(path.AllPoints3D.ToArray(), scale);
    }

    public static double ComputeLength(DPolyline lines, DVector3 scale)
    {
        // Sums the lengths of all component lines; a polyline with no lines gives 0.
        double length = 0;
        foreach(var line in lines.Lines)
        {
            length += ComputeLength(line, scale);
        }
        return length;
    }

    public static double ComputeLength(DSinglePolygon poly, DVector3 scale)
    {
        // Total boundary length: the outer ring plus every inner ring, so holes add to the
        // perimeter.
        double length = ComputeLength(poly.ExRing, scale);
        foreach (DRing ring in poly.InRings)
        {
            length += GeometryHelpers.ComputeLength(ring, scale);
        }
        return length;
    }

    public static double ComputeLength(DMultiPolygon poly, DVector3 scale)
    {
        // Sums over all member polygons, each counting its rings as above.
        double length = 0;
        foreach (var polygon in poly.Polygons)
        {
            length += ComputeLength(polygon, scale);
        }
        return length;
    }
    #endregion

    #region Area

    /// <summary>Calculates the area enclosed by the given path.
    /// The area calculated using the shoelace formula if the path is intersecting the area is positive, if it is clockwise it is negative</summary>
    /// <param name="vecs">A list of points that form a closed form. The last element is regarded to be connected to the first element.</param>
    public static double ComputeArea(ImmutableArray<DVector2> vecs)
    {
        // A default array, or one with fewer than four vertices, returns 0. The loop adds the
        // trapezoid term (x2 − x1)(y2 + y1) for consecutive pairs only, so the stretch from last
        // back to first counts only if the array repeats its first point at the end. E.g.
        // (0,0),(0,1),(1,1),(1,0),(0,0) gives terms 0, 2, 0, 0, so the area is +1.
        if (vecs.IsNotDefault() && vecs.Length > 3)
        {
            double area = 0;
            DVector2 lastVec = vecs[0];
            DVector2 currentVert;
            for (int p = 1; p < vecs.Length; p++)
            {
                currentVert = vecs[p];
                area += (currentVert.X - lastVec.X) * (currentVert.Y + lastVec.Y);
                lastVec = currentVert;
            }
            return area / 2;
        }
        return 0;
    }

    #endregion

    #region GeographicCoordinates
    public static void CheckGeographicX(ref this double x, double refX)
    {
        // Moves x by one full turn toward refX when the two are more than 180 apart: refX 170 and
        // x -175 give 185, and refX -170 and x 175 give -185. Only one shift is made per call.
        if (x - refX < -180) x += 360;
        else if (x - refX > 180) x -= 360;
    }
    /// <summary>
    /// Adjusts the x-Coordinates of the specified points so they do not leave the range -180...180, 
    /// which they would when the points cross the geographic coordinate border.
    /// The input will be changed and must be a mutable array.
    /// </summary>
    /// <param name="points">The points.</param>
    public static bool CheckGeographicX(DVector2[] points, out double xMin, out double xMax)
    {
        // Null or empty input returns false and leaves an inverted range, with xMin at MaxValue
        // and xMax at MinValue.
        if (points == null || points.Length == 0)
        {
            xMin = double.MaxValue;
            xMax = double.MinValue;
            return false;
        }
        // First wraps every x into [-180, 180] in place and keeps a copy for sorting.
        var xValues = new double[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            double x = points[i].X;
            while (x > 180) x -= 360;
            while (x < -180) x += 360;
            points[i].X = x;
            xValues[i] = x;
        }
        //a Path or Ring can only be 360° if it has more than one point
        if (points.Length > 1)
        {
            // After sorting, the largest gap between neighboring x values marks where the points
            // are sparsest. A gap over 180 means the shorter way around crosses the ±180 line, so
            // points on one side of the gap's middle are moved by 360 to make them contiguous.
            // E.g. -175, 170 and 178 have gaps 345 and 8, so the split lies at 170 − 172.5 = -2.5.
            Array.Sort(xValues);
            var maxDist = -1.0;
            var maxIdx = -1;
            for (int i = 1; i < xValues.Length; i++)
            {
                var dist = xValues[i] - xValues[i-1];
                if (dist > maxDist)
                {
                    maxDist = dist;
                    maxIdx = i;
                }
            }
            if (maxDist > 180)
            {
                var splitLineIdx = xValues[maxIdx] - 0.5 * maxDist;
                // A split right of 0 moves the points above it down by 360; otherwise the points
                // below it move up by 360. For -175, 170 and 178 the split -2.5 is negative, so
                // -175 becomes 185, with xMin 170 and xMax 185, and the method returns true.
                if (splitLineIdx > 0)
                {
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (points[i].X > splitLineIdx) points[i].X -= 360;
                    }
                    xMin = xValues[maxIdx] - 360;
                    xMax = xValues[maxIdx - 1];
                }
                else
                {
                    for (int i = 0; i < points.Length; i++)
                    {
                        if (points[i].X < splitLineIdx) points[i].X += 360;
                    }
                    xMin = xValues[maxIdx];
                    xMax = xValues[maxIdx - 1] + 360;
                }
                return true;
            }
            else
            {
                // With no gap above 180, the sorted extremes give the range and the points stay
                // where the first wrap put them; false means no seam adjustment was made.
                xMin = xValues[0];
                xMax = xValues[xValues.Length - 1];
            }
        }
        else    // only one point
        {
            // A single point cannot span the seam, so its wrapped x is both bounds.
            xMin = xMax = xValues[0];
        }
        return false;
    }

    public static DGeometry? ClipGeometryToGeographicRange(DGeometry? geometry)
    {
        if (geometry == null) return null;
        var extent = geometry.Extent;
        // Clips using the geometry's own x range from its extent.
        return ClipGeometryToGeographicRange(geometry, extent.Min.X, extent.Max.X);
    }

    public static DGeometry? ClipGeometryToGeographicRange(DGeometry? geometry, double xMin, double xMax)
    {
        // A geometry already inside [-180, 180] is returned as is. Otherwise it is intersected
        // with three strips bounded to latitude -90..90: the main one and the ones a full turn to
        // its left and right. The outer pieces are moved by ±360 into the main range. E.g. a line
        // from 170 to 190 yields 170..180 plus 180..190 moved to -180..-170.
        if (geometry == null || (xMin >= -180 && xMax <= 180)) return geometry;
        //the geometry is in the main geographic range or partly
        var components = new IntelligentArrayList<DGeometry>(2);
        //clip to main geographic range, there could be parts !
        var clipGeomComponent = GeometryOperator.ComputeIntersection(geometry, new DMultiPolygon(new Extent(-180, -90, 180, 90), geometry.SpatRef));
        if (clipGeomComponent != null)
            components.Add(clipGeomComponent);

        //clip to left of main geographic range, there could be parts !
        if (xMin < -180)
        {
            clipGeomComponent = GeometryOperator.ComputeIntersection(geometry, new DMultiPolygon(new Extent(-540, -90, -180, 90), geometry.SpatRef));
            if (clipGeomComponent != null)
            {
                //transform to range
                clipGeomComponent = clipGeomComponent.CreateTransformed(new OffsetTransform(360, 0));

                components.Add(clipGeomComponent);
            }
        }
        //clip to right of main geographic range, there could be parts !
        if (xMax > 180)
        {
            clipGeomComponent = GeometryOperator.ComputeIntersection(geometry, new DMultiPolygon(new Extent(180, -90, 540, 90), geometry.SpatRef));
            if (clipGeomComponent != null)
            {
                //transform to range
                clipGeomComponent = clipGeomComponent.CreateTransformed(new OffsetTransform(-360, 0));
                components.Add(clipGeomComponent);
            }
        }
        // The pieces from whichever strips produced them are combined by
        // DGeometryCollection.Create.
        return DGeometryCollection.Create(components.MoveOrCopyToImmutable());
    }
    #endregion

    public static void AddPointToPath(ImmutableArray<DVector2> Points, ImmutableArray<double> PointHeights,
        DVector3 point, int index,
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        // Builds new arrays one entry longer: entries before index are copied, the new point goes
        // at index, and the rest shift right by one. index may range from 0 to Points.Length; e.g.
        // inserting at 1 into [a,b,c] gives [a,p,b,c]. Heights follow the same layout with
        // point.Z, and a default heights array stays default.
        var pointCount = Points.Length;
        var pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount + 1);
        int i;
        for (i = 0; i < index; i++)
            pointsBuilder[i] = Points[i];
        pointsBuilder[index] = point.getVec2();
        for (i = index + 1; i < pointCount + 1; i++)
            pointsBuilder[i] = Points[i - 1];
        newPoints = pointsBuilder.MoveToImmutable();
        if (PointHeights.IsDefault)
        {
            newHeights = default;
        }
        else
        {
            var heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(pointCount + 1);
            for (i = 0; i < index; i++)
                heightsBuilder[i] = PointHeights[i];
            heightsBuilder[index] = point.Z;
            for (i = index + 1; i < pointCount + 1; i++)
                heightsBuilder[i] = PointHeights[i - 1];
            newHeights = heightsBuilder.MoveToImmutable();
        }
    }

    public static void RemovePointFromPath(ImmutableArray<DVector2> Points, ImmutableArray<double> PointHeights, int index,
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        // Inverse of AddPointToPath: every point except the one at index is copied into arrays one
        // entry shorter; e.g. [a,b,c] with index 1 gives [a,c].
        var pointCount = Points.Length;
        var pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount - 1);
        int i;
        for (i = 0; i < index; i++)
            pointsBuilder[i] = Points[i];
        for (i = index; i < pointCount - 1; i++)
            pointsBuilder[i] = Points[i + 1];
        newPoints = pointsBuilder.MoveToImmutable();
        if (PointHeights.IsDefault)
        {
            newHeights = default;
            return;
        }

        var heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(pointCount - 1);
        for (i = 0; i < index; i++)
            heightsBuilder[i] = PointHeights[i];
        for (i = index; i < pointCount - 1; i++)
            heightsBuilder[i] = PointHeights[i + 1];
        newHeights = heightsBuilder.MoveToImmutable();
    }

    public static void AddPointToRing(ImmutableArray<DVector2> Points, ImmutableArray<double> PointHeights,
        DVector3 point, int index,
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        // Ring variant of insertion: after inserting, the two ends are made equal again. Inserting
        // at 0 into [a,b,c,a] gives [p,a,b,c,a], and the last slot is then set to p, giving
        // [p,a,b,c,p]. Inserting at index 4 gives [a,b,c,a,p], and slot 0 is then set to p, giving
        // [p,b,c,a,p].
        var pointCount = Points.Length;
        var pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount + 1);
        int i;
        for (i = 0; i < index; i++)
            pointsBuilder[i] = Points[i];
        pointsBuilder[index] = point.getVec2();
        for (i = index + 1; i < pointCount + 1; i++)
            pointsBuilder[i] = Points[i - 1];
        if (index == 0)
            pointsBuilder[pointCount] = point.getVec2();
        if (index == pointCount)
            pointsBuilder[0] = point.getVec2();
        newPoints = pointsBuilder.MoveToImmutable();
        if (PointHeights.IsDefault)
        {
            newHeights = default;
        }
        else
        {
            var heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(pointCount + 1);

            for (i = 0; i < index; i++)
                heightsBuilder[i] = PointHeights[i];
            // Heights repeat the same insertion and end fixing with point.Z, so they stay aligned
            // with the points.
            heightsBuilder[index] = point.Z;
            for (i = index + 1; i < pointCount + 1; i++)
                heightsBuilder[i] = PointHeights[i - 1];
            if (index == 0)
                heightsBuilder[pointCount] = point.Z;
            if (index == pointCount)
                heightsBuilder[0] = point.Z;
            newHeights = heightsBuilder.MoveToImmutable();
        }
    }

    public static void MakeFirstVertexInRing(ImmutableArray<DVector2> points, ImmutableArray<double> pointHeights, int idx, 
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        // Rotates a closed ring so the vertex at idx comes first; idx 0 returns the inputs
        // unchanged.
        if (idx == 0)
        {
            newPoints = points;
            newHeights = pointHeights;
            return;
        }
        // Two range copies fill a builder of the ring's length; their counts, Length − idx − 1 and
        // idx + 1, add up to that length, and the heights are rearranged the same way.
        var bldr = new ImmutableArrayFixedSizeBuilder<DVector2>(points.Length);
        //special case ring
        bldr.SetRange(points, idx, 0, points.Length - idx - 1);
        bldr.SetRange(points, 0, points.Length - idx - 1, idx + 1);
        if (!pointHeights.IsDefault)
        {
            var bldrH = new ImmutableArrayFixedSizeBuilder<double>(points.Length);
            bldrH.SetRange(pointHeights, idx, 0, points.Length - idx - 1);
            bldrH.SetRange(pointHeights, 0, points.Length - idx - 1, idx + 1);
            newHeights = bldrH.MoveToImmutable();
        } else newHeights = default;
        newPoints = bldr.MoveToImmutable();
    }

    public static void RemovePointFromRing(ImmutableArray<DVector2> Points, ImmutableArray<double> PointHeights, int index,
        out ImmutableArray<DVector2> newPoints, out ImmutableArray<double> newHeights)
    {
        // Ring variant of removal: after the point is dropped, the two ends are made equal again.
        // Removing index 0 from [a,b,c,a] gives [b,c,a], and the last slot then takes the new
        // first point, giving [b,c,b]. Removing index 3 gives [a,b,c], and slot 0 takes the new
        // last point, giving [c,b,c].
        var pointCount = Points.Length;
        var pointsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(pointCount - 1);
        int i;
        for (i = 0; i < index; i++)
            pointsBuilder[i] = Points[i];
        for (i = index; i < pointCount - 1; i++)
            pointsBuilder[i] = Points[i + 1];
        if (index == 0)
            pointsBuilder[pointCount - 2] = pointsBuilder[0];
        if (index == (pointCount - 1))
            pointsBuilder[0] = pointsBuilder[pointCount - 2];
        newPoints = pointsBuilder.MoveToImmutable();
        if (PointHeights.IsDefault)
        {
            newHeights = default;
            return;
        }

        // Heights repeat the same removal and end fixing, so they stay aligned with the points.
        var heightsBuilder = new ImmutableArrayFixedSizeBuilder<double>(pointCount - 1);
        for (i = 0; i < index; i++)
            heightsBuilder[i] = PointHeights[i];
        for (i = index; i < pointCount - 1; i++)
            heightsBuilder[i] = PointHeights[i + 1];
        if (index == 0)
            heightsBuilder[pointCount - 2] = heightsBuilder[0];
        if (index == (pointCount - 1))
            heightsBuilder[0] = heightsBuilder[pointCount - 2];
        newHeights = heightsBuilder.MoveToImmutable();
    }

    #region path explosion

    /// <summary>Checks if the GeoKernelGeometrie.IMultiPart is true and the path count is greater then 1. Returns false if it's a single path and no MultiPath.</summary>
    /// <returns>true if it's a MultiPath, otherwise false</returns>
    public static bool IsMultiPart(DGeometry geometry)
    {
        // Only these three collection types count, and only with more than one member; any other
        // type, or a collection with a single member, returns false.
        if (geometry == null) return false;
        if (geometry is DMultiPolygon poly) return poly.Polygons.Length > 1;
        if (geometry is DPolyline lines) return lines.Lines.Length > 1;
        if (geometry is DMultiPoint points) return points.Points.Length > 1;
        return false;
    }
    /// <summary>
    /// Explodes a MultiPart geometry to single paths.
    /// </summary>
    /// <param name="geometry"></param>
    /// <returns>a list of geometries. if this geometry is not multipart, the result contains the single input polygon or polyline.
    /// if it is multipart, the result contains each polygon or polyline</returns>
    public static List<DGeometry> ExplodeMultiPart(this DGeometry geometry)
    {
        // Each polygon and each line is wrapped in its own collection geometry, and each
        // enumerated point of a multipoint becomes a geometry through GetPointComponents. Null
        // input, or any other geometry type, gives an empty list.
        var result = new List<DGeometry>();
        if (geometry == null) return result;
        if (geometry is DMultiPolygon poly)
        {
            foreach (var p in poly.Polygons)
                result.Add(new DMultiPolygon(p));
        }
        if (geometry is DPolyline lines)
        {
            foreach (var line in lines.Lines)
                result.Add(new DPolyline(line));
        }
        if (geometry is DMultiPoint points)
        {
            result.AddRange(points.EnumeratePoints().Select(p => p.GetPointComponents()));
        }
        return result;
    }

    #endregion

    #region Connect / split lines
    public static DLine? ConnectIfPossible(DLine line1, DLine line2, bool allowReversion = true)
    {
        // The tolerance comes from line1 only. The first match wins, in this order: end1 = start2,
        // then start1 = end2, and, if reversal is allowed, start1 = start2 and then end1 = end2.
        // The shared point is kept once, since the first line's last point is removed before the
        // second is appended; that is why the capacity is the point sum minus 1. E.g. [a,b] and
        // [b,c] give [a,b,c].
        CoordinatePrecision precision = line1.Precision;
        if (precision.PointsIdentical(line1.EndPoint, line2.StartPoint))
        {
            var bld = new DLineBuilder(line1.SpatRef, line1.IsZAware, line1.PointCount + line2.PointCount - 1);
            bld.AddRange(line1.Points, line1.PointHeights);
            bld.RemoveAt(bld.PointCount - 1);
            bld.AddRange(line2.Points, line2.PointHeights);
            return bld.BuildLine();
        }
        if (precision.PointsIdentical(line1.StartPoint, line2.EndPoint))
        {
            var bld = new DLineBuilder(line1.SpatRef, line1.IsZAware, line1.PointCount + line2.PointCount - 1);
            bld.AddRange(line2.Points, line2.PointHeights);
            bld.RemoveAt(bld.PointCount - 1);
            bld.AddRange(line1.Points, line1.PointHeights);
            return bld.BuildLine();
        }
        if (allowReversion)
        {
            if (precision.PointsIdentical(line1.StartPoint, line2.StartPoint))
            {
                // line1 is added backwards, so its start ends up last and is dropped before line2
                // begins at that same point; e.g. [b,a] and [b,c] give [a,b,c].
                var bld = new DLineBuilder(line1.SpatRef, line1.IsZAware, line1.PointCount + line2.PointCount - 1);
                bld.AddRangeReversed(line1.Points, line1.PointHeights);
                bld.RemoveAt(bld.PointCount - 1);
                bld.AddRange(line2.Points, line2.PointHeights);
                return bld.BuildLine();
            }
            if (precision.PointsIdentical(line1.EndPoint, line2.EndPoint))
            {
                // line1 without its end, then line2 backwards from that shared end; e.g. [a,b] and
                // [c,b] give [a] followed by [b,c], which is [a,b,c].
                var bld = new DLineBuilder(line1.SpatRef, line1.IsZAware, line1.PointCount + line2.PointCount - 1);
                bld.AddRange(line1.Points, line1.PointHeights);
                bld.RemoveAt(bld.PointCount - 1);
                bld.AddRangeReversed(line2.Points, line2.PointHeights);
                return bld.BuildLine();
            }
        }
        return null;
    }

    public static DVector2? IsConnectionPossible(DLine line1, DLine line2, bool allowReversion = true)
    {
        // Uses the same tests, in the same order, as ConnectIfPossible, but returns only the
        // shared endpoint taken from line1, or null, without building a line.
        CoordinatePrecision precision = line1.Precision;
        if (precision.PointsIdentical(line1.EndPoint, line2.StartPoint))
            return line1.EndPoint;
        if (precision.PointsIdentical(line1.StartPoint, line2.EndPoint))
            return line1.StartPoint;
        if (allowReversion)
        {
            if (precision.PointsIdentical(line1.StartPoint, line2.StartPoint))
                return line1.StartPoint;
            if (precision.PointsIdentical(line1.EndPoint, line2.EndPoint))
                return line1.EndPoint;
        }
        return null;
    }

    /// <summary>
    /// Connects the two polylines at the points exactly given by the accuracy of the winding. If no connection is possible
    /// the method returns null.
    /// The line segments are connected in the order given.
    /// </summary>
    /// <param name="line1">line 1</param>
    /// <param name="line2">line 2</param>
    /// <param name="allowReversion">if true, each line can be reversed to fit the others</param>
    /// <returns></returns>
    public static DLine? ConnectIfPossibleEx(DLine line1, DLine line2, bool allowReversion = true)
    {
        // Splits both lines at their mutual intersections. If line1 has any split point, the
        // longer line is made line1, its right part is taken, and the other line's left part is
        // taken. ConnectLines is applied to each part, and ConnectIfPossible is tried only when
        // both come out as exactly one line; otherwise the result is null.
        var split1 = new SplitInfo(line1);
        var split2 = new SplitInfo(line2);
        SplitInfo.ComputeIntersections(split1, split2, false);
        if (split1.SplitCount > 0)
        {
            if (line1.Length < line2.Length)
            {
                // Lines and split infos are swapped together so that each SplitInfo stays paired
                // with its own line.
                MiscHelpers.Swap(ref split1, ref split2);
                MiscHelpers.Swap(ref line1, ref line2);
            }
            var line1RightPart = split1.SplitPath(true);
            //at least one line has one split point in which they intersect, so we can connect the left part of line 2 to the right part of line 1
            // the shorter path is the left one of line 2
            var line2LeftPart = split2.SplitPath(false);
            // A null left part returns the longer line unchanged.
            if (line2LeftPart == null)
                return line1;    //lines are equal
            line1RightPart = line1RightPart.ConnectLines(allowReversion);
            line2LeftPart = line2LeftPart.ConnectLines(allowReversion);
            if (line1RightPart.Lines.Length == 1 && line2LeftPart.Lines.Length == 1)
            {
                return ConnectIfPossible(line1RightPart.Lines[0], line2LeftPart.Lines[0], allowReversion);
            }
        }
        return null;
    }
    #endregion

    public static ImmutableArray<DVector2> CreateEllipseVertices(DVector2 center, double rX, double rY, int steps)
    {
        // Builds steps vertices in which the last repeats the first, so the ring has steps − 1
        // distinct points. Angles run down from 2π to 0 in steps of 2π/(steps − 1), which gives
        // clockwise order with Y up. E.g. steps 5 gives angles 2π, 1.5π, π, 0.5π and 0: right,
        // bottom, left, top, right.
        var vecsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(steps);
        double stepAngle = Math.PI * 2 / (steps - 1);
        //the polygon does not close by itself, so we need to count back
        for (int i = 0; i < vecsBuilder.Length; i++)
        {
            double x = stepAngle * (vecsBuilder.Length - 1 - i);
            vecsBuilder[i] = new DVector2(center.X + rX * Math.Cos(x), center.Y + rY * Math.Sin(x));
        }
        // The last vertex is overwritten with the first, so the ring closes exactly despite
        // rounding of cos and sin at 2π.
        vecsBuilder[vecsBuilder.Length - 1] = vecsBuilder[0];
        return vecsBuilder.MoveToImmutable();
    }

    public static DMultiPolygon CreateEllipse(DEnvelope envelope, int steps)
    {
        // Fits the ellipse into the envelope, with semi-axes of half its width and half its height
        // around its center.
        return new DMultiPolygon(new DSinglePolygon(
            CreateEllipseVertices(envelope.Extent.Center, envelope.Width / 2, envelope.Height / 2, steps),
            envelope.SpatRef));
    }
    public static DMultiPolygon CreateEllipse(double a,
        double b, double rotation, DPoint center, int segCount)
    {
        var vecsBuilder = new ImmutableArrayFixedSizeBuilder<DVector2>(segCount);
        double stepAngle = Math.PI * 2 / (segCount - 1);
        //the polygon does not close by itself, so we need to count back
        var rot = -rotation * Math.PI / 180;
        var cos = Math.Cos(rot);
        var sin = Math.Sin(rot);
        DVector2 cPos = center.Vec2;
        for (int i = 0; i < vecsBuilder.Length; i++)
        {
            var angle = stepAngle * (vecsBuilder.Length - 1 - i);
            var xp = a * Math.Cos(angle);
            var yp = b * Math.Sin(angle);
            vecsBuilder[i] = new DVector2(cPos.X + xp * cos - yp * sin, cPos.Y + xp * sin + yp * cos);
        }
        vecsBuilder[vecsBuilder.Length - 1] = vecsBuilder[0];
        return new DMultiPolygon(new DSinglePolygon(vecsBuilder.MoveToImmutable(), center.SpatRef));
    }

    #region Geometric calculations on curved spaces
    public static DVector3 GetOrthogonalToNormalizedVector(in DVector3 vector)
    {
        // Crosses the vector with UnitX when |X| < |Y| and with UnitY otherwise, so the chosen
        // axis is never parallel to a nonzero input and the cross product is nonzero. E.g. (0,0,1)
        // picks UnitY, and (0,0,1)×(0,1,0) = (-1,0,0).
        var axis = Math.Abs(vector.X) < Math.Abs(vector.Y) ? DVector3.UnitX : DVector3.UnitY;
        DVector3 cross = DVector3.Cross(vector, axis);
        return cross.Normalized();
    }

    #endregion

    #region DE-9IM
    public static bool IsValidDe9ImPattern(string pattern, out string errorMsg)
    {
        // Checks for null or empty, then for exactly nine characters, then each character against
        // T, F, *, 0, 1 and 2; the first failure sets a localized message and returns false. The
        // character test is case-sensitive, so lower-case letters are rejected.
        if (string.IsNullOrEmpty(pattern))
        {
            errorMsg = ResLibGoStrings.DE9IM_Empty;
            return false;
        }

        if (pattern.Length != 9)
        {
            errorMsg = string.Format(ResLibGoStrings.DE9IM_Invalid_Length, pattern.Length);
            return false;
        }
        var validChars = "TF*012";
        foreach (char c in pattern)
        {
            if (!validChars.Contains(c))
            {
                errorMsg = string.Format(ResLibGoStrings.DE9IM_Invalid_Characters, c, validChars);
                return false;
            }
        }
        errorMsg = null;
        return true;
    }
    public static bool MustIntersect(string de9ImPattern)
    {
        // Unlike IsValidDe9ImPattern, this throws on a bad length and does not check the
        // characters.
        if (string.IsNullOrEmpty(de9ImPattern) || de9ImPattern.Length != 9)
            throw new ArgumentException("DE-9IM pattern must be a 9-character string.", nameof(de9ImPattern));

        // Indices for A and B in the DE-9IM matrix
        char aInterior = de9ImPattern[0];    // A Interior vs B (Interior, Boundary, Exterior)
        char aBoundary = de9ImPattern[1];    // A Boundary vs B (Interior, Boundary, Exterior)
        char bInterior = de9ImPattern[3];    // B Interior vs A (Interior, Boundary, Exterior)
        char bBoundary = de9ImPattern[4];    // B Boundary vs A (Interior, Boundary, Exterior)

        // Check if any part of A or B intersects the other
        // (Interior-Interior, Interior-Boundary, Boundary-Interior, Boundary-Boundary)
        bool aIntersectsB = aInterior == 'T' || aInterior == '0' || aInterior == '1' || aInterior == '2' ||
                            aBoundary == 'T' || aBoundary == '0' || aBoundary == '1' || aBoundary == '2';

        bool bIntersectsA = bInterior == 'T' || bInterior == '0' || bInterior == '1' || bInterior == '2' ||
                            bBoundary == 'T' || bBoundary == '0' || bBoundary == '1' || bBoundary == '2';

        // True if any of the four interior/boundary cells, at indices 0, 1, 3 and 4, demands a
        // non-empty intersection; F or * there never does. E.g. "T********" gives true and
        // "FF*FF****" gives false. Only upper-case T counts, which is why GetGeometryRelationFunc
        // upper-cases the pattern first.
        return aIntersectsB || bIntersectsA;
    }
    #endregion

    public static Func<DGeometry, DGeometry, bool>? GetGeometryRelationFunc(GeometryRelation relation,
        GeometryType sourceGeometryType, GeometryType locationGeometryType, string? de9imRelatePattern)
    {
        // Convenience overload: no prepared geometries, and the extra outputs are discarded.
        return GetGeometryRelationFunc(relation, sourceGeometryType, locationGeometryType, de9imRelatePattern,
            false,
            out _, out _, out _);
    }

    public static Func<DGeometry, DGeometry, bool>? GetGeometryRelationFunc(GeometryRelation relation,
        GeometryType sourceGeometryType, GeometryType locationGeometryType, string? de9imRelatePattern,
        bool usePrepare,
        out GeoOpCheckMode prepareGeomsCheckMode, out bool canFilterIntersecting,
        out Func<IPreparedGeometry, IPreparedGeometry, bool>? preparedGeometryFunc)
    {
        // canFilterIntersecting starts true and changes only for RelateDE9IM. preparedGeometryFunc
        // is set only for relations that support preparation, and only when usePrepare is true.
        preparedGeometryFunc = null; canFilterIntersecting = true;
        GeoOpCheckMode geoCheckMode;
        // The first five relations ignore usePrepare: each returns a delegate with its own fixed
        // check mode and reports Nothing for preparation.
        if (relation == GeometryRelation.Intersects)
        {
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
            return (g1, g2) => GeometryOperator.Intersects(g1, g2, GeoOpCheckMode.DefaultValidateOnly);
        }
        if (relation == GeometryRelation.Overlaps)
        {
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
            // A null return means the relation cannot hold between the given types; here both
            // dimensions are fixed and differ, e.g. a polygon type against a line type.
            if (sourceGeometryType.HasFixDimension() && locationGeometryType.HasFixDimension() &&
                locationGeometryType.ToDimension() != sourceGeometryType.ToDimension())
                return null;

            return (g1, g2) => GeometryOperator.Overlaps(g1, g2, GeoOpCheckMode.DefaultValidateOnly);
        }
        if (relation == GeometryRelation.Identical)
        {
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
            // Identity needs the same geometry type whenever both types are fixed.
            if (sourceGeometryType.HasFixDimension() && locationGeometryType.HasFixDimension() &&
                locationGeometryType != sourceGeometryType)
                return null;

            return DGeometry.AreSame;
        }
        if (relation == GeometryRelation.ShareLineSegment)
        {
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
            // A type of dimension below 1 on either side, i.e. points, cannot share a line
            // segment.
            if ((sourceGeometryType.HasFixDimension() &&
                            sourceGeometryType.ToDimension() < 1) ||
                        (locationGeometryType.HasFixDimension() &&
                            locationGeometryType.ToDimension() < 1))
                return null;

            return GeometryHelpers.ShareLineSegment;
        }

        if (relation == GeometryRelation.CentroidIntersects)
        {
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
            // Tests whether g1's centroid intersects g2; a null centroid counts as no
            // intersection.
            return (g1, g2) =>
            {
                var c = GeometryOperator.ComputeCentroid(g1, GeoOpCheckMode.DefaultValidateOnly);
                if (c == null) return false;
                return GeometryOperator.Intersects(c, g2, GeoOpCheckMode.DefaultValidateOnly);
            };
        }

        // For the remaining relations the check mode shifts. With preparation, the prepare step
        // gets Default and the delegate gets Nothing; without it, the delegate validates with
        // Default. The lambdas capture geoCheckMode, which is not reassigned afterward.
        if (usePrepare)
        {
            geoCheckMode = GeoOpCheckMode.Nothing;
            prepareGeomsCheckMode = GeoOpCheckMode.Default;
        }
        else
        {
            geoCheckMode = GeoOpCheckMode.Default;
            prepareGeomsCheckMode = GeoOpCheckMode.Nothing;
        }

        if (relation == GeometryRelation.CompletelyWithin)
        {
            // Within cannot hold when the location has a lower dimension than the source, e.g. a
            // polygon within a line.
            if (sourceGeometryType.HasFixDimension() && locationGeometryType.HasFixDimension() &&
                locationGeometryType.ToDimension() < sourceGeometryType.ToDimension())
                return null;
            if (usePrepare) preparedGeometryFunc = (g1, g2) => g1.Within(g2);
            return (g1, g2) => GeometryOperator.Within(g1, g2, geoCheckMode);
        }
        if (relation == GeometryRelation.Contains)
        {
            // The mirror rule: a source cannot contain a location of higher dimension.
            if (sourceGeometryType.HasFixDimension() && locationGeometryType.HasFixDimension() &&
                locationGeometryType.ToDimension() > sourceGeometryType.ToDimension())
                return null;

            if (usePrepare) preparedGeometryFunc = (g1, g2) => g1.Contains(g2);
            return (g1, g2) => GeometryOperator.Contains(g1, g2, geoCheckMode);
        }
        if (relation == GeometryRelation.EqualsTopologically)
        {
            if (sourceGeometryType.HasFixDimension() && locationGeometryType.HasFixDimension() &&
                locationGeometryType.ToDimension() != sourceGeometryType.ToDimension())
                return null;

            if (usePrepare) preparedGeometryFunc = (g1, g2) => g1.EqualsTopologically(g2);
            return (g1, g2) => GeometryOperator.EqualsTopologically(g1, g2, geoCheckMode);
        }
        if (relation == GeometryRelation.RelateDE9IM)
        {
            // A blank pattern gives null. The pattern is upper-cased before it is tested and
            // captured, so a lower-case 't' behaves like 'T'. canFilterIntersecting becomes false
            // when the pattern can match disjoint geometries, so in that case candidates must not
            // be prefiltered to intersecting ones.
            if (string.IsNullOrWhiteSpace(de9imRelatePattern)) return null;
            de9imRelatePattern = de9imRelatePattern.ToUpper();
            canFilterIntersecting = GeometryHelpers.MustIntersect(de9imRelatePattern);
            if (usePrepare)
                preparedGeometryFunc = (g1, g2) => g1.RelatePattern(g2, de9imRelatePattern);
            return (g1, g2) => GeometryOperator.RelatePattern(g1, g2, de9imRelatePattern, geoCheckMode);
        }
        if (relation == GeometryRelation.PartsInsideAndOutside)
        {
            // Needs a source of dimension at least 1 and a location of dimension exactly 2
            // whenever those dimensions are fixed; otherwise the result is null.
            if (((sourceGeometryType.HasFixDimension() &&
                  sourceGeometryType.ToDimension() < 1) ||
                 (locationGeometryType.HasFixDimension() &&
                  locationGeometryType.ToDimension() != 2)))
                return null;

            return (g1, g2) => GeometryHelpers.InsideAndOutside(g1, g2, geoCheckMode);
        }

        return null;

    }

    public static bool InsideAndOutside(DGeometry geometry1, DGeometry geometry2, 
        GeoOpCheckMode geoOpCheckMode = GeoOpCheckMode.Default)
    {
        // The location must have polygon components, otherwise the result is false; the line test
        // comes before the polygon test.
        if ((geometry2?.GetPolygonComponents()) == null) return false;
        if ((geometry1?.GetLineComponents()) != null)
        {
            GeometryOperator.ValidateInput(ref geometry1, ref geometry2, geoOpCheckMode);
            var opCheckMode = GeometryOperator.GetOutputGeoCheckMode(geoOpCheckMode);
            //check inside part is not empty (there is at least one point in the line within)
            //and that there is additionally something not in the polygon (difference with polyline representation of polygon (without closing line))
            //and that if we cut the difference from the line, there is not nothing left (original line = or in poly)
            //if all this is true, line is partly in, partly not
            var insPart = DGeometry.GetLineComponents(GeometryOperator.ComputeIntersection(geometry1, geometry2, opCheckMode));
            // E.g. a line from inside a square to outside it passes all three tests. A line lying
            // along the square's edge fails the boundary-difference test, and one wholly inside
            // fails the final difference.
            if (insPart == null) return false;
            if (DGeometry.GetLineComponents(GeometryOperator.ComputeDifference(insPart, 
                    geometry2.ToPolyline(false, false), opCheckMode)) == null)
                return false;
            if (DGeometry.GetLineComponents(GeometryOperator.ComputeDifference(geometry1, geometry2, opCheckMode)) == null) 
                return false;
            return true;
        }
        if ((geometry1?.GetPolygonComponents()) != null)
        {
            GeometryOperator.ValidateInput(ref geometry1, ref geometry2, geoOpCheckMode);
            var opCheckMode = GeometryOperator.GetOutputGeoCheckMode(geoOpCheckMode);
            //check inside part is not empty and outside part is not empty
            if (DGeometry.GetPolygonComponents(
                    GeometryOperator.ComputeIntersection(geometry1, geometry2, opCheckMode)) == null)
                return false;
            // Polygon case: both the overlap and the part outside the location must have polygon
            // components, so touching only along an edge gives false.
            if (DGeometry.GetPolygonComponents(GeometryOperator.ComputeDifference(geometry1, geometry2, opCheckMode)) == null)
                return false;
            return true;
        }
        return false;
    }

    public static bool ShareLineSegment(DGeometry polyline1, DGeometry polyline2)
    {
        var line1 = (polyline1)?.ToPolyline(false, false);
        var line2 = (polyline2)?.ToPolyline(false, false);
        // Both inputs are converted with ToPolyline(false, false), and null on either side gives
        // false. Every pair of component lines is split at their intersections with a fresh
        // SplitInfo; the first pair whose SplitPath yields a non-null rightSeg1 returns true.
        if (line1 == null || line2 == null) return false;
        //if we find a split point, both lines must have a common line segment there
        foreach (var path1 in line1.Lines)
        {
            foreach (var path2 in line2.Lines)
            {
                var split1 = new SplitInfo(path1);
                SplitInfo.ComputeIntersections(split1, new SplitInfo(path2), false);
                DPolyline? rightSeg1;
                split1.SplitPath(false, out rightSeg1);
                if (rightSeg1 != null)
                    return true;
            }
        }
        return false;
    }

    public static double GetTriangleLengthC(double a, double beta, double gamma)
    {
        // Law of sines with side a opposite alpha, where α = π − β − γ in radians: c = a·sin γ /
        // sin α. E.g. a 1 and β = γ = π/3 give α = π/3, so c = 1.
        var alpha = Math.PI - beta - gamma;
        return ((a * Math.Sin(gamma)) / Math.Sin(alpha));
    }

    public static (double? gamma1, double? gamma2) GetTriangleAngleGamma(double sideA, double sideB, double angleBeta)
    {
        // Law of sines for the angle γ opposite sideA: sin γ = sideA·sin β / sideB, and a value
        // outside [-1, 1] returns two nulls. The results are the remaining third angle for the
        // acute solution (π − γ − β) and for the obtuse one (γ − β), each kept only if positive.
        // E.g. sideA 1, sideB 1 and β π/6 give γ π/6 and the result (2π/3, null).
        var betweenVal = sideA * Math.Sin(angleBeta) / sideB;
        if (betweenVal < -1 || betweenVal > 1) return (null, null);
        var gamma = Math.Asin(betweenVal);
        var gamma1 = Math.PI - gamma;
        double? gamma2 = Math.PI - gamma - angleBeta;
        double? gamma3 = Math.PI - gamma1 - angleBeta;
        if (!(gamma2 > 0)) gamma2 = null;
        if (!(gamma3 > 0)) gamma3 = null;
        return (gamma2, gamma3);
    }

}
