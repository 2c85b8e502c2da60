/*
 * Holds three double coordinates in a fixed memory layout, built from separate values or by
 * copying X, Y and Z from a DVector3.
 */
using QUARONEX.LibGo.Vector;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace QUARONEX.LibGo.ComputeDevice
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the fields in order x, y, z with no padding, 24 bytes
    /// in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct double3
    {
        public double x, y, z;

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public double3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining | MethodImplOptions.AggressiveOptimization)]
        public double3(DVector3 vec)
        {
            this.x = vec.X;
            this.y = vec.Y;
            this.z = vec.Z;
        }
    }
}
