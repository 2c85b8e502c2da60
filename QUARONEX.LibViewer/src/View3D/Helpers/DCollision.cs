/*
 * Double-precision ray and box tests that report whether a hit exists and, for rays, the hit
 * distance along the ray. Distances are in multiples of the ray direction's length. Every miss
 * sets distance to 0, so callers must check the returned flag rather than the distance.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers;

public static class DCollision
{
    public static bool RayIntersectsPlane(in DRay ray, in DPlane plane, out double distance)
    {
        // A near-zero dot product means the ray runs parallel to the plane and never crosses it,
        // so it is reported as a miss.
        var denominator = DVector3.Dot(in plane.Normal, in ray.Direction);
        if (IsZero(denominator))
        {
            distance = 0d;
            return false;
        }

        var scs = DVector3.Dot(in plane.Normal, in ray.Position);
        // Solves Normal·(Position + t·Direction) + D = 0 for t: for the plane z = 5 (normal
        // (0,0,1), D = -5) and a ray from the origin along +Z, t = (5 - 0) / 1 = 5.
        distance = (-plane.D - scs) / denominator;

        // A negative t means the plane lies behind the ray origin, which counts as a miss.
        if (distance >= 0d)
        {
            return true;
        }

        distance = 0d;
        return false;
    }

    public static bool RayIntersectsBox(in DRay ray, in DBoundingBox box, out double distance)
    {
        // Slab test: distance tracks the largest entry and tmax the smallest exit over the three
        // axes. Starting distance at 0 clips entries behind the origin, so a ray that starts
        // inside the box reports 0.
        distance = 0d;
        var tmax = double.MaxValue;

        if (IsZero(ray.Direction.X))
        {
            // A ray parallel to this axis can only hit if its origin already lies between the two
            // slab planes.
            if (ray.Position.X < box.Min.X || ray.Position.X > box.Max.X)
            {
                distance = 0d;
                return false;
            }
        }
        else
        {
            var inverse = 1d / ray.Direction.X;
            var t1 = (box.Min.X - ray.Position.X) * inverse;
            var t2 = (box.Max.X - ray.Position.X) * inverse;
            // A negative direction component makes the Max plane the entry, so the pair is
            // swapped: box x from 1 to 3, origin x 0 and direction x -1 give t1 -1 and t2 -3,
            // swapped to -3 and -1, which then misses because tmax falls below 0.
            if (t1 > t2)
            {
                (t2, t1) = (t1, t2);
            }

            distance = Math.Max(t1, distance);
            tmax = Math.Min(t2, tmax);

            // Once the latest entry passes the earliest exit, the slabs no longer overlap along
            // the ray, so the test stops early.
            if (distance > tmax)
            {
                distance = 0d;
                return false;
            }
        }

        if (IsZero(ray.Direction.Y))
        {
            if (ray.Position.Y < box.Min.Y || ray.Position.Y > box.Max.Y)
            {
                distance = 0d;
                return false;
            }
        }
        else
        {
            var inverse = 1d / ray.Direction.Y;
            var t1 = (box.Min.Y - ray.Position.Y) * inverse;
            var t2 = (box.Max.Y - ray.Position.Y) * inverse;

            if (t1 > t2)
            {
                (t2, t1) = (t1, t2);
            }

            distance = Math.Max(t1, distance);
            tmax = Math.Min(t2, tmax);

            if (distance > tmax)
            {
                distance = 0d;
                return false;
            }
        }

        if (IsZero(ray.Direction.Z))
        {
            if (ray.Position.Z < box.Min.Z || ray.Position.Z > box.Max.Z)
            {
                distance = 0d;
                return false;
            }
        }
        else
        {
            var inverse = 1d / ray.Direction.Z;
            var t1 = (box.Min.Z - ray.Position.Z) * inverse;
            var t2 = (box.Max.Z - ray.Position.Z) * inverse;

            if (t1 > t2)
            {
                (t2, t1) = (t1, t2);
            }

            distance = Math.Max(t1, distance);
            tmax = Math.Min(t2, tmax);

            if (distance > tmax)
            {
                distance = 0d;
                return false;
            }
        }

        return true;
    }

    private static bool IsZero(double a)
    {
        return Math.Abs(a) < 1e-14f;
    }

    /// <summary>
    /// Overlap test per axis. The comparisons are inclusive, so boxes that only touch on a face,
    /// edge or corner count as intersecting.
    /// </summary>
    public static bool BoxIntersectsBox(in DBoundingBox box1, in DBoundingBox box2)
    {
        if (box1.Min.X > box2.Max.X || box2.Min.X > box1.Max.X)
        {
            return false;
        }

        if (box1.Min.Y > box2.Max.Y || box2.Min.Y > box1.Max.Y)
        {
            return false;
        }

        return box1.Min.Z <= box2.Max.Z && box2.Min.Z <= box1.Max.Z;
    }
}
