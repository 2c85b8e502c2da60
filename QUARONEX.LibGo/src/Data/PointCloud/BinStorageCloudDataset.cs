/*
 * Loads a point cloud stored in a binary storage file, or in an object inside an archive, copying
 * each stored blob straight into a CloudPoint array that becomes one block of the HugeList.
 * Envelope, count, shift and stats come from the stored object rather than being computed from the
 * points.
 */
using System.Linq;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.PointCloud;

public class BinStorageCloudDataset : CloudDataset
{
    public override PointCloudFormat Format => PointCloudFormat.Bst;

    public unsafe BinStorageCloudDataset(string filePath)
      : base(filePath)
    {
      // A path that is not inside an archive is opened whole, and the first point cloud object in
      // it is used.
      if (!FS.TryDetermineExistingArchivePath(this.FilePath, out string archivePath, out string internalPath) || internalPath == null)
      {
        archivePath = this.FilePath;
        internalPath = null;
      }
      using (ProcessInfo.Create(out ProcessInfo info, ResLibGoDataStrings.Loading_Data___, null, null))
      {
        using (IProgressBar progressBar = info.Pbc?.Create(ResLibGoDataStrings.Loading_Data___, ProgressStyle.Continuous))
        {
          using (SharedUsage<BinaryStorage> storage = BinStoragePool.Default.OpenStorage(archivePath, false, 8, 0L))
          {
            // First throws if the storage holds no point cloud object.
            PointCloudDatasetObject dataset = string.IsNullOrEmpty(internalPath)
              ? storage.Resource.GetObjects<PointCloudDatasetObject>().First()
              : (PointCloudDatasetObject) storage.Resource.Get(internalPath);
            Envelope = dataset.Envelope;
            PointCount = dataset.PointCount;
            CloudPoint[][] blocks = new CloudPoint[dataset.Data.BlobCount][];
            int blockCount = 0;
            int pointSize = sizeof (CloudPoint);
            // The read lock is held across all blob reads.
            using (dataset.Storage.CreateReadLock())
            {
              for (int blobIndex = 0; blobIndex < dataset.Data.BlobCount; ++blobIndex)
              {
                int length = dataset.Data.GetUncompressedLength(blobIndex);
                // A blob with no data ends the loop; blockCount counts only the blocks read before
                // it.
                if (length <= 0)
                  break;
                ++blockCount;
                // The blob bytes are read directly into the pinned array's memory, so the stored
                // layout must match CloudPoint and the length is divided by its size to get the
                // point count.
                blocks[blobIndex] = new CloudPoint[length / pointSize];
                fixed (CloudPoint* target = blocks[blobIndex])
                {
                  using (BufferHandler<byte> buffer = BufferHandler.CreateWithFixedCapacity<byte>(PointerMemoryManager.CreateUnsafe<byte>((byte*) target, length)))
                    dataset.Data.ReadExact(blobIndex, buffer);
                }
                // Each blob adds an equal share, e.g. 1/8 for eight blobs.
                progressBar?.IncrementProgress(1.0 / dataset.Data.BlobCount);
              }
            }
            Points = new HugeList<CloudPoint>(blocks, blockCount, PointCount, dataset.Shift);
            // Falls back to the envelope's z range with -1 for mean and deviation when the object
            // has no stats.
            Stats = dataset.Stats ?? new BandStats(true, 0L, Envelope.MinZ, Envelope.MaxZ, -1.0, -1.0, false);
          }
        }
      }
    }
}
