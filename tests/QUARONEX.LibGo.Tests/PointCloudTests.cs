/*
 * Tests two load paths of CloudDatasetLoader, chosen by the PointCloudFormat argument. One reads
 * an ASCII PLY text file, given a layer XML element carrying ColorMax 255. The other reads a BST
 * binary storage written through PointCloudDatasetObject. Both tests write to a uniquely named
 * temporary file and delete it in finally.
 */
using System.Xml;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Drawing;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Tests;

public class PointCloudTests
{
    // An ASCII PLY file of two coloured vertices, loaded through the point cloud loaders by format:
    // points, colours (alpha opaque where the file has none) and the envelope.
    [Fact]
    public void PlyCloud_LoadedByFormat_GivesVerticesAndEnvelope()
    {
        // The GUID name keeps concurrent test runs from sharing a file.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ply");
        // The file holds two vertices with x, y, z and red, green, blue but no alpha property; the
        // second is pure green at (4, 5, 6).
        File.WriteAllText(path, "ply\nformat ascii 1.0\nelement vertex 2\nproperty float x\nproperty float y\nproperty float z\n" +
            "property uchar red\nproperty uchar green\nproperty uchar blue\nend_header\n1 2 3 255 0 0\n4 5 6 0 255 0\n");
        try
        {
            var node = new XmlDocument().CreateElement("Layer");
            node.SetAttribute("ColorMax", "255");
            var cloud = CloudDatasetLoader.Load(PointCloudFormat.Ply, path, new ExportImportSettings((string)null), node, null);

            var points = cloud.EnumeratePoints().ToArray();
            Assert.Equal(2, cloud.PointCount);
            Assert.Equal(new DVector3(4, 5, 6), points[1].Coordinate);
            Assert.Equal((0, 255, 0, 255), (points[1].Color.Red, points[1].Color.Green, points[1].Color.Blue, points[1].Color.Alpha));
            // The envelope is the bounding box of both vertices: x 1..4, y 2..5 and z 3..6.
            Assert.Equal((new Extent(1, 2, 4, 5), 3.0, 6.0), (cloud.Envelope.Extent, cloud.Envelope.MinZ, cloud.Envelope.MaxZ));
        }
        finally
        {
            File.Delete(path);
        }
    }

    // A point cloud of more than one block written into a binary storage and loaded back by format.
    [Fact]
    public void StoredPointCloud_WrittenAndLoadedBack()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bst");
        try
        {
            var points = new HugeList<CloudPoint>();
            // Writing 70000 points makes the cloud span more than one block, and index 65537 is
            // later read back to check a point past 65536.
            for (int i = 0; i < 70000; i++)
                points.Add(new CloudPoint { Coordinate = new DVector3(i, 2 * i, 3), Classification = (byte)(i % 7) });
            // This is the exact bounding box: x runs 0..69999, y is 2x so it runs 0..139998, and z
            // is always 3.
            var envelope = new DEnvelope(new Extent(0, 0, 69999, 139998), 3, 3, null);
            // The using block releases the storage before Load opens the same file by path.
            using (var storage = BinStoragePool.Default.OpenStorage(path, true))
                new PointCloudDatasetObject(ProcessInfo.NoDialog, storage.Resource, "cloud", CompressionType.DeflateFastest, CompressionType.DeflateFastest,
                    envelope, points, new BandStats(true, 0, 3, 3, 3, 0, false));

            var cloud = CloudDatasetLoader.Load(PointCloudFormat.Bst, path, null, null, null);
            Assert.Equal(70000, cloud.PointCount);
            Assert.Equal(new DVector3(65537, 131074, 3), cloud.Points[65537].Coordinate);
            // For this point i % 7 is 65537 % 7, which is 3.
            Assert.Equal(65537 % 7, cloud.Points[65537].Classification);
            Assert.Equal(envelope.Extent, cloud.Envelope.Extent);
            // The mean reads back as 3, matching every point's z.
            Assert.Equal(3, cloud.Stats.mean);
        }
        finally
        {
            File.Delete(path);
        }
    }
}
