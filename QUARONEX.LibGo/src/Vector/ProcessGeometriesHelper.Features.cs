using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Data.Feature;

namespace QUARONEX.LibGo.Vector;

// The feature-row groups of ProcessGeometriesHelper (moved here from ProcessGeometriesHelper.cs unchanged, so that
// the geometry groups build without the feature tables).
public static partial class ProcessGeometriesHelper
{
    /// <summary>
    /// Creates a group from a list of features.
    /// </summary>
    /// <param name="features">List of features to create the group from.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> CreateGroupFromFeatures(
        List<FeatureRow> features,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
    {
        // The array is sized from the list count and filled by index, so the items keep the same
        // order as the features.
        var items = new ItemWithGeometry<FeatureRow>[features.Count];
        for (var i = 0; i < items.Length; i++)
        {
            var item = features[i];
            // Each feature is paired with the geometry it holds at this moment.
            items[i] = new ItemWithGeometry<FeatureRow>(item, item.Geometry);
        }
        return new ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>>(items, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from a list of features.
    /// </summary>
    /// <param name="features">List of features to create the group from.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> CreateGroupFromFeatures(
        IReadOnlyCollection<FeatureRow> features,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
    {
        // The collection is enumerated only once; the running index fills the array that was sized
        // from Count beforehand.
        var items = new ItemWithGeometry<FeatureRow>[features.Count];
        var ix = 0;
        foreach (var item in features)
        {
            // If the collection yields more items than Count reported, writing to the array throws
            // an index-out-of-range exception.
            items[ix++] = new ItemWithGeometry<FeatureRow>(item, item.Geometry);
        }
        return new ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>>(items, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from an enumerable of features.
    /// </summary>
    /// <param name="features">List of features to create the group from.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>> CreateGroupFromFeatureEnumerable(
        IEnumerable<FeatureRow> features,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
    {
        // The number of items is not known in advance, so they are collected in a list first and
        // then copied to an array.
        var items = new List<ItemWithGeometry<FeatureRow>>();
        foreach (var item in features)
        {
            items.Add(new ItemWithGeometry<FeatureRow>(item, item.Geometry));
        }
        // The group always receives an array, whichever input overload created it.
        return new ProcessGeometriesGroup<ItemWithGeometry<FeatureRow>>(items.ToArray(), onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }
}
