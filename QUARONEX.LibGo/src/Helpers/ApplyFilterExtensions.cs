/*
 * Adds one ApplyFilter extension per query kind (sequence, parallel query, queryable), each
 * keeping the items whose value, or selector projection, the filter's MatchesFilter accepts. A
 * null filter returns the source instance unchanged, so callers can pass an optional filter
 * without branching. Filtering is deferred through Where, so filter and selector run only when the
 * result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Helpers
{
    public static class ApplyFilterExtensions
    {
        public static IEnumerable<T> ApplyFilter<T, TE, TF>(this IEnumerable<T> enumerable, TF filter, Func<T, TE> selector) where TF : class, IFilter<TE>
        {
            return filter == null ? enumerable : enumerable.Where(t => filter.MatchesFilter(selector(t)));
        }

        /// <summary>
        /// In the parallel overloads MatchesFilter and selector may run concurrently on several
        /// threads.
        /// </summary>
        public static ParallelQuery<T> ApplyFilter<T, TE, TF>(this ParallelQuery<T> enumerable, TF filter, Func<T, TE> selector) where TF : class, IFilter<TE>
        {
            return filter == null ? enumerable : enumerable.Where(t => filter.MatchesFilter(selector(t)));
        }

        public static ParallelQuery<T> ApplyFilter<T, TF>(this ParallelQuery<T> enumerable, TF filter) where TF : class, IFilter<T>
        {
            return filter == null ? enumerable : enumerable.Where(t => filter.MatchesFilter(t));
        }

        public static IQueryable<T> ApplyFilter<T, TF>(this IQueryable<T> enumerable, TF filter) where TF : class, IFilter<T>
        {
            if (filter == null)
            {
                return enumerable;
            }
            return enumerable.Where(t => filter.MatchesFilter(t));
        }

        public static IQueryable<T> ApplyFilter<T, TE, TF>(this IQueryable<T> enumerable, TF filter, Func<T, TE> selector)
            where TF : class, IFilter<TE>
        {
            if (filter == null)
            {
                return enumerable;
            }
            return enumerable.Where(t => filter.MatchesFilter(selector(t)));
        }
    }
}
