/*
 * Declares a constraint that may rewrite a by-reference sketch step, using map info, sketch state
 * and a height lookup.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;
using System;

namespace QUARONEX.LibViewer.Helpers.AddPointConstraints {
	public interface IAddPointConstraint {
		void ApplyConstraint(DrawMapInfo mapInfo, Func<DVector2, double> getHeightFunc, SketchStepManager sketch, ref SketchStep step);
	}
}
