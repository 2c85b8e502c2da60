namespace OSGeo.GDAL
{
    /// <summary>
    /// Resampling method of RasterIO, as in gdal.h. Values 8 to 13 are reserved by GDAL.
    /// </summary>
    public enum GDALRIOResampleAlg
    {
        GRIORA_NearestNeighbour = 0,
        GRIORA_Bilinear = 1,
        GRIORA_Cubic = 2,
        GRIORA_CubicSpline = 3,
        GRIORA_Lanczos = 4,
        GRIORA_Average = 5,
        GRIORA_Mode = 6,
        GRIORA_Gauss = 7,
        GRIORA_RMS = 14
    }
}
