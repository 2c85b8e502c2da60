/*
 * Arranges a seismic section as a tree of tiles that is culled, drawn and ray-picked one level at
 * a time. Group tiles pass rendering and picking on to their visible or hit children, and build
 * their box from their children's boxes. Leaf tiles draw the strip of a shared SeismicColumn
 * scaled into their own local box: one kind draws the top cap without data, and the other streams
 * in a 256 by 256 data texture cut from the raster. CreateStreamedResources fills that texture and
 * DisposeStreamedResources frees it, both updating the session's streaming byte count. Drawing the
 * texture and disposing it happen under the same per-tile lock.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibViewer.View3D.Effects;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Helpers;
using QUARONEX.LibViewer.View3D.Helpers.Rendering;
using QUARONEX.LibViewer.View3D.Mathematics;
using QUARONEX.LibGo.Vector;
using Vortice.Direct3D;
using Vortice.Direct3D11;

using Vortice.Mathematics;
using BoundingBox = Vortice.Mathematics.BoundingBox;
using Ray = Vortice.Mathematics.Ray;
using Vector2 = System.Numerics.Vector2;
using Vector3 = System.Numerics.Vector3;
using System.Numerics;
using DirectXTex = QUARONEX.LibGo.Data.DirectXTex;

namespace QUARONEX.LibViewer.View3D.Drawables.Components
{
    public abstract class SeismicTileBase
    {
        /// <summary>
        /// SIZE is the texture side in texels. OVERLAP moves the sampled window back by 6 raster
        /// pixels, so texel x reads raster column posX + x - 6, clamped to the raster edges.
        /// </summary>
        public const int SIZE = 256;
        public const int SIZESQ = SIZE * SIZE;
        public const int OVERLAP = 6;
        public const int DATA_TEX_MIPMAP_LEVELS = 4;

        public readonly int posX;
        public readonly int posY;
        public readonly int sizeX;
        public readonly int sizeY;
        public readonly int endX;
        public readonly int endY;
        public readonly View3DSession session;

        protected DBoundingBox wbbox;
        public abstract void computeBBox();
        public abstract void renderTile(ViewSettings view, ID3D11DeviceContext context, SeismicEffect effect, EffectMode effectMode, bool topsOnly, ref SeismicShaderData seismicShaderData);

        public DBoundingBox WorldBBox
        {
            get { return wbbox; }
        }
        /// <summary>
        /// endX and endY are inclusive: posX 256 with sizeX 256 gives endX 511.
        /// </summary>
        protected SeismicTileBase(View3DSession session, int posX, int posY, int sizeX, int sizeY, DBoundingBox wbbox)
        {
            this.session = session;
            this.posX = posX;
            this.posY = posY;
            this.sizeX = sizeX;
            this.sizeY = sizeY;
            endX = posX + sizeX - 1;
            endY = posY + sizeY - 1;
            this.wbbox = wbbox;
        }

        /// <summary>
        /// The world box is moved into coordinates relative to the view origin before the frustum
        /// test. A tile counts as visible when it lies inside or crosses the frustum.
        /// </summary>
        public bool IsVisible(in DVector3 origin, in BoundingFrustumEx frustum)
        {
            var bbox = session.Transform.getLocalFromWorld(in origin, in wbbox);
            return Collision.FrustumContainsBox(in frustum, in bbox) != ContainmentType.Disjoint;
        }

        /// <summary>
        /// Tests only the tile's box. A hit farther than ray parameter 1 is rejected, so picking
        /// stays within the ray's segment.
        /// </summary>
        public virtual float? Intersect(ViewSettings view, in Ray ray, bool topsOnly, out SeismicTileBase iSecTile)
        {
            var bbox = session.Transform.getLocalFromWorld(in view.vOrigin, in wbbox);
            float dist;
            if (Collision.RayIntersectsBox(in ray, in bbox, out dist) && dist <= 1.0f)
            {
                iSecTile = this;
                return dist;
            }
            else
            {
                iSecTile = null;
                return null;
            }
        }
    }
    
    public class SeismicTileGroup : SeismicTileBase
    {
        protected readonly SeismicTileBase[] subTiles;
        public SeismicTileGroup(View3DSession session, SeismicTileBase[] subTiles, int posX, int posY, int sizeX, int sizeY, DBoundingBox wbbox)
            : base(session, posX, posY, sizeX, sizeY, wbbox)
        {
            this.subTiles = subTiles;
        }

        public override void renderTile(ViewSettings view, ID3D11DeviceContext context, SeismicEffect effect, EffectMode effectMode, bool topsOnly, ref SeismicShaderData seismicShaderData)
        {
            foreach (var t in subTiles)
            {
                if (t.IsVisible(in view.vOrigin, in view.Frustum))
                    t.renderTile(view, context, effect, effectMode, topsOnly, ref seismicShaderData);
            }
        }

        /// <summary>
        /// The group's own box is a quick reject. After a box hit, the result is reset and only the
        /// nearest child hit is kept, so a box hit with no child hit still returns null.
        /// </summary>
        public override float? Intersect(ViewSettings view, in Ray ray, bool topsOnly, out SeismicTileBase tile)
        {
            float? minDist = base.Intersect(view, in ray, topsOnly, out tile);
            if (minDist != null)
            {
                minDist = null;
                tile = null;
                SeismicTileBase temp;

                foreach (var t in subTiles)
                {
                    var distCurrent = t.Intersect(view, in ray, topsOnly, out temp);
                    if (distCurrent != null && (minDist == null || distCurrent < minDist))
                    {
                        minDist = distCurrent;
                        tile = temp;
                    }
                }
            }
            return minDist;
        }
        /// <summary>
        /// Children must update their boxes before the merge, because the group box is the union of
        /// theirs. subTiles must not be empty, since the first child seeds the union.
        /// </summary>
        public override void computeBBox()
        {
            foreach (var t in subTiles)
                t.computeBBox();

            wbbox = subTiles[0].WorldBBox;

            foreach (var t in subTiles)
                wbbox.Include(t.WorldBBox);
        }
    }

    /// <summary>
    /// Sits on row -1 with height 1, one step above raster row 0, and stands for the top edge of
    /// the column.
    /// </summary>
    public class SeismicTileTop : SeismicTile
    {
        public SeismicTileTop(View3DSession session, SeismicColumn column, int posX, int sizeX)
            : base(session, column, posX, -1, sizeX, 1) { }

        public override void renderTile(ViewSettings view, ID3D11DeviceContext context, SeismicEffect effect, EffectMode effectMode, bool topsOnly, ref SeismicShaderData seismicShaderData)
        {
            // Top caps are left out of shadow-map passes.
            if (view.vpType == VPType.vpShadowMap)
                return;

            var bbox = session.Transform.getLocalFromWorld(in view.vOrigin, in wbbox);
            
            // origin and diag give the box minimum and extent relative to the view origin. The
            // shader uses them to place the normalised 0..1 strip inside this tile's box.
            seismicShaderData.drawTop = true;
            seismicShaderData.origin = new Vector4(bbox.Min, 0.0f);
            seismicShaderData.diag = new Vector4(bbox.Max - bbox.Min, 1.0f);

            // No data texture is bound, because drawTop tells the shader to draw the cap without
            // one.
            effect.texData.SetResource(context, null);
            effect.SeismicData.SetValue(context, in seismicShaderData);

            effect.SetShaders(context, PrimitiveTopology.TriangleStrip, effectMode);
            effect.Draw(context, column.VertexBuffer);
        }
        /// <summary>
        /// Only Z is set here. The drawable supplies the top height range, and X and Y keep
        /// whatever the tile was built with.
        /// </summary>
        public override void computeBBox()
        {
            wbbox.Max.Z = column.TopWorldMaxZ;
            wbbox.Min.Z = column.TopWorldMinZ;
        }
    }

    public class SeismicTileMain : SeismicTile
    {
        private ShaderResourceView<ID3D11Texture2D> dataTexture;

        public SeismicTileMain(View3DSession session, SeismicColumn column, int posX, int posY, int sizeX, int sizeY)
            : base(session, column, posX, posY, sizeX, sizeY)
        {
            // Must match the texture format that CreateStreamedResources picks: 8-bit data with 3
            // or 4 bands becomes BGRA (4 bytes), other 8-bit data becomes A8 (1 byte), and every
            // other pixel type becomes R16 (2 bytes).
            int bytesPerPixel;

            if (column.data.Raster.PixelType == RasterPixelType.PT_UCHAR)
            {
                if (column.data.Raster.BandCount == 3 || column.data.Raster.BandCount == 4)
                    bytesPerPixel = 4;
                else
                    bytesPerPixel = 1;
            }
            else
                bytesPerPixel = 2;

            // sizeTexture is the byte size, including mip levels when they are enabled, that is
            // added to and later subtracted from the streaming count.
            sizeTexture = DirectXTex.MipMapHelper.GetSizeInBytes(SIZE, SIZE, session.Config.CreateMipMaps ? DATA_TEX_MIPMAP_LEVELS : 1, bytesPerPixel);
        }

        /// <summary>
        /// Maps a tile texture coordinate back to a raster pixel by nearest neighbour: with posX
        /// 256, sizeX 256 and u 0.25, srcPosX is 320. Colour rasters fail outside the raster, on
        /// the layer's transparent colour or on zero alpha. Other rasters compare band 0 with the
        /// no-data value.
        /// </summary>
        public override bool IsValueSet(Vector2 texCoord)
        {
            var data = column.data.Raster;
            using (var pixels = data.GetPixels())
            {
                double srcPosX = posX + texCoord.X * sizeX;
                double srcPosY = posY + texCoord.Y * sizeY;

                if (data.PixelType == RasterPixelType.PT_UCHAR
                    && (data.BandCount == 3 || data.BandCount == 4))
                {
                    if (srcPosX < 0 || srcPosX >= data.Width || srcPosY < 0 || srcPosY >= data.Height)
                        return false;

                    // Color.Transparent here means the layer has no transparent colour, so the
                    // check is skipped.
                    var transColor = column.drble.layer.TransparentColor;
                    if (transColor != System.Drawing.Color.Transparent)
                    {
                        // Bands are stored red, green, blue, so index 0 is red.
                        if (pixels[0].GetNearestNeighbor(srcPosX, srcPosY) == transColor.R
                            && pixels[1].GetNearestNeighbor(srcPosX, srcPosY) == transColor.G
                            && pixels[2].GetNearestNeighbor(srcPosX, srcPosY) == transColor.B)
                            return false;
                    }

                    return data.BandCount != 4 || pixels[3].GetNearestNeighbor(srcPosX, srcPosY) != 0;
                }

                return (pixels[0].GetNearestNeighbor(srcPosX, srcPosY) != data[0].Info.DoubleNoDataValue);
            }
        }

        /// <summary>
        /// Generic over the band storage type so that the typed pixel accessors are used. It is
        /// reached through Generics.Call using the raster's runtime band data type, which is what
        /// makes the cast valid.
        /// </summary>
        private ShaderResourceView<ID3D11Texture2D> createTextureFromByteDataGenHelper<TBandData>()
            where TBandData : struct, IBandData<byte>
        {
            var data = (DataRaster<byte, TBandData>)column.data.Raster;
            int srcPosX, srcPosY;
            int width = data.Width;
            int height = data.Height;
            if (data.BandCount == 3 || data.BandCount == 4)
            {
                using (var buffer = BufferHandler.CreateTemp<byte>(SIZESQ * 4))
                {
                    var rgbaData = buffer.GetSpan();
                    using (var pixelsR = data[0].GetPixels())
                    using (var pixelsG = data[1].GetPixels())
                    using (var pixelsB = data[2].GetPixels())
                    {
                        bool hasAlpha = data.BandCount == 4;
                        using (var pixelsA = hasAlpha ? data[3].GetPixels() : null)
                        {
                            byte r, g, b, a;
                            // These defaults are never compared, because hasTransColor guards
                            // every use.
                            byte transR = 255, transG = 255, transB = 255;
                            var transColor = column.drble.layer.TransparentColor;
                            bool hasTransColor = transColor != System.Drawing.Color.Transparent;
                            if (hasTransColor)
                            {
                                transR = transColor.R;
                                transG = transColor.G;
                                transB = transColor.B;
                            }

                            int sp = 0;
                            for (int y = 0; y < SIZE; ++y)
                            {
                                srcPosY = posY + y - OVERLAP;
                                if (srcPosY < 0) srcPosY = 0;
                                else if (srcPosY >= height) srcPosY = height - 1;

                                for (int x = 0; x < SIZE; ++x)
                                {
                                    srcPosX = posX + x - OVERLAP;
                                    if (srcPosX < 0) srcPosX = 0;
                                    else if (srcPosX >= width) srcPosX = width - 1;

                                    r = pixelsR[srcPosX, srcPosY];
                                    g = pixelsG[srcPosX, srcPosY];
                                    b = pixelsB[srcPosX, srcPosY];
                                    a = 255;
                                    if (hasAlpha)
                                        a = pixelsA[srcPosX, srcPosY];
                                    // Pixels matching the transparent colour become fully
                                    // transparent, overriding any alpha band.
                                    if (hasTransColor && r == transR && g == transG && b == transB)
                                        a = 0;

                                    // Written in blue, green, red, alpha order to match B8G8R8A8;
                                    // the texture's format view is sRGB.
                                    rgbaData[sp++] = b;
                                    rgbaData[sp++] = g;
                                    rgbaData[sp++] = r;
                                    rgbaData[sp++] = a;
                                }
                            }
                            // Returning from inside the using blocks still disposes the temporary
                            // buffers and pixel accessors once the texture has been created.
                            return TextureHelpers.createTexture2D(session.D3dDevice, rgbaData, SIZE, SIZE,
                                Vortice.DXGI.Format.B8G8R8A8_UNorm_SRgb,
                                new DirectXTex.TextureOptions(session.Config.CreateMipMaps ? DATA_TEX_MIPMAP_LEVELS : 1, DirectXTex.TextureFlags.ForceNonPreMultipliedAlpha, 0.0f),
                                out int byteSize);
                        }
                    }
                }
            }
            else
            {
                using (var buffer = BufferHandler.CreateTemp<byte>(SIZESQ))
                using (var pixels = data[0].GetPixels())
                {
                    var bitmapData = buffer.GetSpan();
                    int sp = 0;
                    for (int y = 0; y < SIZE; ++y)
                    {
                        srcPosY = posY + y - OVERLAP;
                        if (srcPosY < 0) srcPosY = 0;
                        else if (srcPosY >= height) srcPosY = height - 1;

                        for (int x = 0; x < SIZE; ++x)
                        {
                            srcPosX = posX + x - OVERLAP;
                            if (srcPosX < 0) srcPosX = 0;
                            else if (srcPosX >= width) srcPosX = width - 1;

                            // The single band goes into the alpha channel of an A8 texture.
                            bitmapData[sp++] = pixels[srcPosX, srcPosY];
                        }
                    }

                    return TextureHelpers.createTexture2D(session.D3dDevice, bitmapData, SIZE, SIZE,
                        Vortice.DXGI.Format.A8_UNorm,
                        new DirectXTex.TextureOptions(session.Config.CreateMipMaps ? DATA_TEX_MIPMAP_LEVELS : 1, DirectXTex.TextureFlags.Nothing, 0.0f),
                        out int byteSize);
                }
            }
        }

        /// <summary>
        /// Builds the data texture on the streaming side. 8-bit rasters go through the generic
        /// helper; every other type is scaled into 16-bit unsigned values.
        /// </summary>
        public override void CreateStreamedResources()
        {
            var data = column.data.Raster;
            var tmpDataTexture = (ShaderResourceView<ID3D11Texture2D>)null;
            if (data.PixelType == RasterPixelType.PT_UCHAR)
                tmpDataTexture = (ShaderResourceView<ID3D11Texture2D>)Generics.Call(createTextureFromByteDataGenHelper<DummyBandData<byte>>, data.GetBandDataType());
            else
            {
                int srcPosX, srcPosY;
                int width = data.Width;
                int height = data.Height;
                using (var bitmapData = BufferHandler.CreateTemp<ushort>(SIZESQ))
                {
                    var data_rgbaSpan = bitmapData.GetSpan();
                    float band;
                    // The default scale maps values from -5000 to 5000 onto 0..1, with 0 at the
                    // midpoint.
                    float fZero = 0.0001f;
                    if (column.drble.layer.LocalRange)
                    {
                        BandStats stat;
                        using (ProcessInfo.Create(out var process, ResLibGoStrings.Computing_Band_Statistics))
                            stat = data[0].ComputeStats(process, GetStatsMode.Approximate);
                        // With a local range the scale is 1 / min(largest absolute value, 10
                        // standard deviations). For min -800, max 1200 and stdDev 50, that is 1 /
                        // 500, so values from -250 to 250 fill the range.
                        double abs = Math.Max(Math.Abs(stat.max), Math.Abs(stat.min));
                        double stdDev = 10.0 * stat.stdDev;
                        fZero = (1.0f / (float)Math.Min(abs, stdDev));
                    }
                    float fMaxVal = ushort.MaxValue;

                    using (var pixels = data[0].GetPixels())
                    {
                        int sp = 0;
                        for (int y = 0; y < SIZE; ++y)
                        {
                            srcPosY = posY + y - OVERLAP;
                            if (srcPosY < 0) srcPosY = 0;
                            else if (srcPosY >= height) srcPosY = height - 1;

                            for (int x = 0; x < SIZE; ++x)
                            {
                                srcPosX = posX + x - OVERLAP;
                                if (srcPosX < 0) srcPosX = 0;
                                else if (srcPosX >= width) srcPosX = width - 1;

                                // Zero maps to 0.5 and values outside the range clamp to 0 or 1.
                                // With the default scale, 2500 gives 0.75, which stores as 49151.
                                band = 0.5f + fZero * pixels.GetFloat(srcPosX, srcPosY);
                                if (band < 0.0f) band = 0.0f;
                                else if (band > 1.0f) band = 1.0f;

                                data_rgbaSpan[sp] = (ushort)(fMaxVal * band);
                                sp++;
                            }
                        }

                        tmpDataTexture = TextureHelpers.createTexture2D(session.D3dDevice, data_rgbaSpan, SIZE, SIZE,
                            Vortice.DXGI.Format.R16_UNorm,
                            new DirectXTex.TextureOptions(session.Config.CreateMipMaps ? DATA_TEX_MIPMAP_LEVELS : 1, DirectXTex.TextureFlags.Nothing, 0.0f),
                            out int byteSize);
                    }
                }
            }

            // The texture field is set only after the byte count has been recorded.
            bytesLoaded = sizeTexture;
            session.Streaming.AddResourceLoadedBytes(bytesLoaded);
            dataTexture = tmpDataTexture;
        }

        /// <summary>
        /// With topsOnly, main tiles never report a hit, so picking can land only on top caps.
        /// </summary>
        public override float? Intersect(ViewSettings view, in Ray ray, bool topsOnly, out SeismicTileBase iSecTile)
        {
            if (topsOnly)
            {
                iSecTile = null;
                return null;
            }
            return base.Intersect(view, in ray, topsOnly, out iSecTile);
        }
        /// <summary>
        /// Depth is spread evenly over the raster rows, going down from BaseHeight. With BaseHeight
        /// 0, Depth 2000 and 1000 rows, each row is 2 units, so posY 256 and sizeY 256 give Z from
        /// -512 down to -1024.
        /// </summary>
        public override void computeBBox()
        {
            double height = column.drble.layer.BaseHeight;
            double step = column.drble.layer.Depth / column.data.Raster.Height;
            wbbox.Max.Z = height - posY * step;
            wbbox.Min.Z = wbbox.Max.Z - sizeY * step;
        }
        public override void renderTile(ViewSettings view, ID3D11DeviceContext context, SeismicEffect effect, EffectMode effectMode, bool topsOnly, ref SeismicShaderData seismicShaderData)
        {
            if (topsOnly)
                return;

            if (view.vpType == VPType.vpShadowMap)
                return;

            // The fraction of the 256 texture rows that this tile's rows cover, so a shorter last
            // tile does not stretch its data.
            seismicShaderData.tScaleY = sizeY / 256.0f;

            // Shares its lock with DisposeStreamedResources, so the texture cannot be freed
            // between being bound and being drawn.
            Monitor.Enter(this);
            try
            {
                var dataTexture = this.dataTexture;

                // Until the texture has been streamed in, the tile is drawn in top mode without
                // data.
                seismicShaderData.drawTop = dataTexture == null;
                effect.texData.SetResource(context, dataTexture);

                var bbox = session.Transform.getLocalFromWorld(in view.vOrigin, in wbbox);
                
                seismicShaderData.origin = new Vector4(bbox.Min, 0.0f);
                seismicShaderData.diag = new Vector4(bbox.Max - bbox.Min, 1.0f);

                effect.SeismicData.SetValue(context, in seismicShaderData);

                // Lighting follows the layer's shading setting.
                effect.SetShaders(context, PrimitiveTopology.TriangleStrip, EffectModeHelpers.WithLight(effectMode,
                    column.drble.layer.Shading == SeismicShading.Enabled));
                effect.Draw(context, column.VertexBuffer);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The first null check avoids taking the lock when there is nothing to free. The second
        /// one, under the lock, keeps the texture from being disposed and subtracted twice.
        /// </summary>
        public override void DisposeStreamedResources()
        {
            if (dataTexture != null)
            {
                Monitor.Enter(this);
                try
                {
                    if (dataTexture != null)
                    {
                        dataTexture.Dispose();
                        dataTexture = null;
                        // Subtracts the same sizeTexture that CreateStreamedResources added.
                        session.Streaming.SubtractResourceLoadedBytes(sizeTexture);
                    }
                    bytesLoaded = 0;
                    IsReady = false;
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }
    }
}
