/*
 * Reads heights from a rectangular window of a raster and casts rays against it. World coordinates
 * are mapped to fractional pixel positions and bilinearly blended from up to four integer samples
 * supplied by a subclass; no-data samples are dropped and the remaining weights renormalized. Ray
 * casting walks the grid cell by cell along the ray and splits each cell into two triangles built
 * from the same samples. It stops at the first hit, or when the ray leaves the height band between
 * actualZMin and actualZMax. Subclasses only supply the integer sample lookup and any cleanup in
 * Dispose.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.View3D.Mathematics;
using System;
using System.Linq;
using System.Numerics;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.HeightReading
{
    public abstract class HeightReaderSurface : IHeightReader, IDisposable
    {
        public readonly QUARONEX.LibGo.Raster.RasterInformation rasterInfo;
        /// <summary>
        /// These give the start of the window inside the full raster, and subclasses add them to
        /// local indices. mWidth and mHeight bound the local indices accepted by the interpolation
        /// and the ray walk.
        /// </summary>
        public readonly int offsetX;
        public readonly int offsetY;
        public readonly int mWidth;
        public readonly int mHeight;
        /// <summary>
        /// findIntersection uses this height band to stop walking once the ray has passed above or
        /// below every possible sample.
        /// </summary>
        public readonly float actualZMin;
        public readonly float actualZMax;

        protected HeightReaderSurface(RasterInformation rasterInfo, IndexExtent indexExtent, float actualZMin, float actualZMax)
        {
            this.rasterInfo = rasterInfo;
            this.actualZMin = actualZMin;
            this.actualZMax = actualZMax;
            this.offsetX = indexExtent.Start.X;
            this.offsetY = indexExtent.Start.Y;
            this.mWidth = indexExtent.Width;
            this.mHeight = indexExtent.Height;
        }

        public bool getWorldHeight(double worldX, double worldY, out float height)
        {
            // The resulting fractional pixel coordinates are used directly as local window
            // coordinates.
            this.rasterInfo.MapToDPixel(worldX, worldY, out double pX, out double pY);

            if (this.getPixelHeight((float)pX, (float)pY, out height))
            {
                return true;
            }
            // A miss in world queries is marked by NaN, unlike the pixel-level overload, which
            // leaves 0.
            height = float.NaN;
            return false;
        }

        public bool getPixelHeight(float X, float Y, out float height)
        {
            // (int)(X + 1) equals floor(X) + 1 for any X above -1, so left is the column just
            // right of X even for small negative X, where truncation alone would not floor.
            // Example: X = 2.3 gives left = 3 and fracLeft = 0.7, so column 2 weighs 0.7 and
            // column 3 weighs 0.3.
            var left = (int)(X + 1);
            var top = (int)(Y + 1);
            var fracLeft = left - X;
            var fracTop = top - Y;
            var fracRight = 1 - fracLeft;
            var fracBottom = 1 - fracTop;

            height = 0;
            var div = 0.0f;

            // A position whose right or lower neighbour lies beyond the window fails outright. A
            // neighbour exactly at mWidth or mHeight is instead skipped below, and only the other
            // corners count.
            if (left > this.mWidth || top > this.mHeight || left < 0 || top < 0)
            {
                height = 0;
                return false;
            }

            float partHeight, frac;
            // Each corner is added only if it exists and holds data. div sums the weights actually
            // used, so a missing corner does not pull the result toward 0.
            if (left > 0 && top > 0 && this.getPixelHeight(left - 1, top - 1, out partHeight))
            {
                frac = fracLeft * fracTop;
                height += frac * partHeight;
                div += frac;
            }
            if (left < this.mWidth && top > 0 && this.getPixelHeight(left, top - 1, out partHeight))
            {
                frac = fracRight * fracTop;
                height += frac * partHeight;
                div += frac;
            }

            if (left > 0 && top < this.mHeight && this.getPixelHeight(left - 1, top, out partHeight))
            {
                frac = fracLeft * fracBottom;
                height += frac * partHeight;
                div += frac;
            }
            if (left < this.mWidth && top < this.mHeight && this.getPixelHeight(left, top, out partHeight))
            {
                frac = fracRight * fracBottom;
                height += frac * partHeight;
                div += frac;
            }

            // Example: if only the two top corners are valid, with weights 0.21 and 0.09, the sum
            // is divided by 0.3, giving their weighted mean. With no valid corner the call fails
            // and height stays 0.
            if (div > 0)
            {
                height = height / div;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Subclasses return the sample at a local integer index and whether it holds data; the
        /// shown subclasses set the out value even when they return false.
        /// </summary>
        public abstract bool getPixelHeight(int x, int y, out float height);

        /// <summary>
        /// Important: always keep in mind that the vector is for x + 1, y + 1
        /// </summary>
        public bool getPixelVector(int x, int y, out System.Numerics.Vector3 vec)
        {
            var res = this.getPixelHeight(x, y, out float height);
            // The vector is built even when the sample is missing, so callers must check the
            // returned flag.
            vec = new System.Numerics.Vector3(x, y, height);
            return res;
        }

        /// <summary>
        /// Important: always keep in mind that the vector is for x + 1, y + 1
        /// </summary>
        public int getPixelVectors(int x, int y, System.Numerics.Vector3[] vecs)
        {
            // Gathers the valid corners of the cell whose far corner is (x, y) and packs them to
            // the front of vecs in the order (x-1, y), (x, y), (x, y-1), (x-1, y-1); vecs needs
            // room for four. With all four present, triangles (0,1,2) and (0,2,3) split the cell
            // along the diagonal from (x-1, y) to (x, y-1).
            int c = 0;
            if (this.getPixelVector(x - 1, y, out Vector3 vec))
            {
                vecs[c++] = vec;
            }
            if (this.getPixelVector(x, y, out vec))
            {
                vecs[c++] = vec;
            }
            if (this.getPixelVector(x, y - 1, out vec))
            {
                vecs[c++] = vec;
            }
            if (this.getPixelVector(x - 1, y - 1, out vec))
            {
                vecs[c++] = vec;
            }
            return c;
        }

        /// <summary>
        /// The ray must be given in this surface's local pixel space, with X and Y as pixel
        /// positions and Z as height, because its position is compared directly with pixel indices
        /// and triangle vertices. dist receives the distance the triangle test reports for the
        /// nearest hit.
        /// </summary>
        public bool findIntersection(in Ray pRay, out float dist)
        {
            dist = float.MaxValue;
            Ray actRay = pRay;

            Vector3[] vecs = new Vector3[4];
            float distI, distJ, step;
            // x must be > 0 and <mWidth and y must > 0 and < mHeight , because of the +1 in getPixelVector and getPixelHeight we 
            // need at least 2
            int i = Math.Max(1, Math.Min(this.mWidth - 1, (int)(actRay.Position.X + 1.0)));
            int j = Math.Max(1, Math.Min(this.mHeight - 1, (int)(actRay.Position.Y + 1.0)));

            var triangle1Intersection = false;
            var triangle2Intersection = false;
            var cameraInDEMBoundingBox = false;
            var dist1 = float.MaxValue;
            var dist2 = float.MaxValue;
            // Starting at actualZMin lets the loop condition pass on the first iteration, whatever
            // the ray's vertical direction.
            var intersectZ = this.actualZMin;

            // These are the step signs for the cell indices and the offset from i or j to the edge
            // the ray crosses next. Cell i spans x from i - 1 to i, so a ray moving right leaves
            // at x = i and one moving left leaves at x = i - 1.
            int xDirRadv = actRay.Direction.X < 0 ? -1 : 1;
            int yDirRadv = actRay.Direction.Y < 0 ? -1 : 1;
            int xDirRadvi = actRay.Direction.X < 0 ? -1 : 0;
            int yDirRadvi = actRay.Direction.Y < 0 ? -1 : 0;
            // The walk ends once the ray has left the height band in its direction of travel or
            // has reached the outermost cells.
            while (((actRay.Direction.Z <= 0 && intersectZ >= this.actualZMin) ||
                   (actRay.Direction.Z >= 0 && intersectZ <= this.actualZMax)) &&
                   i > 0 && j > 0 && i < this.mWidth && j < this.mHeight)
            {
                var ptCount = this.getPixelVectors(i, j, vecs);
                // A cell with three valid corners gets a single triangle test; a cell with fewer
                // has no surface.
                if (ptCount >= 3)
                {
                    triangle1Intersection = Mathematics.Collision.RayIntersectsTriangle(actRay, vecs[0], vecs[1], vecs[2], out dist1);
                }

                if (ptCount == 4)
                {
                    triangle2Intersection = Mathematics.Collision.RayIntersectsTriangle(actRay, vecs[0], vecs[2], vecs[3], out dist2);
                }

                if (triangle1Intersection || triangle2Intersection)
                {
                    // When both triangles are hit, the nearer one wins.
                    dist = triangle1Intersection && triangle2Intersection ? Math.Min(dist1, dist2) : triangle1Intersection ? dist1 : dist2;
                    cameraInDEMBoundingBox = true;
                    break;
                }

                // distI and distJ are ray parameters, measured from the ray origin, at which the
                // ray reaches the next vertical or horizontal cell edge; an axis the ray does not
                // move along never wins. Example: Position.X = 3.4 and Direction.X = 0.5 give i =
                // 4 and distI = (4 - 3.4) / 0.5 = 1.2. With Direction.X = -0.5 the edge is 3 and
                // distI = 0.8.
                if (actRay.Direction.X != 0)
                    distI = (i + xDirRadvi - actRay.Position.X) / actRay.Direction.X;
                else distI = float.MaxValue;

                if (actRay.Direction.Y != 0)
                    distJ = (j + yDirRadvi - actRay.Position.Y) / actRay.Direction.Y;
                else distJ = float.MaxValue;


                // The walk moves into whichever neighbouring cell the ray enters first; on a tie
                // it steps along X.
                if (distJ < distI)
                {
                    step = distJ;
                    j += yDirRadv;

                }
                else
                {
                    step = distI;
                    i += xDirRadv;
                }

                // This is the ray's height where it enters the new cell, which the loop condition
                // checks against the band.
                intersectZ = actRay.Position.Z + step * actRay.Direction.Z;
            }
            return cameraInDEMBoundingBox;
        }

        public virtual void Dispose()
        {
        }
    }
}
