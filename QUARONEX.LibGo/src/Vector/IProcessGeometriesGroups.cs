using System.Collections;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Non-generic view of an indexed set of geometry groups.
/// </summary>
public interface IProcessGeometriesGroups : IEnumerable, IDisposable
{
	/// <summary>
	/// Count is the number of groups, not of items.
	/// </summary>
	int Count { get; }

	/// <summary>
	/// Tolerance is the distance shared by all groups for snapping and comparisons.
	/// </summary>
	double Tolerance { get; }
}

/// <summary>
/// Covariant in T, so groups of a derived item type fit a base-typed view.
/// </summary>
public interface IProcessGeometriesGroups<out T> : IEnumerable<IProcessGeometriesGroup<T>>, IProcessGeometriesGroups
	where T : ItemGeometry
{
	/// <summary>
	/// Index runs from zero to Count minus one.
	/// </summary>
	IProcessGeometriesGroup<T> this[int index] { get; }
}

/// <summary>
/// Disposing a group frees its spatial index and any filterers it hands out.
/// </summary>
public interface IProcessGeometriesGroup<out T> : IDisposable
	where T : ItemGeometry
{
	/// <summary>
	/// Dangerous
	/// </summary>
	// ReSharper disable once UnusedMemberInSuper.Global
	T[] Items { get; } //Backdoor
	
	/// <summary>
	/// Ids as ranges, compact for consecutive runs.
	/// </summary>
	RangeList GetAllIds();

	int ItemCount { get; }

	/// <summary>
	/// Settable so that a group can be moved between collections.
	/// </summary>
	IProcessGeometriesGroups? Parent { get; set; }

	/// <summary>
	///   Only process intersecting with other group. MUST not be implemented, e.g. RulePartner
	/// </summary>
	bool OnlyProcessIntersectingWithOtherGroup { get; set; }

	bool AddMissingVerticesWithinGroup { get; set; }

	/// <summary>
	/// When set, pairs are tested only against later groups, so each pair is checked once.
	/// </summary>
	bool CheckIntersectionsWithLaterGroups { get; set; }

	/// <summary>
	/// Set after validation so later passes can skip it.
	/// </summary>
	bool WasValidated { get; set; }

	/// <summary>
	/// Running count of vertices added within this group.
	/// </summary>
	int AddedMissingVerticesCount { get; set; }

	/// <summary>
	/// Filterer queries need the index from CreateSpatialIndex.
	/// </summary>
	bool HasSpatialIndexCreated { get; }
	
	/// <summary>
	///   This maximal opposing item count in neighbour group, it is necessary to compute the optimal item count per item
	///   index-tree element
	///   SpatialIndexTreeFindEntity.MostLeafElements times approxOpposingItemCount. It is a tradeof between read costs
	///   at building the index and at read items per element, because both approaches performs built in O(n*log(n)), We
	///   select the approach with maximum count of items instead of minimizing the other side. This only may lead on
	///   slower execution on building, if one element has that number of direct child items
	/// </summary>
	void CreateSpatialIndex(int approxOpposingItemCount, in SpatialIndexOptions spatialIndexOptions);

	/// <summary>
	/// The filterer owns query state and must be disposed by the caller.
	/// </summary>
	IProcessGeometriesGroupFilterer<T> CreateFilterer();
	
	/// <summary>
	/// Returns a new list of the item geometries.
	/// </summary>
	List<DGeometry> ToGeometryList();
}

/// <summary>
/// Querying front end over one group's spatial index.
/// </summary>
public interface IProcessGeometriesGroupFilterer<out T> : IDisposable where T : ItemGeometry
{
	/// <summary>
	/// Returns exact intersecting items, not just bounding-box hits.
	/// </summary>
	IEnumerable<T> GetPreparedIntersecting(DGeometry geometry, in SpatialIndexOptions options);

	/// <summary>
	/// Bounding-box candidates; count gives their number before enumeration.
	/// </summary>
	IEnumerable<T> GetRelevant(DGeometry geometry, in SpatialIndexOptions options, out int count);
	/// <summary>
	/// Same query returning item ids only.
	/// </summary>
	ICollection<int> GetRelevantIds(DGeometry geometry, in SpatialIndexOptions options);

	/// <summary>
	/// Extent query needs no geometry test.
	/// </summary>
	IEnumerable<T> GetRelevant(in Extent extent, out int count);

	/// <summary>
	/// Id variant of the extent query.
	/// </summary>
	ICollection<int> GetRelevantIds(in Extent extent);

	/// <summary>
	/// All ids regardless of position.
	/// </summary>
	RangeList GetAllIds();
}
