/*
 * Combines a stereo image by drawing a quad from four corner indices, with the pixel shader
 * variant chosen by StereoColorMode. The quad is stored once in a vertex buffer. DrawStereoImage
 * binds the single vertex shader, the chosen pixel variant and the stereo texture, then draws the
 * strip.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class StereoCombineEffect : EffectBase<VertexIndex> {

      private readonly PixelShaderTexture<ID3D11Texture2D> Texture;
      private readonly ID3D11VertexShader vs;
      private readonly ID3D11InputLayout inputLayout;
      private readonly PixelShaderGroup<StereoColorMode> psGroup;

      private readonly VertexBuffer<VertexIndex> vb;

      public unsafe StereoCombineEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
                  : base(device, sharedParameters) {
         Texture = new PixelShaderTexture<ID3D11Texture2D>(0);
         vs = sharedParameters.ShaderGroups.StereoCombineVs.Single();
         inputLayout = device.CreateInputLayout(InputElements, sharedParameters.ShaderGroups.StereoCombineVs.FirstShaderBytes);
         psGroup = sharedParameters.ShaderGroups.StereoCombinePs;

         // In strip order the corners (0,0), (1,0), (0,1), (1,1) give two triangles,
         // (0,0)-(1,0)-(0,1) and (1,0)-(0,1)-(1,1), which together cover the unit square.
         VertexIndex* vert = stackalloc VertexIndex[4];
         vert[0] = new VertexIndex(0, 0);
         vert[1] = new VertexIndex(1, 0);
         vert[2] = new VertexIndex(0, 1);
         vert[3] = new VertexIndex(1, 1);
         Span<VertexIndex> cornerPoints = new Span<VertexIndex>(vert, 4);

         vb = VertexBuffer.New(device, cornerPoints);
      }

      public void DrawStereoImage(ID3D11DeviceContext context, StereoColorMode stereoColorMode, ShaderResourceView<ID3D11Texture2D> stereoTexture) {
         // The topology must be a triangle strip to match that corner order, and drawing
         // double-sided avoids culling by winding.
         SharedParameters.SetRasterizerState(context, PrimitiveTopology.TriangleStrip, EffectMode.DoubleSided);

         context.VSSetShader(vs);
         context.IASetInputLayout(inputLayout);
         psGroup.BindShader(context, stereoColorMode);
         Texture.SetResource(context, stereoTexture);

         Draw(context, vb);
      }

      /// <summary>
      /// The vertex shader and the pixel group belong to the shared shader groups and are not
      /// disposed here.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing) {
            vb.Dispose();
            inputLayout.Dispose();
         }
      }
   }
}
