/*
 * Each test builds small temporary rasters through Create, all with origin (1000, 2000) and 2-unit
 * pixels, and fills band 0 through Fill. It then runs one library operation on them: stats, box
 * filter, average resampling, type-converting insert, raster calculator, mask polygon tracing,
 * mosaic creation, bicubic sampling or band-mapped resampled insert.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// Bands of the program's own in-memory (RaLe temp) rasters: what is written is read back, statistics
// skip no-data, filters and resampling work on the neighbourhood, pixel types convert on insert,
// mask polygons follow the pixel edges, and mismatched inputs are refused.
public class RasterBandTests
{
    static DataRaster Create(int w, int h, RasterPixelType type, double noData, int bands = 1) =>
        RasterCreator.CreateTmpRaster(new RasterInformation(w, h, type, noData, bands, new DVector2(1000, 2000), new DVector2(2, 2), null));

    /// <summary>
    /// Writes value(x, y) into every pixel of band 0 only; other bands keep their initial content.
    /// </summary>
    static void Fill(DataRaster r, Func<int, int, double> value)
    {
        using var p = r[0].GetPixels();
        for (int y = 0; y < r.Height; y++)
            for (int x = 0; x < r.Width; x++)
                p.SetDouble(x, y, value(x, y));
    }

    [Fact]
    public void Band_WrittenValuesReadBack_StatsSkipNoData()
    {
        // 300 x 200 spans several blocks.
        using var r = Create(300, 200, RasterPixelType.PT_FLOAT, -9999);
        Fill(r, (x, y) => x == 5 && y == 5 ? -9999 : x + y);

        using (var p = r[0].GetPixels())
        {
            Assert.Equal(30, p.GetDouble(10, 20));
            Assert.Equal(498, p.GetDouble(299, 199));
        }
        var s = r[0].ComputeStats(ProcessInfo.NoDialog, GetStatsMode.Full);
        Assert.Equal(0, s.min);
        Assert.Equal(498, s.max);
        Assert.Equal(1, s.noDataValCnt);
        // Over 300 x 200 the mean of x + y is 149.5 + 99.5 = 249. So the sum 249 * 60000, less the
        // 10 of the no-data pixel (5,5), is divided by the 59999 valid pixels.
        Assert.Equal((249.0 * 60000 - 10) / 59999, s.mean, 6);
    }

    [Fact]
    public void BoxFilter_AveragesNeighbours_Resample_AveragesCells_Insert_ConvertsType()
    {
        using var r = Create(40, 30, RasterPixelType.PT_FLOAT, -9999);
        // Columns alternate: even x holds 0 and odd x holds 9.
        Fill(r, (x, _) => x % 2 * 9);

        using var f = RasterCreator.CreateFilteredVersion(ProcessInfo.NoDialog, r, null, FilterKernel.CreateBox(3, true), RasterPixelType.PT_FLOAT, -9999, null, RasterCreationOptions.Optimal);
        using (var p = f[0].GetPixels())
        {
            // At even column 10 the box spans columns 9..11 with values 9, 0, 9, mean 6. At odd
            // column 11 it spans 0, 9, 0, mean 3.
            Assert.Equal(6, p.GetDouble(10, 10));
            Assert.Equal(3, p.GetDouble(11, 10));
            Assert.Equal(4.5, p.GetDouble(0, 0)); // at the edge the weights of the cells inside count
        }

        // Halving 40 x 30 to 20 x 15 makes each target cell cover one 0 column and one 9 column,
        // so Average gives 4.5.
        using var half = RasterCreator.CreateResampledVersion(ProcessInfo.NoDialog, r, null, r.Extent, 20, 15, ResamplingTypes.Average, 0, RasterPixelType.PT_FLOAT, null, RasterCreationOptions.Optimal);
        using (var p = half[0].GetPixels())
            Assert.Equal(4.5, p.GetDouble(3, 3));

        using var bytes = Create(40, 30, RasterPixelType.PT_UCHAR, 0);
        // The float values 0 and 9 fit a byte, so odd column 1 reads back 9 from the PT_UCHAR
        // raster.
        bytes.InsertData(ProcessInfo.NoDialog, r, null, true, new QUARONEX.LibGo.Indices.Index2(0, 0), false);
        using (var p = bytes[0].GetPixels())
            Assert.Equal(9, p.GetDouble(1, 1));
    }

    [Fact]
    public void Calculator_AddsTwoInputs_OnTheTargetGrid_NoDataLeftEmpty()
    {
        using var a = Create(300, 200, RasterPixelType.PT_FLOAT, -9999);
        Fill(a, (x, _) => x);
        // Coarser cells and another no-data value: resampled onto a's grid, its no-data skipped.
        using var b = RasterCreator.CreateTmpRaster(new RasterInformation(150, 100, RasterPixelType.PT_SHORT, -1, 1, new DVector2(1000, 2000), new DVector2(4, 4), null));
        // Each 4-unit cell of b covers 2 x 2 cells of a, so b's no-data cell (3,3) covers a's
        // cells 6..7 on both axes.
        Fill(b, (x, y) => x == 3 && y == 3 ? -1 : 1000);

        var inputCreator = new RasterCalculatorInputCreator(a);
        var sum = new ActionRasterCalculatorFunctionCreator(inputCreator.CreateInputs(new IBand[] { a[0], b[0] }, ResamplingTypes.NearestNeighbor), 1,
            f => f._output[0] = f.input.CurrentValue[0] + f.input.CurrentValue[1]);
        using var calculator = new RasterCalculator(inputCreator, sum);
        using var result = calculator.ComputeRaster(ProcessInfo.NoDialog, null, RasterCreationOptions.Optimal);

        using var p = result[0].GetPixels();
        // At (10,10) the sum is 10 + 1000 and at (299,199) it is 299 + 1000. At (7,7) b is
        // no-data, so the result reads -9999.
        Assert.Equal(1010, p.GetDouble(10, 10));
        Assert.Equal(1299, p.GetDouble(299, 199));
        Assert.Equal(-9999, p.GetDouble(7, 7));
    }

    [Fact]
    public void MaskPolygons_FollowPixelEdges_WithHoles()
    {
        using var r = Create(10, 8, RasterPixelType.PT_UCHAR, 255);
        // Value 7 marks a 5 x 5 block (columns 2..6, rows 1..5) with its centre (4,3) left out,
        // plus a lone pixel at (9,7). Everything else is 0, and 255 is the no-data value.
        Fill(r, (x, y) => (x >= 2 && x <= 6 && y >= 1 && y <= 5 && !(x == 4 && y == 3)) || (x == 9 && y == 7) ? 7 : 0);

        var polys = DataMasks.createPolys(r, 7, true, out var mask);
        mask?.Discard();

        Assert.Equal(2, polys.Count);
        // The lone pixel covers one 2 x 2 cell, area 4, so only the block has a larger area.
        var square = polys.Values.Single(p => p.Polygon.Area > 4);
        // The block has 24 cells of 4 map units each, and its missing centre forms one inner ring.
        Assert.Equal((25 - 1) * 4, square.Polygon.Area);
        Assert.Single(square.Polygon.Polygons[0].InRings);
        // With height 8 the raster spans y 2000..2016 with row 0 at the top, so rows 1..5 cover y
        // 2004..2014. Columns 2..6 cover x 1004..1014.
        Assert.Equal(new Extent(1004, 2004, 1014, 2014), square.Polygon.Extent);
    }

    [Fact]
    public void MosaicOfRastersWithOtherBandCount_IsRefused()
    {
        using var a = Create(4, 4, RasterPixelType.PT_FLOAT, -1);
        using var b = Create(4, 4, RasterPixelType.PT_FLOAT, -1, bands: 2);
        var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vrt");
        // a has one band and b has two, so CreateMosaicVrt throws a plain Exception whose message
        // names the band count.
        var e = Assert.Throws<Exception>(() => RasterCreator.CreateMosaicVrt(file, [a, b]));
        Assert.Contains("band count", e.Message);
    }

    [Fact]
    public void Bicubic_NearTheEdge_FallsBackToBilinearAtTheFractionalPosition()
    {
        using var r = Create(6, 6, RasterPixelType.PT_FLOAT, -9999);
        Fill(r, (x, y) => 10 * x + y);
        using var p = r[0].GetPixels();
        // Within one pixel of the edge: the mean of pixels (0,0), (1,0), (0,1) and (1,1).
        Assert.Equal(5.5, p.GetBicubic(0.5, 0.5), 6);
    }

    [Fact]
    public void InsertResampled_WithAnUnmappedTargetBand_FillsTheMappedBands()
    {
        using var source = Create(40, 30, RasterPixelType.PT_FLOAT, -9999);
        Fill(source, (x, y) => x + y);
        using var target = Create(40, 30, RasterPixelType.PT_FLOAT, -9999, bands: 3);
        // The map [0, -1, 0] fills target bands 0 and 2 from source band 0 and leaves target band
        // 1 unmapped.
        target.InsertResampled(ProcessInfo.NoDialog, source, [0, -1, 0], ResamplingTypes.NearestNeighbor, 0, true, target.getFullIndexExtent(), requestImmediateWrite: true);
        using var p = target.GetPixels();
        // Pixel (3,4) holds 3 + 4 = 7 in both mapped bands.
        Assert.Equal((7, 7), (p[0].GetDouble(3, 4), p[2].GetDouble(3, 4)));
    }
}
