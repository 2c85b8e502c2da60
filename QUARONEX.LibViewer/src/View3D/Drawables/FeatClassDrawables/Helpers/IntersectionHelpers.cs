/*
 * Tests feature geometry against a pick ray or a selection frustum in view-local float
 * coordinates. World points of a DPath, optionally flattened to a constant height or raised by an
 * offset, are moved relative to view.vOrigin. They are then matched segment by segment with
 * GetDistanceSegments, or point by point with small boxes tested through Collision. The ray is
 * handled as the finite segment from Position to Position + Direction, with hit distances in
 * multiples of Direction; overloads with a boxWasChecked flag first reject features whose whole
 * bounding box misses. A pick hit replaces closestii only when it is at or nearer than its Dist,
 * so one closestii carries the nearest hit through repeated calls.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vortice.Mathematics;
using Collision = QUARONEX.LibViewer.View3D.Mathematics.Collision;

#pragma warning disable CA1416 // Validate platform compatibility

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables.Helpers
{
    public static class IntersectionHelpers
    {
        /// <summary>
        /// Picks a polyline as a tube around each segment. The ray is first tested against the
        /// feature box grown by size. Then the closest point pair is found for each segment, and
        /// the segment counts when that pair is closer than size, or, with simpleLines, closer than
        /// two pixels measured at the path point. boxWasChecked turns true only once the box is hit
        /// and the path has at least two points.
        /// </summary>
        public static bool IntersectPathTube(ViewSettings view, GlobalCoordTransform transform, DPath myPath, in Ray ray,
                                                                 float size, bool simpleLines,
                                                                 bool useConstHeight, double constHeight,
                                                                 ref IntersectInformation closestii, object pickedPart, out bool boxWasChecked)
        {
            boxWasChecked = false;
            DBoundingBox featureBBox;
            if (useConstHeight)


                featureBBox = new DBoundingBox(myPath.Extent, constHeight, constHeight);
            else
                featureBBox = myPath.GetBoundingBox();

            var globalBBox = transform.getLocalFromWorld(view.vOrigin, featureBBox);
            var expand = new Vector3(size, size, size);
            globalBBox = globalBBox.Expanded(expand);


            // dist is in multiples of Direction, as the rayPos computation in IntersectsPoints
            // shows, so dist > 1 means the box is only met beyond the ray's end point.
            if (!Collision.RayIntersectsBox(in ray, in globalBBox, out var dist) || dist > 1)
            {
                return false;
            }



            int myPointsL = myPath.Points.Length;

            if (myPointsL < 2)
            {
                return false;
            }
            boxWasChecked = true;

            DVector3 p1;
            if (useConstHeight)
            {
                var p2dx = myPath.Points[0];
                p1 = new DVector3(in p2dx, constHeight);
            }
            else
                p1 = myPath.getV3(0);

            Vector3 localStart = transform.getLocalFromWorld(view.vOrigin, p1);

            var i = 1;
            var anyIntersection = false;
            var start = ray.Position;
            var end = ray.Position + ray.Direction;

            float distance;

            var sizeInPixel = size;
            while (i < myPointsL)
            {
                DVector3 p2;
                if (useConstHeight)
                {
                    var p2dx = myPath.Points[i];
                    p2 = new DVector3(in p2dx, constHeight);
                }
                else
                    p2 = myPath.getV3(i);
                Vector3 localEnd = transform.getLocalFromWorld(view.vOrigin, p2);


                // The argument order makes the ray the first segment, so c1 lies on the ray and c2
                // lies on the path segment running from localEnd back to localStart.
                var res = GetDistanceSegments(in start, in end, in localEnd, in localStart, out var c1, out var c2);

                distance = res.Length();



                if (simpleLines)
                {
                    // Recomputed for every segment because the factor is taken at that segment's
                    // own closest point c2; the feature box above was still grown by the plain
                    // size.
                    sizeInPixel = 2 * view.GetToPixelFactor(c2);
                }
                if (distance < sizeInPixel)
                {
                    // Puts the hit in the same unit as the ray distances: e.g. c2 three units from
                    // start with a Direction of length 6 gives 0.5, halfway along the ray segment.
                    // It is measured to c2 on the path, not to c1 on the ray.
                    distance = (c2 - start).Length() / ray.Direction.Length();

                    // Using <= lets an equally near hit replace the stored one. A hit farther than
                    // closestii.Dist leaves it unchanged, so true means closestii was updated, not
                    // merely that the tube was touched.
                    if (distance <= closestii.Dist)
                    {
                        anyIntersection = true;
                        ref var vorig = ref view.vOrigin;
                        var pos = transform.getWorldFromLocal(in vorig, c2);
                        closestii = new IntersectInformation(in pos,
                                                 distance,
                                                 pickedPart);
                    }
                }

                // The end becomes the next start, so each point is transformed once.
                localStart = localEnd;
                i++;
            }
            return anyIntersection;
        }


        /// <summary>
        /// Runs the same tube test without the bounding box prefilter; offsetHeight raises points
        /// only when useConstHeight is false. Points[0] is read without a length check, so the path
        /// needs at least one point, and a single point yields false.
        /// </summary>
        public static bool IntersectPathTube(ViewSettings view, GlobalCoordTransform transform, DPath myPath, in Ray ray,
                                                         float tubeRadiusLocal,
                                                         bool useConstHeight, double constHeight, double offsetHeight,
                                                         ref IntersectInformation closestii, object pickedPart)
        {

            DVector3 p1;
            if (useConstHeight)
            {
                var p2dx = myPath.Points[0];
                p1 = new DVector3(in p2dx, constHeight);
            }
            else
            {
                p1 = myPath.getV3(0);
                p1.Z += offsetHeight;
            }


            Vector3 localStart = transform.getLocalFromWorld(view.vOrigin, in p1);

            var i = 1;
            var anyIntersection = false;

            var start = ray.Position;
            var end = ray.Position + ray.Direction;

            float distance;

            while (i < myPath.Points.Length)
            {

                DVector3 p2;
                if (useConstHeight)
                {
                    var p2dx = myPath.Points[i];
                    p2 = new DVector3(in p2dx, constHeight);
                }
                else
                {
                    p2 = myPath.getV3(i);
                    p2.Z += offsetHeight;
                }

                Vector3 localEnd = transform.getLocalFromWorld(view.vOrigin, in p2);

                var res = GetDistanceSegments(in start, in end, in localEnd, in localStart, out var c1, out var c2);
                distance = res.Length();


                // A radius of zero or less is replaced on the first segment by two pixels at c2.
                // Because the parameter is overwritten and is now positive, that radius holds for
                // all later segments.
                if (tubeRadiusLocal <= 0)
                {
                    tubeRadiusLocal = 2 * view.GetToPixelFactor(c2);
                }

                if (distance <= tubeRadiusLocal)
                {

                    distance = (c2 - start).Length() / ray.Direction.Length();

                    if (distance <= closestii.Dist)
                    {
                        anyIntersection = true;
                        ref var vorig = ref view.vOrigin;
                        var pos = transform.getWorldFromLocal(in vorig, c2);
                        closestii = new IntersectInformation(in pos,
                                                 distance,
                                                 pickedPart);
                    }
                }

                localStart = localEnd;
                i++;
            }
            return anyIntersection;
        }


        /// <summary>
        /// Runs the tube test on vertices that are already in local float coordinates, shifted by
        /// vertexOffset. It reports the nearest hit through distance and location rather than an
        /// IntersectInformation, and falls back to 1.5 pixels, which stays fixed after the first
        /// segment.
        /// </summary>
        public static bool IntersectPathTube(ViewSettings view, in Vector3 vertexOffset, VertexPosition[] vertices, in Ray ray, float tubeRadiusLocal, ref float distance, ref Vector3 location)
        {
            Vector3 localStart = vertices[0].Position + vertexOffset;

            var i = 1;
            var anyIntersection = false;

            var start = ray.Position;
            var end = ray.Position + ray.Direction;

            float resDistance;

            while (i < vertices.Length)
            {
                Vector3 localEnd = vertices[i].Position + vertexOffset;

                var res = GetDistanceSegments(in start, in end, in localEnd, in localStart, out var c1, out var c2);
                resDistance = res.Length();


                if (tubeRadiusLocal <= 0)
                {
                    tubeRadiusLocal = 1.5f * view.GetToPixelFactor(c2);
                }

                if (resDistance <= tubeRadiusLocal)
                {
                    resDistance = (c2 - start).Length() / ray.Direction.Length();

                    // location stays in local coordinates; no conversion back to world is made
                    // here.
                    if (resDistance <= distance)
                    {
                        anyIntersection = true;
                        distance = resDistance;
                        location = c2;
                    }
                }

                localStart = localEnd;
                i++;
            }
            return anyIntersection;
        }



        /// <summary>
        /// Picks point features. Each point becomes a box of half-size bboxOffset, or, with
        /// useSizeInPixels, halfSizeInPixels times the pixel factor at that point, and the ray is
        /// tested against that box. The feature box prefilter is grown by the bboxOffset passed in,
        /// before any per-point resizing.
        /// </summary>
        public static bool IntersectsPoints(ViewSettings view, GlobalCoordTransform transform, DPath myPath, in Ray ray,
                                                         bool useSizeInPixels, float halfSizeInPixels, Vector3 bboxOffset,
                                                         bool useConstHeight, double constHeight,
                                                         ref IntersectInformation closestii, object pickedPart, out bool boxWasChecked)
        {
            boxWasChecked = false;
            var myPointsL = myPath.Points.Length;
            if (myPointsL < 1)
            {
                return false;
            }

            DBoundingBox featureBBox;
            if (useConstHeight)
                featureBBox = new DBoundingBox(myPath.Extent, constHeight, constHeight);
            else
                featureBBox = myPath.GetBoundingBox();

            var globalBBox2 = transform.getLocalFromWorld(view.vOrigin, featureBBox);

            var globalBBox = globalBBox2.Expanded(bboxOffset);

            if (!Collision.RayIntersectsBox(in ray, in globalBBox, out var dist) || dist > 1)
            {
                return false;
            }
            boxWasChecked = true;

            bool anyIntersection = false;


            for (int i = 0; i < myPointsL; i++)
            {
                DVector3 point;
                if (useConstHeight)
                {
                    var p1 = myPath.Points[i];
                    point = new DVector3(in p1, constHeight);
                }
                else
                    point = myPath.getV3(i);

                var localPoint = transform.getLocalFromWorld(view.vOrigin, point);
                if (useSizeInPixels)
                {
                    // Overwrites the parameter so each point gets its own screen-sized box; e.g.
                    // halfSizeInPixels 4 with a factor of 0.25 gives a box reaching 1 unit each
                    // way.
                    bboxOffset = new Vector3(halfSizeInPixels * view.GetToPixelFactor(localPoint));
                }

                var bbox = new BoundingBox(localPoint - bboxOffset, localPoint + bboxOffset);
                if (Collision.RayIntersectsBox(in ray, in bbox, out dist))
                {
                    if (dist <= closestii.Dist)
                    {
                        anyIntersection = true;
                        // The stored position is where the ray enters the point's box, not the
                        // point itself, converted back to world coordinates.
                        var rayPos = ray.Position + dist * ray.Direction;
                        ref var vorig = ref view.vOrigin;
                        var worldPos = transform.getWorldFromLocal(in vorig, rayPos);
                        closestii = new IntersectInformation(in worldPos,
                                                 dist,
                                                 pickedPart);
                    }
                }
            }
            return anyIntersection;
        }


        /// <summary>
        /// Runs the same point test without a prefilter. A halfSizeLocal of zero or less gives each
        /// point a box of three pixels, recomputed per point because halfSizeLocal itself is never
        /// changed.
        /// </summary>
        public static bool IntersectsPoints(ViewSettings view, GlobalCoordTransform transform, DPath myPath, in Ray ray,
                                                         float halfSizeLocal,
                                                         bool useConstHeight, double constHeight, double offsetHeight,
                                                         ref IntersectInformation closestii, object pickedPart)
        {

            var anyIntersection = false;
            var offset = new Vector3(halfSizeLocal);

            for (int i = 0; i < myPath.Points.Length; i++)
            {
                DVector3 point;
                if (useConstHeight)
                {
                    var p1 = myPath.Points[i];
                    point = new DVector3(in p1, constHeight);
                }
                else
                {
                    point = myPath.getV3(i);
                    point.Z += offsetHeight;
                }

                var localPoint = transform.getLocalFromWorld(view.vOrigin, in point);
                if (halfSizeLocal <= 0)
                {
                    offset = new Vector3(3 * view.GetToPixelFactor(localPoint));
                }

                var bbox = new BoundingBox(localPoint - offset, localPoint + offset);
                if (Collision.RayIntersectsBox(in ray, in bbox, out var dist))
                {
                    if (dist <= closestii.Dist)
                    {
                        anyIntersection = true;
                        var rayPos = ray.Position + dist * ray.Direction;
                        ref var vorig = ref view.vOrigin;
                        var worldPos = transform.getWorldFromLocal(in vorig, rayPos);
                        closestii = new IntersectInformation(in worldPos,
                                                 dist,
                                                 pickedPart);
                    }
                }
            }
            return anyIntersection;
        }



        /// <summary>
        /// Decides whether a frustum catches any point of the feature. A fully contained box
        /// returns true at once, and a disjoint one returns false with boxWasChecked left false. A
        /// partial overlap falls back to testing a box of half-size size around each point.
        /// </summary>
        public static bool ContainsPoints(ViewSettings view, GlobalCoordTransform transform, DPath myPath,
                                                           in BoundingFrustumEx frustum, float size,
                                                           bool useConstHeight, double constHeight, out bool boxWasChecked)
        {

            boxWasChecked = false;
            var myPointsL = myPath.Points.Length;
            if (myPointsL < 1)
            {
                return false;
            }

            DBoundingBox featureBBox;
            if (useConstHeight)
                featureBBox = new DBoundingBox(myPath.Extent, constHeight, constHeight);
            else
                featureBBox = myPath.GetBoundingBox();

            var globalBBox = transform.getLocalFromWorld(view.vOrigin, featureBBox);
            var expand = new Vector3(size, size, size);
            globalBBox = globalBBox.Expanded(expand);

            var containment = Collision.FrustumContainsBox(in frustum, in globalBBox);
            if (containment == ContainmentType.Disjoint)
            {
                return false;
            }
            boxWasChecked = true;
            if (containment == ContainmentType.Contains)
            {
                return true;
            }

            for (int i = 0; i < myPointsL; i++)
            {
                DVector3 point;
                if (useConstHeight)
                {
                    var p1 = myPath.Points[i];
                    point = new DVector3(in p1, constHeight);
                }
                else
                    point = myPath.getV3(i);

                var localPoint = transform.getLocalFromWorld(view.vOrigin, in point);
                var bbox = new BoundingBox(localPoint - expand, localPoint + expand);
                if (Collision.FrustumIntersectsBox(in frustum, in bbox))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests a polyline against a frustum. The unexpanded feature box settles the result
        /// outright when it is disjoint or fully contained. Otherwise each segment is cast as a ray
        /// whose Direction is the segment itself, so outDist &lt;= 1 keeps only crossings within
        /// that segment. A single-point path in a partly covered box yields false.
        /// </summary>
        public static bool IsLineInside(ViewSettings view, GlobalCoordTransform transform,
                                                     DPath myPath, in BoundingFrustumEx frustum,
                                                     bool useConstHeight, double constHeight, out bool boxWasChecked)
        {


            DBoundingBox featureBBox;
            if (useConstHeight)
                featureBBox = new DBoundingBox(myPath.Extent, constHeight, constHeight);
            else
                featureBBox = myPath.GetBoundingBox();


            var globalBBox = transform.getLocalFromWorld(view.vOrigin, featureBBox);

            var containment = Collision.FrustumContainsBox(in frustum, in globalBBox);
            boxWasChecked = false;

            if (containment == ContainmentType.Disjoint)
            {
                return false;
            }
            boxWasChecked = true;

            if (containment == ContainmentType.Contains)
            {
                return true;
            }

            var myPointsL = myPath.Points.Length;

            DVector3 p1;
            if (useConstHeight)
            {
                var p2dx = myPath.Points[0];
                p1 = new DVector3(in p2dx, constHeight);
            }
            else
                p1 = myPath.getV3(0);

            Vector3 localStart = transform.getLocalFromWorld(view.vOrigin, p1);


            for (int i = 1; i < myPointsL; i++)
            {

                DVector3 p2;
                if (useConstHeight)
                {
                    var p2dx = myPath.Points[i];
                    p2 = new DVector3(in p2dx, constHeight);
                }
                else
                    p2 = myPath.getV3(i);
                Vector3 localEnd = transform.getLocalFromWorld(view.vOrigin, p2);

                var lRay = new Ray(in localStart, localEnd - localStart);
                if (Collision.FrustumIntersectsRay(in frustum, in lRay, out var outDist) && outDist <= 1)
                {
                    return true;
                }
                localStart = localEnd;
            }

            return false;
        }


        /// <summary>
        /// Runs only the segment test, without the box step, and applies offsetHeight when
        /// useConstHeight is false.
        /// </summary>
        public static bool IsLineInside(ViewSettings view, GlobalCoordTransform transform,
                                                     DPath myPath, in BoundingFrustumEx frustum,
                                                     bool useConstHeight, double constHeight, double offsetHeight)
        {

            var myPointsL = myPath.Points.Length;

            DVector3 p1;
            if (useConstHeight)
            {
                var p2dx = myPath.Points[0];
                p1 = new DVector3(in p2dx, constHeight);
            }
            else
            {
                p1 = myPath.getV3(0);
                p1.Z += offsetHeight;
            }

            Vector3 localStart = transform.getLocalFromWorld(view.vOrigin, in p1);


            for (int i = 1; i < myPointsL; i++)
            {

                DVector3 p2;
                if (useConstHeight)
                {
                    var p2dx = myPath.Points[i];
                    p2 = new DVector3(in p2dx, constHeight);
                }
                else
                {
                    p2 = myPath.getV3(i);
                    p2.Z += offsetHeight;
                }

                Vector3 localEnd = transform.getLocalFromWorld(view.vOrigin, in p2);

                var lRay = new Ray(in localStart, localEnd - localStart);
                if (Collision.FrustumIntersectsRay(in frustum, in lRay, out var outDist) && outDist <= 1)
                {
                    return true;
                }
                localStart = localEnd;
            }

            return false;
        }

        /// <summary>
        /// Finds the closest points between segment S10–S11 and segment S20–S21, and returns their
        /// difference resC1 - resC2, whose length is the gap. Each parameter is kept as a numerator
        /// over a denominator, t/s for segment 1 and tempT/tempS for segment 2, so clamping to a
        /// segment end can change the denominator without dividing early.
        /// </summary>
        [UnsafeMultiRef]
        public static Vector3 GetDistanceSegments(in Vector3 S10, in Vector3 S11, in Vector3 S20, in Vector3 S21, out Vector3 resC1, out Vector3 resC2)
        {
            Vector3 start1 = S11 - S10;
            Vector3 start2 = S21 - S20;
            Vector3 start1_2 = S10 - S20;
            float dot_11 = Vector3.Dot(start1, start1);
            float constTest = Vector3.Dot(start1, start2);
            float dot_22 = Vector3.Dot(start2, start2);
            float dot_1_2_1 = Vector3.Dot(start1, start1_2);
            float dot_1_2_2 = Vector3.Dot(start2, start1_2);
            // This is zero when the segments are parallel or one has zero length; then segment 1's
            // parameter is fixed at its start and only segment 2's is solved.
            float const001 = dot_11 * dot_22 - constTest * constTest;


            float tempS;
            float s = tempS = const001;
            float tempT;
            float t = tempT = const001;

            if (const001 < 0.00000001f)
            {
                t = 0;
                s = 1;
                tempT = dot_1_2_2;
                tempS = dot_22;

            }
            else
            {
                // Computes the unclamped solution for the two infinite lines. t is then clamped to
                // [0, s], and after a clamp tempT/tempS is re-solved as the point on segment 2
                // nearest that end of segment 1.
                t = constTest * dot_1_2_2 - dot_22 * dot_1_2_1;
                tempT = dot_11 * dot_1_2_2 - constTest * dot_1_2_1;

                if (t < 0)
                {
                    t = 0;
                    tempT = dot_1_2_2;
                    tempS = dot_22;
                }
                else if (t > s)
                {
                    t = s;
                    tempT = dot_1_2_2 + constTest;
                    tempS = dot_22;
                }
            }


            // If segment 2's parameter falls outside [0, 1], it is clamped to an end, and segment
            // 1's parameter is re-solved against that end point and itself clamped to [0, 1].
            if (tempT < 0.0)
            {
                tempT = 0.0f;
                if (-dot_1_2_1 < 0.0)
                {
                    t = 0;

                }
                else if (-dot_1_2_1 > dot_11)
                {
                    t = s;
                }
                else
                {
                    t = -dot_1_2_1;
                    s = dot_11;
                }
            }
            else if (tempT > tempS)
            {
                tempT = tempS;
                if ((-dot_1_2_1 + constTest) < 0.0f)
                {
                    {
                        t = 0;

                    }
                }
                else if ((-dot_1_2_1 + constTest) > dot_11)
                {
                    t = s;
                }
                else
                {
                    t = -dot_1_2_1 + constTest;
                    s = dot_11;
                }
            }


            // Near-zero numerators give 0 directly, which also avoids 0/0 when a segment has zero
            // length.
            var fs = Math.Abs(t) < 0.00000001f ? 0 : t / s;
            var ft = Math.Abs(tempT) < 0.00000001f ? 0 : tempT / tempS;


            // Example: S10 (0,0,0), S11 (2,0,0), S20 (1,-1,1) and S21 (1,1,1) give dot_11 4,
            // constTest 0, dot_22 4, dot_1_2_1 -2, dot_1_2_2 2 and const001 16. That makes t 8 and
            // tempT 8, each over 16, so resC1 is (1,0,0), resC2 is (1,0,1), and the returned
            // (0,0,-1) has length 1.
            resC1 = S10 + (fs * start1);
            resC2 = S20 + (ft * start2);

            return resC1 - resC2;
        }
    }
}
