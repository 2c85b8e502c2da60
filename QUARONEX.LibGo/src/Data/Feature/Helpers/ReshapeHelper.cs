/*
 * Reshapes one polygon ring or polyline part along a drawn line. The line is intersected with the
 * part through SplitInfo and trimmed to the stretch between its first and last crossings, and that
 * stretch is spliced in for the section it cuts off. For rings, two candidates are built: the
 * stretch closed by either arc of the ring between the crossing points. A candidate whose area
 * sign differs from the original's is dropped, and the larger of the remaining candidates wins.
 * ReshapeGeometry tries the parts in order and replaces only the first one that reshapes.
 */
using System;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Data.Feature.Helpers
{
    public static class ReshapeHelper
    {
        /// <summary>
        /// Returns true with the new ring; on false, reshapedRing is the input ring, or null when
        /// an exception was caught.
        /// </summary>
        public static bool TryReshapeRing(DRing ring, CoordinatePrecision precision, DLine reshapeLine, out DRing reshapedRing)
        {
            try
            {
                reshapedRing = ring;
                var spl1 = new SplitInfo(ring);
                var spl2 = new SplitInfo(reshapeLine);
                // The crossings are read from spl2, so section indices and factors refer to
                // segments of the reshape line.
                SplitInfo.ComputeIntersections(spl1, spl2, false);
                // With fewer than two crossings the line cannot cut a piece off the ring.
                if (spl2.SplitCount < 2)
                    return false;
                var sec1 = spl2.getSecInfo(0);
                var sec2 = spl2.getSecInfo(spl2.SplitCount - 1);

                // Drops the overhanging ends of the reshape line, keeping only its part from the
                // first crossing to the last.
                reshapeLine = reshapeLine.TryGetLineFromTo(sec1.idx, sec1.s, sec2.idx, sec2.s, false);
                if (reshapeLine == null)
                    return false;
                // Locates each end of the trimmed line on the ring as a segment index plus factor;
                // null when the point lies farther than PointsIdenticalTol, which ends in false.
                var startIdx = ring.getNearestSegment(reshapeLine.StartPoint, precision.PointsIdenticalTol, out _, out var start_s, out var start_t);
                var endIdx = ring.getNearestSegment(reshapeLine.EndPoint, precision.PointsIdenticalTol, out _, out var end_s, out var end_t);

                if (startIdx != null && endIdx != null)
                {
                    DRing newRing1 = null;
                    // First candidate: the reshape line run backwards from end to start, followed
                    // by the ring arc from the start crossing to the end crossing.
                    var innerLine = ring.TryGetLineFromToAlongRing(startIdx.Value, start_t, endIdx.Value, end_t);
                    // The capacity is exact, because one shared point is removed where the two
                    // pieces join.
                    var builder = new DRingBuilder(ring.SpatRef, ring.IsZAware, innerLine.PointCount + reshapeLine.PointCount - 1);
                    builder.AddRangeReversed(reshapeLine.Points, reshapeLine.PointHeights);
                    // The reversed line ends at its start point, which coincides within tolerance
                    // with the arc's first point, so one copy is removed.
                    builder.RemoveAt(builder.PointCount - 1);
                    builder.AddRange(innerLine.Points, innerLine.PointHeights);
                    // The first point is the reshape line's end point, and the last is the arc's
                    // end near it; copying the last onto the first closes the ring exactly.
                    if (builder.IsZAware)
                        builder.SetPosition3D(0, builder.GetPosition3D(builder.PointCount - 1));
                    else 
                        builder.SetPosition(0, builder.GetPosition(builder.PointCount - 1));
                    newRing1 = builder.BuildRing();
                    // An area with a different sign means the winding turned, so the candidate
                    // does not keep the original orientation and is dropped.
                    if (newRing1.Area > 0 != ring.Area > 0)
                        newRing1 = null;

                    DRing newRing2 = null;
                    // Second candidate: the reshape line forward from start to end, followed by
                    // the ring arc from the end crossing back to the start crossing, closed the
                    // same way.
                    var outerLine = ring.TryGetLineFromToAlongRing(endIdx.Value, end_t, startIdx.Value, start_t);
                    builder = new DRingBuilder(ring.SpatRef, ring.IsZAware, outerLine.PointCount + reshapeLine.PointCount - 1);
                    builder.AddRange(reshapeLine.Points, reshapeLine.PointHeights);
                    builder.RemoveAt(builder.PointCount - 1);
                    builder.AddRange(outerLine.Points, outerLine.PointHeights);
                    if (builder.IsZAware)
                        builder.SetPosition3D(0, builder.GetPosition3D(builder.PointCount - 1));
                    else
                        builder.SetPosition(0, builder.GetPosition(builder.PointCount - 1));
                    newRing2 = builder.BuildRing();
                    if (newRing2.Area > 0 != ring.Area > 0)
                        newRing2 = null;

                    if (newRing1 != null && newRing2 != null)
                    {
                        // Example: candidate areas of 120 and 30 in absolute value keep the 120
                        // ring.
                        reshapedRing = Math.Abs(newRing1.Area) > Math.Abs(newRing2.Area) ? newRing1 : newRing2;
                        return true;
                    }
                    if (newRing1 != null)
                    {
                        reshapedRing = newRing1;
                        return true;
                    }
                    if (newRing2 != null)
                    {
                        reshapedRing = newRing2;
                        return true;
                    }
                }
            }
            catch
            {
                // Any exception from the geometry calls ends in false with a null result.
                reshapedRing = null;
            }
            return false;
        }

        /// <summary>
        /// The geometry with its first ring (polygon layers) or line (line layers) that reshapeLine
        /// crosses at least twice reshaped by it; null when no part can be reshaped or the layer
        /// holds neither polygons nor lines.
        /// </summary>
        public static DGeometry ReshapeGeometry(this DGeometry geometry, GeometryType shapeType, DLine reshapeLine)
        {
            if (geometry == null || reshapeLine == null)
                return null;
            if (shapeType == GeometryType.Polygon)
            {
                // Polygon layers work on the multipolygon form; a geometry that does not convert
                // gives null.
                DMultiPolygon multiPolygon = geometry.ToMultiPolygon(false, false);
                if (multiPolygon == null)
                    return null;
                for (int i = 0; i < multiPolygon.Polygons.Length; i++)
                {
                    DSinglePolygon polygon = multiPolygon.Polygons[i];
                    DSinglePolygon reshaped = null;
                    // The exterior ring is tried first, and inner rings are tried only if it
                    // fails; the loop stops at the first inner ring that reshapes.
                    if (TryReshapeRing(polygon.ExRing, geometry.Precision, reshapeLine, out DRing exRing))
                        reshaped = new DSinglePolygon(exRing, polygon.InRings);
                    else
                        for (int r = 0; r < polygon.InRings.Length && reshaped == null; r++)
                            if (TryReshapeRing(polygon.InRings[r], geometry.Precision, reshapeLine, out DRing inRing))
                                reshaped = new DSinglePolygon(polygon.ExRing, polygon.InRings.SetItem(r, inRing));
                    if (reshaped != null)
                        return new DMultiPolygon(multiPolygon.Polygons.SetItem(i, reshaped), multiPolygon.SpatRef, multiPolygon.IsZAware);
                }
            }
            else if (shapeType == GeometryType.Polyline)
            {
                DPolyline polyline = geometry.ToPolyline(false, false);
                if (polyline == null)
                    return null;
                // Each line is tried in order, and the first that reshapes replaces its slot in a
                // new polyline.
                for (int i = 0; i < polyline.Lines.Length; i++)
                    if (TryReshapeLine(polyline.Lines[i], geometry.Precision, reshapeLine, out DLine line))
                        return new DPolyline(polyline.Lines.SetItem(i, line), polyline.SpatRef, polyline.IsZAware);
            }
            return null;
        }

        /// <summary>
        /// Replaces the part of the line between the first and last crossings of reshapeLine with the
        /// stretch of reshapeLine between them; false with fewer than two crossings.
        /// </summary>
        private static bool TryReshapeLine(DLine line, CoordinatePrecision precision, DLine reshapeLine, out DLine reshapedLine)
        {
            reshapedLine = null;
            var spl1 = new SplitInfo(line);
            var spl2 = new SplitInfo(reshapeLine);
            SplitInfo.ComputeIntersections(spl1, spl2, false);
            if (spl2.SplitCount < 2)
                return false;
            var sec1 = spl2.getSecInfo(0);
            var sec2 = spl2.getSecInfo(spl2.SplitCount - 1);
            DLine middle = reshapeLine.TryGetLineFromTo(sec1.idx, sec1.s, sec2.idx, sec2.s, false);
            if (middle == null)
                return false;
            // Locates the middle's ends on the line as segment index plus factor, within
            // PointsIdenticalTol; either one missing gives false.
            int? startIdx = line.getNearestSegment(middle.StartPoint, precision.PointsIdenticalTol, out _, out _, out double startFactor);
            int? endIdx = line.getNearestSegment(middle.EndPoint, precision.PointsIdenticalTol, out _, out _, out double endFactor);
            if (startIdx == null || endIdx == null)
                return false;
            // The middle runs along the line's direction; one crossing after the other reverses it.
            if (startIdx.Value > endIdx.Value || (startIdx.Value == endIdx.Value && startFactor > endFactor))
            {
                middle = middle.CreateReversedLine();
                (startIdx, endIdx, startFactor, endFactor) = (endIdx, startIdx, endFactor, startFactor);
            }
            // head runs from the line's first point to the start crossing; tail runs from the end
            // crossing to the last point, since segment PointCount-2 at factor 1 is the final
            // vertex.
            DLine head = line.TryGetLineFromTo(0, 0, startIdx.Value, startFactor, false);
            DLine tail = line.TryGetLineFromTo(endIdx.Value, endFactor, line.PointCount - 2, 1, false);
            // When head or tail is null, the middle forms that end of the new line.
            var builder = new DLineBuilder(line.SpatRef, line.IsZAware, line.PointCount + middle.PointCount);
            if (head != null)
            {
                builder.AddRange(head.Points, head.PointHeights);
                // Drops the head's last point, which duplicates the middle's first.
                builder.RemoveAt(builder.PointCount - 1);
            }
            builder.AddRange(middle.Points, middle.PointHeights);
            if (tail != null)
            {
                // Drops the middle's last point, which duplicates the tail's first.
                builder.RemoveAt(builder.PointCount - 1);
                builder.AddRange(tail.Points, tail.PointHeights);
            }
            reshapedLine = builder.BuildLine();
            return reshapedLine != null;
        }
    }
}
