namespace QUARONEX.LibGo.Data.Raster;

public sealed partial class ShotPoints
{
    /// <summary>
    /// The shot point of traceId, searching the stored points (ascending traces) from startIdx on:
    /// prevIdx is the last stored point before traceId (startIdx - 1 when none is), nextIdx the first
    /// one after it (ShotPointCount when none is). A stored point of that trace is returned as it is;
    /// between two stored points the position is interpolated by trace, and before the first or after
    /// the last stored point the position of that point is taken.
    /// </summary>
    public ShotPoint GetShotPoint(int traceId, int startIdx, out int prevIdx, out int nextIdx)
    {
        int count = this.traceIds.Length;
        int i = startIdx;
        while (i < count && this.traceIds[i] < traceId)
            i++;
        prevIdx = i - 1;
        int exactIdx = -1;
        if (i < count && this.traceIds[i] == traceId)
            exactIdx = i++;
        nextIdx = i;

        if (exactIdx >= 0)
            return GetShotPointByIdx(exactIdx);
        if (prevIdx < 0)
            return new ShotPoint(traceId, this.Path.Points[nextIdx]);
        if (nextIdx >= count)
            return new ShotPoint(traceId, this.Path.Points[prevIdx]);

        var p1 = this.Path.Points[prevIdx];
        var p2 = this.Path.Points[nextIdx];
        // Weight of the previous point, e.g. traces 0 and 10 and traceId 4 give 0.6.
        double a = (1.0 * (this.traceIds[nextIdx] - traceId)) / (1.0 * (this.traceIds[nextIdx] - this.traceIds[prevIdx]));
        return new ShotPoint(traceId, a * p1.X + (1 - a) * p2.X, a * p1.Y + (1 - a) * p2.Y);
    }
}
