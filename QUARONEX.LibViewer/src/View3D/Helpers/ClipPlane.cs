/*
 * Pairs a double-precision plane with a flag that switches it on.
 */
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers;

public class ClipPlane
{
    public DPlane Plane;
    public bool Enabled;
}
