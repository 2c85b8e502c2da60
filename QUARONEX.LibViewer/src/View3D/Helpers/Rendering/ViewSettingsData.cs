using System.Numerics;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// The camera of one viewport (origin, axes, scale, field of view), saved and restored as a value.
/// </summary>
public struct ViewSettingsData
{
    public bool inverted;
    public DVector3 vOrigin;
    public Vector3 vLook;
    public Vector3 vRight;
    public Vector3 vUp;
    public float viewportScale;
    public float fieldOfView;
}
