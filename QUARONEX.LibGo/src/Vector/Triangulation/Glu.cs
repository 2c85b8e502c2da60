// P/Invoke of the GLU polygon tessellator (glu32.dll, a Windows system library) with only the entry points the
// triangulators call.
using System;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.Vector.Triangulation
{
    /// <summary>
    /// Raw bindings only: tessellator handles are plain IntPtr values and must be freed with
    /// gluDeleteTess.
    /// </summary>
    internal static unsafe class Glu
    {
        private const string Library = "glu32";

        /// <summary>
        /// Values for the which argument of gluTessCallback, naming the callback being set.
        /// </summary>
        public const int GLU_TESS_BEGIN = 100100;
        public const int GLU_TESS_VERTEX = 100101;
        public const int GLU_TESS_END = 100102;
        public const int GLU_TESS_ERROR = 100103;
        public const int GLU_TESS_COMBINE = 100105;

        /// <summary>
        /// Primitive kinds the begin callback can report; the vertices that follow form separate
        /// triangles, a strip or a fan.
        /// </summary>
        public const int GL_TRIANGLES = 4;
        public const int GL_TRIANGLE_STRIP = 5;
        public const int GL_TRIANGLE_FAN = 6;

        [DllImport(Library)] public static extern IntPtr gluNewTess();
        [DllImport(Library)] public static extern void gluDeleteTess(IntPtr tess);
        [DllImport(Library)] public static extern void gluTessCallback(IntPtr tess, int which, IntPtr callback);
        /// <summary>
        /// Call order: BeginPolygon, then for each contour BeginContour, its vertices and
        /// EndContour, then EndPolygon, which runs the tessellation and the callbacks.
        /// </summary>
        [DllImport(Library)] public static extern void gluTessBeginPolygon(IntPtr tess, IntPtr polygonData);
        [DllImport(Library)] public static extern void gluTessEndPolygon(IntPtr tess);
        [DllImport(Library)] public static extern void gluTessBeginContour(IntPtr tess);
        [DllImport(Library)] public static extern void gluTessEndContour(IntPtr tess);
        /// <summary>
        /// location points at x, y and z; data comes back unchanged in the vertex callback.
        /// </summary>
        [DllImport(Library)] public static extern void gluTessVertex(IntPtr tess, double* location, double* data);
    }
}
