using System.Collections.Generic;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Represents a mean position (in 2 or 3 dimensions) and the number of positions it represents.
/// </summary>
public readonly partial struct Mean3D
{
    /// <summary>
    /// Position of this mean.
    /// </summary>
    public readonly DVector3 Position;

    /// <summary>
    /// The number of positions this mean represents.
    /// </summary>
    public readonly int Count;


    /// <summary>
    /// Initializes a new instance of the <see cref="Mean3D"/> struct.
    /// </summary>
    /// <param name="pos">Position of the mean.</param>
    public Mean3D(DVector3 pos)
    {
        Position = pos;
        // A mean built from one position represents exactly that one position.
        Count = 1;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Mean3D"/> struct.
    /// </summary>
    /// <param name="pos">Position of the mean.</param>
    /// <param name="count">Number of positions this mean represents.</param>
    public Mean3D(DVector3 pos, int count)
    {
        Position = pos;
        // The count is taken as given and not checked, so callers have to pass a positive value
        // for the weights of later merges to stay meaningful.
        Count = count;
    }

    /// <summary>
    /// Initializes a list of distinct means, one for each of the given positions.
    /// </summary>
    /// <param name="points">Points to initialize the means with.</param>
    /// <returns>List of distinct means, one for each of the given positions.</returns>
    public static List<Mean3D> InitMeans(ICollection<DVector3> points)
    {
        // Reserving capacity up front avoids regrowing the list, since the loop always adds
        // exactly one mean per point.
        var res = new List<Mean3D>(points.Count);
        foreach (var point in points)
        {
            res.Add(new Mean3D(point));
        }
        return res;
    }

    /// <summary>
    /// Merges means that fulfill the given criteria.
    /// </summary>
    /// <typeparam name="T">Type of the merge criteria, to check whether two means can be merged. Use a value type for this
    /// to avoid a performance penalty.</typeparam>
    /// <param name="processInfo">Information for Progress and Cancellation.</param>
    /// <param name="means">List of means to merge. The list will not be modified, instead a new list will be created and returned.</param>
    /// <param name="helperList">Optional helper list to re-use (not necessary), which will be swapped with the input list if merges occurred.</param>
    /// <param name="checkMerge">Used to check whether two given means can merge.</param>
    /// <returns>True if merges occurred and <paramref name="means"/> and <paramref name="helperList"/> are now swapped, false otherwise.</returns>
    [UnsafeMultiRef]
    public static bool MergeMeans<T>(ProcessInfo processInfo, ref List<Mean3D> means, ref List<Mean3D> helperList, T checkMerge) where T : struct, ICheckMerge
    {
        // Holds indices that have already been absorbed into an earlier mean, so that no mean is
        // merged twice in one pass.
        var usedMeans = new UniqueList<int>();
        var lastMeanIx = means.Count - 1;
        // The helper list is cleared even when no merge happens, so its old contents are always
        // discarded.
        helperList ??= new List<Mean3D>();
        helperList.Clear();
        var canMerge = false;
        for (var i = 0; i <= lastMeanIx; i++)
        {
            processInfo.ThrowIfCancellationRequested();
            // Skips a mean that an earlier outer iteration has already absorbed, so that it is not
            // emitted a second time.
            if (usedMeans.Contains(i))
            {
                continue;
            }

            var left = means[i];
            // Merge candidates are compared against the original left mean, not against the
            // growing result, so the merged position cannot drift to reach means outside the
            // tolerance of left.
            var mergeResult = left;
            // Only indices after i are checked, because every earlier pair was already examined
            // when the smaller index was the outer one.
            for (var j = i + 1; j <= lastMeanIx; j++)
            {
                if (usedMeans.Contains(j))
                {
                    continue;
                }

                var right = means[j];

                // For example, with a tolerance of 1, means at x = 0, 0.8 and 1.6 merge only the
                // first two in this pass, because 1.6 is more than 1 away from 0.
                if (checkMerge.CanBeMerged(left, right))
                {
                    // merge means
                    usedMeans.Add(j);
                    mergeResult = Merge(mergeResult, right);

                    // add all from before to helper list
                    if (!canMerge)
                    {
                        // Means before i were copied unchanged until the first merge; they are
                        // written now so the helper list keeps input order, and this happens only
                        // once.
                        for (var k = 0; k < i; k++)
                        {
                            helperList.Add(means[k]);
                        }
                    }
                    canMerge = true;
                }
            }

            // Means are written only after the first merge has happened, so a pass without merges
            // adds nothing and allocates nothing.
            if (canMerge)
            {
                helperList.Add(mergeResult);
            }
        }

        // Swapping the references returns the merged list through means without copying it; the
        // caller's old list becomes the helper list for the next pass.
        if (canMerge)
        {
            MiscHelpers.Swap(ref means, ref helperList);
        }

        // A caller can repeat the call until it returns false, because one pass only merges means
        // that are close to the same left mean.
        return canMerge;
    }

    /// <summary>
    /// Creates an array of positions from a list of means.
    /// </summary>
    /// <param name="means">Means to create the array of positions from.</param>
    /// <returns>The positions of this instance.</returns>
    public static DVector3[] GetPositionsArray(List<Mean3D> means)
    {
        // The array has the same length and order as the means, so index i of the result belongs
        // to means[i].
        var res = new DVector3[means.Count];
        for (var i = 0; i < res.Length; i++)
        {
            res[i] = means[i].Position;
        }
        return res;
    }

    /// <summary>
    /// Criteria to merge two means.
    /// </summary>
    public readonly partial struct CheckMerge2D : ICheckMerge
    {
        /// <summary>
        /// Maximum distance squared (within XY dimensions) that two means can have to be merged.
        /// </summary>
        public readonly double ToleranceSq;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mean3D.CheckMerge2D"/> struct.
        /// </summary>
        /// <param name="tolerance">Maximum distance (within XY dimensions) that two means can have to be merged.</param>
        public CheckMerge2D(double tolerance)
        {
            // The squared tolerance is kept so the check can compare squared distances and skip a
            // square root; for example, a tolerance of 0.5 is stored as 0.25.
            ToleranceSq = tolerance * tolerance;
        }
    }

    /// <summary>
    /// Criteria to merge two means.
    /// </summary>
    public readonly partial struct CheckMerge3D : ICheckMerge
    {
        /// <summary>
        /// Maximum distance squared (within XY dimensions) that two means can have to be merged.
        /// </summary>
        public readonly double ToleranceSq;

        /// <summary>
        /// Factor used to determine the distance within Z dimension.
        /// </summary>
        public readonly double ZFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="Mean3D.CheckMerge3D"/> struct.
        /// </summary>
        /// <param name="tolerance">Maximum distance (within XY dimensions) that two means can have to be merged.</param>
        /// <param name="zFactor">Factor used to determine the distance within Z dimension.</param>
        public CheckMerge3D(double tolerance, double zFactor)
        {
            // The tolerance is squared here in the same way as in CheckMerge2D; the Z factor is
            // stored as given.
            ToleranceSq = tolerance * tolerance;
            ZFactor = zFactor;
        }
    }

    /// <summary>
    /// Criteria to merge two means.
    /// </summary>
    public interface ICheckMerge
    {
        /// <summary>
        /// Checks if the two given means fulfill the required criteria to be merged.
        /// </summary>
        /// <param name="left">Left mean.</param>
        /// <param name="right">Right mean.</param>
        /// <returns>True if the means can be merged, false otherwise.</returns>
        bool CanBeMerged(Mean3D left, Mean3D right);
    }
}
