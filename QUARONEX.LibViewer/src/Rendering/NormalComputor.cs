/*
 * Estimates surface normals of a height map with a Sobel-weighted 3×3 gradient whose neighbours
 * lie step cells away, with the vertical term divided by exaggeration so larger values steepen the
 * relief.
 */
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibViewer.Helpers;
using System;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed class NormalComputor
    {
        private readonly HeightMap dem;

        private readonly double cellSizeX, cellSizeY, NZ;
        private readonly int step;

        public NormalComputor(HeightMap dem, int step, double exaggeration)
        {
            this.dem = dem;

            cellSizeX = dem.Info.CellSize.X;
            cellSizeY = dem.Info.CellSize.Y;
            this.step = step;

            // For a geographic spatial reference, both cell sizes are multiplied by a fixed factor
            // before use.
            if (dem.Info.SpatRef != null && dem.Info.SpatRef.IsGeographic())
            {
                var factor = 111319.49079327358;
                cellSizeX *= factor;
                cellSizeY *= factor;
            }

            // All components are multiplied by the common 8·cellSizeX·cellSizeY·step, so X and Y
            // need only the Sobel sums; with 10 by 10 cells, step 1 and exaggeration 2, NZ is
            // -400.
            NZ = -8 * cellSizeX * step * cellSizeY / exaggeration;
        }

        public bool TryGetNormal(int X, int Y, out DVector3 N)
        {
            N = new DVector3(0, 0, 1);
            if (X < 0 || X >= dem.Width || Y < 0 || Y >= dem.Height)
                return false;

            var s = dem[X, Y];
            // double.MinValue marks a missing height. A missing centre gives false with the
            // default normal, and a missing neighbour takes the centre height, so it adds no slope
            // on its side.
            if (s == double.MinValue)
                return false;

            var xm = X - step;
            var xp = X + step;
            var ym = Y - step;
            var yp = Y + step;

            var a = dem[xm, ym];
            var b = dem[xm, Y];
            var c = dem[xm, yp];

            var d = dem[X, ym];
            var e = dem[X, yp];

            var f = dem[xp, ym];
            var g = dem[xp, Y];
            var h = dem[xp, yp];

            if (a == double.MinValue) a = s;
            if (b == double.MinValue) b = s;
            if (c == double.MinValue) c = s;
            if (d == double.MinValue) d = s;
            if (e == double.MinValue) e = s;
            if (f == double.MinValue) f = s;
            if (g == double.MinValue) g = s;
            if (h == double.MinValue) h = s;

            N.X = cellSizeY * (h + 2 * g + f - a - 2 * b - c);
            N.Y = cellSizeX * (f + 2 * d + a - h - 2 * e - c);
            N.Z = NZ;

            N.Normalize();
            return true;
        }
    }
}
