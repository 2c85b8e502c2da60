using System;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public partial class AddPointLengthConstraint
{
    /// <summary>
    /// Moves the snap position along its direction from the last sketch point to Length from it.
    /// Z comes from getHeightFunc when given, otherwise 0. Nothing moves without a last point or
    /// when the snap position lies on it.
    /// </summary>
    public void ApplyConstraint(DrawMapInfo mapInfo, Func<DVector2, double> getHeightFunc, SketchStepManager sketch, ref SketchStep step)
    {
        if (sketch.StepCount < 1)
            return;
        DVector2 last = sketch.GetLastPosition().getVec2();
        DVector2 offset = step.BestSnapPosition.getVec2() - last;
        if (offset.LengthSq() == 0 || offset.Length() == Length)
            return;
        DVector2 pos = last + DVector2.Normalize(offset) * Length;
        DVector3 snapPosition = new DVector3(pos.X, pos.Y, 0);
        if (getHeightFunc != null)
        {
            snapPosition.Z = getHeightFunc(pos);
        }
        step = new SketchStep(snapPosition, SketchSource.Viewer2D);
    }
}
