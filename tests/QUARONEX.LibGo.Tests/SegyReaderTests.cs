using System.Buffers.Binary;
using QUARONEX.LibGo.Data.Raster;

namespace QUARONEX.LibGo.Tests;

// A SEG-Y file of 3 traces of 2 IBM-float samples (format 1), with the source X/Y of each trace in
// its header, read through the SEG-Y provider: one column per trace, one row per sample, and the
// shot points from the trace headers.
public class SegyReaderTests
{
    [Fact]
    public void Segy_IbmFloatTraces_ReadAsColumnsWithShotPoints()
    {
        // IBM hexadecimal floats: 1.0, 0.5, -2.0, 3.0
        uint[][] traces = [[0x41100000, 0x40800000], [0xC1200000, 0x41300000], [0x40800000, 0x41100000]];
        var file = new byte[3600 + traces.Length * (240 + 2 * 4)];
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3216), 4000); // sample interval (microseconds)
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3220), 2);    // samples per trace
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3224), 1);    // IBM float
        for (int t = 0; t < traces.Length; t++)
        {
            var trace = file.AsSpan(3600 + t * 248);
            BinaryPrimitives.WriteInt32BigEndian(trace.Slice(72), 1000 + 10 * t); // source X
            BinaryPrimitives.WriteInt32BigEndian(trace.Slice(76), 2000);          // source Y
            for (int s = 0; s < 2; s++)
                BinaryPrimitives.WriteUInt32BigEndian(trace.Slice(240 + 4 * s), traces[t][s]);
        }
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sgy");
        File.WriteAllBytes(path, file);
        try
        {
            using (var rw = new SegyRasterReaderProvider().OpenRasterReader(path, false, null, null))
            using (var raster = rw.GetRaster(true)!)
            using (var p = raster[0].GetPixels())
            {
                Assert.Equal((3, 2), (raster.Width, raster.Height));
                Assert.Equal([1.0, 0.5, -2.0, 3.0, 0.5, 1.0], new[] { p.GetDouble(0, 0), p.GetDouble(0, 1), p.GetDouble(1, 0), p.GetDouble(1, 1), p.GetDouble(2, 0), p.GetDouble(2, 1) });
            }

            using var withShotPoints = (SegyRasterReaderWriter<float>)SegyRasterReaderHelpers.CreateReader(path, true);
            Assert.Equal(4.0 * 2, withShotPoints.Depth); // 4 ms interval
            Assert.Equal(new ShotPoint(2, 1020, 2000), withShotPoints.ShotPoints[2]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Segy_NegativeCoordinateScalar_DividesTheShotPointPositions()
    {
        var file = new byte[3600 + 240 + 4];
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3216), 4000); // sample interval (microseconds)
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3220), 1);    // samples per trace
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3224), 1);    // IBM float
        BinaryPrimitives.WriteInt16BigEndian(file.AsSpan(3600 + 70), -100);   // coordinate scalar: divide by 100
        BinaryPrimitives.WriteInt32BigEndian(file.AsSpan(3600 + 72), 123450); // source X
        BinaryPrimitives.WriteInt32BigEndian(file.AsSpan(3600 + 76), 678900); // source Y
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sgy");
        File.WriteAllBytes(path, file);
        try
        {
            using var reader = (SegyRasterReaderWriter<float>)SegyRasterReaderHelpers.CreateReader(path, true);
            Assert.Equal((1234.5, 6789.0), (reader.ShotPoints[0].X, reader.ShotPoints[0].Y));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
