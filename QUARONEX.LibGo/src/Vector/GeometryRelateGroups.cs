using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

/// <summary>
/// Relates the items of one main group (e.g. the features of one layer) to the items of one or more
/// related groups (e.g. the features of another layer) by a <see cref="GeometryRelation"/>.
/// Set the main group, add the related groups, call <see cref="Prepare"/>, then query with a
/// <see cref="Filterer"/> from <see cref="CreateFilterer"/>. Disposing disposes all groups.
/// </summary>
public class GeometryRelateGroups<TMain, TRelated> : IDisposable
	where TMain : ItemGeometry
	where TRelated : ItemGeometry
{
	private readonly ProcessGeometriesGroups<TMain> mainGroups = new();
	private readonly ProcessGeometriesGroups<TRelated> relatedGroups = new();
	private readonly List<(IProcessGeometriesGroup<TRelated> group, Func<DGeometry, DGeometry, bool> relate, bool canFilterIntersecting)> others = new();
	private GeometryType mainProcessingMode;
	private double minPointDistance;

	public IProcessGeometriesGroup<TMain> MainGroup { get; private set; } = null!;

	/// <summary>
	/// The check the groups are validated with in <see cref="Prepare"/>.
	/// </summary>
	public GeoOpCheckMode InputCheckMode { get; private set; }

	public int OtherGroupCount => others.Count;

	/// <param name="processingMode">The geometry type the main items are related as.</param>
	/// <param name="minPointDistance">The tolerance within which points are identical.</param>
	public void SetMainGroup(IProcessGeometriesGroup<TMain> group, GeometryType processingMode,
		double minPointDistance = 0d, GeoOpCheckMode inputCheckMode = GeoOpCheckMode.Default)
	{
		MainGroup = mainGroups.Add(group);
		mainProcessingMode = processingMode;
		this.minPointDistance = minPointDistance;
		InputCheckMode = inputCheckMode;
	}

	/// <returns>False if <paramref name="relation"/> does not apply to the main and these geometry types
	/// (or a DE-9IM pattern is missing); the group is then not added.</returns>
	public bool AddRelateGroup(GeometryRelation relation, string? de9imPattern, IProcessGeometriesGroup<TRelated> group,
		GeometryType processingMode)
	{
		var relate = GeometryHelpers.GetGeometryRelationFunc(relation, mainProcessingMode, processingMode, de9imPattern,
			false, out _, out bool canFilterIntersecting, out _);
		if (relate == null)
			return false;
		// The main group may be passed again as the related group; it already belongs to the main groups.
		if (group.Parent == null)
			relatedGroups.Add(group);
		others.Add((group, relate, canFilterIntersecting));
		return true;
	}

	/// <summary>
	/// Validates all groups and indexes the related groups.
	/// </summary>
	public void Prepare(ProcessInfo processInfo)
	{
		mainGroups.FinishAndValidate(processInfo, null, InputCheckMode, SpatialIndexOptions.Default, minPointDistance);
		relatedGroups.FinishAndValidate(processInfo, null, InputCheckMode, SpatialIndexOptions.Default, minPointDistance);
		foreach (var other in others)
			other.group.CreateSpatialIndex(MainGroup.ItemCount, SpatialIndexOptions.Default);
	}

	/// <param name="index">The index of the related group, in the order of <see cref="AddRelateGroup"/>.</param>
	public Filterer CreateFilterer(int index = 0)
		=> new Filterer(this, index);

	public void Dispose()
	{
		mainGroups.Dispose();
		relatedGroups.Dispose();
	}

	/// <summary>
	/// Finds the related items of one main item; not thread safe.
	/// </summary>
	public sealed class Filterer : IDisposable
	{
		private readonly GeometryRelateGroups<TMain, TRelated> owner;
		private readonly IProcessGeometriesGroup<TRelated> group;
		private readonly Func<DGeometry, DGeometry, bool> relate;
		private readonly bool canFilterIntersecting;
		private readonly IProcessGeometriesGroupFilterer<TRelated> filterer;

		internal Filterer(GeometryRelateGroups<TMain, TRelated> owner, int index)
		{
			this.owner = owner;
			(group, relate, canFilterIntersecting) = owner.others[index];
			filterer = group.CreateFilterer();
		}

		/// <param name="mainIndex">The index of the item in <see cref="MainGroup"/>.Items.</param>
		/// <param name="filter">Only pairs for which it returns true are related (e.g. to exclude an item itself).</param>
		/// <returns>The index in the related group's items and the related item.</returns>
		public IEnumerable<(int, TRelated)> GetRelated(int mainIndex, Func<TMain, TRelated, bool>? filter = null)
		{
			var main = owner.MainGroup.Items[mainIndex];
			var geometry = main.Geometry;
			if (geometry == null)
				yield break;
			// Relations that need no intersection (e.g. a disjoint DE-9IM pattern) test every item.
			ICollection<int> ids = canFilterIntersecting
				? filterer.GetRelevantIds(geometry, SpatialIndexOptions.Default)
				: filterer.GetAllIds();
			foreach (int id in ids)
			{
				var item = group.Items[id];
				if (filter != null && !filter(main, item))
					continue;
				var other = item.Geometry;
				if (other != null && relate(geometry, other))
					yield return (id, item);
			}
		}

		/// <returns>For <see cref="GeometryRelateMode.Any"/> whether the main item relates to at least one
		/// item, for <see cref="GeometryRelateMode.All"/> whether it relates to every item (with a geometry),
		/// for <see cref="GeometryRelateMode.None"/> whether it relates to none.</returns>
		public bool IsRelated(int mainIndex, Func<TMain, TRelated, bool>? filter, GeometryRelateMode mode)
		{
			switch (mode)
			{
				case GeometryRelateMode.None:
					return !GetRelated(mainIndex, filter).Any();
				case GeometryRelateMode.All:
					var main = owner.MainGroup.Items[mainIndex];
					var geometry = main.Geometry;
					if (geometry == null)
						return false;
					foreach (var item in group.Items)
					{
						if (filter != null && !filter(main, item))
							continue;
						var other = item.Geometry;
						if (other != null && !relate(geometry, other))
							return false;
					}
					return true;
				default:
					return GetRelated(mainIndex, filter).Any();
			}
		}

		public void Dispose()
			=> filterer.Dispose();
	}
}
