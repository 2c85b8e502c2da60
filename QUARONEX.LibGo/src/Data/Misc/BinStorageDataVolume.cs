/*
 * Loads a voxel volume's metadata from a dataset object inside a binary storage container, which
 * is opened through a shared pool, and reads the voxel data lazily on the first GetData call. Load
 * opens the container, passes the dataset to the constructor, and releases the usage as soon as it
 * returns. For that reason the instance keeps only the container path and the dataset name, and
 * reopens the storage when the data is needed. The raw bytes are wrapped in a typed array chosen
 * by pixel type, and that array stays cached until ClearCache.
 */
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc
{
	public class BinStorageDataVolume : DataVolume
	{
		private readonly string containerPath;
		private readonly string innerPath;

		private float minimum;
		private float maximum;

		public static BinStorageDataVolume Load(string filePath, string containerPath, string innerPath)
		{
			// The usage is disposed when Load returns, so the constructor must copy every value it
			// needs out of the dataset.
			using var usage = OpenStorage(containerPath, innerPath, out var ds);
			return new BinStorageDataVolume(ds, filePath);
		}

		public static SharedUsage<BinaryStorage> OpenStorage(string containerPath, string innerPath, out DataVolumeDatasetObject ds)
		{
			SharedUsage<BinaryStorage> usage = BinStoragePool.Default.OpenStorage(containerPath, false, 8, 0L);

			// A null or empty inner path selects the first dataset object in the container, and
			// First throws if there is none.
			if (string.IsNullOrEmpty(innerPath))
				ds = usage.Resource.GetObjects<DataVolumeDatasetObject>().First();
			else
				ds = (DataVolumeDatasetObject)usage.Resource.Get(innerPath);

			return usage;
		}

		public BinStorageDataVolume(DataVolumeDatasetObject ds, string? filePath)
		{
			// A given file path supplies both FilePath and Name; otherwise both come from the
			// dataset itself.
			if (filePath != null)
			{
				FilePath = filePath;
				Name = Path.GetFileName(FilePath);
			}
			else
			{
				FilePath = ds.FullPath;
				Name = ds.Name;
			}

			// These two values are all that GetDatasetObject needs to reopen the same dataset
			// later.
			containerPath = ds.Storage.FilePath;
			innerPath = ds.Name;

			SpatialReference = ds.Envelope.SpatRef;
			DBoundingBox box = ds.Envelope.GetBoundingBox();
			wOrigin = box.Min;
			wDiagonal = box.getDiag();

			PixelType = ds.PixelType;
			minimum = ds.DataMin;
			maximum = ds.DataMax;

			Width = ds.Width;
			Height = ds.Height;
			Depth = ds.Depth;
		}

		public SharedUsage<BinaryStorage> GetDatasetObject(out DataVolumeDatasetObject ds)
		{
			return OpenStorage(containerPath, innerPath, out ds);
		}

		public override float Minimum
		{
			get { return minimum; }
		}

		public override float Maximum
		{
			get { return maximum; }
		}

		private IGenericArray? cachedData;

		public void SetCachedData(IGenericArray array)
		{
			cachedData = array;
		}

		public void SetCachedData(IMemoryOwner<byte> rawData)
		{
			switch (PixelType)
			{
				case RasterPixelType.PT_UCHAR:
					cachedData = new ByteArray(rawData);
					break;

				case RasterPixelType.PT_USHORT:
					// The stored float range is truncated to ushort for the array's range.
					cachedData = new UShortArray(rawData, (ushort)minimum, (ushort)maximum);
					break;

				case RasterPixelType.PT_FLOAT:
					cachedData = new FloatArray(rawData, minimum, maximum);
					break;

				default:
					throw new Exception($"Datatype {PixelType} is not supported.");
			}
		}

		public override IGenericArray GetData()
		{
			if (cachedData == null)
			{
				// Reopens the container, reads the whole dataset from offset 0 into a growable
				// byte buffer, and hands the buffer's memory owner to the typed array before the
				// using disposes the buffer.
				using var resource = GetDatasetObject(out var ds);

				using var buffer = BufferHandler.Create<byte>(ManagedMemoryBufferAllocator<byte>.Instance);

				ds.Data.Read(0, buffer);

				SetCachedData(buffer.ReleaseMemoryOwner());
			}

			return cachedData;
		}

		public override void ClearCache()
		{
			cachedData = null;
		}
	}
}
