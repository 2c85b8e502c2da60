/*
 * Renders surface tiles whose pixel shader varies with the number of Rpc textures, from zero to
 * five. The constructor creates the surface and tile constant buffers plus one SurfacePsParameters
 * per count, each holding the textures and buffers that count needs. Callers fill the entry for a
 * count through SetExtTexture or the SetRpc methods, then call SetShaders with the same count to
 * bind the matching pixel variant and its buffers.
 */
using Vortice.Direct3D;
using Vortice.Direct3D11;
using SharpGen.Runtime;
using QUARONEX.LibViewer.View3D.Helpers;

namespace QUARONEX.LibViewer.View3D.Effects {
   public class SurfaceEffect : EffectBase<VertexIndex> {
      /// <summary>
      /// Matches the highest Rpc pixel variant; psGroups and psParameters each hold one entry per
      /// count from 0 to this value.
      /// </summary>
      public const int MaxRpcTextureCount = 5;

      /// <summary>
      /// Per-variant pixel inputs: with zero Rpc textures it holds one extra texture and its
      /// constant buffer, otherwise an array of Rpc textures and two info arrays sized to the
      /// count.
      /// </summary>
      public sealed class SurfacePsParameters : IDisposable {
         public readonly int RpcTexCount;
         public readonly ConstantBuffer<SurfaceExtTexShaderData> ExtTexData;
         public readonly PixelShaderTexture<ID3D11Texture2D> ExtTexture;
         public readonly ArrayConstantBuffer<SurfaceRpcInfo> RpcInfos;
         public readonly ArrayConstantBuffer<SurfaceRpcTileInfo> RpcTileInfos;
         public readonly PixelShaderTexture<ID3D11Texture2D>[] RpcTextures;
         private readonly ID3D11Buffer[] psConstantsBinding;

         public SurfacePsParameters(ID3D11Device device, 
                                    ConstantBuffer<SurfaceBaseShaderData> surfaceData, ConstantBuffer<SurfaceTileShaderData> tileData, 
                                    int rpcTexCount) {
            RpcTexCount = rpcTexCount;
            // Count 0 takes the extra-texture path at slot 2, and its constant buffers bind in the
            // order surface, tile, extra data.
            if (RpcTexCount == 0) {
               ExtTexture = new PixelShaderTexture<ID3D11Texture2D>(2);
               ExtTexData = new ConstantBuffer<SurfaceExtTexShaderData>(device);
               psConstantsBinding = new ID3D11Buffer[] { surfaceData, tileData, ExtTexData };
            }
            else {
               RpcTextures = new PixelShaderTexture<ID3D11Texture2D>[RpcTexCount];
               for (int i = 0; i < RpcTexCount; i++)
                  RpcTextures[i] = new PixelShaderTexture<ID3D11Texture2D>(2 + i);
               RpcInfos = new ArrayConstantBuffer<SurfaceRpcInfo>(device, RpcTexCount);
               RpcTileInfos = new ArrayConstantBuffer<SurfaceRpcTileInfo>(device, RpcTexCount);
               psConstantsBinding = new ID3D11Buffer[] { surfaceData, tileData, RpcInfos, RpcTileInfos };
            }
         }

         public void BindPsConstantBuffers(ID3D11DeviceContext context) {
            // Binding starts at slot 5, so surface and tile data land in slots 5 and 6 as in the
            // vertex stage, followed by slot 7, or slots 7 and 8.
            context.PSSetConstantBuffers(5, (uint)psConstantsBinding.Length, psConstantsBinding);
         }

         /// <summary>
         /// Disposes only the buffers this object created; the surface and tile buffers belong to
         /// SurfaceEffect.
         /// </summary>
         public void Dispose() {
            if (RpcTexCount == 0) {
               ExtTexData.Dispose();
            }
            else {
               RpcInfos.Dispose();
               RpcTileInfos.Dispose();
            }
         }
      }

      public readonly ConstantBuffer<SurfaceBaseShaderData> SurfaceData;
      public readonly ConstantBuffer<SurfaceTileShaderData> TileData;
      public readonly ShaderTexture<ID3D11Texture2D> texData;
      public readonly VertexShaderTexture<ID3D11Texture2D> texDataParent;
      public readonly PixelShaderTexture<ID3D11Texture1D> texColTrans;

      private readonly VertexShaderGroup<EffectMode> vsGroup;
      private readonly ID3D11InputLayout inputLayout;
      private readonly ID3D11Buffer[] vsConstantsBinding;
      private readonly PixelShaderGroup<EffectMode>[] psGroups;
      private readonly SurfacePsParameters[] psParameters;

      private readonly EffectMode vsValidMask;
      private readonly EffectMode psValidMask;

