/*
 * Tests make float rasters with Create and turn them into colours with Draw. Create fills every
 * band from a function of (band, x, y), with origin (1000, 2000) and 2-unit pixels. Draw builds a
 * renderer over the raster's full index extent and renders it into a pinned ARGB array. Every
 * assertion indexes that array as y * width + x. The last test instead hands a renderer factory to
 * the tile raster creator and checks the pixel type of the stored level.
 */
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Raster.Algorithms.Helpers;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.PinnedSpan;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Drawing.Raster.Tests;

// Each renderer kind, made by RasterRenderCreator as the raster layers make them, draws a small
// in-memory (RaLe temp) raster of known values into ARGB pixels.
public class RasterRenderTests
{
    /// <summary>
    /// Cells set to NoData are expected to come out with zero alpha, since NoDataColor has zero
    /// alpha.
    /// </summary>
    const double NoData = -9999;
    static readonly ColorValue NoDataColor = new(0, 0, 0, 0);
    /// <summary>
    /// ARGB takes alpha first, then red, green and blue, as the expected values below show.
    /// </summary>
    static readonly ARGB Red = new(255, 255, 0, 0), Blue = new(255, 0, 0, 255);

    /// <summary>
    /// The value callback is called as value(band, x, y) once for each pixel of each band; each
    /// band's pixel accessor is disposed before the next band is written.
    /// </summary>
    static DataRaster Create(int w, int h, int bands, Func<int, int, int, double> value)
    {
        var r = RasterCreator.CreateTmpRaster(new RasterInformation(w, h, RasterPixelType.PT_FLOAT, NoData, bands, new DVector2(1000, 2000), new DVector2(2, 2), null));
        for (int b = 0; b < bands; b++)
        {
            using var p = r[b].GetPixels();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    p.SetDouble(x, y, value(b, x, y));
        }
        return r;
    }

    static unsafe ARGB[] Draw(DataRaster r, RendererType type, StretchType stretch = StretchType.MinMax, int[]? bands = null,
        RasterTransferFunctions? functions = null, ColorRamp? ramp = null, UniqueValueColors? unique = null, ClassBreakColors? classes = null,
        int threads = 1)
    {
        // Band 0 is rendered unless other bands are passed. The clamp value -1e30 and NoDataColor
        // are the same for every test.
        using var render = RasterRenderCreator.CreateRasterRender(null!, r, r.getFullIndexExtent(), type, stretch, functions!, 2, 1,
            StretchStatsType.Dataset, null!, ramp, bands ?? [0], unique, classes, 1, -1e30, 0, NoDataColor);
        var pixels = new ARGB[r.Width * r.Height];
        // LongIndex2(1, width) gives a step of one element per pixel and one row per line, so
        // pixel (x, y) lands at y * width + x.
        fixed (ARGB* p = pixels)
            render.Render(new PinnedSpan2D<ARGB>(p, new Index2(r.Width, r.Height), new LongIndex2(1, r.Width)), r.getFullIndexExtent(), threads, out _);
        return pixels;
    }

    /// <summary>
    /// The Classified and Slope tests expect values below split to be Red and values above it, up
    /// to 1e9, to be Blue.
    /// </summary>
    static ClassBreakColors TwoClasses(double split) => new(0, 100, null!, [split, 1e9], [Red, Blue], null!, true, false);

    [Fact]
    public void ColorRamp_MinMax_MapsValuesOver0To255OntoTheRamp()
    {
        // The values are 0, 51 and no data.
        using var r = Create(3, 1, 1, (_, x, _) => x == 2 ? NoData : x * 51);
        // two stops, stored blue, green, red, alpha: black to white
        var px = Draw(r, RendererType.ColorRamp, ramp: new ColorRamp([0, 0, 0, 255, 255, 255, 255, 255]));
        Assert.Equal(new ARGB(255, 0, 0, 0), px[0]);
        Assert.Equal(new ARGB(255, 51, 51, 51), px[1]);
        Assert.Equal(0, px[2].Alpha);
    }

    [Fact]
    public void ColorRamp_TransferFunction_StretchesThroughItsPoints()
    {
        using var r = Create(3, 1, 1, (_, x, _) => 10 + x * 5);
        var functions = new RasterTransferFunctions([new BandTransferFunction([new DVector2(10, 0), new DVector2(20, 1)])]);
        // The values 10, 15 and 20 map through (10, 0) and (20, 1) to 0, 0.5 and 1 along a
        // blue-to-red ramp. At 0.5, red and blue are each 127.5.
        var px = Draw(r, RendererType.ColorRamp, StretchType.FixedUserFunction, functions: functions,
            ramp: new ColorRamp([255, 0, 0, 255, 0, 0, 255, 255]));
        Assert.Equal(new ARGB(255, 0, 0, 255), px[0]);
        Assert.Equal(new ARGB(255, 128, 0, 128), px[1]); // 127.5 rounded
        Assert.Equal(new ARGB(255, 255, 0, 0), px[2]);
    }

