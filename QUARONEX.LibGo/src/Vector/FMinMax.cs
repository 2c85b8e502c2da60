/*
 * Holds an immutable pair of float bounds and derives their span and linear interpolation between
 * them.
 */
using System;
using System.Numerics;
using Silk.NET.Maths;

#pragma warning disable CS0660,CS0661
// ReSharper disable InconsistentNaming

namespace QUARONEX.LibGo.Vector
{
    public readonly struct FMinMax
    {
        public readonly float Min;
        public readonly float Max;
        public float Range => Max - Min;

        public FMinMax(float min, float max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// With Min 2 and Max 6, an amount of 0.5 gives 4; amounts outside 0 to 1 extrapolate past
        /// the bounds.
        /// </summary>
        public float Lerp(float amount) => (1f - amount) * Min + amount * Max;
    }
}
