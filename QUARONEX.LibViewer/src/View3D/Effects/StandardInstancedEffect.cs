/*
 * Base for instanced effects that mirrors the non-instanced standard effect but builds on
 * InstancedEffectBase with per-vertex TV and per-instance TI data. It keeps the shared shader
 * parameters itself because its base constructor receives only the device, and it selects shader
 * variants by masking EffectMode with each group's valid flags.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {

   public abstract class StandardInstancedEffect<TV, TI> : InstancedEffectBase<TV, TI>, IStandardInstancedEffect
                           where TV : unmanaged, IVertexPosition where TI : unmanaged, IInstance {
      public readonly SharedShaderParameters SharedParameters;

      private readonly VertexShaderGroup<EffectMode> vsGroup;
      private readonly ID3D11InputLayout inputLayout;
      private readonly PixelShaderGroup<EffectMode> psGroup;

      protected EffectMode vsValidMask;
      protected EffectMode psValidMask;

      protected StandardInstancedEffect(ID3D11Device device, SharedShaderParameters sharedParameters,
                                        VertexShaderGroup<EffectMode> vsGroup, PixelShaderGroup<EffectMode> psGroup)
         : base(device) {
         SharedParameters = sharedParameters;
         this.vsGroup = vsGroup;
         // InputElements comes from the instanced base; the first vertex-group shader's bytecode
         // supplies the input signature that every variant must match.
         inputLayout = device.CreateInputLayout(InputElements, this.vsGroup.FirstShaderBytes);
         this.psGroup = psGroup;

         vsValidMask = this.vsGroup.ValidFlagsMask;
         psValidMask = this.psGroup.ValidFlagsMask;
      }

      /// <summary>
      /// The rasterizer state receives the full mode; only the shader choices use the masked mode.
      /// </summary>
      public void SetShadersInstanced(ID3D11DeviceContext context, PrimitiveTopology primitiveTopology, EffectMode mode) {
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
