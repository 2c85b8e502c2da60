using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using static QUARONEX.LibGo.Vector.DGeometry;

namespace QUARONEX.LibViewer.Helpers;

// ################################################################################################
public abstract class SnappingHelper
{
	// --------------------------------------------------------------------------------------------
	public abstract void AddSnapPositions(MapControl mapControl, DVector2 pos, double maxSnapDist, bool allowLineSnap, List<SnapPosition> snapPositions);

	// --------------------------------------------------------------------------------------------
	public abstract DLine? TraceLine(MapControl mapControl, DVector2 fromPoint, DVector2 toPoint, bool zAware, List<DGeometry>? additionalTraceGeometries, Func<DVector2, double> getHeightFunc);
}
