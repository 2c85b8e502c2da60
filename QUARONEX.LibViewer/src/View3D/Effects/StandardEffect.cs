/*
 * Base for non-instanced effects that pick vertex and pixel shader variants from shader groups by
 * EffectMode. Each mode is ANDed with the group's valid-flags mask, which subclasses may narrow in
 * their constructors, so bits outside the mask never select a variant.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public abstract class StandardEffect<TV> : EffectBase<TV>, IStandardEffect where TV : unmanaged, IVertexPosition {
      private readonly VertexShaderGroup<EffectMode> vsGroup;
      private readonly ID3D11InputLayout inputLayout;
      private readonly PixelShaderGroup<EffectMode> psGroup;

      protected EffectMode vsValidMask;
      protected EffectMode psValidMask;

      protected StandardEffect(ID3D11Device device, SharedShaderParameters sharedParameters,
                               VertexShaderGroup<EffectMode> vsGroup, PixelShaderGroup<EffectMode> psGroup)
         : base(device, sharedParameters) {
         this.vsGroup = vsGroup;
         // The input layout is checked against the first shader in the vertex group, so every
         // variant in that group must accept the TV vertex layout.
         inputLayout = device.CreateInputLayout(InputElements, this.vsGroup.FirstShaderBytes);
         this.psGroup = psGroup;

         vsValidMask = this.vsGroup.ValidFlagsMask;
         psValidMask = this.psGroup.ValidFlagsMask;
      }

      /// <summary>
      /// Sets the rasterizer state from the unmasked mode, then binds the masked vertex variant,
      /// the input layout and the masked pixel variant.
      /// </summary>
      public void SetShaders(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode) {
         SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

         vsGroup.BindShader(context, mode & vsValidMask);
         context.IASetInputLayout(inputLayout);
         psGroup.BindShader(context, mode & psValidMask);
      }

      protected override void Dispose(bool disposing) {
         if (disposing)
            inputLayout.Dispose();
      }
   }
}
