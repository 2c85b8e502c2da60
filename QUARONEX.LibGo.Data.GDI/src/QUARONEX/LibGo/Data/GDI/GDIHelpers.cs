/*
 * Converts a multi-band raster into 32-bit ARGB pixel data for GDI+ drawing, either as a new
 * bitmap or by painting into an already locked bitmap buffer. Both paths choose up to three source
 * bands, read each band through the raster's pixel accessor, and write four bytes per pixel at row
 * offset stride times row. ToBitmap owns its bitmap, stretching non-byte bands by each band's min
 * and max and checking for cancellation after each row. ResampleToBitmap draws only where the
 * bitmap's extent overlaps the raster's extent, casts raw values to bytes and returns the pixel
 * range it covered.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.GDI;

public static class RasterBitmapHelpers {
    [Obsolete("Use overload with ProcessInfo. Will be removed.")]
    public static Bitmap ToBitmap(this DataRaster raster) => raster.ToBitmap(ProcessInfo.NoDialog, raster.Width, raster.Height);

    [Obsolete("Use overload with ProcessInfo. Will be removed.")]
    public static Bitmap ToBitmap(this DataRaster raster, int width, int height) => raster.ToBitmap(ProcessInfo.NoDialog, width, height);

    /// <summary>
    /// Keeps the raster's own size, so the four-argument overload reads pixels directly instead of
    /// interpolating.
    /// </summary>
    public static Bitmap ToBitmap(this DataRaster raster, ProcessInfo processInfo) => raster.ToBitmap(processInfo, raster.Width, raster.Height);

    /// <summary>
    /// The caller owns and must dispose the returned bitmap; width and height may differ from the
    /// raster, in which case each output pixel is sampled bilinearly.
    /// </summary>
    public static unsafe Bitmap ToBitmap(this DataRaster raster, ProcessInfo processInfo, int width, int height) {
        var result = new Bitmap(width, height, global::System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        var bitmapData = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, global::System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        try {
            // Rows are addressed by stride rather than width times four, because GDI+ may pad each
            // row.
            var stride = bitmapData.Stride;
            var bitmap0 = (byte*)bitmapData.Scan0;

            var index = 0;
            // Source pixels per output pixel on each axis; a 1000-pixel-wide raster drawn 250 wide
            // gives 4.0.
            var xf = raster.Width / (double)width;
            var yf = raster.Height / (double)height;

            // Band indices are clamped to the bands present: one band gives 0, 0, 0, three bands
            // give 2, 1, 0, and two bands give 1, 1, 0.
            var red = Math.Min(2, raster.BandCount - 1);
            var green = Math.Min(1, raster.BandCount - 1);
            var blue = Math.Min(0, raster.BandCount - 1);
            // Only a raster with exactly four bands supplies alpha; any other band count writes a
            // constant 255.
            var alpha = raster.BandCount == 4 ? 3 : -1;
            double x, y;
            var alpha255 = (byte)255;

            using (var pixels = raster.GetPixels()) {
                // Byte rasters are copied as they are, while any other pixel type is stretched per
                // band so that its value range fills 0..255.
                if (raster.PixelType != RasterPixelType.PT_UCHAR) {
                    var scaling = new double[] {
                        1.0,
                        1.0,
                        1.0,
                        1.0
                    };

                    var offset = new double[4];
                    // Each band gets its own scale and offset, so the channels are stretched
                    // independently; the arrays are indexed by the order the bytes are written,
                    // from the last byte of a pixel to the first.
                    var stats = raster[blue].TryGetStats(processInfo);
                    // Maps min..max onto 0..255. For example, min 100 and max 1100 give a scale of
                    // 0.255, so the value 600 becomes 127.5 before cropping. If max equals min,
                    // the band is not stretched and its values pass through cropped.
                    scaling[0] = stats.max > stats.min ? 255.0 / (stats.max - stats.min) : 1.0;
                    offset[0] = stats.max > stats.min ? stats.min : 0.0;

                    stats = raster[green].TryGetStats(processInfo);
                    scaling[1] = stats.max > stats.min ? 255.0 / (stats.max - stats.min) : 1.0;
                    offset[1] = stats.max > stats.min ? stats.min : 0.0;

                    stats = raster[red].TryGetStats(processInfo);
                    scaling[2] = stats.max > stats.min ? 255.0 / (stats.max - stats.min) : 1.0;
                    offset[2] = stats.max > stats.min ? stats.min : 0.0;
                    if (alpha >= 0) {
                        stats = raster[alpha].TryGetStats(processInfo);
                        scaling[3] = stats.max > stats.min ? 255.0 / (stats.max - stats.min) : 1.0;
                        offset[3] = stats.max > stats.min ? stats.min : 0.0;
                    }

                    // At equal size each output pixel matches one source pixel, so exact values
                    // are read and no interpolation is done.
                    if (width == raster.Width && height == raster.Height) {
                        for (int h = 0; h < height; h++) {
                            index = stride * h;
                            for (int w = 0; w < width; w++) {
                                // Band 2 goes to the first byte of the pixel, band 1 to the
                                // second, band 0 to the third and alpha to the fourth.
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[red].GetDouble(w,h) - offset[2]) * scaling[2]);
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[green].GetDouble(w, h) - offset[1]) * scaling[1]);
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[blue].GetDouble(w, h) - offset[0]) * scaling[0]);
                                bitmap0[index++] = alpha >= 0 ? (byte)ColorValue.CropBoth((pixels[alpha].GetDouble(w, h) - offset[3]) * scaling[3]) : alpha255;
                            }
                            // Cancellation is checked once per row; if it throws, the finally
                            // block still unlocks the bits.
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                    else {
                        for (int h = 0; h < height; h++) {
                            // Row h samples source row h times yf, so with yf 4.0 output row 10
                            // reads the bilinear value at source row 40.0.
                            y = h * yf;
                            index = stride * h;
                            for (int w = 0; w < width; w++) {
                                x = w * xf;
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[red].GetBilinear(x, y) - offset[2]) * scaling[2]);
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[green].GetBilinear(x, y) - offset[1]) * scaling[1]);
                                bitmap0[index++] = (byte)ColorValue.CropBoth((pixels[blue].GetBilinear(x, y) - offset[0]) * scaling[0]);
                                bitmap0[index++] = alpha >= 0 ? (byte)ColorValue.CropBoth((pixels[alpha].GetBilinear(x, y) - offset[3]) * scaling[3]) : alpha255;
                            }
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                }
                else {
                    // Byte values are copied unchanged, with no statistics computed and no stretch
                    // applied.
                    if (width == raster.Width && height == raster.Height) {
                        for (int h = 0; h < height; h++) {
                            index = stride * h;
                            for (int w = 0; w < width; w++) {
                                bitmap0[index++] = pixels[red].GetByte(w, h);
                                bitmap0[index++] = pixels[green].GetByte(w, h);
                                bitmap0[index++] = pixels[blue].GetByte(w, h);
                                bitmap0[index++] = alpha >= 0 ? pixels[alpha].GetByte(w, h) : alpha255;
                            }
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                    else {
                        for (int h = 0; h < height; h++) {
                            y = h * yf;
                            index = stride * h;
                            for (int w = 0; w < width; w++) {
                                x = w * xf;
                                // The cast to byte drops the fractional part, so an interpolated
                                // 127.9 becomes 127.
                                bitmap0[index++] = (byte)pixels[red].GetBilinear(x, y);
                                bitmap0[index++] = (byte)pixels[green].GetBilinear(x, y);
                                bitmap0[index++] = (byte)pixels[blue].GetBilinear(x, y);
                                bitmap0[index++] = alpha >= 0 ? (byte)pixels[alpha].GetBilinear(x, y) : alpha255;
                            }
                            processInfo.ThrowIfCancellationRequested();
                        }
                    }
                }
            }
        }
        finally {
            // Unlocking in finally keeps the bitmap usable even when a read or cancellation throws
            // partway through.
            result.UnlockBits(bitmapData);
        }
        return result;
    }

  /// <summary>
  /// bitmapData must already be locked in a four-byte-per-pixel format and must cover bitmapInfo,
  /// and the caller unlocks it; pixels outside the overlap are left untouched.
  /// </summary>
  public static unsafe IndexExtent ResampleToBitmap(this DataRaster raster, BitmapData bitmapData, RasterInformation bitmapInfo, ResamplingTypes resamplingType) {
    var indexExtent = IndexExtent.Empty;
    var extent = Extent.Intersect(bitmapInfo.Extent, raster.Extent);
    // With no overlap, Empty is returned and nothing is written.
    if (extent.isEmpty) { return indexExtent; }
    indexExtent = extent.GetIndexExtent(bitmapInfo);

    var stride = bitmapData.Stride;
    var bitmap0 = (byte*)bitmapData.Scan0;

    int index;
    var red = Math.Min(2, raster.BandCount - 1);
    var green = Math.Min(1, raster.BandCount - 1);
    var blue = Math.Min(0, raster.BandCount - 1);
    double x, y;

    using (var pixels = raster.GetPixels()) {
      if (resamplingType == ResamplingTypes.Bilinear) {
        // The loops include End on both axes, so the index extent is treated as inclusive.
        for (int h = indexExtent.Start.Y; h <= indexExtent.End.Y; h++) {
          // Each bitmap row is taken to map coordinates and then to a fractional raster row, so
          // rasters with a different resolution or origin are sampled in the correct place.
          y = raster.MapToDPixelY(bitmapInfo.PixelToMapY(h));
          for (int w = indexExtent.Start.X; w <= indexExtent.End.X; w++) {
            x = raster.MapToDPixelX(bitmapInfo.PixelToMapX(w));
            // Four bytes per pixel, so with stride 400 the pixel at column 5, row 2 starts at byte
            // 820.
            index = stride * h + (w * 4);
            // Values are cast straight to bytes with no stretch, so this suits rasters whose
            // values already lie in 0..255.
            bitmap0[index] = (byte)pixels[red].GetBilinear(x, y);
            bitmap0[index + 1] = (byte)pixels[green].GetBilinear(x, y);
            bitmap0[index + 2] = (byte)pixels[blue].GetBilinear(x, y);
            // Alpha is always opaque here, even for a four-band raster.
            bitmap0[index + 3] = 255;
          }
        }
      }
      else if (resamplingType == ResamplingTypes.Bicubic) {
        for (int h = indexExtent.Start.Y; h <= indexExtent.End.Y; h++) {
          y = raster.MapToDPixelY(bitmapInfo.PixelToMapY(h));
          for (int w = indexExtent.Start.X; w <= indexExtent.End.X; w++) {
            x = raster.MapToDPixelX(bitmapInfo.PixelToMapX(w));
            index = stride * h + (w * 4);
            bitmap0[index] = (byte)pixels[red].GetBicubic(x, y);
            bitmap0[index + 1] = (byte)pixels[green].GetBicubic(x, y);
            bitmap0[index + 2] = (byte)pixels[blue].GetBicubic(x, y);
            bitmap0[index + 3] = 255;
          }
        }
      }
      else if (resamplingType == ResamplingTypes.NearestNeighbor || resamplingType == ResamplingTypes.None) {
        for (int h = indexExtent.Start.Y; h <= indexExtent.End.Y; h++) {
          y = raster.MapToDPixelY(bitmapInfo.PixelToMapY(h));
          for (int w = indexExtent.Start.X; w <= indexExtent.End.X; w++) {
            x = raster.MapToDPixelX(bitmapInfo.PixelToMapX(w));
            index = stride * h + (w * 4);
            bitmap0[index] = (byte)pixels[red].GetNearestNeighbor(x, y);
            bitmap0[index + 1] = (byte)pixels[green].GetNearestNeighbor(x, y);
            bitmap0[index + 2] = (byte)pixels[blue].GetNearestNeighbor(x, y);
            bitmap0[index + 3] = 255;
          }
        }
      }
    }
    return indexExtent;
  }
}

/// <summary>
/// The four corners are listed in the order top-left, top-right, bottom-left, bottom-right, so
/// their underlying values run from 0 to 3.
/// </summary>
public enum OverlayIconPosition { TopLeft, TopRight, BottomLeft, BottomRight }
