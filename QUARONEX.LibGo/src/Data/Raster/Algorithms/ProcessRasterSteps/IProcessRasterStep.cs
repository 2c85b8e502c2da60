using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    public interface IProcessRasterStep : IComparable<IProcessRasterStep>
    {
        /// <summary>
        /// every pixel excactly one time. should not fail
        /// </summary>
        long Process(ProcessInfo processInfo, ProcessedPixels processedRaster);

        /// <summary>
        /// each step should have a unique name. Starts with band name underscore step name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// higher priority is run later
        /// </summary>
        int Priority { get; }
    }


    /// <summary>
    /// Plane that is subtracted before processing.
    /// </summary>
    public enum MeanPlaneMode
    {
        None,
        Mean,
        Const0,
    }
}
