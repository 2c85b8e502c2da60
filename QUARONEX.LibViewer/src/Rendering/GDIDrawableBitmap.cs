/*
 * Wraps a GDI+ Image for drawing, either one a caller supplies or one made by
 * CreateRenderedBitmap. That method locks a new 32-bit bitmap, lets a raster render write into it
 * through a two-dimensional span, unlocks it and wraps it as an owned image. The wrapper keeps the
 * image's pixel bounds as the default source rectangle and disposes the image only when it owns
 * it. It also turns the Alpha property into a colour matrix held in imageAttributes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using ColorMatrix = System.Drawing.Imaging.ColorMatrix;
using ImageAttributes = System.Drawing.Imaging.ImageAttributes;

namespace QUARONEX.LibViewer.Rendering
{
    public sealed partial class GDIDrawableBitmap : IDrawableBitmap
    {
        private readonly bool isRasterFormat;
        private readonly bool canDispose;

        private readonly GraphicsUnit srcUnit;
        private readonly RectangleF srcBounds;

        private readonly bool hasTransparentPixels;

        private ImageAttributes imageAttributes;

        private float alpha = 1f;

        public Image Bitmap { get; }

        public int Width { get; }
        public int Height { get; }
        public RectangleF Bounds => srcBounds;



        public GDIDrawableBitmap(Image bmp, bool canDisposeImage, bool hasTransparentPixels)
        {

            Bitmap = bmp;
            // True only for raster bitmaps; other Image kinds such as metafiles give false.
            isRasterFormat = Bitmap is Bitmap;

            canDispose = canDisposeImage;

            Width = bmp.Width;
            Height = bmp.Height;



            srcUnit = GraphicsUnit.Pixel;
            srcBounds = Bitmap.GetBounds(ref srcUnit);

            // Moves the source rectangle half a pixel up and left without changing its size: a 100
            // by 50 bitmap gets bounds from -0.5,-0.5 to 99.5,49.5.
            srcBounds.X -= 0.5f;
            srcBounds.Y -= 0.5f;

            this.hasTransparentPixels = hasTransparentPixels;

        }



        public static unsafe GDIDrawableBitmap CreateRenderedBitmap(
            RenderingCore renderingCore,
            BaseRasterRender rasterRender,
            IndexExtent indexExtent,
            int threadCount)
        {
            // The bitmap format follows the render's premultiplied flag, so the render's output
            // lands in the matching layout.
            PixelFormat pixelFormat = rasterRender.IsAlphaPremultiplied ? PixelFormat.Format32bppPArgb : PixelFormat.Format32bppArgb;
            bool isOpaque;
            Bitmap renderBitmap = new Bitmap(indexExtent.Width, indexExtent.Height, pixelFormat);

            BitmapData renderData = renderBitmap.LockBits(new Rectangle(0, 0, renderBitmap.Width, renderBitmap.Height), ImageLockMode.ReadWrite, pixelFormat);
            try
            {
                int renderStride = renderData.Stride;
                ARGB* renderPtr = (ARGB*)renderData.Scan0;

                // Create a PinnedSpan2D over the locked bitmap memory for rendering
                var renderSpan = new PinnedSpan2D<ARGB>(
                    renderPtr,
                    new Index2(renderBitmap.Width, renderBitmap.Height),
                    new LongIndex2(1, renderStride / sizeof(ARGB)));

                rasterRender.Render(renderSpan, indexExtent, threadCount, out isOpaque);
            }
            finally
            {
                // Runs even when Render throws, so the bitmap is never left locked.
                renderBitmap.UnlockBits(renderData);
            }

            // The wrapper owns the new bitmap, and any non-opaque output marks it as having
            // transparent pixels.
            return new GDIDrawableBitmap(renderBitmap, true, !isOpaque);
        }



        public void Dispose()
        {
            if (canDispose)
                Bitmap.Dispose();
        }



        public void DrawImage(Renderer renderer, RectangleF targetRect, ImageInterpolationMode interpolationMode)
        {
            DrawImage(renderer, targetRect, srcBounds, interpolationMode);
        }


        private static bool isSimilar(float a, float b)
        {
            // Ratio test within 0.1%: 100 and 100.05 pass, while a zero b yields infinity or NaN
            // and fails.
            float v = a / b;
            return v >= 0.999 && v <= 1.001;

        }



        public IDrawableBitmapData GetData(ImageLockMode lockMode)
        {
            // Each returned object keeps the bitmap locked until it is disposed.
            if (Bitmap is Bitmap bitmap)
            {
                return new GDIDrawableBitmapData(bitmap, lockMode);
            }

            throw new Exception("GetDataForReading only possible for Bitmaps.");
        }

        public float Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                if (alpha != value)
                {
                    alpha = value;

                    // Full opacity drops the attributes. Any other value scales each pixel's alpha
                    // by the fourth diagonal entry of the matrix, so 0.5 halves it. Setting the
                    // current value again does nothing.
                    if (alpha == 1)
                    {
                        imageAttributes = null;
                        return;
                    }

                    if (imageAttributes == null)
                        imageAttributes = new ImageAttributes();

                    var matrix = new ColorMatrix(
                        new[]
                        {
                            new[] { 1.0f , 0.0f , 0.0f , 0.0f , 0.0f },
                            new[] { 0.0f , 1.0f , 0.0f , 0.0f , 0.0f },
                            new[] { 0.0f , 0.0f , 1.0f , 0.0f , 0.0f },
                            new[] { 0.0f , 0.0f , 0.0f , alpha, 0.0f },
                            new[] { 0.0f , 0.0f , 0.0f , 0.0f , 1.0f }
                        });

                    imageAttributes.SetColorMatrix(matrix);
                }
            }
        }

    }
}
