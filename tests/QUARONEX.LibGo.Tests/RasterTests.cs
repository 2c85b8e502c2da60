using System.Collections.Concurrent;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// Raster jobs walk a band block by block: the parts of a request must cover each requested pixel once,
// inside the block they name, also when the parts run on several threads.
public class RasterTests
{
    [Fact]
    public void BlockParts_CoverRequestOnceInTheirBlocks()
    {
        var blockSize = new Index2(64, 32);
        var request = new IndexExtent(50, 20, 149, 69);
        var parts = new ActualBlockIndexExtentParts(blockSize, request);

        Assert.Equal(new IndexExtent(0, 0, 2, 2), parts.Extent);
        Assert.Equal(9, parts.GetPartCount());

        var seen = new ConcurrentDictionary<Index2, int>();
        int states = 0;
        parts.RunForBlocks<object>(ProcessInfo.NoDialog, (part, loop, state) =>
        {
            var block = new IndexExtent(part.Index.X * 64, part.Index.Y * 32, part.Index.X * 64 + 63, part.Index.Y * 32 + 31);
            Assert.Equal(part.IndexExtent, IndexExtent.Intersect(in block, in part.IndexExtent));
            for (int y = part.IndexExtent.Start.Y; y <= part.IndexExtent.End.Y; y++)
                for (int x = part.IndexExtent.Start.X; x <= part.IndexExtent.End.X; x++)
                    seen.AddOrUpdate(new Index2(x, y), 1, (_, n) => n + 1);
            return state;
        }, () => { Interlocked.Increment(ref states); return new object(); }, _ => Interlocked.Decrement(ref states));

        Assert.Equal(request.TotalNumber, seen.Count);
        Assert.All(seen, kv => { Assert.True(request.Contains(kv.Key)); Assert.Equal(1, kv.Value); });
        Assert.Equal(0, states);

        // Outside the band there is nothing to do; a split extent gets at least one part per thread.
        Assert.Empty(new EmptyBlockIndexExtentParts().EnumerateParts());
        var split = IndexExtentParts.GetParts(new IndexExtent(0, 0, 1023, 1023), 2048, 4, 256);
        Assert.Equal(4, split.GetPartCount());
        Assert.Equal(1024L * 1024, split.EnumerateParts().Sum(p => p.TotalNumber));
    }

    [Fact]
    public void CatalogInExtent_DifferentBandCount_Throws()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // A 2-band raster outside the extent, then 1-band rasters inside it.
            void Create(string name, int bands, double x)
            {
                using var r = RasterCreator.CreateRaster(Path.Combine(dir, name),
                    new RasterInformation(4, 4, RasterPixelType.PT_FLOAT, 0, bands, new DVector2(x, 0), new DVector2(1, 1), null));
                for (int b = 0; b < bands; b++)
                    using (var p = r[b].GetPixels())
                        p.SetDouble(0, 0, 1);
            }
            Create("a.rale", 2, 100);
            Create("b.rale", 1, 0);
            var extent = new DEnvelope(new Extent(-1, -10, 20, 10), null);
            Assert.Single(RasterCatalogHelpers.GetRasters(dir, "*.rale", extent, true));

            Create("c.rale", 2, 5);
            Assert.Throws<NotSupportedException>(() => RasterCatalogHelpers.GetRasters(dir, "*.rale", extent, true));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
