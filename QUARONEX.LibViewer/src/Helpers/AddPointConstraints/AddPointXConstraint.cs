/*
 * Forces a sketch step onto a fixed X value, keeping its Y and sampling a new height when a height
 * function is given.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public class AddPointXConstraint : IAddPointConstraint
{
    public readonly double X;

    public AddPointXConstraint(double x)
    {
        X = x;
    }

    public void ApplyConstraint(DrawMapInfo mapInfo, System.Func<DVector2, double> getHeightFunc, SketchStepManager sketch,
        ref SketchStep step)
    {
        // The comparison is exact; a step not on X is replaced by a plain Viewer2D step whose Z is
        // 0 when getHeightFunc is null.
        if (step.BestSnapPosition.X != X)
        {
            DVector3 snapPosition = new DVector3(X, step.BestSnapPosition.Y, 0);

            if (getHeightFunc != null)
            {
                snapPosition.Z = getHeightFunc(snapPosition.getVec2());
            }
            step = new SketchStep(snapPosition, SketchSource.Viewer2D);
        }
    }
}
