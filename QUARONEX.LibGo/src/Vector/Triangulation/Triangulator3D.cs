using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Triangulation
{
    /// <summary>
    /// Rapresents a collection of Triangulators that creates triangle-triangle fan indice arrays and a vertice array(List) from the given contours which the lines instantiating
    /// the triangles and which are shared by adjacent triangles, from simple Polygons with heights.
    /// </summary>
    public sealed class Triangulator3D : Triangulator
    {
        /// <summary>
        /// Gets/creates the instance of the Triangulator
        /// </summary>
        [ThreadStatic]
        private static Triangulator3D triangulator3D;

        /// <summary>
        /// Gets/creates the instance of the Triangulator
        /// </summary>
        public static Triangulator3D GetTriangulator()
        {
            // Per-thread instance; a disposed one is replaced on the next request.
            if (triangulator3D == null || triangulator3D.IsDisposed)
            {
                triangulator3D = new();
            }
            return triangulator3D;
        }

        /// <summary>Gets the vertice list that was created</summary>
        public List<DVector3> Vertices { get; } = new List<DVector3>();

        /// <summary>
        /// Gets the count of the vertices in the collection.
        /// </summary>
        public override unsafe int VertexCount => Vertices.Count;

        /// <summary>
        /// Tessellates a contour.
        /// </summary>
        /// <param name="ring"></param>
        protected override unsafe void TriangulateContour(DRing ring)
        {
            // Allocate memory for a single contour
            IntPtr vertexPtr = Marshal.AllocHGlobal(doubleSize * 3 * (ring.Points.Length - 1));
            // Kept alive in allocations because the tessellator may still use these pointers after
            // the contour ends.
            allocations.Add(vertexPtr);
            double* vertices = (double*)vertexPtr.ToPointer();

            double* verts = vertices;
            Glu.gluTessBeginContour(tess);

            var points = ring.Points;
            var heights = ring.PointHeights;
            double standardHeight = 0.0;

            // Without heights every vertex gets standardHeight, so a ring without heights yields a
            // flat mesh at zero.
            if (heights.IsNotDefault())
            {
                // Backwards walk skipping index 0, the closing duplicate; heights share the point
                // index, so heights[i] belongs to points[i].
                for (int i = points.Length - 1; i > 0; --i)
                {
                    DVector2 point = points[i];

                    *verts = point.X;
                    verts[1] = point.Y;
                    verts[2] = heights[i];
                    Glu.gluTessVertex(tess, verts, verts);

                    verts += 3;
                }
            }
            else
            {
                for (int i = points.Length - 1; i > 0; --i)
                {
                    DVector2 point = points[i];

                    *verts = point.X;
                    verts[1] = point.Y;
                    verts[2] = standardHeight;
                    Glu.gluTessVertex(tess, verts, verts);

                    verts += 3;
                }
            }

            Glu.gluTessEndContour(tess);
        }


        /// <summary>
        ///  Generates the vertex callback.
        /// </summary>
        /// <param name="vertex"></param>
        protected override unsafe void callbackVertex(double* vertex)
        {
            int vCount = Vertices.Count;
            // The Z read back here is the height written into the buffer for that vertex.
            Vertices.Add(new DVector3(*vertex, vertex[1], vertex[2]));
            vertexAdded(vCount);
        }

        /// <summary>
        /// Clears the triangulation.
        /// </summary>
        public override unsafe void ClearTriangulation()
        {
            // Clears this list before the base class clears its own triangulation state.
            Vertices.Clear();
            base.ClearTriangulation();
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                Vertices.Clear();
                Vertices.TrimExcess();
            }
            base.Dispose(disposing);
        }
    }
}
