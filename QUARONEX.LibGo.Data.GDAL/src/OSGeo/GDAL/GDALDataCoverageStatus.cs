using System;

namespace OSGeo.GDAL
{
    /// <summary>
    /// Flags of GDALGetDataCoverageStatus (GDAL_DATA_COVERAGE_STATUS_* in gdal.h); the result may
    /// combine several of them.
    /// </summary>
    [Flags]
    public enum GDALDataCoverageStatus
    {
        GDAL_DATA_COVERAGE_STATUS_UNIMPLEMENTED = 0x01,
        GDAL_DATA_COVERAGE_STATUS_DATA = 0x02,
        GDAL_DATA_COVERAGE_STATUS_EMPTY = 0x04
    }
}
