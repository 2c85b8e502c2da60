using System.Numerics;

namespace QUARONEX.LibGo.Helpers
{
    public static partial class MiscHelpers
    {
        /// <summary>
        /// The smallest multiple of multiple that is not below value, e.g. 10 with 8 gives 16 and 16
        /// gives 16; for positive numbers.
        /// </summary>
        public static T GetLargerMultipleOf<T>(this T value, T multiple) where T : IBinaryInteger<T> => DivRoundUp(value, multiple) * multiple;
    }
}
