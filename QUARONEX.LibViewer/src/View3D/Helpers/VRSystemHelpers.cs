using Vortice.Mathematics;
using QUARONEX.LibViewer.View3D.Enums;

namespace QUARONEX.LibViewer.View3D.Helpers
{
    /// <summary>Helpers shared by the VR runtimes.</summary>
    public static class VRSystemHelpers
    {
        /// <summary>True for the stereo techniques that drive a headset (Oculus, SteamVR, OpenXR).</summary>
        public static bool IsVR(this StereoTechnique stereoTechnique)
        {
            return stereoTechnique == StereoTechnique.OculusRift ||
                stereoTechnique == StereoTechnique.SteamVR ||
                stereoTechnique == StereoTechnique.OpenXR;
        }

        /// <summary>
        /// Shows an eye's image in the viewer window: the texture is drawn into the session's
        /// render target, as large as fits with its aspect ratio kept, centred.
        /// </summary>
        public static void DrawToMirrorTexture(View3DSession session, ID3D11DeviceContext context, ShaderResourceView<ID3D11Texture2D> texture, int width, int height)
        {
            var output = session.RenderOutput;
            if (width <= 0 || height <= 0 || output.RenderTargetWidth <= 0 || output.RenderTargetHeight <= 0)
                return;
            float scale = Math.Min(output.RenderTargetWidth / (float) width, output.RenderTargetHeight / (float) height);
            float w = width * scale;
            float h = height * scale;
            var viewport = new Viewport((output.RenderTargetWidth - w) / 2, (output.RenderTargetHeight - h) / 2, w, h);
            session.Content.EffectCopyTexture.CopyTexture(context, texture, output.RenderTargetView, viewport);
        }
    }
}
