/*
 * Turns a DataRaster into an RGBA SKBitmap: bands 0, 1 and 2 feed red, green and blue, and band 3
 * feeds alpha only when there are exactly four bands. Non-byte data is stretched per band into
 * 0..255 from band statistics, while byte data is copied as is. When the requested size differs
 * from the raster, each output pixel is sampled bilinearly at its scaled position; otherwise
 * values are read directly. SaveImageToStream chooses PNG or JPEG by whether alpha is kept.
 */
using System;
using System.IO;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Raster;
using SkiaSharp;

namespace QUARONEX.LibGo.Data.Skia;

public static class RasterImageHelpers {
    /// <summary>
    /// Renders at the raster's own size, with no NoData value and a min-max stretch.
    /// </summary>
    public static SKBitmap ToImage(this DataRaster raster, ProcessInfo processInfo) {
        return ToImage(raster, processInfo, raster.Width, raster.Height);
    }

    public static SKBitmap ToImage(this DataRaster raster, ProcessInfo processInfo, int width, int height, double? noDataValue = null, double? stddevStretchFactor = null) {

        var bmp = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul);
        // With one band, all three colour indices are 0, which gives grey; with two bands they are
        // 0, 1 and 1.
        var redIndex = Math.Min(0, raster.BandCount - 1); // -1 if not present
        var greenIndex = Math.Min(1, raster.BandCount - 1); // if only one band, use same as for red
        var blueIndex = Math.Min(2, raster.BandCount - 1);  // if only one band, use same as for red
        var alphaIndex = raster.BandCount == 4 ? 3 : -1;    // -1 if not present
        double col, row;
        // Maps output pixels back to raster positions. Example: 2000 raster columns rendered at
        // 500 give an xScale of 4, so output column 10 samples column 40.
        var xScale = (double)raster.Width / width;
        var yScale = (double)raster.Height / height;
        byte _255 = 255;
        var imageSpan = bmp.GetSpan2D<RGBA>();
        using var pixels = raster.GetPixels();
        if (raster.PixelType != RasterPixelType.PT_UCHAR) {
            // Gains start at 1 and offsets at 0, so without an alpha band the fourth entries stay
            // neutral.
            var arguments = new double[] { 1, 1, 1, 1 };
            var offsets = new double[4];
            var stats = raster[redIndex].TryGetStats(processInfo);
            var minVal = stats.min;
            var maxVal = stats.max;
            // The range is the mean plus or minus the factor times stdDev, clipped to the band's
            // min and max. Example: mean 100, stdDev 20 and factor 2 give 60..140 and a gain of
            // 255 / 80 = 3.19, so the value 100 maps to 127.5 before cropping.
            if (stddevStretchFactor != null) {
                minVal = Math.Max(stats.min, stats.mean - stddevStretchFactor.Value * stats.stdDev);
                maxVal = Math.Min(stats.max, stats.mean + stddevStretchFactor.Value * stats.stdDev);
            }

            arguments[0] = (255d / (maxVal - minVal));
            offsets[0] = minVal;

            stats = raster[greenIndex].TryGetStats(processInfo);
            minVal = stats.min;
            maxVal = stats.max;
            if (stddevStretchFactor != null) {
                minVal = Math.Max(stats.min, stats.mean - stddevStretchFactor.Value * stats.stdDev);
                maxVal = Math.Min(stats.max, stats.mean + stddevStretchFactor.Value * stats.stdDev);
            }
            arguments[1] = (255d / (maxVal - minVal));
            offsets[1] = minVal;

            stats = raster[blueIndex].TryGetStats(processInfo);
            minVal = stats.min;
            maxVal = stats.max;
            if (stddevStretchFactor != null) {
                minVal = Math.Max(stats.min, stats.mean - stddevStretchFactor.Value * stats.stdDev);
                maxVal = Math.Min(stats.max, stats.mean + stddevStretchFactor.Value * stats.stdDev);
            }
            arguments[2] = (255d / (maxVal - minVal));
            offsets[2] = minVal;

            if (alphaIndex >= 0) {
                stats = raster[alphaIndex].TryGetStats(processInfo);
                minVal = stats.min;
                maxVal = stats.max;
                if (stddevStretchFactor != null) {
                    minVal = Math.Max(stats.min, stats.mean - stddevStretchFactor.Value * stats.stdDev);
                    maxVal = Math.Min(stats.max, stats.mean + stddevStretchFactor.Value * stats.stdDev);
                }
                arguments[3] = (255d / (maxVal - minVal));
                offsets[3] = minVal;
            }

            // At equal size, values are read per cell, which lets NoData be matched exactly.
            if (width == raster.Width && height == raster.Height) {
                for (var i = 0; i < height; i++) {
                    for (var j = 0; j < width; j++) {
                        ref var pixel = ref imageSpan[j, i];
                        var value = pixels[redIndex].GetDouble(j, i);
                        pixel.R = ((byte) ColorValue.CropBoth((value - offsets[0]) * arguments[0]));
                        pixel.G = ((byte) ColorValue.CropBoth((pixels[greenIndex].GetDouble(j, i) - offsets[1]) * arguments[1]));
                        pixel.B = ((byte) ColorValue.CropBoth((pixels[blueIndex].GetDouble(j, i) - offsets[2]) * arguments[2]));
                        // Without an alpha band, a cell whose red-band value equals noDataValue
                        // becomes fully transparent; with an alpha band, the stretched alpha
                        // values are used instead.
                        pixel.A = alphaIndex < 0 ? noDataValue==null||noDataValue!=value ? _255 : (byte)0 : ((byte) ColorValue.CropBoth((pixels[alphaIndex].GetDouble(j, i) - offsets[3]) * arguments[3]));
                    }

                    // Cancellation is checked once per row, not once per pixel.
                    processInfo.ThrowIfCancellationRequested();
                }
            }
            else {
                for (var i = 0; i < height; i++) {
                    row = i * yScale;
                    for (var j = 0; j < width; j++) {
                        col = j * xScale;
                        ref var pixel = ref imageSpan[j, i];
                        pixel.R = ((byte) ColorValue.CropBoth((pixels[redIndex].GetBilinear(col, row) - offsets[0]) * arguments[0]));
                        pixel.G = ((byte) ColorValue.CropBoth((pixels[greenIndex].GetBilinear(col, row) - offsets[1]) * arguments[1]));
                        pixel.B = ((byte) ColorValue.CropBoth((pixels[blueIndex].GetBilinear(col, row) - offsets[2]) * arguments[2]));
                        // Here alpha is opaque unless an alpha band exists; NoData is not tested
                        // on resampled values.
                        pixel.A = alphaIndex >= 0 ? (byte) ColorValue.CropBoth((pixels[alphaIndex].GetBilinear(col, row) - offsets[3]) * arguments[3]) : _255;
                    }

                    processInfo.ThrowIfCancellationRequested();
                }
            }
        }
        else {
            if (width == raster.Width && height == raster.Height) {
                for (var i = 0; i < height; i++) {
                    for (var j = 0; j < width; j++) {
                        ref var pixel = ref imageSpan[j, i];
                        pixel.R = (pixels[redIndex].GetByte(j, i));
                        pixel.G = (pixels[greenIndex].GetByte(j, i));
                        pixel.B = (pixels[blueIndex].GetByte(j, i));
                        pixel.A = alphaIndex >= 0 ? pixels[alphaIndex].GetByte(j, i) : _255;
                    }

                    processInfo.ThrowIfCancellationRequested();
                }
            }
            else {
                for (var i = 0; i < height; i++) {
                    row = i * yScale;
                    {
                        for (var j = 0; j < width; j++) {
                            col = j * xScale;
                            ref var pixel = ref imageSpan[j, i];
                            // The bilinear result is cast to byte, which truncates toward zero.
                            pixel.R = ((byte) pixels[redIndex].GetBilinear(col, row));
                            pixel.G = ((byte) pixels[greenIndex].GetBilinear(col, row));
                            pixel.B = ((byte) pixels[blueIndex].GetBilinear(col, row));
                            pixel.A = alphaIndex >= 0 ? (byte) pixels[alphaIndex].GetBilinear(col, row) : _255;
                        }
                    }

                    processInfo.ThrowIfCancellationRequested();
                }
            }
        }
        return bmp;
    }

    /// <summary>
    /// PNG at quality 100 keeps the alpha channel; JPEG at quality 95 has no alpha.
    /// </summary>
    public static void SaveImageToStream(SKBitmap image, Stream stream, bool withAlpha) {
        if (withAlpha) {
            image.Encode(stream, SKEncodedImageFormat.Png, 100);
        }
        else {
            image.Encode(stream, SKEncodedImageFormat.Jpeg, 95);
        }
    }
}
