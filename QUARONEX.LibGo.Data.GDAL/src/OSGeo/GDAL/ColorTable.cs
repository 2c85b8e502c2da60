using QUARONEX.LibGo.Data.GDAL;

namespace OSGeo.GDAL;

/// <summary>
/// GDAL color table manager.
///
/// This is a wrapper for GDALColorTable.
/// </summary>
public sealed class ColorTable : IGdalObject
{
    private GDALColorTableH pointer;

    /// <summary>
    /// Tables returned by a band are created here with isOwned false, so disposing them never
    /// destroys the band's internal table.
    /// </summary>
    internal ColorTable(GDALColorTableH cPtr, bool isOwned)
    {
        IsOwned = isOwned;
        pointer = cPtr;
    }

    /// <summary>
    /// Create color table.
    ///
    /// Construct a new color table with the given color interpretation
    /// set to eInterp.
    /// </summary>
    public ColorTable(GDALPaletteInterp eInterp)
    {
        IsOwned = true;
        Cpl.ResetLastError();
        try
        {
            pointer = GdalApi.GDALCreateColorTable(eInterp);
            // Thrown inside the try, so the finally still runs the last-error check; a native
            // error there replaces this exception.
            if (pointer.Pointer == IntPtr.Zero) throw new Exception("Could not create ColorTable.");
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    //********************************************************************
    // Internal stuff
    //********************************************************************

    internal GDALColorTableH Pointer => pointer;

    //********************************************************************
    // IGdalObject implementation
    //********************************************************************

    /// <inheritdoc />
    public bool IsOwned { get; private set; }

    /// <inheritdoc />
    public void Dispose()
    {
        lock (this)
        {
            // Only tables this wrapper created are destroyed; borrowed tables are only detached.
            if (IsOwned)
            {
                IsOwned = false;
                Cpl.ResetLastError();
                try
                {
                    GdalApi.GDALDestroyColorTable(pointer);
                }
                finally
                {
                    Cpl.CheckLastError();
                }
            }

            pointer = new GDALColorTableH();
        }
    }

    /// <summary>
    /// Fetch color entry as a set of RGB values.
    /// </summary>
    /// <param name="i">The color entry index.</param>
    /// <param name="ce">
    /// The corresponding entry will be copied into this location if it exists.
    /// </param>
    /// <returns>
    /// Non-zero on success, zero if the entry does not exist.
    /// </returns>
    public int GetColorEntryAsRGB(int i, out GDALColorEntry ce)
    {
        Cpl.ResetLastError();
        try
        {
            // Returns zero, not an exception, when the index has no entry.
            return GdalApi.GDALGetColorEntryAsRGB(pointer, i, out ce);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Fetch the number of color entries.
    /// </summary>
    public int GetCount()
    {
        Cpl.ResetLastError();
        try
        {
            return GdalApi.GDALGetColorEntryCount(pointer);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }

    /// <summary>
    /// Set color entry
    /// </summary>
    public void SetColorEntry(int key, ref GDALColorEntry ce)
    {
        Cpl.ResetLastError();
        try
        {
            GdalApi.GDALSetColorEntry(pointer, key, ref ce);
        }
        finally
        {
            Cpl.CheckLastError();
        }
    }
}
