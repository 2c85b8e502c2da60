/*
 * Declares computing the unique values of a raster into a UniqueValueColors set. It reports
 * whether the set changed and can also return the unused values. A second method returns quantiles
 * for a given class count.
 */
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Drawing;

public interface IUniqueValueColorsComputer
{
    void ComputeUniqueValues(ProcessInfo processInfo, UniqueValueColors uniqueValues, out bool modified, bool determineUnusedValues, out double[] unusedValues);
    double[] GetQuantiles(ProcessInfo processInfo, int classCount);
}
