using System.Numerics;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;

namespace QUARONEX.LibViewer.View3D.Effects;

public sealed partial class SharedShaderParameters
{
  /// <summary>
  /// Uploads the enabled clip planes (at most <see cref="MaxClipPlaneCount"/>) in the view's clip
  /// space; unused slots hold (0, 0, 0, 1), which keeps every point in front of the camera.
  /// </summary>
  public void SetClipPlanesParameters(ID3D11DeviceContext context, ViewSettings view)
  {
    Span<Vector4> planes = stackalloc Vector4[MaxClipPlaneCount];
    planes.Fill(new Vector4(0, 0, 0, 1));
    var scale = view.Transform.ScaleToLocal;
    int count = 0;
    foreach (var clipPlane in view.RenderOptions.ClipPlanes)
    {
      if (!clipPlane.Enabled)
        continue;
      var n = clipPlane.Plane.Normal;
      // World point = origin + local / scale, so n·world + D = (n / scale)·local + n·origin + D.
      var localNormal = new Vector3((float)(n.X / scale.X), (float)(n.Y / scale.Y), (float)(n.Z / scale.Z));
      var localD = (float)(n.X * view.vOrigin.X + n.Y * view.vOrigin.Y + n.Z * view.vOrigin.Z + clipPlane.Plane.D);
      planes[count++] = view.TransformPlane(Plane.Normalize(new Plane(localNormal, localD)));
      if (count == MaxClipPlaneCount)
        break;
    }
    this.ClipPlanes.SetValue(context, planes);
  }
}
