using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public partial class AddPointAngleConstraint
{
    /// <summary>
    /// The direction of the constraint line through the last sketch point: Angle counter-clockwise
    /// from the x axis, or, when Relative, the angle at the last point between the last segment and
    /// the new one (180° continues the segment, 90° stands square to it). Null without the points
    /// that needs.
    /// </summary>
    private DVector2? getDirection(SketchStepManager sketch)
    {
        if (sketch.StepCount < (Relative ? 2 : 1))
            return null;
        DVector2 baseDir;
        if (Relative)
        {
            baseDir = sketch.GetSecondLastPosition().getVec2() - sketch.GetLastPosition().getVec2();
            if (baseDir.LengthSq() == 0)
                return null;
            baseDir = DVector2.Normalize(baseDir);
        }
        else
        {
            baseDir = new DVector2(1, 0);
        }
        double cos = Math.Cos(Angle), sin = Math.Sin(Angle);
        return new DVector2(baseDir.X * cos - baseDir.Y * sin, baseDir.X * sin + baseDir.Y * cos);
    }

    /// <summary>
    /// Moves the snap position onto the constraint line (its closest point there). Z comes from
    /// getHeightFunc when given, otherwise 0.
    /// </summary>
    public void ApplyConstraint(DrawMapInfo mapInfo, Func<DVector2, double> getHeightFunc, SketchStepManager sketch, ref SketchStep step)
    {
        var dir = getDirection(sketch);
        if (dir == null)
            return;
        DVector2 last = sketch.GetLastPosition().getVec2();
        DVector2 pos = step.BestSnapPosition.getVec2();
        DVector2 onLine = last + dir.Value * DVector2.Dot(pos - last, dir.Value);
        if (onLine != pos)
        {
            DVector3 snapPosition = new DVector3(onLine.X, onLine.Y, 0);
            if (getHeightFunc != null)
            {
                snapPosition.Z = getHeightFunc(onLine);
            }
            step = new SketchStep(snapPosition, SketchSource.Viewer2D);
        }
    }

    /// <summary>
    /// The constraint line across the shown map, so the sketch can snap onto it; null without the
    /// points that needs.
    /// </summary>
    public List<DGeometry> GetAdditionalSnapGeometries(DrawMapInfo mapInfo, SketchStepManager sketch)
    {
        var dir = getDirection(sketch);
        if (dir == null)
            return null;
        DVector2 last = sketch.GetLastPosition().getVec2();
        var extent = mapInfo.FullExtent;
        double reach = (extent.Max - extent.Min).Length() + (extent.Min - last).Length();
        return new List<DGeometry>
        {
            new DLine(ImmutableArray.Create(last - dir.Value * reach, last + dir.Value * reach), mapInfo.SpatRef)
        };
    }
}
