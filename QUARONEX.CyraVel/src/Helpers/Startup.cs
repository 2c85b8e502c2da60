namespace QUARONEX.CyraVel.Helpers
{
    /// <summary>
    /// Start of a desktop program whose library providers are registered by its own
    /// IDependencyInitializer; the rest of the start (app config, licence checks, splash, update
    /// check, main window, -TestConsistencyOnly) is Program's.
    /// </summary>
    public static class Startup
    {
        /// <summary>
        /// Returns the process exit code: 0 after the main window closes or after initialisation with
        /// -TestConsistencyOnly, a negative value when the start fails or a licence check stops it.
        /// </summary>
        public static int Start(bool isExpress, IDependencyInitializer dependencyInitializer, string[] args)
        {
            return Program.Run(isExpress, dependencyInitializer, args);
        }
    }
}