      public SurfaceEffect(ID3D11Device device, SharedShaderParameters sharedParameters)
         : base(device, sharedParameters) {
         SurfaceData = new ConstantBuffer<SurfaceBaseShaderData>(device);
         TileData = new ConstantBuffer<SurfaceTileShaderData>(device);
         // texData is created with two zero slot arguments; texDataParent binds to the vertex
         // stage only and texColTrans is a pixel-stage 1D texture, each at slot 1 in its own
         // stage.
         texData = new ShaderTexture<ID3D11Texture2D>(0, 0);
         texDataParent = new VertexShaderTexture<ID3D11Texture2D>(1);
         texColTrans = new PixelShaderTexture<ID3D11Texture1D>(1);

         vsGroup = SharedParameters.ShaderGroups.SurfaceVs;
         inputLayout = device.CreateInputLayout(InputElements, vsGroup.FirstShaderBytes);
         // The vertex stage sees only the surface and tile data, which SetShaders binds from slot
         // 5.
         vsConstantsBinding = new ID3D11Buffer[] { SurfaceData, TileData };
         // The index equals the Rpc texture count: entry 0 is the plain surface shader and entry 5
         // the five-texture one.
         psGroups = new PixelShaderGroup<EffectMode>[] {
                        SharedParameters.ShaderGroups.SurfacePs,
                        SharedParameters.ShaderGroups.SurfacePsRpc1,
                        SharedParameters.ShaderGroups.SurfacePsRpc2,
                        SharedParameters.ShaderGroups.SurfacePsRpc3,
                        SharedParameters.ShaderGroups.SurfacePsRpc4,
                        SharedParameters.ShaderGroups.SurfacePsRpc5
                     };
         // One parameter set per pixel variant, built with count i so that it matches psGroups[i].
         psParameters = new SurfacePsParameters[psGroups.Length];
         for (int i = 0; i < psParameters.Length; i++)
            psParameters[i] = new SurfacePsParameters(device, SurfaceData, TileData, i);

         vsValidMask = vsGroup.ValidFlagsMask;
         // Only the first pixel group's mask is used, and it filters the mode for every variant.
         psValidMask = psGroups[0].ValidFlagsMask;
      }

      /// <summary>
      /// rpcTextureCount must be 0 to 5 and equal the count whose entry was filled. For example, 2
      /// binds SurfacePsRpc2 and the four constant buffers of psParameters[2].
      /// </summary>
      public void SetShaders(ID3D11DeviceContext context, int rpcTextureCount, PrimitiveTopology primitiveTopology, EffectMode mode) {
         SharedParameters.SetRasterizerState(context, primitiveTopology, mode);

         vsGroup.BindShader(context, mode & vsValidMask);
         context.IASetInputLayout(inputLayout);
         psGroups[rpcTextureCount].BindShader(context, mode & psValidMask);
         context.VSSetConstantBuffers(5, (uint)vsConstantsBinding.Length, vsConstantsBinding);
         psParameters[rpcTextureCount].BindPsConstantBuffers(context);
      }

      /// <summary>
      /// Rebinds just the vertex variant for a new mode, leaving the input layout, pixel shader and
      /// constant buffers from the last SetShaders call.
      /// </summary>
      public void SetVertexShader(ID3D11DeviceContext deviceContext, EffectMode mode) {
         vsGroup.BindShader(deviceContext, mode & vsValidMask);
      }

      /// <summary>
      /// Always writes to entry 0, so it affects only draws set up with an Rpc texture count of 0.
      /// </summary>
      public void SetExtTexture(ID3D11DeviceContext deviceContext, ShaderResourceView<ID3D11Texture2D> texture, in SurfaceExtTexShaderData data) {
         var psParameter = psParameters[0];
         psParameter.ExtTexture.SetResource(deviceContext, texture);
         psParameter.ExtTexData.SetValue(deviceContext, data);
      }

      /// <summary>
      /// The array length picks the entry, so it must have 1 to 5 elements and equal the count
      /// later passed to SetShaders; that length also matches the entry's info buffer size.
      /// </summary>
      public void SetRpcInfos(ID3D11DeviceContext deviceContext, SurfaceRpcInfo[] rpcInfoArray) {
         psParameters[rpcInfoArray.Length].RpcInfos.SetValue(deviceContext, rpcInfoArray);
      }

      public void SetRpcTileInfos(ID3D11DeviceContext deviceContext, SurfaceRpcTileInfo[] rpcTileInfoArray) {
         psParameters[rpcTileInfoArray.Length].RpcTileInfos.SetValue(deviceContext, rpcTileInfoArray);
      }

      /// <summary>
      /// As with the info arrays, the number of textures selects the entry, and texture i goes to
      /// slot 2 + i.
      /// </summary>
      public void SetRpcTextures(ID3D11DeviceContext deviceContext, ShaderResourceView<ID3D11Texture2D>[] textures) {
         var psRpcTextures = psParameters[textures.Length].RpcTextures;
         for (int i = 0; i < textures.Length; i++)
            psRpcTextures[i].SetResource(deviceContext, textures[i]);
      }

      /// <summary>
      /// Frees the buffers and layout created here and each parameter set's own buffers; the shader
      /// groups come from the shared parameters and are not disposed.
      /// </summary>
      protected override void Dispose(bool disposing) {
         if (disposing) {
            SurfaceData.Dispose();
            TileData.Dispose();
            inputLayout.Dispose();
            foreach (var p in psParameters)
               p.Dispose();
         }
      }


   }

}
