/*
 * Holds the textures laid over a surface: one texture with an offset and scale, a set of textures
 * each paired with its Rpc tile information, and a holder for one chosen Rpc texture. The two
 * ExtTextures subclasses own their textures and dispose them only when disposing is true.
 * BestRpcExtTexture owns nothing and has no disposal of its own.
 */
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Helpers;
using SharpGen.Runtime;

namespace QUARONEX.LibViewer.View3D.Drawables.Components.SurfaceTextures
{
    public class NormalExtTexture : ExtTextures
    {
        public readonly ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D> Texture;
        public readonly System.Numerics.Vector2 TexOffset;
        public readonly System.Numerics.Vector2 TexScale;

        public NormalExtTexture(ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D> texture, System.Numerics.Vector2 texOffset, System.Numerics.Vector2 texScale)
        {
            Texture = texture;
            TexOffset = texOffset;
            TexScale = texScale;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Texture.Dispose();
        }
    }

    public class RpcExtTextures : ExtTextures
    {
        public readonly ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D>[] Textures;
        public readonly SurfaceRpcTileInfo[] RpcTileInfo;

        public RpcExtTextures(
            ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D>[] textures, SurfaceRpcTileInfo[] rpcTileInfo)
        {
            Textures = textures;
            RpcTileInfo = rpcTileInfo;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Every entry of Textures is disposed, so the array must hold no null entries.
                foreach (var texture in Textures)
                    texture.Dispose();
            }
        }
    }

    public class BestRpcExtTexture
    {
        /// <summary>
        /// BestIndex is a plain field; each of the three arrays is created with exactly one slot
        /// and keeps the same reference, while the slot contents can be replaced.
        /// </summary>
        public int BestIndex;
        public readonly SurfaceRpcInfo[] RpcInfo = new SurfaceRpcInfo[1];
        public readonly ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D>[] Texture = new ShaderResourceView<Vortice.Direct3D11.ID3D11Texture2D>[1];
        public readonly SurfaceRpcTileInfo[] RpcTileInfo = new SurfaceRpcTileInfo[1];
    }
}
