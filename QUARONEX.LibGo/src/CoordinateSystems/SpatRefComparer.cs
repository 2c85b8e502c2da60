/*
 * Compares spatial references with SpatRefHelpers.IsEqual; the constant hash code makes hashed
 * collections rely entirely on Equals.
 */
using System.Collections.Generic;


namespace QUARONEX.LibGo.CoordinateSystems
{
    public class SpatRefComparer : IEqualityComparer<ISpatRef>
    {
        public bool Equals(ISpatRef a, ISpatRef b) {
            return SpatRefHelpers.IsEqual(a, b);
        }

        public int GetHashCode(ISpatRef obj) {
            return 0;
        }
    }



}
