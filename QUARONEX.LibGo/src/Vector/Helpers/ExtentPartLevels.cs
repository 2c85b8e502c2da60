/*
 * Builds a lookup tree over an array of extent parts, so spatial queries only descend into groups
 * whose combined extent passes the test. Level 0 holds the given parts. Each higher level merges
 * runs of up to 16 entries of the level below into one part; its first and last indices point back
 * into that lower level, and its extent covers them all. Every query starts at the top level and
 * recurses into a group's index range only when the group's extent matches, yielding level 0 parts
 * lazily. GetIntersectingPairs walks two such trees at once.
 */
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector.Helpers;

public class ExtentPartLevels
{
    /// <summary>
    /// Inputs with at most this many parts get no grouping levels, so queries scan every part
    /// directly.
    /// </summary>
    private const int MaxCount = 128;
    /// <summary>
    /// Number of lower-level entries merged into one part of the next level.
    /// </summary>
    private const int GroupedCount = 16;
    /// <summary>
    /// Grouping stops once a new level would hold fewer than this many parts. For 1000 parts the
    /// levels are 1000, 63 and 4; merging the 4 would give a single part, so the loop ends there.
    /// </summary>
    private const int AddLevelThreshold = 4;

    /// <summary>
    /// Index 0 is the input array and the last entry is the coarsest level. The firstIndex and
    /// lastIndex of a part at level n index into level n - 1.
    /// </summary>
    public readonly ExtentPart[][] extentPartsAll;
    /// <summary>
    /// Union of the extents of the top level, which covers every input part.
    /// </summary>
    public readonly Extent Extent;

    public ExtentPartLevels(ExtentPart[] extentParts)
    {
        if (extentParts.Length <= MaxCount)
        {
            extentPartsAll = [extentParts];
        }
        else
        {
            List<ExtentPart[]> allParts = [extentParts];
            var prevParts = extentParts;
            while (true)
            {
                // Rounds up so a trailing short group still gets a part. For example, 129 parts
                // give 9 groups, and the last group holds only index 128.
                var newSize = MiscHelpers.DivRoundUp(prevParts.Length, GroupedCount);
                // The input here has more than 128 parts, so the first pass yields at least 9
                // groups and at least one extra level is always added.
                if (newSize < AddLevelThreshold)
                    break;

                var newParts = new ExtentPart[newSize];
                for (var i = 0; i < newSize; i++)
                {
                    var startIndex = i * GroupedCount;
                    // Clamps the last group to the end of the lower level. lastIndex is inclusive,
                    // matching the <= loops in every query.
                    var lastIndex = Math.Min(startIndex + GroupedCount, prevParts.Length) - 1;

                    var e = prevParts[startIndex].extent;
                    for (var index = startIndex + 1; index <= lastIndex; index++)
                    {
                        e.Include(prevParts[index].extent);
                    }

                    // The indices refer into prevParts, the level just below, and the queries use
                    // them as the child range to descend into.
                    newParts[i] = new ExtentPart(startIndex, lastIndex, e);
                }

                allParts.Add(newParts);
                prevParts = newParts;
            }

            extentPartsAll = allParts.ToArray();
        }

        // The input must hold at least one part, since the first top-level entry seeds the total
        // extent.
        var lastLevel = extentPartsAll[^1];
        var extent = lastLevel[0].extent;
        for (var i = 1; i < lastLevel.Length; i++)
        {
            extent.Include(lastLevel[i].extent);
        }

        Extent = extent;
    }

    /// <summary>
    /// Lazily yields every pair of level 0 parts, one from this tree and one from other, whose
    /// extents intersect within tolerance. Both traversals start from their own top level, so the
    /// two trees may have different depths.
    /// </summary>
    public IEnumerable<(ExtentPart, ExtentPart)> GetIntersectingPairs(ExtentPartLevels other,
        double tolerance)
    {
        var level = extentPartsAll.Length - 1;
        var otherLevel = other.extentPartsAll.Length - 1;
        return getIntersectingPairs(tolerance, level, 0, extentPartsAll[level].Length - 1, other, otherLevel, 0,
            other.extentPartsAll[otherLevel].Length - 1);
    }

