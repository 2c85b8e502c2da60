using System.Numerics;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;

/// <summary>
/// A <see cref="DrawableFrustum"/> placed by a heading and pitch in degrees (as a view point
/// stores them) instead of by look and up vectors.
/// </summary>
public class DrawableFrustumEx : DrawableFrustum
{
    public DrawableFrustumEx(DXContent content, GlobalCoordTransform transform, GlobalRenderOptions renderOptions)
        : base(content, transform, renderOptions)
    {
    }

    /// <summary>
    /// Sets the frustum of a camera at origin looking along the heading (yaw, clockwise from north)
    /// and pitch (up positive, stretched by the vertical exaggeration), for the view's viewport
    /// size; its edges are size long and it fades from the eye to the corners.
    /// </summary>
    public void UpdateDrawableFrustum(ViewSettings view, in DVector3 origin, double yaw, double pitch, float fieldOfView, float size, in Color4 color)
    {
        // As for flight points: the camera looks along -vLook, which starts pointing south.
        Vector3 vLook = new Vector3(0f, -1f, 0f);
        vLook = Vector3.TransformNormal(vLook, Matrix4x4.CreateRotationZ(-(float) (yaw * Math.PI / 180)));
        Vector3 vRight = Vector3.Normalize(Vector3.Cross(Vector3.UnitZ, vLook));
        double pitchRad = Math.Atan(Math.Tan(pitch * Math.PI / 180) * view.Transform.Exaggeration);
        vLook = Vector3.TransformNormal(vLook, Matrix4x4.CreateFromAxisAngle(vRight, (float) pitchRad));
        Vector3 vUp = Vector3.Normalize(Vector3.Cross(vLook, vRight));
        var transparent = new Color4(color.R, color.G, color.B, 0f);
        SetData(origin, vLook, vUp, color, transparent, size, view.TargetWidth, view.TargetHeight, fieldOfView);
    }
}
