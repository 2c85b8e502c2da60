using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Misc;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Tests;

// A raw 16-bit volume (text header and .raw samples) opened by path, written into a binary storage
// and opened again from the ".vol" file: size, extent, value range and samples come back.
public class DataVolumeTests
{
    [Fact]
    public void RawVolume_StoredAndReopened_KeepsSamples()
    {
        var folder = Directory.CreateTempSubdirectory("volume");
        try
        {
            var header = Path.Combine(folder.FullName, "vol.txt");
            File.WriteAllText(header, "2 2 3\n0.5 0.5 2\n2\n");
            ushort[] samples = [5, 9, 1, 300, 7, 7, 8, 2, 4, 4, 6, 0];
            File.WriteAllBytes(Path.ChangeExtension(header, ".raw"), samples.SelectMany(BitConverter.GetBytes).ToArray());

            var raw = DataVolume.Open(header);
            Assert.Equal((RasterPixelType.PT_USHORT, 0f, 300f), (raw.PixelType, raw.Minimum, raw.Maximum));

            var stored = Path.Combine(folder.FullName, "stored.vol");
            using (var storage = BinStoragePool.Default.OpenStorage(stored, true))
                DataVolumeDatasetObject.Create(storage.Resource, "vol", CompressionType.None, CompressionType.DeflateFastest, raw);

            var reopened = DataVolume.Open(stored);
            Assert.Equal((2, 2, 3), (reopened.Width, reopened.Height, reopened.Depth));
            Assert.Equal(new DVector3(1, 1, 6), reopened.wDiagonal);
            Assert.Equal(300f, reopened.Maximum);
            Assert.Equal(samples, reopened.GetData().GetAsUShorts());
        }
        finally
        {
            folder.Delete(true);
        }
    }
}
