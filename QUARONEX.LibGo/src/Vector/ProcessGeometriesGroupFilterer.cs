/*
 * Answers spatial queries against one group's items: with a spatial index it returns only the
 * candidates the index finds, and without one it returns every item. The constructor borrows the
 * group's cached id list and boolean index. Each query fills that borrowed list, and Dispose hands
 * both back so the group's next filterer can reuse them. Returned sequences and id collections
 * read the borrowed list, so use each result fully before the next query on the same filterer.
 */
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QUARONEX.LibGo.Vector {
  /// <summary>
  /// Can retrieve <see cref="ItemGeometry"/> within a <see cref="ProcessGeometriesGroup{T}"/>
  /// which are relevant for a specific <see cref="DGeometry"/> or <see cref="Extent"/>. Create
  /// per <see cref="IProcessGeometriesGroup{T}.CreateFilterer"/>...<para/>
  /// 
  /// This class is not thread safe and should be <see cref="ProcessGeometriesGroupFilterer{T}.Dispose"/>ed
  /// once done retrieving <see cref="ProcessGeometriesGroup{T}.Items"/> per <see cref="DGeometry"/>.
  /// </summary>
  /// <typeparam name="T">See <see cref="ProcessGeometriesGroup{T}"/>.</typeparam>
  public class ProcessGeometriesGroupFilterer<T> : IProcessGeometriesGroupFilterer<T> where T : ItemGeometry {
    /// <summary>
    /// Set to null by Dispose, and every query dereferences it, so a disposed filterer can't be
    /// queried.
    /// </summary>
    private ProcessGeometriesGroup<T>? group;

    protected UniqueList<int>? uniqueList;
    protected BooleanSpatialIndex? booleanIndex;

    internal ProcessGeometriesGroupFilterer(ProcessGeometriesGroup<T> group) {
      this.group = group;
      
      if (this.group.spatialIndex != null) {
        // The exchange takes the cached list and clears the group's field in one step, so two
        // filterers never hold the same list. A filterer that finds null allocates its own.
        uniqueList = Interlocked.Exchange(ref this.group.uniqueList, null);
        if (uniqueList == null) {
          uniqueList = new UniqueList<int>();
        }
        // This may stay null when the group holds none or another filterer has it. It is passed by
        // reference to the index query, which may assign it.
        booleanIndex = Interlocked.Exchange(ref this.group.booleanIndex, null);
      }
    }

    /// <summary>
    /// Does not dispose the <see cref="ProcessGeometriesGroup{T}"/>, which must
    /// be done separatly!
    /// </summary>
    public virtual void Dispose() {
      // The second Dispose does nothing because group is already null. If several filterers were
      // alive, the last one disposed decides which objects stay cached in the group.
      if (group != null) {
        if (uniqueList != null) {
          group.uniqueList = uniqueList;
          uniqueList = null;
        }
        if (booleanIndex != null) {
          group.booleanIndex = booleanIndex;
          booleanIndex = null;
        }
        group = null;
      }
    }

    /// <summary>
    /// Keeps only prepared items whose geometry truly intersects; this runs lazily while the caller
    /// enumerates.
    /// </summary>
    public IEnumerable<T> GetPreparedIntersecting(DGeometry geometry, in SpatialIndexOptions options) {
      return GetRelevant(geometry, in options, out int _)
          .Where(item => item.WasPrepared
                         && item.Geometry is DGeometry itemGeometry
                         && GeometryOperator.Intersects(geometry, itemGeometry, GeoOpCheckMode.Nothing));
    }

    /// <summary>
    /// With an index, count is the size of the filled list; without one, it is the item count. A
    /// null geometry gives 0 and an empty sequence.
    /// </summary>
    public IEnumerable<T> GetRelevant(DGeometry geometry, in SpatialIndexOptions options, out int count) {
      if (geometry == null) {
        count = 0;
        return Enumerable.Empty<T>();
      }

      var groupItems = group!.Items;

      if (group.spatialIndex != null) {
        /// GetRelevant normally, so also looking at points of restricted geometries
        /// (e. rings of parts).
        group.spatialIndex.GetRelevant(geometry, in options, uniqueList!, ref booleanIndex);
        count = uniqueList!.Count;
        // Ids are mapped to items only during enumeration, so the list's contents at that time are
        // what is read.
        return uniqueList.Select(id => groupItems[id]);
      } else {
        count = groupItems.Length;
        return groupItems;
      }
    }

    public ICollection<int> GetRelevantIds(DGeometry geometry, in SpatialIndexOptions options) {
      if (geometry == null) {
        return Array.Empty<int>();
      }

      if (group!.spatialIndex != null) {
        /// GetRelevant normally, so also looking at points of restricted geometries
        /// (e. rings of parts).
        group.spatialIndex.GetRelevant(geometry, in options, uniqueList!, ref booleanIndex);
        // Returns the borrowed list itself, which the next query on this filterer refills.
        return uniqueList!;
      } else {
        return GetAllIds();
      }
    }

    /// <summary>
    /// Queries by extent intersection only, without the geometry-specific lookup.
    /// </summary>
    public IEnumerable<T> GetRelevant(in Extent extent, out int count) {
      var groupItems = group!.Items;

      if (group.spatialIndex != null) {
        group.spatialIndex.GetIntersecting(extent, uniqueList!);
        count = uniqueList!.Count;
        return uniqueList.Select(id => groupItems[id]);
      } else {
        count = groupItems.Length;
        return groupItems;
      }
    }

    public ICollection<int> GetRelevantIds(in Extent extent) {
      if (group!.spatialIndex != null) {
        group.spatialIndex.GetIntersecting(extent, uniqueList!);
        return uniqueList!;
      } else {
        return GetAllIds();
      }
    }

    public RangeList GetAllIds()
      => new(0, group!.ItemCount);

    /// <summary>
    /// Explicit interface members forward to the public ones, so both share the borrowed list.
    /// </summary>
    IEnumerable<T> IProcessGeometriesGroupFilterer<T>.GetPreparedIntersecting(DGeometry geometry, in SpatialIndexOptions options)
      => GetPreparedIntersecting(geometry, in options);

    IEnumerable<T> IProcessGeometriesGroupFilterer<T>.GetRelevant(DGeometry geometry, in SpatialIndexOptions options, out int count)
      => GetRelevant(geometry, in options, out count);

    ICollection<int> IProcessGeometriesGroupFilterer<T>.GetRelevantIds(DGeometry geometry, in SpatialIndexOptions options)
      => GetRelevantIds(geometry, in options);

    IEnumerable<T> IProcessGeometriesGroupFilterer<T>.GetRelevant(in Extent extent, out int count)
      => GetRelevant(in extent, out count);

    ICollection<int> IProcessGeometriesGroupFilterer<T>.GetRelevantIds(in Extent extent)
      => GetRelevantIds(in extent);
  }
}
