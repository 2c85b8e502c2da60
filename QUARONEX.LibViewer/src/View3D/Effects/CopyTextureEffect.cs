/*
 * Draws a 2D shader resource view into a render target through one fixed copy shader pair. Each
 * public call runs the same sequence: PrepareCopy sets the viewport, the render target, the
 * rasterizer state, the shaders and the source at pixel slot 0. A draw follows, and then EndCopy
 * unbinds the source. CopyTexture covers the viewport with a four-vertex triangle strip. CopyPixel
 * draws a single point, so the source is sampled at one given texture coordinate.
 */
using QUARONEX.LibViewer.View3D.Helpers;
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vortice.Direct3D;
using Vortice.Direct3D11;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// <para>
    /// Copy a render target to another render target and an given adjustable <see cref="Viewport"/>
    /// </para>
    /// </summary>
    public class CopyTextureEffect : EffectBase<VertexCopyTexture>
    {
        private readonly PixelShaderTexture<ID3D11Texture2D> Texture; // just one 2D texture

        private readonly ID3D11VertexShader? vs;
        private readonly ID3D11InputLayout inputLayout;
        private readonly ID3D11PixelShader? ps;
        private readonly VertexBuffer<VertexCopyTexture> vbQuadDirect;

        /// <summary>
        /// An effect to copy a texture to a render target.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="sharedParameters"></param>
        public CopyTextureEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
            : base(device, sharedParameters)
        {
            Texture = new PixelShaderTexture<ID3D11Texture2D>(0);

            // Single() takes the one shader in each copy group, so this effect does no mode-based
            // variant selection.
            vs = SharedParameters.ShaderGroups.CopyTextureVs.Single();
            inputLayout = device.CreateInputLayout(InputElements, SharedParameters.ShaderGroups.CopyTextureVs.FirstShaderBytes);
            ps = SharedParameters.ShaderGroups.CopyTexturePs.Single();

            // Unit-square corners in strip order: (0,0),(1,0),(0,1) and (1,0),(0,1),(1,1) form the
            // two triangles covering the square, which the viewport then maps onto the target.
            Span<VertexCopyTexture> initdata = stackalloc[] {
                new VertexCopyTexture(0.0f, 0.0f),
                new VertexCopyTexture(1.0f, 0.0f),
                new VertexCopyTexture(0.0f, 1.0f),
                new VertexCopyTexture(1.0f, 1.0f),
            };
            vbQuadDirect = VertexBuffer.New(device, initdata);
        }

        private void PrepareCopy(ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> sourceTexture,
            ID3D11RenderTargetView renderTargetView, Viewport viewport,
            PrimitiveTopology primitiveTopology)
        {
            context.RSSetViewport(viewport);

            // No depth-stencil view is bound, so the copy neither tests nor writes depth.
            context.OMSetRenderTargets(renderTargetView, null);
            
            // Double-sided, so no primitive is culled whatever its winding.
            SharedParameters.SetRasterizerState(context, primitiveTopology, EffectMode.DoubleSided);
            context.VSSetShader(vs);
            context.IASetInputLayout(inputLayout);
            context.PSSetShader(ps);

            Texture.SetResource(context, sourceTexture);
        }

        private void EndCopy(ID3D11DeviceContext context)
        {
            // Clearing slot 0 after the draw leaves no source view bound, so the texture can next
            // be used as an output without a read/write binding conflict.
            Texture.SetResource(context, null);
        }

        
        /// <summary>
        /// The texture we want to render direct
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceTexture"></param>
        /// <param name="renderTargetView"></param>
        /// <param name="viewport"></param>
        public void CopyTexture(ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> sourceTexture,
            ID3D11RenderTargetView renderTargetView, Viewport viewport)
        {
            PrepareCopy(context, sourceTexture, renderTargetView, viewport, PrimitiveTopology.TriangleStrip);

            Draw(context, vbQuadDirect);

            EndCopy(context);
        }

        /// <summary>
        /// The texture we want to render direct
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceTexture"></param>
        /// <param name="target"></param>
        public void CopyTexture(ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> sourceTexture, CopyTextureTarget target)
        {
            // The viewport covers the whole target from its origin; for example, a 1x1 target
            // gives a 1x1 viewport.
            PrepareCopy(context, sourceTexture, target.RenderTargetView, new Viewport(0,0, target.Width, target.Height), PrimitiveTopology.TriangleStrip);

            Draw(context, vbQuadDirect);

            EndCopy(context);
        }

        /// <summary>
        /// The texture we want to render direct
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceTexture"></param>
        /// <param name="sampleTexCoord"></param>
        /// <param name="target"></param>
        public void CopyPixel(ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> sourceTexture, 
            Vector2 sampleTexCoord, CopyTextureTarget target)
        {
            PrepareCopy(context, sourceTexture, target.RenderTargetView, new Viewport(0, 0, target.Width, target.Height), PrimitiveTopology.PointList);

            // One vertex at position (0.5, 0.5), the middle of the quad's 0..1 range, carries
            // sampleTexCoord; with a point list only the pixel it lands on is written.
            DrawUserPrimitives(context, new[] { new VertexCopyTexture(new Vector2(0.5f,0.5f), sampleTexCoord) });

            EndCopy(context);
        }

        /// <summary>
        /// vs and ps come from the shared groups and are left to them; only the vertex buffer and
        /// layout made here are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                vbQuadDirect.Dispose();
                inputLayout.Dispose();
            }
        }
    }
}
