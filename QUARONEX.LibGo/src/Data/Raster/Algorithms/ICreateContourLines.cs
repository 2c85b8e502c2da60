/*
 * Declares a contour-line generator. It writes isolines from a DEM raster within an index extent
 * to a shape file, using an interval, a base line, fixed levels and smoothing. Each implementation
 * reports a Priority so that callers can choose among several.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public interface ICreateContourLines
{
    /// <summary>
    /// higher values are preferred
    /// </summary>
    int Priority { get; }
    
    void CreateContourLines(ProcessInfo processInfo, DataRaster dem, IndexExtent indexExtent, string isoShapeFile, double interval, 
        double baseLine, double[] fixedLevels, double smoothing);
}
