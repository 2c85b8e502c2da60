using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.Vector {
  /// <summary>
  /// Item corresponding to each <see cref="DGeometry"/> of <see cref="DGeometry"/>[]
  /// or <see cref="T"/>[]
  /// within this <see cref="IProcessGeometriesGroup{T}"/>, so that
  /// it can be processed by <see cref="ProcessGeometriesGroups{T}"/>
  /// with <see cref="ProcessGeometriesGroups{T}.FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>.
  /// 
  /// <inheritdoc cref="ProcessGeometriesGroup{T}.ProcessGeometriesGroup(T[],bool,bool,bool)"/>
  /// </summary>
  /// <typeparam name="T">Customized <see cref="ItemGeometry"/> as item in <see cref="Items"/>.
  /// Use <see cref="DefaultItemGeometry"/> or nor customization.</typeparam>
  /// <remarks><inheritdoc cref="DGeometry.GetValid(DGeometry, List{ProblemPosition}?)"/></remarks>
  public class ProcessGeometriesGroup<T> : IProcessGeometriesGroup<T> where T : ItemGeometry {
    /// <summary>
    /// The array is held as passed, not copied. Index positions double as ids in the spatial index.
    /// </summary>
    private readonly T[] items;

    /// <summary>
    /// Null until CreateSpatialIndex. Once set it is never rebuilt.
    /// </summary>
    internal ExtentSpatialIndex<int>? spatialIndex;

    /// <summary>
    /// These buffers are lent to one filterer at a time and given back on Dispose.
    /// </summary>
    internal UniqueList<int>? uniqueList;
    internal BooleanSpatialIndex? booleanIndex;

    public T[] Items => items;

    public int ItemCount => items.Length;

    /// <summary>
    /// <inheritdoc cref="IProcessGeometriesGroup{T}.ToGeometryList"/>
    /// </summary>
    /// <returns><inheritdoc cref="IProcessGeometriesGroup{T}.ToGeometryList"/></returns>
    public List<DGeometry> ToGeometryList() {
      // Before validation the geometries may still be unvalidated or unsnapped.
      if (!WasValidated) {
        throw new Exception($"The {nameof(ProcessGeometriesGroup<T>)} must be validated "
                            + $"before {nameof(ToGeometryList)} can be called.");
      }

      var ret = new List<DGeometry>(items.Length);
      foreach (var item in items) {
        // Geometry may apply deferred validation, so null results are left out and the list can be
        // shorter than Items.
        var geometry = item.Geometry;
        if (geometry != null) {
          ret.Add(geometry);
        }
      }
      return ret;
    }

    public IProcessGeometriesGroups? Parent { get; set; }

    /// <inheritdoc cref="IProcessGeometriesGroup{T}.OnlyProcessIntersectingWithOtherGroup"/>
    public bool OnlyProcessIntersectingWithOtherGroup { get; set; }

    /// <inheritdoc cref="IProcessGeometriesGroup{T}.AddMissingVerticesWithinGroup"/>
    public bool AddMissingVerticesWithinGroup { get; set; }

    /// <inheritdoc cref="IProcessGeometriesGroup{T}.CheckIntersectionsWithLaterGroups"/>
    public bool CheckIntersectionsWithLaterGroups { get; set; }

    public bool WasValidated { get; set; }

    /// <summary>
    /// After <see cref="WasValidated"/> is true this property is increased
    /// if <see cref="GeoOpCheckMode.InputCheckMissingVertices"/> was enabled and new verte(s)
    /// has/have been added.
    /// </summary>
    public int AddedMissingVerticesCount { get; set; }

    /// <summary>
    /// See <see cref="OnlyProcessIntersectingWithOtherGroup"/>...<para/>
    ///
    /// See <see cref="AddMissingVerticesWithinGroup"/>...<para/>
    ///
    /// See <see cref="CheckIntersectionsWithLaterGroups"/>...<para/>
    ///
    /// This constructor does not create any <see cref="ItemGeometry"/>, which must be
    /// passed in <paramref name="items"/>
    /// (Note: <see cref="DefaultProcessGeometriesGroup"/> offers an example usage).
    /// </summary>
    /// <param name="items"><see cref="ItemGeometry"/> representing one
    /// <see cref="DGeometry"/> element of each element of <see cref="DGeometry"/>[]
    /// or <see cref="T"/>[].
    /// Set what to do with each separate <see cref="ItemGeometry"/> based on its type.</param>
    /// <param name="onlyProcessIntersectingWithOtherGroup"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="addMissingVerticesWithinGroup"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="checkIntersectionsWithLaterGroups"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    public ProcessGeometriesGroup(T[] items,
                                  bool onlyProcessIntersectingWithOtherGroup = false,
                                  bool addMissingVerticesWithinGroup = true,
                                  bool checkIntersectionsWithLaterGroups = true) {
      this.items = items;
      OnlyProcessIntersectingWithOtherGroup = onlyProcessIntersectingWithOtherGroup;
      AddMissingVerticesWithinGroup = addMissingVerticesWithinGroup;
      CheckIntersectionsWithLaterGroups = checkIntersectionsWithLaterGroups;
    }

    #region Process Indexes, Internal

    /// <summary>
    /// Filterers check this through spatialIndex. Without an index they fall back to returning all
    /// items.
    /// </summary>
    public bool HasSpatialIndexCreated => spatialIndex != null;

    /// <summary>
    /// Creates <see cref="spatialIndex"/> of all <see cref="Items"/> by their <see cref="ItemGeometry.geometry"/>.<para/>
    /// 
    /// This method requires <see cref="WasValidated"/> to be true and is called by
    /// <see cref="ProcessGeometriesGroups{T}.FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>
    /// when it is needed.<para/>
    /// 
    /// Else it can be called later explicitly; once created the index is kept
    /// and further calls do nothing. Do this to create the index before calling
    /// <see cref="CreateFilterer"/>.
    /// </summary>
    /// <param name="approxOpposingItemCount">The approximate count of <see cref="Items"/> of all opposing
    /// <see cref="IProcessGeometriesGroup{T}"/>.</param>
    /// <param name="spatialIndexOptions">The options on how the <see cref="spatialIndex"/> should be created.</param>
    public void CreateSpatialIndex(int approxOpposingItemCount, in SpatialIndexOptions spatialIndexOptions) {
      // The index reads the current geometries and Parent's tolerance, which exist only once
      // FinishAndValidate has started.
      if (!WasValidated) {
        throw new Exception($"The {nameof(ProcessGeometriesGroup<T>)}"
                            + " must be validated before Spatial Index can be created.");
      }
      if (spatialIndex == null) {
        var itemsArr = Items;
        // The lambda reads through the array at query time, so it sees later replacements of an
        // item's geometry. The padding is twice the tolerance of Parent, for example 1.0 for
        // tolerance 0.5. Parent must be set, as Add does.
        spatialIndex = ExtentSpatialIndex<int>.CreateSpatialIndex(GetAllIds(),
                                                                  id => itemsArr[id].geometry,
                                                                  approxOpposingItemCount,
                                                                  in spatialIndexOptions,
                                                                  2.0 * Parent!.Tolerance,
                                                                  out booleanIndex);
      }
    }

    /// <returns>A new <see cref="ProcessGeometriesGroupFilterer{T}"/>
    /// which is not thread safe and should be <see cref="ProcessGeometriesGroupFilterer{T}.Dispose"/>ed
    /// once done retrieving <see cref="Items"/> per <see cref="DGeometry"/>
    /// via the methods of <see cref="IProcessGeometriesGroupFilterer{T}"/>.</returns>
    IProcessGeometriesGroupFilterer<T> IProcessGeometriesGroup<T>.CreateFilterer()
      => CreateFilterer();

    /// <inheritdoc cref="IProcessGeometriesGroup{T}.CreateFilterer"/>
    public ProcessGeometriesGroupFilterer<T> CreateFilterer() {
      if (!WasValidated) {
        throw new Exception($"The {nameof(ProcessGeometriesGroup<T>)} must be validated "
                            + $"before {nameof(CreateFilterer)} can be called.");
      }
      return new ProcessGeometriesGroupFilterer<T>(this);
    }

    /// <summary>
    /// Ids run from 0 to ItemCount exclusive, matching array positions in Items.
    /// </summary>
    public RangeList GetAllIds()
      => new(0, ItemCount);

    public void Dispose() {
      foreach (var item in items) {
        item.Dispose();
      }
    }

    void IProcessGeometriesGroup<T>.CreateSpatialIndex(int approxOpposingItemCount,
                                                       in SpatialIndexOptions spatialIndexOptions)
      => CreateSpatialIndex(approxOpposingItemCount, in spatialIndexOptions);

    #endregion
  }
}
