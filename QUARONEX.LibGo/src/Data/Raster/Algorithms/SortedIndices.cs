/*
 * Buckets pixel indices by integer distance so they can be enumerated from the largest distance
 * down, optionally shuffled within each bucket by a generator seeded with 0, so the order repeats
 * for each new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARONEX.LibGo.Indices;

namespace QUARONEX.LibGo.Data.Raster.Algorithms;

public class SortedIndices
{
    /// <summary>
    /// Drops trailing buckets that were already empty and clears the rest, keeping their lists for
    /// reuse.
    /// </summary>
    public void Clear()
    {
        bool empty = true;
        for (int i = lists.Count - 1; i >= 0; i--)
        {
            var list = lists[i];
            if (empty && list.Count == 0)
            {
                lists.RemoveAt(i);
            }
            else
            {
                list.Clear();
                empty = false;
            }
        }
    }
    public void Add(Index2 index, int dist)
    {
        // Buckets are created up to dist, so a negative dist throws.
        while (dist >= lists.Count)
        {
            lists.Add(new());
        }
        lists[dist].Add(index);
    }
    public IEnumerable<Index2> EnumerateDown()
    {
        for (int i = lists.Count - 1; i >= 0; i--)
        {
            var list = lists[i];
            foreach (var ind in list)
            {
                yield return ind;
            }
        }
    }
    /// <summary>
    /// The shuffle works in place: each yielded item's slot is overwritten by the last unvisited
    /// one, so the enumeration rewrites every bucket it visits. Buckets below minDist are not
    /// yielded.
    /// </summary>
    public IEnumerable<Index2> EnumerateDownShuffled(int minDist)
    {
        for (int i = lists.Count - 1; i >= minDist; i--)
        {
            var list = lists[i];
            int j;
            Index2 m;
            for (int n = list.Count - 1; n >= 0; n--)
            {
                j = rand.Next(n + 1);
                m = list[j];
                list[j] = list[n];
                yield return m;
            }
        }
    }

    private readonly List<List<Index2>> lists = new();
    private readonly Random rand = new(0);
}
