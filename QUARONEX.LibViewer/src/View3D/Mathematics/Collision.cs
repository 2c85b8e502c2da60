using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Mathematics;

/// <summary>
/// Single-precision intersection tests of rays, boxes, spheres, triangles and view frustums.
/// Ray distances are in units of the ray's direction length (a segment from Position to
/// Position + Direction ends at distance 1); each returns false with distance 0 when there is no hit.
/// </summary>
public static class Collision
{
    private const float Epsilon = 1e-6f;

    public static ContainmentType BoxContainsPoint(in BoundingBox box, in Vector3 point)
    {
        if (point.X < box.Min.X || point.X > box.Max.X || point.Y < box.Min.Y || point.Y > box.Max.Y ||
            point.Z < box.Min.Z || point.Z > box.Max.Z)
        {
            return ContainmentType.Disjoint;
        }

        return ContainmentType.Contains;
    }

    public static ContainmentType FrustumContainsPoint(in BoundingFrustumEx frustum, in Vector3 point)
    {
        var result = ContainmentType.Contains;
        for (int i = 0; i < 6; i++)
        {
            var distance = Plane.DotCoordinate(frustum.GetPlane(i), point);
            if (distance < 0)
            {
                return ContainmentType.Disjoint;
            }

            if (distance == 0)
            {
                result = ContainmentType.Intersects;
            }
        }

        return result;
    }

    /// <summary>
    /// Per plane the box corner farthest along the normal decides whether the box lies wholly
    /// outside, the nearest whether it lies wholly inside.
    /// </summary>
    public static ContainmentType FrustumContainsBox(in BoundingFrustumEx frustum, in BoundingBox box)
    {
        var result = ContainmentType.Contains;
        for (int i = 0; i < 6; i++)
        {
            var plane = frustum.GetPlane(i);
            var n = plane.Normal;
            var farthest = new Vector3(n.X >= 0 ? box.Max.X : box.Min.X, n.Y >= 0 ? box.Max.Y : box.Min.Y, n.Z >= 0 ? box.Max.Z : box.Min.Z);
            if (Plane.DotCoordinate(plane, farthest) < 0)
            {
                return ContainmentType.Disjoint;
            }

            var nearest = new Vector3(n.X >= 0 ? box.Min.X : box.Max.X, n.Y >= 0 ? box.Min.Y : box.Max.Y, n.Z >= 0 ? box.Min.Z : box.Max.Z);
            if (Plane.DotCoordinate(plane, nearest) < 0)
            {
                result = ContainmentType.Intersects;
            }
        }

        return result;
    }

    public static bool FrustumIntersectsBox(in BoundingFrustumEx frustum, in BoundingBox box)
        => FrustumContainsBox(in frustum, in box) != ContainmentType.Disjoint;

