/*
 * Records split points along a path and cuts the path into line pieces at those points. Each split
 * is a SecInfo holding a segment index, a fraction along that segment, a position and a discard
 * marker. The intersection routines fill the list, and splitPath sorts it and walks the path
 * forward, starting a new piece at each split. A running sum of discard markers decides which
 * pieces are kept and which are set aside as discarded. The static helpers build one SplitInfo per
 * line, intersect lines pairwise (optionally pruned by an extent index), split them and then
 * remove overlapping pieces.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers;

public partial class SplitInfo
{
    /// <summary>
    /// The path being split; segment idx runs from Points[idx] to Points[idx+1], as splitPath
    /// copies vertices through Points[idx] before a split on that segment.
    /// </summary>
    public readonly DPath Path;

    public DVector2 FromPoint => Path.StartPoint;

    public DVector2 ToPoint => Path.EndPoint;

    /// <summary>
    /// Counts every recorded split, including several at the same spot, since Add does not check
    /// for duplicates.
    /// </summary>
    public int SplitCount => _secInfos.Count;

    /// <summary>
    /// One split point: idx is the segment, s the place along it from 0 at its start to 1 at its
    /// end, pos the coordinates, and discard a marker that splitPath compares with +1 and -1 and
    /// sums.
    /// </summary>
    public readonly struct SecInfo : IComparable<SecInfo>
    {
        public readonly int  idx;
        public readonly double  s;
        public readonly DVector2  pos;
        public readonly int      discard;

        public SecInfo(int _idx, double _s, DVector2 _pos, int _discard)
        {
            idx=_idx;
            s=_s;
            pos=_pos;
            discard=_discard;
        }

        /// <summary>
        /// Orders splits along the path: by segment, then by place within it, then by marker, so
        /// that at one spot a -1 comes before 0, which comes before +1.
        /// </summary>
        public int CompareTo(SecInfo b)
        {
            int cmp=idx.CompareTo(b.idx);
            if (cmp!=0)
                return cmp;

            cmp=s.CompareTo(b.s);
            if (cmp!=0)
                return cmp;

            return discard.CompareTo(b.discard);
        }
    }

    /// <summary>
    /// Cleared by Add and set after sorting, so the list is sorted only when someone reads it in
    /// order.
    /// </summary>
    private bool _secInfoSorted;
    /// <summary>
    /// When set, splitPath passes discarded pieces through CleanOverlappingParts before handing
    /// them on.
    /// </summary>
    private bool checkDiscardedLinesForOverlaps;

    /// <summary>
    /// Indexes splits in sorted order; the sort reorders _secInfos itself, so Intersections and
    /// later reads see the sorted order too.
    /// </summary>
    public SecInfo getSecInfo(int idx)
    {
        if (!_secInfoSorted)
        {
            _secInfos.Sort();
            _secInfoSorted=true;
        }

        return _secInfos[idx];
    }

    /// <summary>
    /// Yields splits in their current order, which is insertion order until a sorted read has
    /// happened.
    /// </summary>
    public IEnumerable<SecInfo> Intersections => _secInfos;

    private readonly List<SecInfo> _secInfos=new List<SecInfo>(0);

    public SplitInfo(DPath _path)
    {
        Path=_path;
    }

    public void Add(SecInfo secInfo)
    {
        _secInfoSorted=false;
        _secInfos.Add(secInfo);
    }

    /// <summary>
    /// Returns the points recorded on path1's side, in the order the intersection routine added
    /// them; the list is empty when nothing was found.
    /// </summary>
    public static List<DVector2> GetIntersections(DPath path1, DPath path2)
    {
        SplitInfo splitInfo1=new SplitInfo(path1);
        SplitInfo splitInfo2=new SplitInfo(path2);

        ComputeIntersections(splitInfo1, splitInfo2);

        List<DVector2> result=new List<DVector2>(splitInfo1.SplitCount);
        foreach (SecInfo secInfo in splitInfo1._secInfos)
            result.Add(secInfo.pos);

        return result;
    }

    /// <summary>
    /// Each line of line1 is tested against each line of line2 with fresh SplitInfos, so a point
    /// shared by several pairs appears once per pair.
    /// </summary>
    public static List<DVector2> GetIntersections(DPolyline line1, DPolyline line2)
    {
        List<DVector2> result=new List<DVector2>();

        foreach (DLine ls1 in line1.Lines)
        {
            foreach (DLine ls2 in line2.Lines)
            {
                SplitInfo splitInfo1=new SplitInfo(ls1);
                SplitInfo splitInfo2=new SplitInfo(ls2);

                ComputeIntersections(splitInfo1, splitInfo2);

                foreach (SecInfo secInfo in splitInfo1._secInfos)
                    result.Add(secInfo.pos);
            }
        }

        return result;
    }

    public static int ComputeIntersections(SplitInfo splitInfo1, SplitInfo splitInfo2, bool returnOnFirstIntersection=false)
    {
        return computeIntersections(splitInfo1, splitInfo2, returnOnFirstIntersection);
    }

    /// <summary>
    /// The search may stop at the first hit, so the result only says whether path1 got any split.
    /// </summary>
    public static bool HasIntersections(DPath path1, DPath path2)
    {
        SplitInfo splitInfo1=new SplitInfo(path1);
        SplitInfo splitInfo2=new SplitInfo(path2);

        computeIntersections(splitInfo1, splitInfo2, true);
        return splitInfo1.SplitCount>0;
    }

    public static bool HasIntersections(DRing path1, DRing path2, List<ProblemPosition>? problems, GeometryProblem type)
    {
        SplitInfo splitInfo1=new SplitInfo(path1);
        SplitInfo splitInfo2=new SplitInfo(path2);

        // Without a problem list, only a yes/no answer is needed and the search stops early; with
        // one, every intersection is found so that each can be reported.
        computeIntersections(splitInfo1, splitInfo2, problems==null);

        if (splitInfo1.SplitCount>0)
        {
            if (problems!=null)
            {
                // Each distinct position is reported once, even when several splits share it.
                UniqueList<DVector2> pos=new UniqueList<DVector2>(splitInfo1._secInfos.Count);
                foreach (SecInfo info in splitInfo1._secInfos)
                {
                    if (!pos.Contains(info.pos))
                    {
                        pos.Add(info.pos);
                        problems.Add(new ProblemPosition(type, info.pos));
                    }
                }
            }
            return true;
        }

        return false;
    }

    public static bool HasSelfIntersections(DLine line)
    {
        SplitInfo splitInfo1=new SplitInfo(line);

        splitInfo1.computeSelfIntersections(1);
        return splitInfo1.SplitCount>=1;
    }

    /// <summary>
    /// A ring needs at least three splits to count as self-intersecting, while an open line needs
    /// one. The value passed to computeSelfIntersections matches each threshold.
    /// </summary>
    public static bool HasSelfIntersections(DRing ring)
    {
        SplitInfo splitInfo1=new SplitInfo(ring);

        splitInfo1.computeSelfIntersections(3);
        if (splitInfo1.SplitCount>=3)
            return true;

        return false;
    }

    public static bool HasSelfIntersections(DRing ring, List<ProblemPosition>? problems, GeometryProblem type)
    {
        SplitInfo splitInfo1=new SplitInfo(ring);

        // 3 is enough for the yes/no answer; int.MaxValue lets every split be found for reporting.
        splitInfo1.computeSelfIntersections(problems==null ? 3 : int.MaxValue);

        if (splitInfo1.SplitCount>=3)
        {
            if (problems!=null)
            {
                // Reports sorted entries 1 through SplitCount-2 and leaves out the first and last.
                // With 5 splits, count is 3, and entries 1, 2 and 3 are reported.
                int count=splitInfo1.SplitCount-2;
                UniqueList<DVector2> pos=new UniqueList<DVector2>(count);

                for (int i = 1; i<=count; i++)
                {
                    SecInfo info=splitInfo1.getSecInfo(i);
                    if (!pos.Contains(info.pos))
                    {
                        pos.Add(info.pos);
                        problems.Add(new ProblemPosition(type, info.pos));
                    }
                }
            }
            return true;
        }

        return false;
    }

    public int ComputeSelfIntersections()
    {
        return computeSelfIntersections(int.MaxValue);
    }

    /// <summary>
    /// Drops or keeps discarded pieces without returning them separately.
    /// </summary>
    public DPolyline SplitPath(bool keepDiscardedParts)
    {
        return splitPath(false, keepDiscardedParts, out _);
    }

    /// <summary>
    /// Also returns discarded pieces separately when they are not kept. discardedPolyline stays
    /// null if there are none or if keepDiscardedParts is true.
    /// </summary>
    public DPolyline SplitPath(bool keepDiscardedParts, out DPolyline? discardedPolyline)
    {
        return splitPath(true, keepDiscardedParts, out discardedPolyline);
    }

    /// <summary>
    /// Walks the sorted splits once. For each split it copies path vertices up to the split's
    /// segment, closes the current piece at the split point and opens the next piece there. A piece
    /// is discarded while the sum of the markers of the splits before it is negative. For example,
    /// markers -1 then +1 give sums 0, -1 and 0, so the first piece is kept, the middle one is
    /// discarded and the last is kept.
    /// </summary>
    private DPolyline splitPath(bool getDiscardedParts, bool keepDiscardedParts, out DPolyline? discardedPolyline)
    {
        discardedPolyline=null;

        // With no splits, the whole path comes back as one validated line.
        if (SplitCount==0)
        {
            return new DPolyline(Path.ToLine(false, false)).GetValidPolyline(null, false);
        }

        bool check=true;
        // Index of the last segment; a path of 4 points has segments 0 to 2, so lastIdx is 2.
        int lastIdx=Path.Points.Length-2;
        // ReSharper disable TooWideLocalVariableScope
        foreach (SecInfo info in _secInfos)
        {
            // A split matters only if it has a marker or lies strictly inside the path. Splits
            // exactly at the start (segment 0, s<=0) or at the end (last segment, s>=1) leave the
            // path whole.
            if (info.discard!=0 || ((info.idx!=0 || info.s>0) && (info.idx!=lastIdx || info.s<1)))
            {
                check=false;
                break;
            }
        }
        // ReSharper restore TooWideLocalVariableScope

        if (check)
        {
            return new DPolyline(Path.ToLine(false, false)).GetValidPolyline(null, false);
        }

        // The single forward walk below needs the splits in path order.
        if (!_secInfoSorted)
        {
            _secInfos.Sort();
            _secInfoSorted=true;
        }

        bool isZAware=Path.IsZAware;
        // ReSharper disable TooWideLocalVariableScope
        int secInfosCount=_secInfos.Count;
        // ReSharper restore TooWideLocalVariableScope
        ImmutableArray<DVector2> points=Path.Points;
        List<DLine> resultLs=new List<DLine>(1);
        List<DLine> discardedLs=new List<DLine>(0);
        List<DVector2> curPoints=new List<DVector2>(points.Length);
        List<double>? curHeights=null;
        ImmutableArray<double> allHeights;

        // Heights travel with the points only for Z-aware paths; curHeights stays null otherwise,
        // and every use of it is guarded by isZAware.
        if (Path.IsZAware)
        {
            allHeights=Path.PointHeights;
            curHeights=new List<double>(points.Length);
        }
        else
            allHeights=default(ImmutableArray<double>);

        // pathIdx is the next path vertex not yet copied; discardSum totals the markers of the
        // splits already passed.
        int pathIdx=0;
        int discardSum=0;
        CoordinatePrecision precision=Path.Precision;

        for (int secIdx = 0; secIdx<secInfosCount; secIdx++)
        {
            SecInfo info=_secInfos[secIdx];

            // Copies vertices from pathIdx through the start of the split's segment, skipping the
            // first if it duplicates the point that opened this piece. Later splits on the same
            // segment skip this block, since pathIdx is already past info.idx.
            if (pathIdx<=info.idx)
            {
                if (curPoints.Count==0 || !precision.PointsDuplicate(points[pathIdx], curPoints[^1]))
                {
                    curPoints.Add(points[pathIdx]);

                    if (isZAware)
                        curHeights!.Add(allHeights[pathIdx]);
                }

                pathIdx++;
                for (; pathIdx<=info.idx; pathIdx++)
                {
                    curPoints.Add(points[pathIdx]);

                    if (isZAware)
                        curHeights!.Add(allHeights[pathIdx]);
                }
            }

            // The split point ends the current piece unless the path precision treats it as a
            // duplicate of the last point.
            if (curPoints.Count==0 || !precision.PointsDuplicate(info.pos, curPoints[^1]))
            {
                curPoints.Add(info.pos);

                // Split points are not path vertices, so their height comes from Path.GetHeight
                // for the segment and s.
                if (isZAware)
                    curHeights!.Add(Path.GetHeight(info.idx, info.s));
            }

            // A +1 directly followed by a -1 at the same spot, or at the end of one segment and
            // the start of the next, would close and reopen a discarded stretch with nothing
            // between them. Both are skipped, the sum stays unchanged and the current piece
            // continues unbroken.
            if (info.discard==+1 && secIdx+1<secInfosCount)
            {
                SecInfo nextInfo=_secInfos[secIdx+1];

                if (nextInfo.discard==-1)
                {
                    if ((nextInfo.idx==info.idx && nextInfo.s==info.s)
                        || ((nextInfo.idx==info.idx+1 && nextInfo.s==0 && info.s==1)))
                    {
                        // Together with the loop's own increment, this passes over nextInfo.
                        secIdx++;
                        continue;
                    }
                }
            }

            // A piece with a single point, such as one between two splits at the same position,
            // produces no line.
            if (curPoints.Count>1)
            {
                DLine subLine;

                if (isZAware)
                    subLine=new DLine(curPoints.ToImmutableArray(), curHeights!.ToImmutableArray(), Path.SpatRef);
                else
                    subLine=new DLine(curPoints.ToImmutableArray(), Path.SpatRef);

                // discardSum does not yet include this split's marker, so the piece is classed by
                // the splits before it.
                if (discardSum<0)
                {
                    discardedLs.Add(subLine);
                }
                else
                    resultLs.Add(subLine);
            }

            curPoints.Clear();
            if (isZAware)
                curHeights!.Clear();

            discardSum+=info.discard;

            // The split point opens the next piece.
            curPoints.Add(info.pos);
            if (isZAware)
                curHeights!.Add(Path.GetHeight(info.idx, info.s));
        }

        // After the last split, the remaining vertices are copied into the final piece, skipping
        // any that duplicate the previous point.
        if (pathIdx<points.Length)
        {
            if (curPoints.Count==0 || !precision.PointsDuplicate(points[pathIdx], curPoints[^1]))
            {
                curPoints.Add(points[pathIdx]);

                if (isZAware)
                    curHeights!.Add(allHeights[pathIdx]);
            }

            pathIdx++;
            for (; pathIdx<points.Length; pathIdx++)
            {
                if (curPoints.Count==0 || !precision.PointsDuplicate(points[pathIdx], curPoints[^1]))
                {
                    curPoints.Add(points[pathIdx]);

                    if (isZAware)
                        curHeights!.Add(allHeights[pathIdx]);
                }
            }
        }

        if (curPoints.Count>1)
        {
            DLine subLine;

            if (isZAware)
                subLine=new DLine(curPoints.ToImmutableArray(), curHeights!.ToImmutableArray(), Path.SpatRef);
            else
                subLine=new DLine(curPoints.ToImmutableArray(), Path.SpatRef);

            // The final piece always goes to the result; a negative sum at this point is rejected
            // just below.
            resultLs.Add(subLine);
        }

        curPoints.Clear();
        if (isZAware)
            curHeights!.Clear();

        // A negative total means more -1 than +1 markers, and the method throws.
        if (discardSum<0)
            throw new Exception("Invalid number of discards.");

        // Discarded pieces are dropped unless the caller asked for them back or wants them kept.
        if (discardedLs.Count>0 && (getDiscardedParts || keepDiscardedParts))
        {
            if (checkDiscardedLinesForOverlaps)
                discardedLs=CleanOverlappingParts(ProcessInfo.NoDialog, discardedLs);

            // Kept pieces are added after all regular pieces.
            if (keepDiscardedParts)
            {
                resultLs.AddRange(discardedLs);
                discardedLs.Clear();
            }
            else
            {
                discardedPolyline=DPolyline.Create(discardedLs.ToImmutableArray(), Path.SpatRef, Path.IsZAware);
            }
        }

        DPolyline result=DPolyline.Create(resultLs.ToImmutableArray(), Path.SpatRef, Path.IsZAware);

        return result;
    }

    /// <summary>
    /// Expresses vec2 as a multiple of vec1 by dividing the component where vec1 is larger in
    /// magnitude, which avoids dividing by a near-zero component. Any value up to tol, negatives
    /// included, becomes 0, and any value from 1-tol upward becomes 1. With vec1 (10, 1), vec2
    /// (9.995, 1) and tol 0.001, sFactor is 0.9995, which is at least 0.999, so the result is 1.
    /// </summary>
    private static double getSFactor(DVector2 vec1, DVector2 vec2, double tol)
    {
        double sFactor;

        if (Math.Abs(vec1.X)>Math.Abs(vec1.Y))
            sFactor=vec2.X/vec1.X;
        else
            sFactor=vec2.Y/vec1.Y;

        if (sFactor<=tol)
            return 0;

        if (sFactor>=1-tol)
            return 1;

        return sFactor;
    }

    /// <summary>
    /// Cuts each line at its intersections with every later line and keeps only the non-discarded
    /// pieces. The later lines' SplitInfos are thrown away, so an overlap between a pair is
    /// resolved on the earlier line only. Lines without splits pass through unchanged, and the work
    /// grows with the square of the line count.
    /// </summary>
    public static List<DLine> CleanOverlappingParts(ProcessInfo processInfo, List<DLine> lines)
    {
        List<DLine> result=new List<DLine>(lines.Count);

        if (lines.Count>0)
        {
            for (int i = 0; i<lines.Count; i++)
            {
                SplitInfo splitInfo1=new SplitInfo(lines[i]);

                for (int j = i+1; j<lines.Count; j++)
                {
                    SplitInfo splitInfo2=new SplitInfo(lines[j]);

                    ComputeIntersections(splitInfo1, splitInfo2);
                }

                if (splitInfo1.SplitCount>0)
                {
                    DPolyline pl=splitInfo1.SplitPath(false);
                    if (pl!=null)
                        result.AddRange(pl.Lines);
                }
                else
                    result.Add(lines[i]);

                processInfo.ThrowIfCancellationRequested();
            }
        }

        return result;
    }

    /// <summary>
    /// Each line is cut only against entries already in the index, which are the output pieces of
    /// earlier lines; its own pieces, or the line itself, are added afterwards. Later lines
    /// therefore lose the parts that overlap earlier output, the reverse of the overload without an
    /// index.
    /// </summary>
    public static List<DLine> CleanOverlappingParts(ProcessInfo processInfo, List<DLine> lines, Extent extent)
    {
        List<DLine> result=new List<DLine>(lines.Count);

        if (lines.Count>0)
        {
            Extent itemExtents;
            // An empty extent is replaced by the union of all line extents so the index covers
            // every line.
            if (extent.isEmpty)
            {
                extent=Extent.Empty;
                foreach (DLine line in lines)
                {
                    itemExtents=line.Extent;
                    extent.Union(itemExtents);
                }
            }

            ExtentSpatialIndex<DLine> spatialIndex=new ExtentSpatialIndex<DLine>(extent, lines.Count, 0);
            UniqueList<DLine> tmpList=new UniqueList<DLine>();

            for (int i = 0; i<lines.Count; i++)
            {
                SplitInfo splitInfo1=new SplitInfo(lines[i]);

                spatialIndex.GetOverlapping(lines[i].Extent, tmpList);

                foreach (DLine other in tmpList)
                {
                    SplitInfo splitInfo2=new SplitInfo(other);

                    ComputeIntersections(splitInfo1, splitInfo2);
                }

                if (splitInfo1.SplitCount>0)
                {
                    DPolyline pl=splitInfo1.SplitPath(false);
                    if (pl!=null)
                    {
                        result.AddRange(pl.Lines);

                        foreach (DLine line in pl.Lines)
                        {
                            itemExtents=line.Extent;
                            spatialIndex.AddEntry(line, itemExtents);
                        }
                    }
                }
                else
                {
                    result.Add(lines[i]);
                    itemExtents=lines[i].Extent;
                    spatialIndex.AddEntry(lines[i], itemExtents);
                }

                processInfo.ThrowIfCancellationRequested();
            }
        }

        return result;
    }

    /// <summary>
    /// Splits every line of every polyline at its self-intersections and at its intersections with
    /// the other lines. With cleanLines, each polyline is first vertex-filtered and validated, and
    /// missing vertices are added between lines whose extents meet. The adjusted lines are then
    /// filtered again and broken into components before splitting. Discarded pieces are not
    /// dropped: they are cleaned of overlaps among themselves and appended to the result.
    /// </summary>
    public static List<DLine> GetSplittedLines(ProcessInfo processInfo, List<DPolyline> lines, bool cleanLines, Extent extent)
    {
        List<SplitInfo> allSplitInfos;
        if (cleanLines)
        {
            // Only the cleaning branch reads lines[0] for its precision, so only it returns early
            // on an empty list; the first polyline's tolerances are used for all lines.
            if (lines.Count==0)
                return new List<DLine>(0);

            CoordinatePrecision precision=lines[0].Precision;
            VertexCleaner vertexFilter=new VertexCleaner(precision.PointsDuplicateTol);

            List<ProcessedEntry<LineMissingVertices>> allLines=new List<ProcessedEntry<LineMissingVertices>>(lines.Count);
            foreach (DPolyline polyline in lines)
            {
                DPolyline? filteredPl=polyline.CreateFilteredPolyline(vertexFilter, null)?.GetValidPolyline(null, false);

                if (filteredPl!=null)
                {
                    foreach (DLine line in filteredPl.Lines)
                    {
                        allLines.Add(new ProcessedEntry<LineMissingVertices>(new LineMissingVertices(line)));
                    }
                }
                processInfo.ThrowIfCancellationRequested();
            }

            ExtentSpatialIndex<ProcessedEntry<LineMissingVertices>> spatInd=new
                ExtentSpatialIndex<ProcessedEntry<LineMissingVertices>>(extent, allLines.Count, precision.PointsDuplicateTol);

            foreach (ProcessedEntry<LineMissingVertices> line in allLines)
            {
                spatInd.AddEntry(line, line.Item.Geometry.Extent);
            }

            UniqueList<ProcessedEntry<LineMissingVertices>> others=new UniqueList<ProcessedEntry<LineMissingVertices>>();

            allSplitInfos=new List<SplitInfo>(allLines.Count);
            foreach (ProcessedEntry<LineMissingVertices> lineEntry in allLines)
            {
                // Marking the entry before the query makes the loop below skip the entry itself
                // and every line handled earlier, so each pair reaches AddMissingVertices once.
                lineEntry.Processed=true;
                lineEntry.Item.LineSplitInfo.ComputeSelfIntersections();
                spatInd.GetIntersecting(lineEntry.Item.Geometry.Extent, others);

                foreach (ProcessedEntry<LineMissingVertices> other in others)
                {
                    if (other.Processed)
                        continue;

                    GeometryAddMissingVertices.AddMissingVertices(lineEntry.Item, other.Item, false, precision.PointsIdenticalTol, false);
                }

                // The adjusted line is filtered, validated and split into components; an entry
                // whose components come back null adds no lines.
                DPolyline? lineComps=DGeometry.GetLineComponents(lineEntry.Item.GetAdjustedLine(out _, null, false).CreateFilteredLine(vertexFilter, null)?.GetValid(null, false));

                if (lineComps!=null)
                {
                    // line extents changed so we ignore the old precalculated extents
                    foreach (DLine line in lineComps.Lines)
                        allSplitInfos.Add(new SplitInfo(line));
                }

                processInfo.ThrowIfCancellationRequested();
            }
        }
        else
        {
            allSplitInfos=new List<SplitInfo>(lines.Count);

            foreach (DPolyline pl in lines)
            {
                foreach (DLine line in pl.Lines)
                    allSplitInfos.Add(new SplitInfo(line));
            }
        }

        // Every pair is intersected once, and each line with itself, so the cost grows with the
        // square of the line count.
        for (int i = 0; i<allSplitInfos.Count; i++)
        {
            allSplitInfos[i].ComputeSelfIntersections();

            for (int j = i+1; j<allSplitInfos.Count; j++)
            {
                ComputeIntersections(allSplitInfos[i],allSplitInfos[j]);
            }

            processInfo.ThrowIfCancellationRequested();
        }

        List<DLine> result=new List<DLine>(allSplitInfos.Count);
        List<DLine> discardedParts=new List<DLine>();

        foreach (SplitInfo splitInfo in allSplitInfos)
        {
            if (splitInfo.SplitCount>0)
            {
                // Discarded pieces are collected here rather than kept, then cleaned against each
                // other below before they join the result.
                DPolyline? pl=splitInfo.SplitPath(false, out DPolyline? discarded);
                if (pl!=null)
                    result.AddRange(pl.Lines);

                if (discarded!=null)
                {
                    discardedParts.AddRange(discarded.Lines);
                }
            }
            else
            {
                result.Add(new DLine(splitInfo.Path));
            }

            processInfo.ThrowIfCancellationRequested();
        }

        if (discardedParts.Count>0)
        {
            result.AddRange(CleanOverlappingParts(processInfo, discardedParts, extent));
        }

        return result;
    }

    /// <summary>
    /// Splits like GetSplittedLines without vertex cleaning, but discarded pieces stay in each
    /// split result, and overlaps are then removed across all pieces. With useSpatialIndex, only
    /// pairs whose extents intersect are compared, each pair once through the Processed flag,
    /// followed by CleanOverlappingPartsEx. Otherwise every pair is compared, followed by the
    /// CleanOverlappingParts overload without an index.
    /// </summary>
    public static List<DLine> GetSplittedLinesEx(List<DPolyline> lines, bool useSpatialIndex, Extent extent)
    {
        // The early return is needed because lines[0] supplies the index tolerance.
        if (lines.Count==0)
            return new List<DLine>(0);

        if (useSpatialIndex)
        {
            ExtentSpatialIndex<ProcessedEntry<SplitInfo>> spatIndex=new ExtentSpatialIndex<ProcessedEntry<SplitInfo>>(
                extent, lines.Count, lines[0].Precision.PointsDuplicateTol);

            List<ProcessedEntry<SplitInfo>> splitInfos=new List<ProcessedEntry<SplitInfo>>(lines.Count);
            foreach (DPolyline pl in lines)
            {
                foreach (DLine line in pl.Lines)
                {
                    ProcessedEntry<SplitInfo> newEntry=new ProcessedEntry<SplitInfo>(new SplitInfo(line));
                    splitInfos.Add(newEntry);
                    spatIndex.AddEntry(newEntry, line.Extent);
                }
            }

            UniqueList<ProcessedEntry<SplitInfo>> others=new UniqueList<ProcessedEntry<SplitInfo>>();
            foreach (ProcessedEntry<SplitInfo> splitInfo in splitInfos)
            {
                splitInfo.Processed=true;
                splitInfo.Item.ComputeSelfIntersections();
                spatIndex.GetIntersecting(splitInfo.Item.Path.Extent, others);

                foreach (ProcessedEntry<SplitInfo> other in others)
                {
                    if (other.Processed)
                        continue;

                    ComputeIntersections(splitInfo.Item, other.Item, false);
                }
            }

            List<DLine> result=new List<DLine>(splitInfos.Count);
            foreach (ProcessedEntry<SplitInfo> splitInfo in splitInfos)
            {
                if (splitInfo.Item.SplitCount>0)
                {
                    DPolyline? pl=splitInfo.Item.SplitPath(true);
                    if (pl!=null)
                        result.AddRange(pl.Lines);
                }
                else
                    result.Add(new DLine(splitInfo.Item.Path));
            }

            result=CleanOverlappingPartsEx(result, extent);

            return result;
        }
        else
        {
            List<SplitInfo> allSplitInfos=new List<SplitInfo>(lines.Count);

            foreach (DPolyline pl in lines)
            {
                foreach (DLine line in pl.Lines)
                    allSplitInfos.Add(new SplitInfo(line));
            }

            for (int i = 0; i<allSplitInfos.Count; i++)
            {
                allSplitInfos[i].ComputeSelfIntersections();

                for (int j = i+1; j<allSplitInfos.Count; j++)
                {
                    ComputeIntersections(allSplitInfos[i], allSplitInfos[j]);
                }
            }

            List<DLine> result=new List<DLine>(allSplitInfos.Count);

            foreach (SplitInfo splitInfo in allSplitInfos)
            {
                if (splitInfo.SplitCount>0)
                {
                    DPolyline? pl=splitInfo.SplitPath(true);
                    if (pl!=null)
                        result.AddRange(pl.Lines);
                }
                else
                    result.Add(new DLine(splitInfo.Path));
            }

            result=CleanOverlappingParts(ProcessInfo.NoDialog, result);

            return result;
        }
    }

    /// <summary>
    /// As in the CleanOverlappingParts overload without an index, each line is cut only by lines
    /// that come after it, here limited to those whose extents intersect. The Processed flag
    /// enforces that order, discarded pieces are dropped, and unsplit lines pass through unchanged.
    /// </summary>
    public static List<DLine> CleanOverlappingPartsEx(List<DLine> lines, Extent extent)
    {
        List<DLine> result=new List<DLine>(lines.Count);

        if (lines.Count>0)
        {
            ExtentSpatialIndex<ProcessedEntry<DLine>> spatIndex=new ExtentSpatialIndex<ProcessedEntry<DLine>>(
                extent, lines.Count, lines[0].Precision.PointsDuplicateTol);

            List<ProcessedEntry<DLine>> allLines=new List<ProcessedEntry<DLine>>(lines.Count);
            foreach (DLine line in lines)
            {
                ProcessedEntry<DLine> newEntry=new ProcessedEntry<DLine>(line);
                allLines.Add(newEntry);
                spatIndex.AddEntry(newEntry, line.Extent);
            }

            UniqueList<ProcessedEntry<DLine>> others=new UniqueList<ProcessedEntry<DLine>>();
            foreach (ProcessedEntry<DLine> lineEntry in allLines)
            {
                lineEntry.Processed=true;
                SplitInfo splitInfo=new SplitInfo(lineEntry.Item);
                spatIndex.GetIntersecting(lineEntry.Item.Extent, others);

                foreach (ProcessedEntry<DLine> other in others)
                {
                    if (other.Processed)
                        continue;

                    ComputeIntersections(splitInfo, new SplitInfo(other.Item), false);
                }

                if (splitInfo.SplitCount>0)
                {
                    DPolyline? pl=splitInfo.SplitPath(false);
                    if (pl!=null)
                        result.AddRange(pl.Lines);
                }
                else
                    result.Add(lineEntry.Item);
            }
        }

        return result;
    }
}
