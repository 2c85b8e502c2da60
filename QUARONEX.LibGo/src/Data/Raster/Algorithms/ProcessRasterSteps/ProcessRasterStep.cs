/*
 * Base class for raster processing steps. It gives each step a name and a priority and compares
 * steps by priority, so sorting a list of steps puts smaller priorities first.
 */
using QUARONEX.LibGo.Helpers;
using System;

namespace QUARONEX.LibGo.Data.Raster.Algorithms.ProcessRasterSteps
{
    /// <summary>
    /// </summary>
    public abstract class ProcessRasterStep : IProcessRasterStep, IComparable<IProcessRasterStep>
    {
        protected ProcessRasterStep(string name, int priority)
        {
            // A null or empty name falls back to the runtime type's name, for example
            // "FilterRasterStep".
            this.Name = string.IsNullOrEmpty(name) ? this.GetType().Name : name;
            this.Priority = priority;
        }

        public string Name { get; private set; }

        /// <summary>
        /// smaller values are done earlier.
        /// </summary>
        public int Priority { get; private set; }

        public abstract long Process(ProcessInfo processInfo, Helpers.ProcessedPixels processedRaster);

        /// <summary>
        /// Equal priorities compare as 0, so their relative order after sorting is not set by this
        /// method.
        /// </summary>
        public int CompareTo(IProcessRasterStep other) => this.Priority.CompareTo(other.Priority);
    }
}
