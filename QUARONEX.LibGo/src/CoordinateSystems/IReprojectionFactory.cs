using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.CoordinateSystems;

public interface IReprojectionFactory
{
	/// <summary>
	/// Priority of this factory instance. Used if multiple factories are registered.
	/// Higher numbers mean higher priority;
	/// </summary>
	int Priority { get; }

	IReprojectionTransform GetReprojectionTransformIfNeededAndPossible(ISpatRef fromSR, ISpatRef toSR, out bool isNotNeeded);

	IReprojectionTransform GetReprojectionTransform(ISpatRef fromSR, ISpatRef toSR);

	IReprojectionTransform GetReprojectionTransform(ISpatRef fromSR, ISpatRef toSR, string options, bool reverse, Extent areaOfInterestLatLon);
}
