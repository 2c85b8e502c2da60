/*
 * Compares lists by their elements using default equality. Two null lists are equal, and a single
 * null list is unequal. The count check skips SequenceEqual for lists of different length.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    public class ListObjectComparer<T> : IEqualityComparer<List<T>>
    {
        /// <summary>Checks if the lists are equal, taking the actual object into account, not just their references</summary>
        public bool
        Equals(List<T> x, List<T> y)
        {
            if (x == null && y == null)  return true;
            if (x == null || y == null)  return false;
            if (x.Count != y.Count)      return false;

            return x.SequenceEqual(y);
        }

        public int
        GetHashCode(List<T> obj) 
        {
            if (obj == null)
                return 0;

            unchecked 
            {
                // The hash depends on element order. For example, [1, 2] hashes to (19*31+1)*31+2,
                // null elements add 0, and an empty list gives 19.
                int hash = 19;
                foreach (T o in obj)
                    hash = hash * 31 + (o?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
