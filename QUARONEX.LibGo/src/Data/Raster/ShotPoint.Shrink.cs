using System.Collections.Generic;

namespace QUARONEX.LibGo.Data.Raster;

public readonly partial struct ShotPoint
{
    /// <summary>
    /// The points of shotPoints[startIdx..endIdx] (sorted by trace) that ExpandShotPoints needs to
    /// give every one of them back within tolerance: the first and last, and each point whose
    /// position the interpolation by trace between its kept neighbours misses by more than
    /// tolerance (Douglas-Peucker over the traces).
    /// </summary>
    public static ShotPoint[] ShrinkShotPoints(ShotPoint[] shotPoints, int startIdx, int endIdx, double tolerance)
    {
        if (endIdx < startIdx)
            return [];

        var keep = new bool[endIdx - startIdx + 1];
        keep[0] = keep[keep.Length - 1] = true;
        var segments = new Stack<(int start, int end)>();
        segments.Push((startIdx, endIdx));
        while (segments.Count > 0)
        {
            var (start, end) = segments.Pop();
            var p1 = shotPoints[start];
            var p2 = shotPoints[end];
            double maxDist = tolerance;
            int maxIdx = -1;
            for (int i = start + 1; i < end; i++)
            {
                var p = shotPoints[i];
                // Weight of p1 at the trace of p, as ExpandShotPoints interpolates.
                double a = p2.trace > p1.trace ? (1.0 * (p2.trace - p.trace)) / (1.0 * (p2.trace - p1.trace)) : 1.0;
                double dx = a * p1.X + (1 - a) * p2.X - p.X;
                double dy = a * p1.Y + (1 - a) * p2.Y - p.Y;
                double dist = System.Math.Sqrt(dx * dx + dy * dy);
                if (dist > maxDist)
                {
                    maxDist = dist;
                    maxIdx = i;
                }
            }

            if (maxIdx < 0)
                continue;
            keep[maxIdx - startIdx] = true;
            segments.Push((start, maxIdx));
            segments.Push((maxIdx, end));
        }

        var ret = new List<ShotPoint>();
        for (int i = 0; i < keep.Length; i++)
            if (keep[i])
                ret.Add(shotPoints[startIdx + i]);
        return ret.ToArray();
    }
}
