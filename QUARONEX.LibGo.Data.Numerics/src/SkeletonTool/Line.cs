/*
 * Represents an edge between two faces with its end points and unit direction, and walks its
 * intersection points in order of distance. PrepareIntersectionPoints must be called once, after
 * all points are added; it either sorts them all or leaves them to be picked one at a time.
 * SetNextIntersectionPoint then advances, and GetCurrentIntersectionPoint returns the current
 * point until the list runs out and it turns null. Both orders scale down the Z of the point taken
 * next when it is not already below the following one.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Collections;

namespace QUARONEX.LibGo.Data.Numerics.SkeletonTool
{
    public class Line
    {
        public Pair<Face> face;
        public Pair<Point> point;
        public DVector3 dir;

        private List<IntersectionPoint> intersectionPoints = new();
        private bool intersectionsPointsSorted = false;
        private int currentPointindex = -1;
        private Point currentIntersectionPoint;
        public bool bStart;
        public bool bAddedToWalker;

        /// <summary>
        /// The unit direction of the line where the planes of two faces meet: their normals' cross
        /// product, turned to rise (Z &gt;= 0); a line between parallel faces stays horizontal with
        /// the side the cross product gives. Faces of one plane (collinear edges) meet in the line
        /// up the plane, square to their edges.
        /// </summary>
        public void CalculateDirection(DVector3 norm1, DVector3 norm0)
        {
            dir = DVector3.Cross(norm1, norm0);
            double length = dir.Length();
            // Parallel normals give a near-zero cross product, so the fallback mirrors norm0
            // horizontally instead.
            if (length < 1e-9)
            {
                dir = new DVector3(-norm0.X, -norm0.Y, norm0.Z);
                length = dir.Length();
            }
            dir.X /= length;
            dir.Y /= length;
            dir.Z /= length;
            if (dir.Z < -1e-9)
            {
                dir.X = -dir.X;
                dir.Y = -dir.Y;
                dir.Z = -dir.Z;
            }
            else if (dir.Z < 1e-9)
            {
                dir.Z = 0;
            }
        }

        /// <summary>
        /// Returns -1 before preparation and the point count once all points have been walked.
        /// </summary>
        public int GetCurrentPointIndex()
        {
            return currentPointindex;
        }

        /// <summary>
        /// Horizontal distance between the end points, or 0 when either end point is missing.
        /// </summary>
        public double Lenght2D()
        {
            if (point[0] != null && point[1] != null)
            {
                var dx = point[0].coord.X - point[1].coord.X;
                var dy = point[0].coord.Y - point[1].coord.Y;
                return MathEx.Sqrt((dx * dx) + (dy * dy));
            }
            return 0.0;
        }

        public Point GetCurrentIntersectionPoint()
        {
            return currentIntersectionPoint;
        }

        /// <summary>
        /// Without a full sort, it first brings the nearest remaining point into the current slot,
        /// so each call costs one linear scan of the rest.
        /// </summary>
        public void SetNextIntersectionPoint()
        {
            currentPointindex++;
            if (currentPointindex < intersectionPoints.Count)
            {
                if (!intersectionsPointsSorted)
                {
                    moveLowestToCurrentPointIndex();
                }
                currentIntersectionPoint = intersectionPoints[currentPointindex].point;
                return;
            }
            currentIntersectionPoint = null;
        }

        /// <summary>
        /// Finds the smallest and second smallest distance from the current slot on; on a tie, the
        /// earlier point stays lowest. If the lowest point's Z is not below the runner-up's, it is
        /// set to 0.99999999999 times that Z, changing the Point object's coordinate itself. The
        /// lowest point is then swapped into the current slot.
        /// </summary>
        private void moveLowestToCurrentPointIndex()
        {
            int index = -1;
            int secondIndex = -1;
            double lowestDistance = Double.MaxValue;
            double secLowestDistance = Double.MaxValue;
            for (int i = currentPointindex; i < intersectionPoints.Count; i++)
            {
                var iPoint = intersectionPoints[i];
                var dist = iPoint.distance;
                if (dist < lowestDistance)
                {
                    secLowestDistance = lowestDistance;
                    secondIndex = index;
                    lowestDistance = dist;
                    index = i;
                }
                else
                {
                    if (dist < secLowestDistance)
                    {
                        secLowestDistance = dist;
                        secondIndex = i;
                    }
                }
            }
            if (secondIndex >= 0)
            {
                if (intersectionPoints[index].point.coord.Z >= intersectionPoints[secondIndex].point.coord.Z)
                    intersectionPoints[index].point.coord.Z = intersectionPoints[secondIndex].point.coord.Z * 0.99999999999;
            }

            var lowest = intersectionPoints[index];
            intersectionPoints[index] = intersectionPoints[currentPointindex];
            intersectionPoints[currentPointindex] = lowest;
        }

        public void AddIntersectionPoint(IntersectionPoint isPoint)
        {
            intersectionPoints.Add(isPoint);
        }

        /// <summary>
        /// May run only once, while the index is still -1. With sortAll, the list is ordered by
        /// IntersectionPoint's own comparison, and in one forward pass each Z not below its
        /// successor's is set to 0.99999999999 of it; for example, Z 5, 5 becomes 4.99999999995, 5.
        /// Either way, the first point is then loaded.
        /// </summary>
        public void PrepareIntersectionPoints(bool sortAll)
        {
            if (currentPointindex != -1)
            {
                throw new Exception("Intersection Points were already prepared!");
            }

            if (sortAll)
            {
                intersectionPoints.Sort();
                intersectionsPointsSorted = true;
                for (int i = 0; i < intersectionPoints.Count - 1; i++)
                {
                    if (intersectionPoints[i].point.coord.Z >= intersectionPoints[i + 1].point.coord.Z)
                        intersectionPoints[i].point.coord.Z = intersectionPoints[i + 1].point.coord.Z * 0.99999999999;
                }
            }
            SetNextIntersectionPoint();
        }

        public IEnumerable<IntersectionPoint> EnumerateIntersectionPoints()
        {
            return intersectionPoints;
        }

        /// <summary>
        /// After this the list is null, so AddIntersectionPoint, SetNextIntersectionPoint and
        /// EnumerateIntersectionPoints must not be called again.
        /// </summary>
        public void RemoveIntersectionPoints()
        {
            intersectionPoints = null;
            currentIntersectionPoint = null;
        }
    }
}