    [Fact]
    public void PixelValue_NoStretch_ThreeBandsGiveRedGreenBlue()
    {
        // At x = 0 the bands hold 0, 100 and 200, which with no stretch become red, green and blue
        // directly.
        using var r = Create(2, 1, 3, (b, x, _) => x == 1 ? NoData : b * 100);
        var px = Draw(r, RendererType.Direct, StretchType.None, bands: [0, 1, 2]);
        Assert.Equal(new ARGB(255, 0, 100, 200), px[0]);
        Assert.Equal(0, px[1].Alpha);
    }

    [Fact]
    public void Classified_ColorsByClassBreak_OnSeveralThreads()
    {
        // 4 rows split over 3 threads: each band of rows is drawn at its own place.
        using var r = Create(2, 4, 1, (_, x, y) => y == 3 && x == 1 ? NoData : x * 10 + y);
        // Column 0 holds y (0 to 3), which is below the split of 5 and so Red. Column 1 holds 10 +
        // y, which is Blue. Cell (1, 3) is no data, which is index 3 * 2 + 1 = 7.
        var px = Draw(r, RendererType.Classified, classes: TwoClasses(5), threads: 3);
        for (int y = 0; y < 4; y++)
        {
            Assert.Equal(Red, px[y * 2]);
            if (y < 3)
                Assert.Equal(Blue, px[y * 2 + 1]);
        }
        Assert.Equal(0, px[7].Alpha);
    }

    [Fact]
    public void Slope_ColorsByPercentSlope()
    {
        // rises 1 per 2 m cell right of column 2: 50 % slope; flat left of it
        using var r = Create(6, 3, 1, (_, x, _) => Math.Max(0, x - 2));
        // Row 1 is checked, so each tested cell has neighbours above and below. Cell (1, 1) lies
        // in flat ground, giving 0 % and Red. Cell (4, 1) lies on the 1-in-2 rise, giving 50 %,
        // which is above 40 and so Blue.
        var px = Draw(r, RendererType.SlopeLevels, classes: TwoClasses(40));
        Assert.Equal(Red, px[6 + 1]);
        Assert.Equal(Blue, px[6 + 4]);
    }

    [Fact]
    public void UniqueValue_ColorsListedValues_OthersGetNoDataColor()
    {
        // The values are 1, 2 and 3. Value 3 has no entry, so it gets the zero-alpha NoDataColor.
        using var r = Create(3, 1, 1, (_, x, _) => x + 1);
        var unique = new UniqueValueColors { { 1, new ColorWithName(Red, null) }, { 2, new ColorWithName(Blue, null) } };
        var px = Draw(r, RendererType.UniqueValue, unique: unique);
        Assert.Equal(Red, px[0]);
        Assert.Equal(Blue, px[1]);
        Assert.Equal(0, px[2].Alpha);
    }

    /// <summary>
    /// Encode copies the width * height * 4 bytes of the rendered ARGB pixels and returns this
    /// encoder as the encoded data. The stored tile is therefore the raw pixels, whatever Format
    /// reports. Each call replaces the bytes of the previous tile.
    /// </summary>
    sealed class RawTileEncoder : ImageTileEncoder, IEncodedImageData
    {
        byte[] bytes = [];
        public override RasterStoredObjectDataFormat Format => RasterStoredObjectDataFormat.Png;
        public override float Quality => -1;
        public override int ResultingBandCount => 4;
        public override CompressionType DataCompression => CompressionType.None;
        public ReadOnlySpan<byte> Span => bytes;
        public void Dispose() { }
        public override unsafe IEncodedImageData Encode(ARGB* pixels, int width, int height, bool hasTransparentPixels)
        {
            bytes = new ReadOnlySpan<byte>(pixels, width * height * 4).ToArray();
            return this;
        }
    }

    // Rendered tiles (pack and go) are stored as 8-bit channels: the stored raster says Byte, as its tiles and statistics are.
    [Fact]
    public void RenderedTiles_StoredAsBytePixels()
    {
        using var r = Create(3, 2, 1, (_, x, _) => x * 50);
        var path = Path.Combine(Path.GetTempPath(), "render_" + Guid.NewGuid().ToString("N") + ".cmp");
        try
        {
            using var storage = BinStoragePool.Default.OpenStorage(path, true);
            // The factory ignores its argument and builds a classified renderer of the same raster
            // for each call.
            BinStorageTileImageRasterCreator.Create(ProcessInfo.NoDialog, _ => RasterRenderCreator.CreateRasterRender(null!, r, r.getFullIndexExtent(),
                RendererType.Classified, StretchType.MinMax, null!, 2, 1, StretchStatsType.Dataset, null!, null, [0], null, TwoClasses(60), 1, -1e30, 0, NoDataColor),
                0, null, null, storage.OfferShare(), "tiles", CompressionType.None, new RawTileEncoder());
            // Single throws unless the storage holds exactly one raster object.
            var level = storage.Resource.GetObjects<RasterStoredObject>().Single().Levels[0];
            Assert.Equal(RasterPixelType.PT_UCHAR, level.Info.PixelType);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
