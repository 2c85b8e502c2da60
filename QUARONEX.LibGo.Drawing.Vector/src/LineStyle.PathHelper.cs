/*
 * Maps a distance s along a polyline to the point at that distance and the unit normal of the
 * segment that holds it. GetDataForS keeps the current segment and its start and end distances
 * between calls, so rising s values only walk forward, while a smaller s restarts from the first
 * segment.
 */
using System;
using System.Drawing;

namespace QUARONEX.LibGo.Drawing.Vector
{
    partial class LineStyle
    {
        private sealed class PathHelper
        {
            public readonly PointF[] Path;

            int currentIdx;
            PointF currentSegStart;
            float currentSegStartS;
            PointF currentSegEnd;
            float currentSegEndS;

            PointF currentOrtho;


            public PathHelper(PointF[] path)
            {
                this.Path = path;

                // MaxValue makes the first GetDataForS call take the reset branch and load segment
                // 0.
                this.currentSegStartS = float.MaxValue;
            }

            public bool GetDataForS(float s, out PointF pos, out PointF ortho)
            {
                if (s < currentSegStartS)
                {
                    currentIdx = 0;
                    currentSegStartS = 0;
                    GetSegmentData(currentIdx, out currentSegStart, out currentSegEnd, out currentSegEndS, out currentOrtho);
                }

                while (s > currentSegEndS)
                {
                    // Past the last segment, the final path point and normal are returned with
                    // true, so an s beyond the path length is clamped.
                    if (currentIdx == Path.Length - 2)
                    {
                        ortho = currentOrtho;
                        pos = Path[Path.Length - 1];
                        return true;
                    }

                    this.currentIdx++;
                    GetSegmentData(currentIdx, out currentSegStart, out currentSegEnd, out float len, out currentOrtho);
                    currentSegStartS = currentSegEndS;
                    currentSegEndS += len;
                }

                var segLen = currentSegEndS - currentSegStartS;
                // Example: for path (0,0),(3,4),(3,10) and s=7, segment 1 spans s 5..11, so fac is
                // 2/6, pos is (3,6) and the normal is (-1,0).
                var fac = segLen > 0 ? (s - currentSegStartS) / segLen : 0;
                var ifac = 1 - fac;
                pos = new PointF(
                    ifac * currentSegStart.X + fac * currentSegEnd.X,
                    ifac * currentSegStart.Y + fac * currentSegEnd.Y);
                ortho = this.currentOrtho;
                return false;
            }

            private void GetSegmentData(int i, out PointF start, out PointF end, out float len, out PointF ortho)
            {
                start = Path[i];
                end = Path[i + 1];

                var tmp = new PointF { X = end.X - start.X, Y = end.Y - start.Y };
                len = (float)Math.Sqrt(tmp.X * tmp.X + tmp.Y * tmp.Y);
                // The normal is the direction turned a quarter turn, (-dy,dx)/len; a zero-length
                // segment keeps the previous normal.
                ortho = len > 0 ? new PointF(-tmp.Y / len, tmp.X / len) : this.currentOrtho;
            }
        }
    }
}
