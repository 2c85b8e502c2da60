/*
 * Declares a predicate that tells whether a value of T matches the filter.
 */
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;

namespace QUARONEX.LibGo.Helpers;

public interface IFilter<T>
{
    bool MatchesFilter(T t);
}
