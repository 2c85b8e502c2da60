namespace OSGeo.GDAL;

/// <summary>
/// Managed wrapper of a native GEOS coordinate sequence. An owned sequence is destroyed on
/// Dispose; a non-owned one belongs to a geometry and is only let go.
/// </summary>
internal sealed class GeosCoordSequence : IDisposable
{
    private GeosCoordSequenceHandle handle;
    private readonly bool isOwned;

    internal GeosCoordSequence(GeosCoordSequenceHandle handle, bool isOwned)
    {
        this.handle = handle;
        this.isOwned = isOwned;
    }

    /// <summary>
    /// Reads the X and Y of the coordinate at idx.
    /// </summary>
    internal void GetXY(uint idx, out double x, out double y)
    {
        var context = GeosContext.Get();
        context.checkNotZeroResult(GeosNativeMethods.GEOSCoordSeq_getXY_r(context.Handle, handle, idx, out x, out y));
    }

    public void Dispose()
    {
        if (isOwned && handle.Ptr != IntPtr.Zero)
            GeosNativeMethods.GEOSCoordSeq_destroy_r(GeosContext.Get().Handle, handle);

        handle = default;
    }
}
