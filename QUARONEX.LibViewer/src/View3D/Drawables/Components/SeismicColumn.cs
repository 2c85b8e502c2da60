/*
 * Turns one stretch of seismic traces into a vertical ribbon of quads that follows the shot-point
 * line on the map, plus a polyline along its top edge. The constructor builds the vertices in
 * normalised column space and works out the byte size. createVertexBuffer uploads both GPU buffers
 * once and adds their size to the session's loaded-content count; disposeVertexBuffer frees them
 * and subtracts the same amount. Intersect tests a ray against the ribbon's triangles, keeping the
 * nearest hit where the tile reports a value under the hit point.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Numerics;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Vector;
using Vortice.Direct3D11;
using Vortice.Mathematics;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public class SeismicColumn
    {
        public readonly SeismicDrawable drble;
        public readonly DataRasterSeismic data;
        public readonly int posX;
        public readonly int sizeX;
        public readonly int endX;
        public readonly int shotPointCnt;
        /// <summary>
        /// Shot point i owns indices 2i (top) and 2i + 1 (bottom), so the array reads directly as a
        /// triangle strip along the line.
        /// </summary>
        public readonly VertexPositionNormalTexture[] verts;
        public readonly DLine linePath;
        private Extent extent;
        public readonly int TotalBytesRequired;
        public int CurrentBytesLoaded { get; private set; }
        private VertexBuffer<VertexPosition> vbLine = null;
        /// <summary>
        /// Each pair of neighbouring shot points adds one quad, which is two strip triangles: 5
        /// shot points give 10 vertices and 8 triangles.
        /// </summary>
        public readonly int TriCnt;

        public Extent Extent
        {
            get { return extent; }
        }

        public double TopWorldMaxZ
        {
            get => drble.TopWorldMaxZ;
        }

        public double TopWorldMinZ
        {
            get => drble.TopWorldMinZ;
        }

        public VertexBuffer<VertexPositionNormalTexture> VertexBuffer { get; private set; }

        /// <summary>
        /// Builds the strip for the traces posX .. posX + sizeX - 1 from the layer's transformed
        /// shot points. Positions are normalised to the column extent in X and Y (1 at the top, 0
        /// at the bottom in Z), so each tile places the shared strip through its own box. The
        /// texture coordinate maps trace t to (t - posX) / sizeX, as IsValueSet reads it back, and
        /// runs from 0 at the top to 1 at the bottom.
        /// </summary>
        public SeismicColumn(SeismicDrawable drble, DataRasterSeismic data, int posX, int sizeX)
        {
            this.drble = drble;
            this.data = data;
            this.posX = posX;
            this.sizeX = sizeX;
            endX = posX + sizeX - 1;

            var shotPoints = drble.layer.TransformedShotPoints.GetShotPoints(posX, endX, out _, out _);
            shotPointCnt = shotPoints.Length;
            var points = System.Collections.Immutable.ImmutableArray.CreateBuilder<DVector2>(shotPointCnt);
            foreach (var sp in shotPoints)
                points.Add(sp.Position);
            linePath = new DLine(points.MoveToImmutable(), drble.layer.TransformedShotPoints.SpatialReference);
            extent = linePath.Extent;

            // A flat extent keeps a length of 1, as TexCoordTransform does for the tile box.
            double width = extent.Width > 0 ? extent.Width : 1.0;
            double height = extent.Height > 0 ? extent.Height : 1.0;
            verts = new VertexPositionNormalTexture[2 * shotPointCnt];
            for (int i = 0; i < shotPointCnt; i++)
            {
                // The normal is horizontal and across the line, from the neighbouring shot points.
                var prev = shotPoints[Math.Max(i - 1, 0)].Position;
                var next = shotPoints[Math.Min(i + 1, shotPointCnt - 1)].Position;
                var dir = next - prev;
                var normal = Vector3.Normalize(new Vector3((float)-dir.Y, (float)dir.X, 0.0f));
                // Normalising a zero vector gives NaN, which happens when prev and next coincide
                // (a single shot point or duplicate positions); a fixed unit normal is used
                // instead.
                if (float.IsNaN(normal.X))
                    normal = Vector3.UnitX;

                float x = (float)((shotPoints[i].X - extent.Min.X) / width);
                float y = (float)((shotPoints[i].Y - extent.Min.Y) / height);
                // With posX 256 and sizeX 256, trace 320 gives u = 64 / 256 = 0.25.
                float u = (float)(shotPoints[i].trace - posX) / sizeX;
                verts[2 * i] = new VertexPositionNormalTexture(new Vector3(x, y, 1.0f), normal, new Vector2(u, 0.0f));
                verts[2 * i + 1] = new VertexPositionNormalTexture(new Vector3(x, y, 0.0f), normal, new Vector2(u, 1.0f));
            }

            TriCnt = 2 * (shotPointCnt - 1);
            // Counts both buffers that createVertexBuffer uploads: the full strip, plus one
            // VertexPosition per shot point for the line.
            TotalBytesRequired = verts.Length * System.Runtime.CompilerServices.Unsafe.SizeOf<VertexPositionNormalTexture>()
                                 + shotPointCnt * System.Runtime.CompilerServices.Unsafe.SizeOf<VertexPosition>();
        }

        /// <summary>
        /// Creates the buffers only on the first call, so repeated calls add nothing more to the
        /// loaded-byte count until disposeVertexBuffer runs.
        /// </summary>
        public VertexBuffer<VertexPositionNormalTexture> createVertexBuffer()
        {
            if (VertexBuffer == null)
            {
                var session = drble.session;
                VertexBuffer = View3D.Helpers.VertexBuffer.New(session.D3dDevice, verts);
                var pos = new VertexPosition[shotPointCnt];
                for (int i = 0; i < shotPointCnt; i++)
                    pos[i].Position = verts[2 * i].Position;
                vbLine = View3D.Helpers.VertexBuffer.New(session.D3dDevice, pos);

                CurrentBytesLoaded = TotalBytesRequired;
                session.Content.AddLoadedBytes(TotalBytesRequired);
            }
            return VertexBuffer;
        }

        /// <summary>
        /// Reverses createVertexBuffer, subtracting exactly the amount it added; it does nothing
        /// when no buffer exists.
        /// </summary>
        public void disposeVertexBuffer()
        {
            if (VertexBuffer != null)
            {
                var session = drble.session;
                CurrentBytesLoaded = 0;
                session.Content.SubtractLoadedBytes(TotalBytesRequired);
                VertexBuffer.Dispose();
                VertexBuffer = null;
                vbLine.Dispose();
                vbLine = null;
            }
        }

        /// <summary>
        /// tRay is tested directly against the normalised vertex positions, so it must already be
        /// in the same 0..1 column space. A hit counts only if the tile reports a set value at the
        /// interpolated texture coordinate, so transparent or no-data areas do not stop the ray.
        /// </summary>
        public float? Intersect(SeismicTile tile, in Ray tRay, out Vector2 texCoord)
        {
            VertexPositionNormalTexture v0, v1, v2, v3;
            v2 = verts[0];
            v3 = verts[1];

            // Hits farther than ray parameter 1 are ignored, which matches the dist <= 1 box test
            // in the tiles.
            float thited = 1.0f;
            texCoord = default;
            float thitCurrent, thitFu, thitFv;
            bool found = false;
            for (int i = 1; i < shotPointCnt; i++)
            {
                v0 = v2;
                v1 = v3;
                v2 = verts[2 * i];
                v3 = verts[2 * i + 1];

                // First triangle of the quad between shot points i - 1 and i: both vertices of the
                // previous shot point and the top of the current one.
                if (Collision.RayIntersectsTriangle(in tRay, in v0.Position, in v1.Position, in v2.Position, out thitCurrent, out thitFu, out thitFv)
                    && (thitCurrent <= thited))
                {
                    Vector2Ex.Barycentric(in v0.TextureCoordinate, in v1.TextureCoordinate, in v2.TextureCoordinate, thitFu, thitFv, ref texCoord);
                    if (tile.IsValueSet(texCoord))
                    {
                        found = true;
                        thited = thitCurrent;
                    }                        
                }
                // Second triangle: the current bottom and top plus the previous bottom, which
                // completes the quad.
                if (Collision.RayIntersectsTriangle(in tRay, in v3.Position, in v2.Position, in v1.Position, out thitCurrent, out thitFu, out thitFv)
                    && (thitCurrent <= thited))
                {
                    Vector2Ex.Barycentric(in v3.TextureCoordinate, in v2.TextureCoordinate, in v1.TextureCoordinate, thitFu, thitFv, ref texCoord);
                    if (tile.IsValueSet(texCoord))
                    {
                        found = true;
                        thited = thitCurrent;
                    }
                }
            }

            if (found)
                return thited;
            else
                return null;
        }
    }
}
