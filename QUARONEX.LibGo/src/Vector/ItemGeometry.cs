using QUARONEX.LibGo.Vector.Helpers;

namespace QUARONEX.LibGo.Vector;

/// <summary>
/// One geometry processed by ProcessGeometriesGroups: the working geometry, the state of its preparation
/// and the problems found for it.
/// </summary>
public class ItemGeometry : IDisposable
{
	/// <summary>The geometry as given.</summary>
	public readonly DGeometry OldGeometry;

	/// <summary>The working geometry; adjusted and validated in place by the processing.</summary>
	public DGeometry geometry;

	public bool WasPrepared;

	public bool IntersectsWithOtherGroup;

	/// <summary>When set, validation was deferred: <see cref="Geometry"/> validates on first access.</summary>
	public bool CallGetValid;

	public IAddMissingVertices AddMissingVertices;

	public int AddMissingAdjustmentCount;

	/// <summary>Problems found for this item, null when none.</summary>
	public List<ProblemPosition> Problems;

	public ItemGeometry(DGeometry geometry)
	{
		OldGeometry = geometry;
		this.geometry = geometry;
	}

	/// <summary>
	/// The processed geometry; validated first if validation was deferred (<see cref="CallGetValid"/>).
	/// </summary>
	public DGeometry Geometry
	{
		get
		{
			if (CallGetValid)
			{
				CallGetValid = false;
				if (geometry != null)
				{
					var problems = new List<ProblemPosition>();
					geometry = DGeometry.GetValid(geometry, problems);
					if (problems.Count > 0)
						AddProblems(problems);
				}
			}
			return geometry;
		}
	}

	/// <summary>
	/// Takes over the problems of the shared list and empties it for the next item.
	/// </summary>
	public void AddProblems(List<ProblemPosition> problems)
	{
		if (problems == null || problems.Count == 0)
			return;
		(Problems ??= new List<ProblemPosition>(problems.Count)).AddRange(problems);
		problems.Clear();
	}

	public virtual void Dispose()
	{
		AddMissingVertices = null;
	}
}

/// <summary>
/// An <see cref="ItemGeometry"/> that carries the item (e.g. a feature row) its geometry belongs to.
/// </summary>
public class ItemWithGeometry<T> : ItemGeometry
{
	public readonly T Item;

	public ItemWithGeometry(T item, DGeometry geometry) : base(geometry)
	{
		Item = item;
	}
}