    public static bool FrustumIntersectsSphere(in BoundingFrustumEx frustum, in BoundingSphere sphere)
    {
        for (int i = 0; i < 6; i++)
        {
            if (Plane.DotCoordinate(frustum.GetPlane(i), sphere.Center) < -sphere.Radius)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Clips the ray against the six planes; the distance is where it enters the frustum (0 when
    /// its origin lies inside).
    /// </summary>
    public static bool FrustumIntersectsRay(in BoundingFrustumEx frustum, in Ray ray, out float distance)
    {
        float tmin = 0;
        float tmax = float.MaxValue;
        for (int i = 0; i < 6; i++)
        {
            var plane = frustum.GetPlane(i);
            var start = Plane.DotCoordinate(plane, ray.Position);
            var rate = Vector3.Dot(plane.Normal, ray.Direction);
            if (MathF.Abs(rate) < Epsilon)
            {
                if (start < 0)
                {
                    distance = 0;
                    return false;
                }

                continue;
            }

            var t = -start / rate;
            if (rate > 0)
            {
                tmin = Math.Max(tmin, t);
            }
            else
            {
                tmax = Math.Min(tmax, t);
            }

            if (tmin > tmax)
            {
                distance = 0;
                return false;
            }
        }

        distance = tmin;
        return true;
    }

    /// <summary>
    /// A triangle meets the frustum when a corner lies inside, when one of its edges passes
    /// through, or, for a triangle larger than the view, when the frustum's centre ray hits it.
    /// </summary>
    public static bool FrustumIntersectsTriangle(in BoundingFrustumEx frustum, in Ray centerRay, in Vector3 a, in Vector3 b, in Vector3 c)
    {
        if (FrustumContainsPoint(in frustum, in a) != ContainmentType.Disjoint ||
            FrustumContainsPoint(in frustum, in b) != ContainmentType.Disjoint ||
            FrustumContainsPoint(in frustum, in c) != ContainmentType.Disjoint)
        {
            return true;
        }

        if (EdgeIntersects(in frustum, in a, in b) || EdgeIntersects(in frustum, in b, in c) || EdgeIntersects(in frustum, in c, in a))
        {
            return true;
        }

        return RayIntersectsTriangle(in centerRay, in a, in b, in c, out _);
    }

    private static bool EdgeIntersects(in BoundingFrustumEx frustum, in Vector3 from, in Vector3 to)
    {
        var edge = new Ray(from, to - from);
        return FrustumIntersectsRay(in frustum, in edge, out var distance) && distance <= 1;
    }

    /// <summary>
    /// Slab test: per axis the entry and exit distances narrow the range from 0 to tmax, and an
    /// empty range means a miss.
    /// </summary>
    public static bool RayIntersectsBox(in Ray ray, in BoundingBox box, out float distance)
    {
        float tmin = 0;
        float tmax = float.MaxValue;
        for (int axis = 0; axis < 3; axis++)
        {
            var position = ray.Position[axis];
            var direction = ray.Direction[axis];
            var min = box.Min[axis];
            var max = box.Max[axis];
            if (MathF.Abs(direction) < Epsilon)
            {
                // Parallel to this slab: only an origin between its bounds can hit.
                if (position < min || position > max)
                {
                    distance = 0;
                    return false;
                }

                continue;
            }

            var inverse = 1f / direction;
            var t1 = (min - position) * inverse;
            var t2 = (max - position) * inverse;
            if (t1 > t2)
            {
                (t1, t2) = (t2, t1);
            }

            tmin = Math.Max(tmin, t1);
            tmax = Math.Min(tmax, t2);
            if (tmin > tmax)
            {
                distance = 0;
                return false;
            }
        }

        distance = tmin;
        return true;
    }

    /// <summary>
    /// The distance is where the ray enters the sphere, or 0 when its origin lies inside.
    /// </summary>
    public static bool RayIntersectsSphere(in Ray ray, in BoundingSphere sphere, out float distance)
    {
        var m = ray.Position - sphere.Center;
        var a = Vector3.Dot(ray.Direction, ray.Direction);
        var b = Vector3.Dot(m, ray.Direction);
        var c = Vector3.Dot(m, m) - sphere.Radius * sphere.Radius;
        if (c <= 0)
        {
            distance = 0;
            return true;
        }

        if (b > 0 || a < Epsilon)
        {
            distance = 0;
            return false;
        }

        var discriminant = b * b - a * c;
        if (discriminant < 0)
        {
            distance = 0;
            return false;
        }

        distance = (-b - MathF.Sqrt(discriminant)) / a;
        return true;
    }

    public static bool RayIntersectsTriangle(in Ray ray, in Vector3 vertex1, in Vector3 vertex2, in Vector3 vertex3, out float distance)
        => RayIntersectsTriangle(in ray, in vertex1, in vertex2, in vertex3, out distance, out _, out _);

    /// <summary>
    /// Möller-Trumbore test, both faces; u and v are the barycentric weights of vertex2 and vertex3.
    /// </summary>
    public static bool RayIntersectsTriangle(in Ray ray, in Vector3 vertex1, in Vector3 vertex2, in Vector3 vertex3, out float distance, out float u, out float v)
    {
        distance = 0;
        u = 0;
        v = 0;
        var edge1 = vertex2 - vertex1;
        var edge2 = vertex3 - vertex1;
        var p = Vector3.Cross(ray.Direction, edge2);
        var determinant = Vector3.Dot(edge1, p);
        if (MathF.Abs(determinant) < Epsilon * Epsilon)
        {
            return false;
        }

        var inverse = 1f / determinant;
        var s = ray.Position - vertex1;
        var fu = Vector3.Dot(s, p) * inverse;
        if (fu < 0 || fu > 1)
        {
            return false;
        }

        var q = Vector3.Cross(s, edge1);
        var fv = Vector3.Dot(ray.Direction, q) * inverse;
        if (fv < 0 || fu + fv > 1)
        {
            return false;
        }

        var t = Vector3.Dot(edge2, q) * inverse;
        if (t < 0)
        {
            return false;
        }

        distance = t;
        u = fu;
        v = fv;
        return true;
    }
}
