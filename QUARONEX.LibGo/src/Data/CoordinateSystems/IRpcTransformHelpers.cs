using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.CoordinateSystems;

public enum RpcRefinementCorrectionType
{
	Bias,
	Affine
}

public interface IRpcTransformHelpers
{
	/// <summary>
	/// Priority of this helper instance. Used if multiple helpers are registered.
	/// Higher numbers mean higher priority;
	/// </summary>
	int Priority { get; }

	DVector2[] GetCorners(RpcTransform rpcTransform);

	Extent GetExtent(RpcTransform rpcTransform);

	RpcRefinementResult ComputeRefinement(
		RpcTransform rpcTransform,
		double pixelSize,
		double stddevA0, double stddevB0,
		RpcRefinementCorrectionType correctionType,
		List<GroundControlPoint> groundControlPoints,
		double thresholdMaxNV,
		int maxIterations,
		double thresholdMaxDeltaX,
		TextWriter log);
}
