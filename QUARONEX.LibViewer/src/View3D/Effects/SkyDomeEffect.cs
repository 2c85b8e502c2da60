/*
 * Draws a background sky as a unit sphere mesh that is built once in the constructor and placed
 * around the camera on each draw. The constructor takes the single sky-dome vertex and pixel
 * shaders, derives the dusk/dawn and night colors from a fixed middle color, and uploads the
 * sphere's positions and indices to GPU buffers. DrawSkyBox then binds those shaders and buffers
 * and issues one indexed draw.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using System.Numerics;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using Vortice.Mathematics;

namespace QUARONEX.LibViewer.View3D.Effects {

   public class SkyDomeEffect : EffectBase<VertexPosition> {

      private readonly ID3D11VertexShader vs;
      private readonly ID3D11InputLayout inputLayout;
      private readonly ID3D11PixelShader ps;
      private readonly VertexPosition[] vertices;
      private readonly VertexBuffer<VertexPosition> vbSphere;
      private readonly IndexBuffer<ushort> ibSphere;

      public readonly Color3 ColorGradientMiddle = Color3Ex.White3;
      public readonly Color3 ColorGradientTop = ColorConversions.ToColor3(new ARGB(255, 15, 60, 150));
      public readonly Color3 ColorGradientBottom = ColorConversions.ToColor3(new ARGB(255, 35, 50, 25));

      public readonly Color3 DuskDawnMiddleColor = ColorConversions.ToColor3(new ARGB(255, 255, 165, 150));
      public readonly Color3 DuskDawnTopColor;
      public readonly Color3 DuskDawnBottomColor;
      public readonly Color3 NightMiddleColor;
      public readonly Color3 NightTopColor;
      public readonly Color3 NightBottomColor;

      public SkyDomeEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters) {
         vs = sharedParameters.ShaderGroups.SkyDomeVs.Single();
         inputLayout = device.CreateInputLayout(InputElements, sharedParameters.ShaderGroups.SkyDomeVs.FirstShaderBytes);
         ps = sharedParameters.ShaderGroups.SkyDomePs.Single();

         // Dusk/dawn top and bottom share a single gray, the mean of the three channels of the
         // dusk/dawn middle color.
         var grayScale = (DuskDawnMiddleColor.R + DuskDawnMiddleColor.G + DuskDawnMiddleColor.B) / 3.0f;
         DuskDawnTopColor= DuskDawnBottomColor = new Color3(grayScale);

         // The night colors are that gray scaled by 0.8, so top, middle and bottom all end up
         // equal.
         NightTopColor = NightMiddleColor = DuskDawnBottomColor.Multiplied(0.8f);
         NightBottomColor = DuskDawnBottomColor.Multiplied(0.8f);

         // Only positions are copied out of the sphere points, because VertexPosition carries
         // nothing else.
         MeshCreation.CreateSphereMesh(32, 16, Vector3.Zero, 1.0f, out var spherePoints, out var sphereFaces);
         vertices = new VertexPosition[spherePoints.Length];
         for (int i = 0; i < vertices.Length; i++)
            vertices[i].Position = spherePoints[i].Position;

         ibSphere = IndexBuffer.New(device, new ReadOnlySpan<ushort>(sphereFaces));
         vbSphere = VertexBuffer.New(Device, vertices);
      }

      public void DrawSkyBox(ViewSettings view, ID3D11DeviceContext context) {
         // The camera sits inside the sphere, so it is drawn double-sided rather than depending on
         // face winding.
         SharedParameters.SetRasterizerState(context, PrimitiveTopology.TriangleList, EffectMode.DoubleSided);

         context.VSSetShader(vs);
         context.IASetInputLayout(inputLayout);
         context.PSSetShader(ps);

         // Scales the unit sphere by half of zFar and centres it on the eye, which keeps the dome
         // inside the far plane as the camera moves.
         SharedParameters.SetWorldMatrix(context, 0.5f * view.zFar, view.vEye);
         DrawIndexed(context, vbSphere, ibSphere);
      }

      /// <summary>
      /// Frees only the buffers and input layout created here; the shaders come from the shared
      /// shader groups.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing) {
            vbSphere.Dispose();
            inputLayout.Dispose();
            ibSphere.Dispose();
         }
      }

   }
}
