namespace QUARONEX.LibGo.ComputeDevice
{
    /// <summary>
    /// The device built-ins the kernels call, for running the kernels on the processor.
    /// </summary>
    public static class KernelHelpers
    {
        public static float fabs(float value) => MathF.Abs(value);

        public static float sqrt(float value) => MathF.Sqrt(value);

        public static byte max(byte a, byte b) => Math.Max(a, b);

        public static byte min(byte a, byte b) => Math.Min(a, b);

        public static int clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        /// <summary>
        /// The work-group barrier; on the processor each work item runs alone, so there is nothing
        /// to wait for.
        /// </summary>
        public static void syncWorkGroup()
        {
        }
    }
}
