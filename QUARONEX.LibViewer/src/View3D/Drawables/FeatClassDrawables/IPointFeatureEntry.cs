/*
 * Declares a point feature entry that exposes its feature row, its world bounding box and its
 * points as 3D vectors.
 */
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers;
using System.Collections.Generic;
using System.Numerics;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Drawables.FeatClassDrawables {
	public interface IPointFeatureEntry {
		FeatureRow Feature { get; }
		DBoundingBox WorldBBox { get; }
		IEnumerable<DVector3> EnumeratePoints();
	}
}
