/*
 * Builds label textures from LabelTextureKey values and shares them through a pool, so labels with
 * equal keys reuse one GPU texture. GetTextureLabel first looks the key up under the pool lock,
 * and only on a miss renders the bitmap and uploads it before passing it to MakeShared. Register
 * and Unregister keep the key-to-texture dictionary in step with the pool. A texture wrapped in a
 * usage must be released through that usage.
 */
using System.Collections.Generic;
using Vortice.Direct3D11;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using static QUARONEX.LibGo.Helpers.MiscHelpers;

namespace QUARONEX.LibViewer.View3D.Helpers.Rendering
{
    public sealed class LabelTexture : IDisposableEx
    {
        public LabelTextureKey Key { get; }
        public ShaderResourceView<ID3D11Texture2D> Texture { get; }

        public LabelTexture(LabelTextureKey key, ShaderResourceView<ID3D11Texture2D> texture)
        {
            Key = key;
            Texture = texture;
        }

        bool IDisposableEx.UsageWrapped { get; set; }
        public void Dispose()
        {
            // A wrapped texture is owned by its usage, so a direct Dispose only logs an error and
            // leaves the GPU texture alive.
            if (((IDisposableEx)this).UsageWrapped)
            {
                GlobalLog.LogError(LoggingStackTrace.Create(), "This resource was wrapped as a usage and should not be disposed directly.");
                return;
            }
            Texture.Dispose();
        }
    }

    public class SharedLabelTexturesPool : SharedResourcePool<LabelTexture>
    {
        private readonly ID3D11Device device;

        public SharedLabelTexturesPool(ID3D11Device device)
        {
            this.device = device;
        }

        private readonly Dictionary<LabelTextureKey, LabelTexture> cachedTextures = new();

        /// <summary>
        /// A later registration with the same key replaces the earlier entry.
        /// </summary>
        protected override void Register(LabelTexture resource)
        {
            var key = resource.Key;
            if (!cachedTextures.TryAdd(key, resource))
            {
                cachedTextures[key] = resource;
            }
        }

        /// <summary>
        /// The entry is removed only if it is this exact instance, so unregistering a replaced
        /// texture leaves its successor cached.
        /// </summary>
        protected override void Unregister(LabelTexture resource)
        {
            var key = resource.Key;
            if (cachedTextures.TryGetValue(key, out var existingTexture) &&
                resource == existingTexture)
            {
                cachedTextures.Remove(key);
            }
        }

        public bool TryGetCachedTexture(LabelTextureKey key, out SharedUsage<LabelTexture> newUsage)
        {
            lock (lockObject)
            {
                if (cachedTextures.TryGetValue(key, out var texture))
                {
                    newUsage = CreateAdditionalUsage(texture);
                    return true;
                }
                newUsage = null;
                return false;
            }
        }

        public SharedUsage<LabelTexture> GetTextureLabel(LabelTextureKey key, SymbolCacheInstance cacheInstance)
        {
            // The lookup and the creation are not under one lock, so two callers that miss at the
            // same time can each build a texture for the same key. Register then keeps the later
            // one.
            if (TryGetCachedTexture(key, out var newUsage))
            {
                return newUsage;
            }

            // The bitmap is disposed when the method returns, after it has been uploaded.
            using var labelImage = key.CreateLabelBitmap(cacheInstance);

            TextureOptions textureOptions;
            // Both variants flip Y and force sRGB. Only labels with transparencies get
            // premultiplied alpha, and those are the ones Label3DRenderItem draws with alpha
            // blending.
            if (key.HasTransparencies)
                // Use premultiplied alpha:
                textureOptions = new TextureOptions(0, TextureFlags.FlipY | TextureFlags.ForceSRGB | TextureFlags.PremultiplyAlpha, compressionAlphaThreshold: -1); // -1 is important to sample alpha=1 on +0.5
            else
                // No need for premultiplied alpha:
                textureOptions = new TextureOptions(0, TextureFlags.FlipY | TextureFlags.ForceSRGB, 0f);

            var texture2 = TextureHelpers.createTexture2D(device, labelImage, textureOptions, out _);
            return MakeShared(new LabelTexture(key, texture2));
        }
    }
}