    /// <summary>
    /// Tests every part in one index range of this tree against every part in a range of the other.
    /// For a matching pair it either yields the pair, when both sides are at level 0, or descends
    /// one side. The side with the higher level, or this side when the levels are equal, is
    /// replaced by the matching part's child range, while the other side is held to that single
    /// matching part.
    /// </summary>
    private IEnumerable<(ExtentPart, ExtentPart)> getIntersectingPairs(
        double tolerance,
        int level, int startIndex, int endIndex,
        ExtentPartLevels other, int otherLevel, int otherStartIndex, int otherEndIndex)
    {
        var extentParts = extentPartsAll[level];
        var otherExtentParts = other.extentPartsAll[otherLevel];

        for (var i = startIndex; i <= endIndex; i++)
        {
            var extentPart = extentParts[i];

            for (var j = otherStartIndex; j <= otherEndIndex; j++)
            {
                var otherPart = otherExtentParts[j];

                if (Extent.IntersectsWithTolerance(extentPart.extent, otherPart.extent, tolerance))
                {
                    if (level == 0 && otherLevel == 0)
                    {
                        yield return (extentPart, otherPart);
                        continue;
                    }

                    if (level >= otherLevel)
                    {
                        foreach (var tuple in getIntersectingPairs(tolerance, level - 1,
                                     extentPart.firstIndex, extentPart.lastIndex,
                                     other, otherLevel, j, j))
                        {
                            yield return tuple;
                        }
                    }
                    else
                    {
                        // Reached only when other is at a higher level; this side stays fixed to
                        // part i while other's children are tested against it.
                        foreach (var tuple in getIntersectingPairs(tolerance, level, i, i,
                                     other, otherLevel - 1,
                                     otherPart.firstIndex, otherPart.lastIndex))
                        {
                            yield return tuple;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Yields the level 0 parts whose extents intersect the given extent, skipping whole groups
    /// whose combined extent misses it.
    /// </summary>
    public IEnumerable<ExtentPart> GetIntersectingParts(Extent extent)
    {
        var level = extentPartsAll.Length - 1;
        return getIntersectingParts(extent, level, 0, extentPartsAll[level].Length - 1);
    }

    private IEnumerable<ExtentPart> getIntersectingParts(Extent extent,
        int level, int startIndex, int endIndex)
    {
        var extentParts = extentPartsAll[level];

        for (var i = startIndex; i <= endIndex; i++)
        {
            if (!Extent.Intersects(extentParts[i].extent, extent))
                continue;

            var extentPart = extentParts[i];

            if (level == 0)
            {
                yield return extentPart;
                continue;
            }

            // Recurses into the child range one level down, so results come out in index order
            // within each group.
            foreach (var part in getIntersectingParts(extent, level - 1, extentPart.firstIndex,
                         extentPart.lastIndex))
            {
                yield return part;
            }
        }
    }

    /// <summary>
    /// Same descent as GetIntersectingParts, but each extent's isPointInsideWithTolerance check for
    /// p is the filter at every level.
    /// </summary>
    public IEnumerable<ExtentPart> GetPartsWherePointIsInsideWithTolerance(DVector2 p, double tolerance)
    {
        var level = extentPartsAll.Length - 1;
        return getPartsWherePointIsInsideWithTolerance(p, tolerance, level, 0,
            extentPartsAll[level].Length - 1);
    }

    private IEnumerable<ExtentPart> getPartsWherePointIsInsideWithTolerance(DVector2 p, double tolerance, int level,
        int startIndex, int endIndex)
    {
        var extentParts = extentPartsAll[level];

        for (var i = startIndex; i <= endIndex; i++)
        {
            if (!extentParts[i].extent.isPointInsideWithTolerance(p, tolerance))
                continue;

            var extentPart = extentParts[i];

            if (level == 0)
            {
                yield return extentPart;
                continue;
            }

            foreach (var part in getPartsWherePointIsInsideWithTolerance(p, tolerance, level - 1,
                         extentPart.firstIndex, extentPart.lastIndex))
            {
                yield return part;
            }
        }
    }

    /// <summary>
    /// Same descent, keeping at every level only the parts whose extent passes isYInside for y.
    /// </summary>
    public IEnumerable<ExtentPart> GetPartsWhereYIsInside(double y)
    {
        var level = extentPartsAll.Length - 1;
        return getPartsWhereYIsInside(y, level, 0, extentPartsAll[level].Length - 1);
    }

    private IEnumerable<ExtentPart> getPartsWhereYIsInside(double y, int level, int startIndex, int endIndex)
    {
        var extentParts = extentPartsAll[level];

        for (var i = startIndex; i <= endIndex; i++)
        {
            if (!extentParts[i].extent.isYInside(y))
                continue;

            var extentPart = extentParts[i];

            if (level == 0)
            {
                yield return extentPart;
                continue;
            }

            foreach (var part in getPartsWhereYIsInside(y, level - 1, extentPart.firstIndex, extentPart.lastIndex))
            {
                yield return part;
            }
        }
    }

    /// <summary>
    /// Same descent, filtering with isXInside for x.
    /// </summary>
    public IEnumerable<ExtentPart> GetPartsWhereXIsInside(double x)
    {
        var level = extentPartsAll.Length - 1;
        return getPartsWhereXIsInside(x, level, 0, extentPartsAll[level].Length - 1);
    }

    private IEnumerable<ExtentPart> getPartsWhereXIsInside(double x, int level, int startIndex, int endIndex)
    {
        var extentParts = extentPartsAll[level];

        for (var i = startIndex; i <= endIndex; i++)
        {
            if (!extentParts[i].extent.isXInside(x))
                continue;

            var extentPart = extentParts[i];

            if (level == 0)
            {
                yield return extentPart;
                continue;
            }

            foreach (var part in getPartsWhereXIsInside(x, level - 1, extentPart.firstIndex, extentPart.lastIndex))
            {
                yield return part;
            }
        }
    }
}
