using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.Vector.Helpers
{
    public readonly struct DVector2Comparer : IComparer<DVector2>
    {
        /// <summary>
        /// Compares (a.X + a.Y) with (b.X + b.Y)
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public int Compare(DVector2 a, DVector2 b)
        {
            // Orders by X + Y only, so distinct points with equal sums, such as (1, 2) and (2, 1),
            // compare as equal.
            return (a.X + a.Y).CompareTo(b.X + b.Y);
        }
    }
}
