/*
 * Creates a single-sample 2D texture with a render target view over it and keeps its size, mip
 * count and format for callers; Dispose releases both.
 */
using Vortice.Direct3D11;
using Vortice.DXGI;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// A 2D texture of the given size, mip count and format with a render target view, for
    /// <see cref="Effects.CopyTextureEffect"/> to draw into.
    /// </summary>
    public class CopyTextureTarget : IDisposable
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int MipLevels;
        public readonly Format Format;
        public readonly ID3D11Texture2D RenderTargetTexture;
        public readonly ID3D11RenderTargetView RenderTargetView;

        public CopyTextureTarget(ID3D11Device device, int width, int height, int mipLevels, Format format)
        {
            Width = width;
            Height = height;
            MipLevels = mipLevels;
            Format = format;
            // Bound as both render target and shader resource, so it can be drawn into and then
            // sampled; default usage with no CPU access.
            RenderTargetTexture = device.CreateTexture2D(new Texture2DDescription()
            {
                Format = format,
                ArraySize = 1,
                MipLevels = (uint)mipLevels,
                Width = (uint)width,
                Height = (uint)height,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                CPUAccessFlags = CpuAccessFlags.None,
                MiscFlags = ResourceOptionFlags.None,
            });
            // Created without a description, so the view covers mip level 0 only.
            RenderTargetView = device.CreateRenderTargetView(RenderTargetTexture);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view is released before the texture it refers to.
                RenderTargetView.Dispose();
                RenderTargetTexture.Dispose();
            }
        }
    }
}
