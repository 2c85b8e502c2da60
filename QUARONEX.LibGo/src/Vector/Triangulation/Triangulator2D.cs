using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Triangulation
{
    /// <summary>
    /// Rapresents a collection of Triangulators that creates triangle-triangle fan indice arrays and a vertice array(List) from the given contours which the lines instantiating
    /// the triangles and which are shared by adjacent triangles, from simple planar Polygons.
    /// </summary>
    public sealed class Triangulator2D : Triangulator
    {
        /// <summary>
        /// Gets/creates the instance of the Triangulator
        /// </summary>
        [ThreadStatic]
        private static Triangulator2D triangulator2D;

        /// <summary>
        /// Gets/creates the instance of the Triangulator
        /// </summary>
        public static Triangulator2D GetTriangulator()
        {
            // The instance is per thread, so each thread gets its own tessellator; a disposed
            // instance is replaced rather than reused.
            if (triangulator2D == null || triangulator2D.IsDisposed)
            {
                triangulator2D = new();
            }
            return triangulator2D;
        }

        /// <summary>
        /// Creates the triangle strips and the vertice list for the triangulated polygon.
        /// </summary>
        /// <param name="polygon"></param>
        /// <param name="outputVertices"></param>
        /// <param name="indices"></param>
        public static void Triangulate(DMultiPolygon polygon, out DVector2[] outputVertices, out int[] indices)
        {
            if (triangulator2D == null || triangulator2D.IsDisposed)
            {
                triangulator2D = new();
            }

            // Clearing first discards anything left from an earlier GetTriangulator caller on this
            // thread, so the output holds only this polygon.
            triangulator2D.ClearTriangulation();

            try
            {
                triangulator2D.TriangulatePolygon(polygon);

                indices = triangulator2D.Indices.ToArray();
                outputVertices = triangulator2D.Vertices.ToArray();
            }
            finally
            {
                // Runs even when tessellation throws, so the next call on this thread starts from
                // an empty vertex and index list.
                triangulator2D.ClearTriangulation();
            }
        }

        /// <summary>
        /// Gets the vertice list that was created
        /// </summary>
        public List<DVector2> Vertices { get; } = new List<DVector2>();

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
            // The buffer is only recorded here and not freed, because the tessellator may keep
            // these pointers until the polygon ends.
            allocations.Add(vertexPtr);
            double* vertices = (double*)vertexPtr.ToPointer();

            double* verts = vertices;
            Glu.gluTessBeginContour(tess);
            var points = ring.Points;

            // Walks the points backwards and stops before index 0, so the closing point, which
            // repeats the first, is skipped; this is why the buffer holds Length - 1 vertices.
            for (int i = points.Length - 1; i > 0; --i)
            {
                DVector2 point = points[i];

                *verts = point.X;
                verts[1] = point.Y;
                // Z is fixed at zero; the tessellator still takes three doubles per vertex.
                verts[2] = 0;
                // The same pointer is passed as coordinates and as vertex data, so callbackVertex
                // reads the coordinates back from it.
                Glu.gluTessVertex(tess, verts, verts);

                verts += 3;
            }

            Glu.gluTessEndContour(tess);
        }


        /// <summary>
        ///  Generates the vertex callback.
        /// </summary>
        /// <param name="vertex"></param>
        protected override unsafe void callbackVertex(double* vertex)
        {
            // The index of the new vertex is its position in Vertices before it is added.
            int vCount = Vertices.Count;
            Vertices.Add(new DVector2(*vertex, vertex[1]));
            vertexAdded(vCount);
        }

        /// <summary>
        /// Gets the vertice array and indice array for the created triangulation.
        /// </summary>
        /// <param name="outputVertices"></param>
        /// <param name="indices"></param>
        public void GetTriangulation(out DVector2[] outputVertices, out int[] indices)
        {
            outputVertices = Vertices.ToArray();
            indices = listIndices.ToArray();
            // Clearing after copying leaves the shared instance empty for the next polygon.
            ClearTriangulation();
        }

        /// <summary>
        /// Clears the triangulation.
        /// </summary>
        public override unsafe void ClearTriangulation()
        {
            Vertices.Clear();
            base.ClearTriangulation();
        }

        protected override void Dispose(bool disposing)
        {
            // Only releases the list storage once; the base class handles the native side.
            if (!disposed)
            {
                Vertices.Clear();
                Vertices.TrimExcess();
            }
            base.Dispose(disposing);
        }
    }
}
