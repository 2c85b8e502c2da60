using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Direct3D11;
using Vortice.DXGI;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects
{
    /// <summary>
    /// Reads a single depth value back to the CPU through a 1x1 R32_Float render target plus a
    /// CPU-readable staging copy.
    /// </summary>
    public class DepthSampleReading : CopyTextureTarget
    {
        public readonly ID3D11Texture2D StagingTexture;

        public DepthSampleReading(ID3D11Device device) : base(device,1,1,1,Format.R32_Float)
        {
            // The staging texture must match the render target in format, size and mip count,
            // otherwise CopyResource cannot copy between them.
            StagingTexture = device.CreateTexture2D(new Texture2DDescription()
            {
                Format = Format,
                ArraySize = 1,
                MipLevels = (uint)MipLevels,
                Width = (uint)Width,
                Height = (uint)Height,
                SampleDescription = new SampleDescription(1, 0),
                Usage = ResourceUsage.Staging,
                BindFlags = BindFlags.None,
                CPUAccessFlags = CpuAccessFlags.Read,
                MiscFlags = ResourceOptionFlags.None,
            });
        }

        /// <summary>
        /// This will map the depth buffer using the <see cref="CopyTextureEffect"/> to a 1x1 texture. If 
        /// there is a hit on the vector then it is floating point value in the range 0 to 1, if the point is 
        /// beyond the end of the data then it will be exactly 1, and if there is no hit then the value will be
        /// exactly 0. Note that depth here uses the range normalized to [0,1] such that 0 represents the 
        /// point closest to the camera.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="pixelX"></param>
        /// <param name="pixelY"></param>
        /// <returns></returns>
        public unsafe float GetDepthSample(ViewSettings view, ID3D11DeviceContext context, float pixelX, float pixelY)
        {
            // The depth resource is sampled on the GPU into the 1x1 target, because the depth
            // buffer itself cannot be mapped for reading.
            view.Content.EffectCopyTexture.CopyPixel(context, view.RenderTarget.DepthResourceView, view.GetRenderTargetTextureCoordinate(pixelX, pixelY), this);

            context.CopyResource(StagingTexture, RenderTargetTexture);
            // Map with Read blocks until the GPU has finished the copy, so this call stalls the
            // pipeline.
            var mappedResource = context.Map(StagingTexture, 0, MapMode.Read);
            try
            {
                var floatPtr = (float*)mappedResource.DataPointer;
                // Only one float is read, so the row pitch of the mapping does not matter.
                return *floatPtr;
            }
            finally
            {
                // Unmap runs in finally so the staging texture is never left mapped.
                context.Unmap(StagingTexture, 0);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StagingTexture.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
