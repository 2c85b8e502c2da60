using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector;
/// <summary>
/// Helper methods to work with <see cref="ProcessGeometriesGroup{T}"/> instances.
/// </summary>
public static partial class ProcessGeometriesHelper
{
    /// <summary>
    /// Creates a group from a list of items.
    /// </summary>
    /// <param name="items">List of items to create the group from.</param>
    /// <param name="getGeometryFunc">Func that returns the geometry for a given item.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemWithGeometry<T>> CreateGroup<T>(
        List<T> items, Func<T, DGeometry> getGeometryFunc,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
    {
        var geometries = new ItemWithGeometry<T>[items.Count];
        for (var i = 0; i < geometries.Length; i++)
        {
            var item = items[i];
            // The geometry func is called exactly once per item, in list order.
            geometries[i] = new ItemWithGeometry<T>(item, getGeometryFunc(item));
        }
        return new ProcessGeometriesGroup<ItemWithGeometry<T>>(geometries, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from a collection of items.
    /// </summary>
    /// <param name="items">Collection of items to create the group from.</param>
    /// <param name="getGeometryFunc">Func that returns the geometry for a given item.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemWithGeometry<T>> CreateGroup<T>(
        IReadOnlyCollection<T> items, Func<T, DGeometry> getGeometryFunc,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
    {
        var geometries = new ItemWithGeometry<T>[items.Count];
        var ix = 0;
        foreach (var item in items)
        {
            // A running index is used because an IReadOnlyCollection cannot be indexed.
            geometries[ix++] = new ItemWithGeometry<T>(item, getGeometryFunc(item));
        }
        return new ProcessGeometriesGroup<ItemWithGeometry<T>>(geometries, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from a collection of items.
    /// </summary>
    /// <typeparam name="T">Type of the input items.</typeparam>
    /// <param name="items">Collection of items to create the group from.</param>
    /// <param name="getItem">Func to create the item wrapper.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<TI> CreateGroupEx<T, TI>(
        this IReadOnlyCollection<T> items, Func<T, TI> getItem,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
        where TI : ItemGeometry
    {
        var geometries = new TI[items.Count];
        var ix = 0;
        foreach (var item in items)
        {
            // The caller builds the wrapper itself, so whatever getItem returns is stored without
            // any change.
            geometries[ix++] = getItem(item);
        }
        return new ProcessGeometriesGroup<TI>(geometries, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from a collection of items.
    /// </summary>
    /// <typeparam name="T">Type of the input items.</typeparam>
    /// <param name="items">Collection of items to create the group from.</param>
    /// <param name="getItem">Func to create the item wrapper.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithinGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<TI> CreateGroupExFromEnumerable<T, TI>(
        IEnumerable<T> items, Func<T, TI> getItem,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithinGroup = true, bool checkIntersectionsWithLaterGroups = true)
        where TI : ItemGeometry
    {
        // The size is unknown here as well, so the wrappers are buffered in a list before copying
        // them.
        var geometries = new List<TI>();
        foreach (var item in items)
        {
            geometries.Add(getItem(item));
        }
        return new ProcessGeometriesGroup<TI>(geometries.ToArray(), onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithinGroup, checkIntersectionsWithLaterGroups);
    }

    /// <summary>
    /// Creates a group from a list of geometries.
    /// </summary>
    /// <param name="geometries">List of geometries to create the group from.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup">True to only process geometries where a part of
    /// its extent intersects with the extent of later groups, false to check all geometries.</param>
    /// <param name="addMissingVerticesWithingGroup">True to add missing vertices within a group, e.g. if an intersection
    /// should be fixed, false to ignore intersection fixes between items in the same group.</param>
    /// <param name="checkIntersectionsWithLaterGroups">True to include later groups to check for missing vertices, false to
    /// check only within this group. Depending on the selected options, the later groups might also be checked when false
    /// was passed to this argument.</param>
    /// <returns>Created group.</returns>
    public static ProcessGeometriesGroup<ItemGeometry> CreateGroupFromGeometries<TG>(
        List<TG> geometries,
        bool onlyProcessIntersectingWithOtherGroup = false, bool addMissingVerticesWithingGroup = true, bool checkIntersectionsWithLaterGroups = true) where TG : DGeometry
    {
        var items = new ItemGeometry[geometries.Count];
        for (var i = 0; i < items.Length; i++)
        {
            var item = geometries[i];
            // Plain geometries are wrapped without any attached item, so results can only be
            // traced back to the geometry itself.
            items[i] = new ItemGeometry(item);
        }
        // The group is built with ItemGeometry rather than TG, so the specific geometry type is
        // not visible from the group's item type.
        return new ProcessGeometriesGroup<ItemGeometry>(items, onlyProcessIntersectingWithOtherGroup, addMissingVerticesWithingGroup, checkIntersectionsWithLaterGroups);
    }
}
