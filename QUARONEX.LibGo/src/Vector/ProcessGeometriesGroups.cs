using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QUARONEX.LibGo.Vector {
  /// <summary>
  /// A collection of <see cref="IProcessGeometriesGroup{T}"/>...<para/>
  /// The validation, cleaning and snapping of the geometries within
  /// the <see cref="ProcessGeometriesGroup{TItemRes}"/> of the same <see cref="ProcessGeometriesGroups{TItemRes}"/>
  /// happen within each group separately. It is then also possible to allow
  /// vertices from one group to be snapped to vertices of another group (this option
  /// can be configured in <see cref="ProcessGeometriesGroup{T}"/>)... So that snapping
  /// can work across different groups the <see cref="ProcessGeometriesGroup{T}"/> within
  /// such a <see cref="ProcessGeometriesGroups{T}"/> must be created first before the validation
  /// and cleaning happen. So, first add all the <see cref="ProcessGeometriesGroup{T}"/>
  /// and then once done adding to the <see cref="ProcessGeometriesGroups{TItemRes}"/>
  /// call <see cref="FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>... <para/>
  /// 
  /// The <see cref="System.IDisposable.Dispose"/> disposes the <see cref="IProcessGeometriesGroup{T}"/>
  /// and all included <see cref="ItemGeometry"/> items and should be called once done processing the
  /// returned geometries from each <see cref="IProcessGeometriesGroup{T}"/>.
  /// </summary>
  /// <typeparam name="T">Type of <see cref="ItemGeometry"/>, i. e. of <see cref="IProcessGeometriesGroup{T}.Items"/>.</typeparam>
  public class ProcessGeometriesGroups<T> : IProcessGeometriesGroups<T> where T : ItemGeometry {
    /// <summary>
    /// Groups in the order they were added. Order matters: earlier groups are compared only with
    /// later ones, and the first prioritySnapGroupCount groups get priority snapping.
    /// </summary>
    internal readonly List<IProcessGeometriesGroup<T>> groups = new(2);

    /// <summary>
    /// Set once by FinishAndValidate. After that Add throws and FinishAndValidate cannot run again.
    /// </summary>
    internal bool finished;
    /// <summary>
    /// Kept so CreateSpatialIndex of each group can read it through Parent.Tolerance. It is only
    /// meaningful after FinishAndValidate.
    /// </summary>
    internal double tolerance;

    /// <returns>The number of <see cref="IProcessGeometriesGroup{T}"/>.</returns>
    public int Count => groups.Count;

    /// <returns>The tolerance passed to
    /// <see cref="FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>.</returns>
    public double Tolerance => tolerance;

    /// <param name="index">The index at the <see cref="IProcessGeometriesGroup{T}"/>.
    /// Must be at least 0 and less than <see cref="Count"/>.</param>
    /// <returns>The <see cref="IProcessGeometriesGroup{T}"/> at <paramref name="index"/>.</returns>
    /// <exception cref="ArgumentOutOfRangeException">Case <paramref name="index"/> is less than 0
    /// or at least <see cref="Count"/>.</exception>
    public IProcessGeometriesGroup<T> this[int index] => groups[index];

    public IEnumerator<IProcessGeometriesGroup<T>> GetEnumerator()
      => groups.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator()
      => GetEnumerator();

    /// <param name="group">An <see cref="IProcessGeometriesGroup{T}"/>, which must
    /// have the same type parameter as this <see cref="ProcessGeometriesGroups{TItemRes}"/> has.</param>
    /// <returns>The index of <paramref name="group"/>, if it contains <paramref name="group"/>,
    /// else -1.</returns>
    public int IndexOf<TG>(TG group) where TG : IProcessGeometriesGroup<T>
      => groups.IndexOf(group);

    public ProcessGeometriesGroups() { }

    /// <summary>
    /// Calls <see cref="IProcessGeometriesGroup{T}.Dispose"/> on each <see cref="IProcessGeometriesGroup{T}"/>
    /// of <see cref="ProcessGeometriesGroups{T}"/>.
    /// </summary>
    public void Dispose() {
      // Each group disposes its own items. The groups list itself is not cleared.
      foreach (var group in groups) {
        group.Dispose();
      }
    }

    /// <summary>
    /// Adds a <see cref="IProcessGeometriesGroup{T}"/> to this <see cref="ProcessGeometriesGroups{TItemRes}"/>.
    /// But once <see cref="FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>
    /// has been called additional calls to this method will throw <see cref="Exception"/>.<para/>
    /// 
    /// <paramref name="group"/> cannot have been added to other <see cref="ProcessGeometriesGroups{TItemRes}"/>
    /// objects before, else <see cref="Exception"/> will be thrown.
    /// </summary>
    /// <typeparam name="TG">Type of <paramref name="group"/>.</typeparam>
    /// <param name="group">The <see cref="IProcessGeometriesGroup{T}"/> to be added.</param>
    /// <returns>The value of <paramref name="group"/>.</returns>
    /// <exception cref="Exception">If already <see cref="FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/>
    /// or if <paramref name="group"/>> has already been added to another <see cref="ProcessGeometriesGroups{TItemRes}"/> object.</exception>
    public TG Add<TG>(TG group) where TG: IProcessGeometriesGroup<T> {
      // Groups added after finishing would miss the cross-group vertex insertion and the spatial
      // indexes, so they are refused.
      if (finished) {
        throw new Exception("Cannot add group when already finished.");
      }
      // Parent is the only marker of membership. A group keeps its Parent for good, so it can
      // belong to exactly one instance.
      if (group.Parent != null) {
        throw new Exception("This group has been added before either to this groups instance or another.");
      }

      // The list is appended before Parent is set, so the index of a group equals the order of its
      // Add calls.
      groups.Add(group);
      group.Parent = this;

      return group;
    }

    /// <summary>
    /// <inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/><para/>
    /// 
    /// This method can only be called once on a <see cref="ProcessGeometriesGroups{TItemRes}"/> instance and
    /// <see cref="Exception"/> will be thrown if it is called multiple times.<para/>
    /// 
    /// All <see cref="IProcessGeometriesGroup{T}"/>
    /// should have been added with <see cref="Add{TG}(TG)"/> before this method is called. Any later added
    /// <see cref="IProcessGeometriesGroup{T}"/> will not be included in processing.<para/>
    /// 
    /// Note that other than the options/parameters of <see cref="IProcessGeometriesGroup{T}" path="/remarks"/>
    /// this method also has the parameters <paramref name="prioritySnapGroupCount"/> and
    /// <paramref name="determineIntersectingWithOtherGroups"/> which cannot be or are
    /// not configured per <see cref="IProcessGeometriesGroup{T}"/>, but apply to all
    /// <see cref="IProcessGeometriesGroup{T}"/> within this <see cref="ProcessGeometriesGroups{TItemRes}"/> object.<para/>
    /// 
    /// After this method the <see cref="IProcessGeometriesGroup{T}.ToGeometryList"/> can be
    /// called for each <see cref="IProcessGeometriesGroup{T}"/> to retrieve the processed
    /// <see cref="DGeometry"/> in a list.
    /// </summary>
    /// <param name="processInfo"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="progressBarText"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="geoCheck"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="spatialIndexOptions"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="tolerance"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="vertexCleaner"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="prioritySnapGroupCount"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="determineIntersectingWithOtherGroups"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="collectProblems"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="addNullGeometriesAsProblems"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <param name="addLoopsAsProblems"><inheritdoc cref="IProcessGeometriesGroup{T}" path="/remarks"/></param>
    /// <exception cref="Exception">If already called <see cref="FinishAndValidate(ProcessInfo, string, GeoOpCheckMode, SpatialIndexOptions, double, VertexCleaner, int, bool, bool, bool, bool)"/> before.</exception>
    public void FinishAndValidate(ProcessInfo processInfo,
                                  string? progressBarText,
                                  GeoOpCheckMode geoCheck,
                                  in SpatialIndexOptions spatialIndexOptions,
                                  double tolerance,
                                  VertexCleaner? vertexCleaner = null,
                                  int prioritySnapGroupCount = -1,
                                  bool determineIntersectingWithOtherGroups = false,
                                  bool collectProblems = false,
                                  bool addNullGeometriesAsProblems = false,
                                  bool addLoopsAsProblems = false) {
      // Processing changes item geometries in place, so a second run over the same items is
      // refused.
      if (finished) {
        throw new Exception("The groups were already finished before.");
      }

      // Set before the empty check, so even an empty instance cannot be finished twice.
      finished = true;
      this.tolerance = tolerance;

      // With no groups there is nothing to mark, index or validate. Groups added later are still
      // refused.
      if (groups.Count == 0) {
        return;
      }

      double optOpCount;

      /// Mark each <see cref="ProcessGeometriesGroup{T}"/> as validated.
      for (int i = 0; i < groups.Count; i++) {
        // Groups are marked validated before any index or filterer is built, because
        // CreateSpatialIndex and CreateFilterer throw while WasValidated is false.
        groups[i].WasValidated = true;
      }

      /// Configure everything
      geoCheck = GeometryOperator.GetActualGeoOpCheckMode(geoCheck);
      bool validateChecks = geoCheck.HasFlag(GeoOpCheckMode.InputValidate);
      bool filterChecks = geoCheck.HasFlag(GeoOpCheckMode.InputFilter);
      List<ProblemPosition>? tmpProblems;
      bool modOrganizePolygons = geoCheck.HasFlag(GeoOpCheckMode.ModOrganizePolygons);
      bool addChecksMissingVertices = geoCheck.HasFlag(GeoOpCheckMode.InputCheckMissingVertices);
      bool modSnapChecks = geoCheck.HasFlag(GeoOpCheckMode.ModSnapToFirst);

      // Both problem kinds write into tmpProblems, which stays null unless collectProblems is set.
      if (!collectProblems) {
        addNullGeometriesAsProblems = false;
        addLoopsAsProblems = false;
      }

      // A negative count is subtracted from the group count. For example, with 3 groups and -1
      // this gives 4, which the clamp below reduces to 3.
      if (prioritySnapGroupCount < 0) {
        prioritySnapGroupCount = groups.Count - prioritySnapGroupCount;
      }
      // Priority snapping is only meaningful while missing vertices are being inserted. Otherwise
      // no group is treated as priority.
      if (addChecksMissingVertices && modSnapChecks) {
        prioritySnapGroupCount = Math.Clamp(prioritySnapGroupCount, 0, groups.Count);
        if (prioritySnapGroupCount == 0) {
          modSnapChecks = false;
        }
      } else {
        prioritySnapGroupCount = 0;
        modSnapChecks = false;
      }

      // With a single group there is no other group to intersect.
      if (groups.Count == 1) {
        determineIntersectingWithOtherGroups = false;
      }

      // With nothing to validate, filter, record or intersect, items are only flagged as prepared
      // and geometries stay as given.
      if (!validateChecks && !addNullGeometriesAsProblems
          && !addLoopsAsProblems && !determineIntersectingWithOtherGroups) {
        /// If nothing needs to be validated, just mark the items as prepared.
        for (int i = 0; i < groups.Count; i++) {
          foreach (var item in groups[i].Items) {
            item.WasPrepared = true;
          }
        }
        return;
      }

      // Fewer than 5 items in total get no progress bar. pb may also be null when no progress bar
      // creator is set, hence the null-conditional calls below.
      using var pb = groups.Sum(g => g.ItemCount) < 5
                      ? null
                      : processInfo.Pbc?.Create(progressBarText ?? ResLibGoDataStrings.Clean_Geometries,
                                                ProgressStyle.Continuous);

      // The default cleaner uses twice the snap tolerance. For example, tolerance 0.5 gives a
      // cleaner distance of 1.0.
      if (filterChecks && vertexCleaner == null) {
        vertexCleaner = new VertexCleaner(2.0 * tolerance);
      }

      // One list is reused for every item. AddProblems is called per item, so that list has to be
      // consumed before the next item is handled.
      tmpProblems = collectProblems ? new List<ProblemPosition>() : null;

      /// Add a problem for each item without geometry.
      if (addNullGeometriesAsProblems) {
        for (int i = 0; i < groups.Count; i++) {
          foreach (var item in groups[i].Items) {
            if (item.geometry == null) {
              // A null geometry has no location, so the problem is placed at the origin.
              tmpProblems!.Add(new ProblemPosition(GeometryProblem.NullGeometry, DVector2.Zero));
              item.AddProblems(tmpProblems!);
            }
          }
        }
      }

      if (addChecksMissingVertices) {
        bool addChecksMissingVerticesSplitOnly = geoCheck.HasFlag(GeoOpCheckMode.ModIncludePathPoints);
        bool addChecksMissingVerticesSelfIntersect = geoCheck.HasFlag(GeoOpCheckMode.ModIncludeSelfIntersection);
        // Cross-group indexing in the preparation step below is only worth it when at least two
        // groups actually hold geometry.
        int groupsWithGeometryCount = groups.Count(g => g.Items.Any(item => item.geometry != null));
        // When no group is limited to intersecting items, every group is processed in full and no
        // intersection filtering is needed.
        bool allowOnlyProcessIntersecting = groups.Count == 1
                                            || !groups.Any(g => g.OnlyProcessIntersectingWithOtherGroup);

        int prepareGroupCount = 0;
        // Groups in range are prepared upfront. Other groups flagged
        // OnlyProcessIntersectingWithOtherGroup are prepared lazily, only for items that meet
        // another group.
        if (modOrganizePolygons || allowOnlyProcessIntersecting) {
          prepareGroupCount = groups.Count;
        } else if (modSnapChecks) {
          prepareGroupCount = prioritySnapGroupCount;
        }

        // This total must match the number of IncrementProgress calls below, so that the bar sums
        // to 1. Every loop below that increments progress per item has a matching term here.
        long stepCount = 0;
        for (int i = 0; i < groups.Count; i++) {
          var group = groups[i];
          if (i < prepareGroupCount || !group.OnlyProcessIntersectingWithOtherGroup) {
            stepCount += group.ItemCount;
          }
          if (group.CheckIntersectionsWithLaterGroups && i + 1 < groups.Count) {
            stepCount += group.ItemCount;
          }
          if (addChecksMissingVerticesSelfIntersect) {
            stepCount += group.ItemCount;
          }
          if (group.AddMissingVerticesWithinGroup) {
            stepCount += group.ItemCount;
          }
          stepCount += group.ItemCount;
          if (addLoopsAsProblems) {
            stepCount += group.ItemCount;
          }
        }
        // With zero items in total this is infinity, but then no item loop runs and the bar is
        // never advanced.
        optOpCount = 1d / stepCount;

        /// <see cref="ProcessGeometriesGroup{TItemRes}"/> which are processed anyway
        /// get their <see cref="ItemGeometry.AddMissingVertices"/> prepared right away.
        for (int i = 0; i < groups.Count; i++) {
          var group = groups[i];
          // The same condition as the step count above, keeping progress and work in step.
          if (i < prepareGroupCount || !group.OnlyProcessIntersectingWithOtherGroup) {
            foreach (var item in group.Items) {
              if (item.geometry != null) {
                prepareAddMissing(item);
              } else {
                // Items without geometry need no vertex insertion and count as prepared
                // immediately.
                item.WasPrepared = true;
              }
              pb?.IncrementProgress(optOpCount);
              processInfo.ThrowIfCancellationRequested();
            }
          }
        }

        /// First call <see cref="ProcessGeometriesGroup{TItemRes}.CreateSpatialIndex(int, in SpatialIndexOptions)"/>
        /// if needed and <see cref="ProcessGeometriesGroup{TItemRes}.CreateFilterer"/>.
        int offset = 0;
        // The disposer returns each filterer's borrowed buffers to its group when this branch
        // ends.
        using var disposer = new Disposer();
        var filterers = new IProcessGeometriesGroupFilterer<T>[groups.Count];
        for (int i = 0; i < groups.Count; i++) {
          var group = groups[i];

          /// If in the loop below intersections are searched
          /// with other <see cref="ProcessGeometriesGroup{TItemRes}"/> or if missing vertices are added
          /// within the same <see cref="ProcessGeometriesGroup{TItemRes}"/>, create a <see cref="ProcessGeometriesGroup{T}.spatialIndex"/>
          /// for the <see cref="ProcessGeometriesGroup{TItemRes}"/>.
          if (group.AddMissingVerticesWithinGroup
              || (i > 0 && groupsWithGeometryCount > 1)) {
            // offset holds the item count of earlier groups that check later groups, meaning the
            // items that will be queried against this index.
            int approxOpposingItemCount = offset;
            if (group.AddMissingVerticesWithinGroup) {
              // Items of this group are also compared with each other.
              approxOpposingItemCount += group.ItemCount;
            }
            group.CreateSpatialIndex(approxOpposingItemCount, in spatialIndexOptions);
          }

          // A filterer is created for every group, even one without an index. In that case it
          // yields all items.
          filterers[i] = disposer.Register(group.CreateFilterer());

          // Only groups that check later groups query the indexes of later groups, so only they
          // add to the opposing count.
          if (group.CheckIntersectionsWithLaterGroups) {
            // Item count of current group
            // will be used in next offset count.
            offset += group.ItemCount;
          }
        }

        /// For each <see cref="ProcessGeometriesGroup{TItemRes}"/> add the missing vertices
        /// between the items of later groups, of the item itself and within the group, and set
        /// <see cref="ItemGeometry.IntersectsWithOtherGroup"/> where needed.
        for (int i = 0; i < groups.Count; i++) {
          var group = groups[i];
          var items = group.Items;

          // When false, items of this group take part in the self and same-group steps only if
          // they were found to intersect another group.
          bool groupProcessesSameGroupsAlso = allowOnlyProcessIntersecting
                                              || !group.OnlyProcessIntersectingWithOtherGroup;

          if (group.CheckIntersectionsWithLaterGroups && i + 1 < groups.Count) {
            foreach (var item in items) {
              if (item.geometry != null) {
                for (int n = i + 1; n < groups.Count && item.geometry != null; n++) {
                  var resItemGeometriesGroup = groups[n];

                  var relevantItems = filterers[n].GetRelevant(item.geometry, in spatialIndexOptions, out int relItemCount);
                  if (relItemCount > 0) {
                    // Intersection flags are needed when requested, or when some group is
                    // restricted to intersecting items and the restriction must be decided from
                    // them.
                    bool addIntersects = determineIntersectingWithOtherGroups
                                         || (!allowOnlyProcessIntersecting
                                             && (group.OnlyProcessIntersectingWithOtherGroup
                                                 || resItemGeometriesGroup.OnlyProcessIntersectingWithOtherGroup));

                    // Items skipped by the upfront preparation are prepared lazily on their first
                    // contact with another group. Preparation can leave AddMissingVertices null if
                    // the geometry becomes null.
                    if (item.AddMissingVertices == null) {
                      prepareAddMissing(item);
                    }
                    if (item.AddMissingVertices != null) {
                      foreach (var resItem in relevantItems) {
                        if (resItem.geometry != null) {
                          if (resItem.AddMissingVertices == null) {
                            prepareAddMissing(resItem);
                          }
                          if (resItem.AddMissingVertices != null) {
                            var (cnt0, cnt1) = GeometryAddMissingVertices.AddMissingVertices(item.AddMissingVertices,
                                                                                             resItem.AddMissingVertices,
                                                                                             true,
                                                                                             tolerance,
                                                                                             addChecksMissingVerticesSplitOnly);

                            group.AddedMissingVerticesCount += cnt0;
                            resItemGeometriesGroup.AddedMissingVerticesCount += cnt0;

                            if (addIntersects) {
                              // Shared vertices show the shapes touch. The point-inside tests
                              // catch one shape lying fully inside another without any crossing
                              // edge.
                              if (cnt0 > 0 || cnt1 > 0 || resItem.geometry.OnePointPerPart.Any(item.geometry.IsPointInsideSimple)
                                  || item.geometry.OnePointPerPart.Any(resItem.geometry.IsPointInsideSimple)) {
                                item.IntersectsWithOtherGroup = true;
                                resItem.IntersectsWithOtherGroup = true;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
              pb?.IncrementProgress(optOpCount);
              processInfo.ThrowIfCancellationRequested();
            }
          }

          // This runs after the cross-group pass, so IntersectsWithOtherGroup is already final for
          // restricted groups.
          if (addChecksMissingVerticesSelfIntersect) {
            foreach (var item in items) {
              if (item.AddMissingVertices != null) {
                if (groupProcessesSameGroupsAlso || item.IntersectsWithOtherGroup) {
                  group.AddedMissingVerticesCount += GeometryAddMissingVertices.AddMissingVerticesForSelfIntersections(item.AddMissingVertices,
                                                                                                                        tolerance,
                                                                                                                        addChecksMissingVerticesSplitOnly);
                }
              }
              pb?.IncrementProgress(optOpCount);
              processInfo.ThrowIfCancellationRequested();
            }
          }

          if (group.AddMissingVerticesWithinGroup) {
            // Without an index the filterer would return every id anyway, so the plain pairwise
            // loop is used instead.
            var filterer = group.HasSpatialIndexCreated ? filterers[i] : null;
            for (int itemIndex = 0; itemIndex < items.Length; itemIndex++) {
              var item0 = items[itemIndex];
              if (item0.AddMissingVertices != null
                  && (groupProcessesSameGroupsAlso || item0.IntersectsWithOtherGroup)) {
                if (filterer != null) {
                  // Has spatial index and therefore isn't very few items.

                  foreach (int itemId1 in filterer.GetRelevantIds(item0.geometry, in spatialIndexOptions)) {
                    // Each pair is handled once, from the lower index. Ids not above itemIndex,
                    // including the item itself, are skipped.
                    if (itemId1 > itemIndex) {
                      var item1 = items[itemId1];
                      if (groupProcessesSameGroupsAlso || item1.IntersectsWithOtherGroup) {
                        group.AddedMissingVerticesCount += GeometryAddMissingVertices.AddMissingVertices(item0.AddMissingVertices,
                                                                                                         item1.AddMissingVertices,
                                                                                                         true,
                                                                                                         tolerance,
                                                                                                         addChecksMissingVerticesSplitOnly).Item1;
                      }
                    }
                  }
                } else {
                  /// Else there is no spatial index so
                  /// there probably are only very few items in the group to check
                  /// and therefore just compare with all later items.
                  for (int itemId1 = itemIndex + 1; itemId1 < items.Length; itemId1++) {
                    var item1 = items[itemId1];
                    // The indexed branch has no such null check. Here the full scan can reach
                    // items that were never prepared.
                    if (item1.AddMissingVertices != null) {
                      if (groupProcessesSameGroupsAlso || item1.IntersectsWithOtherGroup) {
                        group.AddedMissingVerticesCount += GeometryAddMissingVertices.AddMissingVertices(item0.AddMissingVertices,
                                                                                                         item1.AddMissingVertices,
                                                                                                         true,
                                                                                                         tolerance,
                                                                                                         addChecksMissingVerticesSplitOnly).Item1;
                      }
                    }
                  }
                }
              }
              pb?.IncrementProgress(optOpCount);
              processInfo.ThrowIfCancellationRequested();
            }
          }
        }
        /// Only snap in the loop below if vertices were added to any of the groups
        /// configured in parameter <paramref name="prioritySnapGroupCount"/>.
        if (modSnapChecks) {
          // If no priority group gained vertices, snapping to them cannot change anything, so
          // snapping is turned off for all groups.
          bool foundAddedMissingVertices = false;
          for (int i = 0; i < prioritySnapGroupCount; i++) {
            foundAddedMissingVertices |= groups[i].AddedMissingVerticesCount > 0;
          }
          if (foundAddedMissingVertices) {
            // The cleaner was used during preparation. Resetting it makes the final pass start
            // without state from that step.
            vertexCleaner?.Reset();
          } else {
            modSnapChecks = false;
            prioritySnapGroupCount = 0;
          }
        }

        // This is the final pass. Each prepared item gets its adjusted geometry, which is filtered
        // and validated again because inserted vertices can make it invalid.
        for (int i=0; i < groups.Count; ++i) {
          var group = groups[i];

          bool groupProcessesSameGroupsAlso = allowOnlyProcessIntersecting
                                              || !group.OnlyProcessIntersectingWithOtherGroup;

          // Priority groups are the first prioritySnapGroupCount groups, in order of Add.
          bool isPrioritySnap = i < prioritySnapGroupCount;

          foreach (var item in group.Items) {
            if (item.AddMissingVertices != null) {
              if (groupProcessesSameGroupsAlso || item.IntersectsWithOtherGroup) {
                try {
                  DGeometry? geometryTmp = item.AddMissingVertices.GetAdjustedGeometry(out item.AddMissingAdjustmentCount,
                                                                                       tmpProblems,
                                                                                       isPrioritySnap);
                  // An unchanged geometry is revalidated only when snapping is on, since snapping
                  // may still move its vertices.
                  if (geometryTmp != null && (!ReferenceEquals(geometryTmp, item.geometry) || modSnapChecks)) {
                    var geometryFiltered = geometryTmp.CreateFiltered(vertexCleaner, tmpProblems);

                    var geometryValid = DGeometry.GetValid(geometryFiltered, tmpProblems);

                    if (!ReferenceEquals(geometryValid, geometryTmp)) {
                      geometryTmp = geometryValid;
                    }
                  }
                  // This may set a null geometry, which ToGeometryList later skips.
                  item.geometry = geometryTmp;
                } finally {
                  // In a finally block so that problems found before an exception are still
                  // attached to this item.
                  if (collectProblems && tmpProblems!.Count > 0) {
                    item.AddProblems(tmpProblems!);
                  }
                }

                item.WasPrepared = true;
              }
              // Released for every item with a prepared insertion, including restricted ones that
              // were skipped, so no insertion state remains after this method.
              item.AddMissingVertices = null;
            }

            pb?.IncrementProgress(optOpCount);
            processInfo.ThrowIfCancellationRequested();
          }
        }
      } else {
        // This must match the IncrementProgress calls of this branch and of the loop check at the
        // end.
        long stepCount = 0;
        if (validateChecks || determineIntersectingWithOtherGroups) {
          for (int i = 0; i < groups.Count; i++) {
            var group = groups[i];
            if (validateChecks) {
              stepCount += group.ItemCount;
            }
            if (determineIntersectingWithOtherGroups && group.CheckIntersectionsWithLaterGroups) {
              // Adds one step per later group because the intersection loop below runs over all
              // items once for each later group.
              for (int n = i + 1; n < groups.Count; n++) {
                stepCount += group.ItemCount;
              }
            }
            if (addLoopsAsProblems) {
              stepCount += group.ItemCount;
            }
          }
        }
        optOpCount = 1d / stepCount;

        /// Either filter and validate each <see cref="ItemGeometry.geometry"/> right away
        /// or leave the validation to <see cref="ItemGeometry.CallGetValid"/>.
        if ((validateChecks && modOrganizePolygons) || filterChecks
            || (validateChecks && (collectProblems || determineIntersectingWithOtherGroups || addLoopsAsProblems))) {
          for (int i = 0; i < groups.Count; i++) {
            foreach (var item in groups[i].Items) {
              var validGeometry = item.geometry;
              if (validGeometry != null) {
                try {
                  if (filterChecks) {
                    validGeometry = validGeometry.CreateFiltered(vertexCleaner, tmpProblems);
                  }
                  item.geometry = (modOrganizePolygons
                                   ? DGeometry.GetFixed(validGeometry, tmpProblems)
                                   : DGeometry.GetValid(validGeometry, tmpProblems));
                } finally {
                  if (collectProblems && tmpProblems!.Count > 0) {
                    item.AddProblems(tmpProblems!);
                  }
                }
              }
              // Items without geometry are also marked prepared here, unlike the branch above.
              item.WasPrepared = true;
              pb?.IncrementProgress(optOpCount);
              processInfo.ThrowIfCancellationRequested();
            }
          }
        } else {
          for (int i = 0; i < groups.Count; i++) {
            foreach (var item in groups[i].Items) {
              item.WasPrepared = true;
              // Deferred: validation is left to CallGetValid. This loop does not advance the
              // progress bar, and the step count above counts no items for it.
              item.CallGetValid = validateChecks;
            }
          }
        }

        /// This should be the only step which consume notable performance if enabled.
        if (determineIntersectingWithOtherGroups) {
          int offset = 0;
          // Group 0 only queries and is never queried, so it needs no index. Its items still count
          // as opposing for later groups.
          if (groups[0].CheckIntersectionsWithLaterGroups) {
            offset = groups[0].ItemCount;
          }
          for (int i = 1; i < groups.Count; i++) {
            var group = groups[i];
            // Every later group gets an index, even when no earlier group checks later groups and
            // offset is 0.
            group.CreateSpatialIndex(offset, in spatialIndexOptions);

            if (group.CheckIntersectionsWithLaterGroups) {
              // Item count of current group
              // will be used in next offset count.
              offset += group.ItemCount;
            }
          }

          for (int i = 0; i < groups.Count; i++) {
            var group = groups[i];
            if (group.CheckIntersectionsWithLaterGroups) {
              for (int n = i + 1; n < groups.Count; n++) {
                var nextGroup = groups[n];

                // One filterer per pair of groups, disposed at the end of each pair so the buffers
                // go back before the next one.
                using var filterer = nextGroup.CreateFilterer();

                foreach (var item in group.Items) {
                  if (item.geometry != null) {
                    // Only items already marked WasPrepared and with geometry are returned, so
                    // deferred items are included because they were marked above.
                    foreach (var nextGroupItem in filterer.GetPreparedIntersecting(item.geometry, in spatialIndexOptions)) {
                      item.IntersectsWithOtherGroup = true;
                      nextGroupItem.IntersectsWithOtherGroup = true;
                    }
                  }
                  pb?.IncrementProgress(optOpCount);
                  processInfo.ThrowIfCancellationRequested();
                }
              }
            }
          }
        }
      }

      if (addLoopsAsProblems) {
        for (int i=0; i < groups.Count; ++i) {
          foreach (var item in groups[i].Items) {
            // Restricted items that never met another group stay unprepared and are not checked
            // for loops.
            if (item.WasPrepared) {
              var geometry = item.geometry;
              if (geometry != null) {
                var geometryPart = geometry.GetPolygonComponents();
                if (geometryPart != null) {
                  // Problems go into the shared list and are attached to this item right after.
                  geometryPart.HasLoops(tmpProblems!);
                  item.AddProblems(tmpProblems!);
                }
              }
            }
            pb?.IncrementProgress(optOpCount);
            processInfo.ThrowIfCancellationRequested();
          }
        }
      }

      // The order is filter, then validate or fix, then prepare the insertion. Filtering can drop
      // vertices that would make the shape invalid, so validation comes after it.
      void prepareAddMissing(ItemGeometry item) {
        try {
          var geometryFiltered = item.geometry!.CreateFiltered(vertexCleaner, tmpProblems);
          item.geometry = (modOrganizePolygons
                           ? DGeometry.GetFixed(geometryFiltered, tmpProblems)
                           : DGeometry.GetValid(geometryFiltered, tmpProblems));
          // An item whose geometry vanished in validation is prepared, but it gets no vertex
          // insertion.
          if (item.geometry != null) {
            item.AddMissingVertices = item.geometry.PrepareMissingVertices();
          } else {
            item.WasPrepared = true;
          }
        } finally {
          if (collectProblems && tmpProblems!.Count > 0) {
            item.AddProblems(tmpProblems!);
          }
        }
      }
    }
  }
}
