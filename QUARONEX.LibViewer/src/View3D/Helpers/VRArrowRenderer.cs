/*
 * Builds two vertex buffers for one arrow shape once, in the constructor: a triangle list for the
 * fill and a line strip for the outline. RenderArrow draws both with the position effect under the
 * caller's instance matrix. Each draw sets its own material first, since both share the single
 * Material parameter.
 */
using System;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>
    /// A flat arrow in the XY plane pointing along +Y (from y = -1 to 1), filled with one colour
    /// and outlined with another; used for positions and headings on the VR map and the mirror view.
    /// </summary>
    public sealed class VRArrowRenderer : IDisposable
    {
        private readonly View3DSession session;
        private readonly MaterialShaderData fillMaterial;
        private readonly MaterialShaderData outlineMaterial;
        private VertexBuffer<VertexPosition> fill;
        private VertexBuffer<VertexPosition> outline;

        public VRArrowRenderer(View3DSession session, Color4 fillColor, Color4 outlineColor)
        {
            this.session = session;
            fillMaterial = new MaterialShaderData(new Color3(fillColor.R, fillColor.G, fillColor.B));
            outlineMaterial = new MaterialShaderData(new Color3(outlineColor.R, outlineColor.G, outlineColor.B));

            // The head spans y 0.1 to 1 and is 1.2 wide; the shaft is 0.5 wide and runs from y -1
            // to 0.1.
            var tip = new VertexPosition(0, 1, 0);
            var headLeft = new VertexPosition(-0.6f, 0.1f, 0);
            var headRight = new VertexPosition(0.6f, 0.1f, 0);
            var neckLeft = new VertexPosition(-0.25f, 0.1f, 0);
            var neckRight = new VertexPosition(0.25f, 0.1f, 0);
            var tailLeft = new VertexPosition(-0.25f, -1, 0);
            var tailRight = new VertexPosition(0.25f, -1, 0);
            var device = session.D3dDevice;
            // Three triangles: the head first, then the shaft as two triangles.
            fill = VertexBuffer.New(device, new[]
            {
                tip, headLeft, headRight,
                neckLeft, tailLeft, neckRight,
                neckRight, tailLeft, tailRight,
            });
            // Eight points walk round the outline and end at the tip again to close the loop.
            outline = VertexBuffer.New(device, new[]
            {
                tip, headLeft, neckLeft, tailLeft, tailRight, neckRight, headRight, tip,
            });
        }

        public void RenderArrow(ViewSettings view, ID3D11DeviceContext context, in InstanceMatrix matrix)
        {
            var ssp = session.Content.SharedShaderParameters;
            var effect = session.Content.EffectPosition;
            // Clip planes, shadows and viewsheds are removed from the view's mode for the arrow.
            var mode = EffectModeHelpers.NoShadowOrViewshed(EffectModeHelpers.NoClipPlanes(view.EffectMode));
            ssp.WorldMatrix.SetValue(context, matrix);

            ssp.Material.SetValue(context, fillMaterial);
            // Double-sided, so the flat fill shows from either side regardless of triangle
            // winding.
            effect.SetShaders(context, PrimitiveTopology.TriangleList, EffectModeHelpers.AsDoubleSided(mode));
            effect.Draw(context, fill);

            ssp.Material.SetValue(context, outlineMaterial);
            effect.SetShaders(context, PrimitiveTopology.LineStrip, mode);
            effect.Draw(context, outline);
        }

        /// <summary>
        /// The buffer fields are not readonly because they are passed by ref here.
        /// </summary>
        public void Dispose()
        {
            MiscHelpers.Dispose(ref fill);
            MiscHelpers.Dispose(ref outline);
        }
    }
}
