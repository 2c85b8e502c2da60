/*
 * Builds and draws a camera's view frustum as a four-sided pyramid of triangles, and tests rays
 * against it for picking. SetData configures a private 3D view at the given origin and
 * orientation, unprojects the corners of its viewport to get the edge directions, and fills a
 * fixed array of twelve vertices. The vertex buffer is created lazily in Draw and dropped again at
 * the end of SetData, so the GPU copy is rebuilt from the current vertices on the next draw. Draw
 * and Intersects both work in coordinates relative to the frustum's own origin, translated to the
 * viewer's or the ray's world frame through the shared coordinate transform.
 */
using System;
using System.Numerics;

using QUARONEX.LibGo.Helpers;

using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.ContentLoading;
using QUARONEX.LibViewer.View3D.Helpers.CoordTransformation;
using QUARONEX.LibViewer.View3D.Mathematics;

using Vortice;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

using QUARONEX.LibGo.Numerics;
namespace QUARONEX.LibViewer.View3D.Helpers.Rendering;
public class DrawableFrustum
{
    readonly ViewSettings viewSettings;

    /// <summary>
    /// The four corner directions, in the order top-left, top-right, bottom-right and bottom-left
    /// of the viewport.
    /// </summary>
    readonly Vector3[] eyeVecs = new Vector3[4];

    /// <summary>
    /// Four triangles of three vertices each, one per side of the pyramid; the apex is the first
    /// vertex of each triangle and there is no base.
    /// </summary>
    readonly VertexPositionNormalColor[] eyeVerts = new VertexPositionNormalColor[12];
    VertexBuffer<VertexPositionNormalColor> vb;
    MaterialShaderData material = new(Color3Ex.White3);

    public DrawableFrustum(DXContent content, GlobalCoordTransform transform, GlobalRenderOptions renderOptions)
    {
        viewSettings = new ViewSettings(content, transform, VPType.vp3D, true, renderOptions, null);
    }

    public void SetData(in QUARONEX.LibGo.Vector.DVector3 vOrigin, in Vector3 vLook, in Vector3 vUp, in Color4 col1, in Color4 col2, float scale, int targetWidth, int targetHeight, float fieldOfView)
    {
        var vEye = Vector3.Zero;

        viewSettings.vOrigin = vOrigin;
        viewSettings.vEye = vEye;
        viewSettings.vLook = vLook;
        viewSettings.vUp = vUp;
        viewSettings.FieldOfView = fieldOfView;
        // The viewport uses the target's pixel size, so the unprojected corners follow that
        // target's aspect ratio together with the field of view.
        viewSettings.initViewport(ViewportMode.only3D, targetWidth, targetHeight, 0, 0, 0, 0, -1);

        // Depth 0 unprojects each corner onto the near plane; with the eye at the origin, the
        // result is a direction from the eye towards that corner.
        eyeVecs[0] = viewSettings.Unproject(new Vector3(viewSettings.viewport.X, viewSettings.viewport.Y, 0));
        eyeVecs[1] = viewSettings.Unproject(new Vector3(viewSettings.viewport.X + viewSettings.viewport.Width - 1, viewSettings.viewport.Y, 0));
        eyeVecs[2] = viewSettings.Unproject(new Vector3(viewSettings.viewport.X + viewSettings.viewport.Width - 1, viewSettings.viewport.Y + viewSettings.viewport.Height - 1, 0));
        eyeVecs[3] = viewSettings.Unproject(new Vector3(viewSettings.viewport.X, viewSettings.viewport.Y + viewSettings.viewport.Height - 1, 0));

        for (int i = 0; i < 4; i++)
        {
            // Each direction is normalized and scaled, so every side edge has length scale; with
            // scale 10, each far corner lies 10 units from the apex.
            eyeVecs[i] = vEye + scale * Vector3.Normalize(eyeVecs[i]);
        }

        var normal = new Vector3();

        eyeVerts[0] = new VertexPositionNormalColor(vEye, normal, col1);
        eyeVerts[1] = new VertexPositionNormalColor(eyeVecs[1], normal, col2);
        eyeVerts[2] = new VertexPositionNormalColor(eyeVecs[0], normal, col2);

        eyeVerts[3] = new VertexPositionNormalColor(vEye, normal, col1);
        eyeVerts[4] = new VertexPositionNormalColor(eyeVecs[2], normal, col2);
        eyeVerts[5] = new VertexPositionNormalColor(eyeVecs[1], normal, col2);

        eyeVerts[6] = new VertexPositionNormalColor(vEye, normal, col1);
        eyeVerts[7] = new VertexPositionNormalColor(eyeVecs[3], normal, col2);
        eyeVerts[8] = new VertexPositionNormalColor(eyeVecs[2], normal, col2);

        eyeVerts[9] = new VertexPositionNormalColor(vEye, normal, col1);
        eyeVerts[10] = new VertexPositionNormalColor(eyeVecs[0], normal, col2);
        eyeVerts[11] = new VertexPositionNormalColor(eyeVecs[3], normal, col2);

        for (int i = 0; i < eyeVerts.Length; i += 3)
        {
            // The vertices are passed as i, i+2, i+1, so the cross product in setNormal is taken
            // in the order the triangles were listed in, which sets which way the normal points.
            setNormal(ref eyeVerts[i], ref eyeVerts[i + 2], ref eyeVerts[i + 1]);
        }
        // Dropping the buffer here makes the next Draw upload the new vertices instead of drawing
        // the old shape.
        DisposeResources();
    }

