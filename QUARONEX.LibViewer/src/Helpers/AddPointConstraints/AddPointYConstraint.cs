/*
 * Forces a sketch step onto a fixed Y value, keeping its X and sampling a new height when a height
 * function is given.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public class AddPointYConstraint : IAddPointConstraint
{
    public readonly double Y;

    public AddPointYConstraint(double y)
    {
        Y = y;
    }

    public void ApplyConstraint(DrawMapInfo mapInfo, System.Func<DVector2, double> getHeightFunc, SketchStepManager sketch,
        ref SketchStep step)
    {
        // The comparison is exact; a step not on Y is replaced by a plain Viewer2D step whose Z is
        // 0 when getHeightFunc is null.
        if (step.BestSnapPosition.Y != Y)
        {
            DVector3 snapPosition = new DVector3(step.BestSnapPosition.X, Y, 0);

            if (getHeightFunc != null)
            {
                snapPosition.Z = getHeightFunc(snapPosition.getVec2());
            }
            step = new SketchStep(snapPosition, SketchSource.Viewer2D);
        }
    }
}
