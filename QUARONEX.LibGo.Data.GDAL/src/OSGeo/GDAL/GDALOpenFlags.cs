using System;

namespace OSGeo.GDAL
{
    /// <summary>
    /// The GDAL_OF_* flags of GDALOpenEx (gdal.h). GDAL_OF_THREAD_SAFE needs GDAL 3.10 or later.
    /// </summary>
    [Flags]
    public enum GDALOpenFlags : uint
    {
        GDAL_OF_READONLY = 0x00,
        GDAL_OF_UPDATE = 0x01,
        GDAL_OF_RASTER = 0x02,
        GDAL_OF_VECTOR = 0x04,
        GDAL_OF_VERBOSE_ERROR = 0x40,
        GDAL_OF_INTERNAL = 0x80,
        GDAL_OF_THREAD_SAFE = 0x800
    }
}
