/*
 * Disposable coordinate-transform interfaces that report their target spatial reference. The 2D
 * transform has throwing and Try forms, can split into single steps, and can build a faster
 * approximate version from sample points. It can also make a copy for another thread, or a
 * matching transform for an extent, size and spatial reference. Beside it sit a 3D variant, a
 * reversible variant and a prioritised estimator of fit coefficients from point pairs.
 */
using System;
using System.Collections.Generic;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;

namespace QUARONEX.LibGo.CoordinateSystems;

public interface ICoordTransformBase : IDisposable
{
	bool SetSpatRef { get; }

	ISpatRef TargetSpatRef { get; }
}

public interface ICoordTransform : ICoordTransformBase, IDisposable
{
	DVector2 Transform(DVector2 vec);

	bool TryTransform(DVector2 inVec, out DVector2 outVec);

	IEnumerable<ICoordTransform> GetSingleTransforms();

	bool CanCreateFasterApproxTransform { get; }

	ICoordTransform CreateFastApproxTransform(DVector2[] fromPoints, out DVector2[] toPoints, out bool mustBeUsed);

	ICoordTransform CreateVersionForOtherThread();

	ICoordTransform CreateMatching(Extent extent, Index2 size, ISpatRef spatRef);
}

public interface ICoordTransform3D : ICoordTransformBase, IDisposable
{
	DVector3 Transform3D(DVector3 vec);

	bool TryTransform3D(DVector3 inVec, out DVector3 outVec);
}

public interface IReversibleCoordTransform : ICoordTransform, ICoordTransformBase, IDisposable
{
	ICoordTransform CreateReverse();
}

public interface IEstimateTransformationParameters
{
	int Priority { get; }

	void Calculate(DVector2[] fromPoints, DVector2[] toPoints, PointCoordTansformType type, out double[] xpOut, out double[] ypOut);
}
