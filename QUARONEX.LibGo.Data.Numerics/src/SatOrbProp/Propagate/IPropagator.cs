namespace QUARONEX.LibGo.Data.Numerics.SatOrbProp.Propagate
{
    /// <summary>
    /// Interface for a generic propagator.
    /// </summary>
    public interface IPropagator
    {
        /// <summary>
        /// Propagate state vectors from the element epoch up to some time in the future.
        /// </summary>
        /// <param name="tsince">Start time.</param>
        /// <returns></returns>
        OrbitalState propagate(double tsince);
        /// <summary>
        /// Get the name of the propagator.
        /// </summary>
        /// <returns></returns>
        string getName();
        /// <summary>
        /// Get whether the propagator is a deep-space propagator.
        /// </summary>
        /// <returns>True if is deep-space propagator.</returns>
        bool isDeep();
    }
}