    [UnsafeMultiRef]
    private static void setNormal(ref VertexPositionNormalColor a, ref VertexPositionNormalColor b, ref VertexPositionNormalColor c)
    {
        var cross = Vector3.Cross(a.Position - c.Position, a.Position - b.Position);
        var normal = cross.Normalized();
        // All three corners of a triangle share one face normal, giving flat shading per side.
        a.Normal = b.Normal = c.Normal = normal;
    }

    public void Draw(ViewSettings view, ID3D11DeviceContext context, EffectMode effectMode)
    {
        if (vb == null)
        {
            vb = VertexBuffer.New(context.Device, eyeVerts);
        }
        var sharedShaderParameters = viewSettings.Content.SharedShaderParameters;

        // The frustum's origin is expressed relative to the viewer's origin, so the world matrix
        // only holds a local offset.
        var dworldPos = view.Transform.getLocalFromWorld(view.vOrigin, viewSettings.vOrigin);

        sharedShaderParameters.SetWorldMatrix(context, dworldPos);
        sharedShaderParameters.Material.SetValue(context, material);

        var effect = viewSettings.Content.EffectPositionNormalColor;
        // The pyramid has no base and can be seen from inside and outside, so the mode is made
        // double sided to keep back faces from being culled.
        effect.SetShaders(context, PrimitiveTopology.TriangleList, effectMode.AsDoubleSided());
        effect.Draw(context ,vb);
    }

    public bool Intersects(in DRay wray, out double closestDist)
    {
        // The world ray is moved into the frustum's local frame, where the vertex positions are
        // stored, before the triangle tests.
        var lray = viewSettings.Transform.getLocalFromWorld(viewSettings.vOrigin, wray);

        var intersects = false;
        closestDist = double.MaxValue;
        for (var i = 0; i < eyeVerts.Length; i += 3)
        {
            if (Collision.RayIntersectsTriangle(lray, eyeVerts[i].Position, eyeVerts[i + 1].Position, eyeVerts[i + 2].Position, out var dist))
            {
                // The nearest hit over all four sides wins; if no side is hit the method returns
                // false and closestDist stays at double.MaxValue.
                if (dist <= closestDist)
                {
                    intersects = true;
                    closestDist = dist;
                }
            }
        }
        return intersects;
    }

    //------------------------------------------------------------------
    // Method:   DisposeResources()
    // Returns:  void
    // Purpose:  Disposes the vertex buffer.
    //------------------------------------------------------------------
    public void DisposeResources()
    {
        MiscHelpers.Dispose(ref vb);
    }
}
