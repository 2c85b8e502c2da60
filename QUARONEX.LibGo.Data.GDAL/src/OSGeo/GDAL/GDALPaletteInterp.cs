namespace OSGeo.GDAL
{
    /// <summary>
    /// Meaning of the four components of a color table entry, as in gdal.h.
    /// </summary>
    public enum GDALPaletteInterp
    {
        GPI_Gray = 0,
        GPI_RGB = 1,
        GPI_CMYK = 2,
        GPI_HLS = 3
    }
}
