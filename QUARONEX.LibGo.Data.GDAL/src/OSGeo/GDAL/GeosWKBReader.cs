namespace OSGeo.GDAL;

/// <summary>
/// Reads WKB into GEOS geometries. The reader belongs to the context of the thread that created
/// it.
/// </summary>
public sealed class GeosWKBReader : IDisposable
{
    private readonly GeosContext context;
    private GeosWKBReaderHandle handle;

    private GeosWKBReader(GeosContext context, GeosWKBReaderHandle handle)
    {
        this.context = context;
        this.handle = handle;
    }

    public static GeosWKBReader Create()
    {
        var context = GeosContext.Get();
        var handle = GeosNativeMethods.GEOSWKBReader_create_r(context.Handle);
        context.checkNotNull(handle.Ptr);
        return new GeosWKBReader(context, handle);
    }

    /// <summary>
    /// The caller owns the returned geometry. Invalid WKB throws with the GEOS message.
    /// </summary>
    public unsafe GeosGeometry Read(ReadOnlySpan<byte> wkb)
    {
        fixed (byte* data = wkb)
        {
            return context.returnGeometry(GeosNativeMethods.GEOSWKBReader_read_r(context.Handle, handle, (IntPtr)data, (nuint)wkb.Length));
        }
    }

    public void Dispose()
    {
        if (handle.Ptr != IntPtr.Zero)
        {
            GeosNativeMethods.GEOSWKBReader_destroy_r(context.Handle, handle);
            handle = default;
        }
    }
}
