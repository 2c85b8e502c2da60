using System;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using D3D11 = Vortice.Direct3D11;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Helpers.ContentLoading
{
    /// <summary>
    /// Depth maps seen from the viewshed points and the shader data that tests scene points against
    /// them. A point that looks all around gets six 90° views (the faces of a cube); a point with a
    /// horizontal sector (MinViewShedAngle != MaxViewShedAngle, azimuths clockwise from north) gets
    /// views of at most 90° across the sector, with the point's vertical field of view.
    /// Per point the shader data holds (in ViewshedPoint, 24 floats a point): the position relative
    /// to the view origin and the maximum view distance in metres (0 = unlimited), the direction of the
    /// sector's centre and the cosine of half its width (-1 all around), the first texture index,
    /// the texture count and the tangent of half the vertical field of view.
    /// </summary>
    public sealed partial class Viewsheds
    {
        private const int FloatsPerPoint = 24;

        /// <summary>
        /// Draws the depth maps of all used points (only when updateMaps is set, e.g. after the
        /// points or the scene changed) and sets the shader data for the view.
        /// </summary>
        public void Generate(D3D11.ID3D11DeviceContext context, ViewSettings view, in DBoundingBox sceneBBox, bool updateMaps,
            Action<ViewSettings, D3D11.ID3D11DeviceContext> renderObjects)
        {
            if (TextureCount <= 0 || depthTargetViews == null)
                return;
            if (updateMaps)
            {
                content.SharedShaderParameters.PixelShaderViewshedTexture.SetResource(context, null!);
                int k = 0;
                foreach (var entry in entries.Values.Where(e => e.IsUsed))
                {
                    foreach (var v in entry.Views)
                    {
                        context.OMSetRenderTargets(Array.Empty<D3D11.ID3D11RenderTargetView>(), depthTargetViews[k]);
                        // Reversed depth: far is 0.
                        context.ClearDepthStencilView(depthTargetViews[k], D3D11.DepthStencilClearFlags.Depth | D3D11.DepthStencilClearFlags.Stencil, 0f, 0);
                        v.setActiveLight(context);
                        renderObjects(v, context);
                        k++;
                    }
                }
                context.OMSetRenderTargets(Array.Empty<D3D11.ID3D11RenderTargetView>(), null);
            }
            content.SharedShaderParameters.PixelShaderViewshedTexture.SetResource(context, depthResourceView!);
            UpdateShaderData(view.vOrigin);
        }

        /// <summary>
        /// Fills the shader data for a view at the given origin: the local positions are relative
        /// to it, and each texture's matrix maps such a position to the texture coordinates and
        /// depth of the map.
        /// </summary>
        public unsafe void UpdateShaderData(DVector3 viewOrigin)
        {
            int k = 0, p = 0;
            foreach (var entry in entries.Values.Where(e => e.IsUsed))
            {
                var offset = transform.getLocalFromWorld(viewOrigin, entry.Position);
                var toPoint = Matrix4x4.CreateTranslation(-offset);
                int first = k;
                foreach (var v in entry.Views)
                {
                    var m = toPoint * v.viewProjMatrix * viewToTexCoord;
                    var values = MemoryMarshal.CreateReadOnlySpan(ref m.M11, 16);
                    for (int j = 0; j < 16; j++)
                        ShaderData.ViewshedMatrix[k * 16 + j] = values[j];
                    ShaderData.ViewshedTolerance[k] = 2f / Math.Max(texSize, 1);
                    k++;
                }
                Span<float> point = stackalloc float[FloatsPerPoint];
                var centre = entry.IsZoomedView ? azimuthDirection((entry.MinViewShedAngle + sectorWidth(entry) / 2)) : Vector3.UnitY;
                point[0] = offset.X;
                point[1] = offset.Y;
                point[2] = offset.Z;
                point[3] = entry.MaxViewDistance.HasValue ? (float)entry.MaxViewDistance.Value : 0;
                point[4] = centre.X;
                point[5] = centre.Y;
                point[6] = centre.Z;
                point[7] = entry.IsZoomedView ? (float)Math.Cos(sectorWidth(entry) / 2 * Math.PI / 180) : -1;
                point[8] = first;
                point[9] = entry.Views.Length;
                point[10] = (float)Math.Tan(entry.VerticalFov / 2 * Math.PI / 180);
                for (int j = 0; j < FloatsPerPoint; j++)
                    ShaderData.ViewshedPoint[p * FloatsPerPoint + j] = point[j];
                p++;
            }
            ShaderData.ViewshedCount = k;
        }

        /// <summary>Width of the horizontal sector in degrees (0..360].</summary>
        private static double sectorWidth(ViewshedEntry entry)
        {
            var width = (entry.MaxViewShedAngle - entry.MinViewShedAngle) % 360;
            return width <= 0 ? width + 360 : width;
        }

        private static Vector3 azimuthDirection(double azimuthDeg)
        {
            var a = azimuthDeg * Math.PI / 180;
            return new Vector3((float)Math.Sin(a), (float)Math.Cos(a), 0);
        }

        public partial class ViewshedEntry
        {
            /// <summary>
            /// Takes the position and viewshed settings of the point and sets its views up; returns
            /// whether anything changed, so the maps must be drawn again.
            /// </summary>
            public bool UpdateInfo(in DBoundingBox sceneBBox)
            {
                var position = pnt.Point3D;
                bool zoomed = pnt.MinViewShedAngle != pnt.MaxViewShedAngle;
                bool changed = Views == null || !position.Equals(Position) || !sceneBBox.Equals(SceneBBox) ||
                    MinViewShedAngle != pnt.MinViewShedAngle || MaxViewShedAngle != pnt.MaxViewShedAngle ||
                    MaxViewDistance != pnt.MaxViewDistance || VerticalFov != pnt.ViewshedVerticalFov || IsZoomedView != zoomed;
                if (!changed)
                    return false;

                Position = position;
                SceneBBox = sceneBBox;
                MinViewShedAngle = pnt.MinViewShedAngle;
                MaxViewShedAngle = pnt.MaxViewShedAngle;
                MaxViewDistance = pnt.MaxViewDistance;
                VerticalFov = pnt.ViewshedVerticalFov;
                IsZoomedView = zoomed;

                var t = parent.transform;
                // The maps reach to the given view distance, or else to the far side of the scene.
                float zFar;
                if (MaxViewDistance.HasValue && MaxViewDistance.Value > 0)
                    zFar = (float)MaxViewDistance.Value; // metres, as local X/Y units
                else
                {
                    var toCenter = t.getLocalFromWorldVector(sceneBBox.getCenter() - Position).Length();
                    zFar = toCenter + t.getLocalFromWorldVector(sceneBBox.getDiag()).Length() / 2;
                }
                zFar = Math.Max(zFar, 1e-2f);
                float zNear = zFar * 1e-4f;
                int size = Math.Max(parent.texSize, 1);

                if (!zoomed)
                {
                    setViewCount(6);
                    // look is the direction the camera looks along (it looks along -vLook).
                    Vector3[] looks = { Vector3.UnitX, -Vector3.UnitX, Vector3.UnitY, -Vector3.UnitY, Vector3.UnitZ, -Vector3.UnitZ };
                    for (int i = 0; i < 6; i++)
                        setView(Views[i], looks[i], Math.Abs(looks[i].Z) > 0.5f ? Vector3.UnitY : Vector3.UnitZ, MathF.PI / 2, 1, zNear, zFar, size);
                }
                else
                {
                    var width = sectorWidth(this);
                    int count = Math.Max(1, (int)Math.Ceiling(width / 90));
                    setViewCount(count);
                    var partWidth = width / count;
                    float verticalFov = (float)(VerticalFov * Math.PI / 180);
                    float aspect = (float)(Math.Tan(partWidth / 2 * Math.PI / 180) / Math.Tan(verticalFov / 2));
                    for (int i = 0; i < count; i++)
                        setView(Views[i], azimuthDirection(MinViewShedAngle + (i + 0.5) * partWidth), Vector3.UnitZ, verticalFov, aspect, zNear, zFar, size);
                }
                return true;
            }

            private void setView(ViewSettings v, Vector3 look, Vector3 up, float verticalFov, float aspect, float zNear, float zFar, int size)
            {
                v.vOrigin = Position;
                v.vEye = v.vHead = Vector3.Zero;
                v.vLook = -look;
                v.vRight = Vector3.Normalize(Vector3.Cross(up, v.vLook));
                v.vUp = Vector3.Cross(v.vLook, v.vRight);
                v.initViewportSpecial(0, 0, size, size, false, Matrix4x4Ex.PerspectiveFovRH(verticalFov, aspect, zFar, zNear), zNear, zFar);
                v.SetEffectMode(EffectMode.None);
            }
        }
    }
}
