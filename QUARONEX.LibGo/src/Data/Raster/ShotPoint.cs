/*
 * Holds a trace index with an X/Y position. Points compare by trace alone, so sorting puts them in
 * trace order. ExpandShotPoints fills in one position per trace by linear interpolation between
 * neighbouring shot points.
 */
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Raster;

public readonly partial struct ShotPoint : IComparable<ShotPoint>
{
    public readonly int trace;
    public readonly double X;
    public readonly double Y;

    public const double SHRINK_TOLERANCE = 0.01;

    public ShotPoint(int _trace, double _X, double _Y)
    {
        this.trace = _trace;
        this.X = _X;
        this.Y = _Y;
    }

    public ShotPoint(int _trace, DVector2 pos)
    {
        this.trace = _trace;
        this.X = pos.X;
        this.Y = pos.Y;
    }


    public DVector2 Position => new DVector2(X, Y);
    public DVector3 Position3 => new DVector3(X, Y, 0);

    /// <summary>
    /// Only the trace is compared, so points with the same trace and different positions are equal
    /// in sort order.
    /// </summary>
    public int CompareTo(ShotPoint other)
    {
        return this.trace.CompareTo(other.trace);
    }

    public static ShotPoint[] ShrinkShotPoints(ShotPoint[] shotPoints, double tolerance)
    {
        // Shrinks over the whole array, from the first to the last index.
        return ShrinkShotPoints(shotPoints, 0, shotPoints.Length - 1, tolerance);
    }

    /// <summary>
    /// The input must be non-empty and sorted by trace; an array that already has traceCount
    /// entries is returned as is. For example, shot points at trace 0 (0,0) and trace 10 (100,0)
    /// give X = 10 at trace 1, where a = 0.9. Traces before the first point or after the last one
    /// take that point's position, because p1 equals p2 there.
    /// </summary>
    public static ShotPoint[] ExpandShotPoints(ShotPoint[] shotPointShrinked, int traceCount)
    {
        if (shotPointShrinked.Length == traceCount)
            return shotPointShrinked;

        var ret = new ShotPoint[traceCount];

        var idx = 0;
        var p1 = shotPointShrinked[idx];
        var p2 = shotPointShrinked[idx];

        for (int trc = 0; trc < traceCount; trc++)
        {
            // Advances at most one shot point per trace. Once the array is used up, p1 and p2 both
            // stay on the last point.
            if (p2.trace < trc)
            {
                p1 = p2;
                idx++;
                if (idx < shotPointShrinked.Length)
                    p2 = shotPointShrinked[idx];
            }
            double a;
            if (p2.trace > p1.trace)
                a = (1.0 * (p2.trace - trc)) / (1.0 * (p2.trace - p1.trace));
            else
                a = 1.0d;
            var X = a * p1.X + (1 - a) * p2.X;
            var Y = a * p1.Y + (1 - a) * p2.Y;
            ret[trc] = new ShotPoint(trc, X, Y);
        }
        return ret;
    }
}
