/*
 * Answers repeated spatial questions against one GEOS prepared geometry, which GEOS builds once
 * from a source geometry so that each later test against another geometry is quicker than the
 * plain GeosGeometry predicate. Every method takes the GeosContext, passes the prepared handle
 * first and the other geometry's Handle second, and hands the result to the context to check or
 * convert. GeosGeometry.Prepare creates it, and Dispose destroys the native object once.
 */
using System.Runtime.InteropServices;
using System.Text;
using QUARONEX.LibGo.Vector;

namespace OSGeo.GDAL;

/// <summary>
/// Managed owner of a native GEOS prepared geometry (GEOSPrepare). It refers to the geometry it
/// was prepared from, which must outlive it.
/// </summary>
public sealed class GeosPreparedGeometry : IDisposable
{
    /// <summary>
    /// Set to default by Dispose, so a second call does nothing.
    /// </summary>
    private GeosPreparedGeometryHandle handle;

    internal GeosPreparedGeometry(GeosPreparedGeometryHandle handle)
    {
        this.handle = handle;
    }

    public bool Intersects(GeosGeometry other)
    {
        var context = GeosContext.Get();
        // The cast to byte narrows the native result to the value returnBoolResult reads.
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedIntersects_r(context.Handle, handle, other.Handle));
    }

    public bool Contains(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedContains_r(context.Handle, handle, other.Handle));
    }

    public bool Crosses(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedCrosses_r(context.Handle, handle, other.Handle));
    }

    public bool Disjoint(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedDisjoint_r(context.Handle, handle, other.Handle));
    }

    public bool Overlaps(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedOverlaps_r(context.Handle, handle, other.Handle));
    }

    public bool Touches(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedTouches_r(context.Handle, handle, other.Handle));
    }

    public bool Within(GeosGeometry other)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedWithin_r(context.Handle, handle, other.Handle));
    }

    public bool ContainsXY(double x, double y)
    {
        var context = GeosContext.Get();
        // Tests a bare coordinate without building a point geometry first; its result needs no
        // byte cast.
        return context.returnBoolResult(GeosNativeMethods.GEOSPreparedContainsXY_r(context.Handle, handle, x, y));
    }

    public bool DistanceWithin(GeosGeometry other, double distance)
    {
        var context = GeosContext.Get();
        return context.returnBoolResult((byte)GeosNativeMethods.GEOSPreparedDistanceWithin_r(context.Handle, handle, other.Handle, distance));
    }

    public double Distance(GeosGeometry other)
    {
        var context = GeosContext.Get();
        // The distance leaves through the out parameter only once its status has passed
        // checkResult.
        context.checkResult(GeosNativeMethods.GEOSPreparedDistance_r(context.Handle, handle, other.Handle, out var distance));
        return distance;
    }

    /// <summary>
    /// The DE-9IM intersection matrix of the prepared geometry and the other.
    /// </summary>
    public string Relate(GeosGeometry other)
    {
        var context = GeosContext.Get();
        var matrix = GeosNativeMethods.GEOSPreparedRelate_r(context.Handle, handle, other.Handle);
        // Native C string: it is checked for zero, copied, then freed in finally even if copying
        // throws.
        context.checkNotNull(matrix);
        try
        {
            return Marshal.PtrToStringAnsi(matrix);
        }
        finally
        {
            GeosNativeMethods.GEOSFree_r(context.Handle, matrix);
        }
    }

    public unsafe bool RelatePattern(GeosGeometry other, string pattern)
    {
        var context = GeosContext.Get();
        // Zero-terminated ASCII, because GEOS reads C strings.
        var patternBytes = Encoding.ASCII.GetBytes(pattern + "\0");
        fixed (byte* p = patternBytes)
            return context.returnBoolResult(GeosNativeMethods.GEOSPreparedRelatePattern_r(context.Handle, handle, other.Handle, p));
    }

    /// <summary>
    /// The closest point on the prepared geometry (a) and on the other (b).
    /// </summary>
    public void NearestPoints(GeosGeometry other, out DVector2 a, out DVector2 b)
    {
        var context = GeosContext.Get();
        // Index 0 of the two-point sequence lies on the prepared geometry and index 1 on other;
        // only X and Y are kept.
        using var points = context.returnCoordSeq(GeosNativeMethods.GEOSPreparedNearestPoints_r(context.Handle, handle, other.Handle));
        points.GetXY(0, out var ax, out var ay);
        points.GetXY(1, out var bx, out var by);
        a = new DVector2(ax, ay);
        b = new DVector2(bx, by);
    }

    public void Dispose()
    {
        // Only a live handle is destroyed, and clearing it afterwards keeps a second Dispose from
        // destroying it again.
        if (handle.Ptr != IntPtr.Zero)
        {
            GeosNativeMethods.GEOSPreparedGeom_destroy_r(GeosContext.Get().Handle, handle);
            handle = default;
        }
    }
}
