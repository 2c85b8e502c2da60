/*
 * Sketch point constraint holding a fixed angle and whether it is relative; its snap label is the
 * shared constraint text from SimpleSnapInfo.
 */
namespace QUARONEX.LibViewer.Helpers.AddPointConstraints;

public partial class AddPointAngleConstraint : IAddPointConstraint, QUARONEX.LibGo.Vector.Helpers.ISnapInfo
{
    public readonly double Angle;
    public readonly bool Relative;

    public string GetSnapLabelText(QUARONEX.LibGo.Vector.Helpers.Snapped snapped)
    {
        return QUARONEX.LibGo.Vector.SimpleSnapInfo.GetSimpleSnapLabelText(ResLibViewerStrings.Constraint, snapped);
    }

    public AddPointAngleConstraint(double angle, bool relative)
    {
        this.Angle = angle;
        this.Relative = relative;
    }
}
