using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Vector.Triangulation
{
    /// <summary>
    /// Base of the GLU tessellator triangulators: feeds each polygon's rings to the tessellator (through
    /// <see cref="TriangulateContour"/>) and turns the triangles, strips and fans it reports into triangle indices
    /// (three a triangle) over the vertices the derived class collects in <see cref="callbackVertex"/>.
    /// </summary>
    public abstract unsafe class Triangulator : IDisposable
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void BeginCallback(int type);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void VertexCallback(double* vertex);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void EndCallback();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void ErrorCallback(int error);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate void CombineCallback(double* coords, IntPtr vertexData, float* weight, double** outData);

        protected const int doubleSize = sizeof(double);

        /// <summary>
        /// The native tessellator.
        /// </summary>
        protected readonly IntPtr tess;

        /// <summary>
        /// Vertex buffers handed to the tessellator; freed when the polygon is done.
        /// </summary>
        protected readonly List<IntPtr> allocations = new List<IntPtr>();

        protected readonly List<int> listIndices = new List<int>();

        protected bool disposed;

        // Kept as fields so the delegates live as long as the tessellator calls them.
        private readonly BeginCallback beginCallback;
        private readonly VertexCallback vertexCallback;
        private readonly EndCallback endCallback;
        private readonly ErrorCallback errorCallback;
        private readonly CombineCallback combineCallback;

        private int primitiveType;
        private int primitiveCount;
        private int firstIndex;
        private int previousIndex;
        private int error;

        protected Triangulator()
        {
            tess = Glu.gluNewTess();
            beginCallback = type => { primitiveType = type; primitiveCount = 0; };
            vertexCallback = vertex => callbackVertex(vertex);
            endCallback = () => { };
            errorCallback = e => error = e;
            combineCallback = (coords, vertexData, weight, outData) =>
            {
                // The new vertex at an intersection lives in a buffer of its own, freed with the others.
                IntPtr ptr = Marshal.AllocHGlobal(doubleSize * 3);
                allocations.Add(ptr);
                double* v = (double*)ptr.ToPointer();
                v[0] = coords[0];
                v[1] = coords[1];
                v[2] = coords[2];
                *outData = v;
            };
            Glu.gluTessCallback(tess, Glu.GLU_TESS_BEGIN, Marshal.GetFunctionPointerForDelegate(beginCallback));
            Glu.gluTessCallback(tess, Glu.GLU_TESS_VERTEX, Marshal.GetFunctionPointerForDelegate(vertexCallback));
            Glu.gluTessCallback(tess, Glu.GLU_TESS_END, Marshal.GetFunctionPointerForDelegate(endCallback));
            Glu.gluTessCallback(tess, Glu.GLU_TESS_ERROR, Marshal.GetFunctionPointerForDelegate(errorCallback));
            Glu.gluTessCallback(tess, Glu.GLU_TESS_COMBINE, Marshal.GetFunctionPointerForDelegate(combineCallback));
        }

        public bool IsDisposed => disposed;

        /// <summary>
        /// Triangle indices, three a triangle.
        /// </summary>
        public List<int> Indices => listIndices;

        public abstract int VertexCount { get; }

        /// <summary>
        /// Hands one ring to the tessellator between gluTessBeginContour and gluTessEndContour.
        /// </summary>
        protected abstract void TriangulateContour(DRing ring);

        /// <summary>
        /// Adds the vertex the tessellator reports and calls <see cref="vertexAdded"/> with its index.
        /// </summary>
        protected abstract void callbackVertex(double* vertex);

        /// <summary>
        /// Adds the triangles the vertex completes in the current triangle list, strip or fan.
        /// </summary>
        protected void vertexAdded(int index)
        {
            int count = primitiveCount++;
            if (primitiveType == Glu.GL_TRIANGLES)
            {
                listIndices.Add(index);
            }
            else if (count == 0)
            {
                firstIndex = index;
            }
            else if (count >= 2)
            {
                if (primitiveType == Glu.GL_TRIANGLE_FAN)
                {
                    listIndices.Add(firstIndex);
                    listIndices.Add(previousIndex);
                }
                else
                {
                    // Every second strip triangle is turned round so that all keep one winding.
                    bool even = count % 2 == 0;
                    listIndices.Add(even ? firstIndex : previousIndex);
                    listIndices.Add(even ? previousIndex : firstIndex);
                    firstIndex = previousIndex;
                }
                listIndices.Add(index);
            }
            previousIndex = index;
        }

        /// <summary>
        /// Adds the triangles of each polygon part, its holes left out.
        /// </summary>
        public void TriangulatePolygon(DMultiPolygon polygon)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().Name);
            try
            {
                foreach (DSinglePolygon part in polygon.Polygons)
                {
                    error = 0;
                    Glu.gluTessBeginPolygon(tess, IntPtr.Zero);
                    TriangulateContour(part.ExRing);
                    foreach (DRing ring in part.InRings)
                        TriangulateContour(ring);
                    Glu.gluTessEndPolygon(tess);
                    if (error != 0)
                        throw new Exception($"The GLU tessellator failed (error {error}).");
                }
            }
            finally
            {
                freeAllocations();
            }
        }

        public virtual void ClearTriangulation()
        {
            listIndices.Clear();
        }

        private void freeAllocations()
        {
            foreach (IntPtr ptr in allocations)
                Marshal.FreeHGlobal(ptr);
            allocations.Clear();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                freeAllocations();
                Glu.gluDeleteTess(tess);
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Triangulator()
        {
            Dispose(false);
        }
    }
}
