/*
 * Reads a volume described by a small text header whose sibling file with the .raw extension holds
 * the voxels. The constructor parses only the header. Line one holds width, height and depth, line
 * two the voxel spacing on each axis, and line three the bytes per voxel (1, 2 or 4). The voxels
 * are read on the first GetData, which also scans 2- and 4-byte data for its range; for those
 * types, Minimum and Maximum trigger that load.
 */
using System;
using System.Globalization;
using System.IO;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc
{
	public class RawDataVolume : DataVolume
	{
		private float minimum;
		private float maximum;

		public RawDataVolume(string filePath)
		{
			IsSeismic = false;
			FilePath = filePath;

			StreamReader stream = new(filePath);

			string line = stream.ReadLine();
			char[] delimiters = new[] { ' ' };

			// Repeated spaces are allowed because empty entries are dropped; a line with fewer
			// than three tokens throws.
			string[] tokens = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

			Width = int.Parse(tokens[0], CultureInfo.InvariantCulture);
			Height = int.Parse(tokens[1], CultureInfo.InvariantCulture);
			Depth = int.Parse(tokens[2], CultureInfo.InvariantCulture);

			line = stream.ReadLine();
			tokens = line.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

			wOrigin = new DVector3(0, 0, 0);
			DVector3 euler = new DVector3
			{
				X = double.Parse(tokens[0], CultureInfo.InvariantCulture),
				Y = double.Parse(tokens[1], CultureInfo.InvariantCulture),
				Z = double.Parse(tokens[2], CultureInfo.InvariantCulture)
			};
			// Extent is spacing times count; for example, spacing 0.5, 0.5, 1 with 256 x 256 x 100
			// voxels gives 128, 128, 100.
			DVector3 diag = euler;
			diag.X *= Width;
			diag.Y *= Height;
			diag.Z *= Depth;
			wDiagonal = diag;

			line = stream.ReadLine();

			int channelSize = int.Parse(line, CultureInfo.InvariantCulture);

			switch (channelSize)
			{
				// One-byte data has a fixed 0..255 range, so no data load is needed for it.
				case 1:
					minimum = 0f;
					maximum = 255f;

					PixelType = RasterPixelType.PT_UCHAR;

					break;

				// The range stays 0 until GetData scans the voxels.
				case 2:
					PixelType = RasterPixelType.PT_USHORT;

					break;

				case 4:
					PixelType = RasterPixelType.PT_FLOAT;

					break;

				default:
					throw new Exception($"Volume with BPP {channelSize} is not supported.");
			}

			stream.Close();

			Name = Path.GetFileName(filePath);
		}

		public override float Minimum
		{
			get
			{
				// For 2- and 4-byte data, reading the range loads and caches the whole file on
				// first use.
				if (PixelType != RasterPixelType.PT_UCHAR)
					GetData();

				return minimum;
			}
		}

		public override float Maximum
		{
			get
			{
				if (PixelType != RasterPixelType.PT_UCHAR)
					GetData();

				return maximum;
			}
		}

		// Cached data
		private IGenericArray? cachedData = null;

		public override unsafe IGenericArray GetData()
		{
			if (cachedData == null)
			{
				using FileStream stream = new(Path.ChangeExtension(FilePath, ".raw"), FileMode.Open, FileAccess.Read);
				// Read the whole file
				int nVoxels = Width * Height * Depth;
				int byteSize = RasterHelpers.GetBytesPerPixel(PixelType);
				byte[] data = new byte[nVoxels * byteSize];

				// A file shorter than the header implies throws; extra trailing bytes are not
				// read.
				if (stream.ForceRead(data, 0, data.Length) != data.Length)
					throw new Exception("Unexpected Raw Data Length");

				if (PixelType == RasterPixelType.PT_UCHAR)
				{
					cachedData = new ByteArray(ArrayMemoryOwner.Create(data));

					minimum = 0f;
					maximum = 255f;
				}
				else if (PixelType == RasterPixelType.PT_USHORT)
				{
					ushort minim = ushort.MaxValue;

					ushort maxim = 0;

					// The pinned bytes are reinterpreted as ushorts in the machine's byte order.
					fixed (void* rawArray = data)
					{
						ushort* array = (ushort*)rawArray;

						for (int i = 0; i < nVoxels; i++)
						{
							ushort r = array[i];

							if (r < minim)
								minim = r;

							if (r > maxim)
								maxim = r;
						}
					}

					// The scanned range is stored both in the array and in the fields that Minimum
					// and Maximum return.
					cachedData = new UShortArray(ArrayMemoryOwner.Create(data), minim, maxim);

					minimum = minim;
					maximum = maxim;
				}
				else if (PixelType == RasterPixelType.PT_FLOAT)
				{
					// NaN voxels never pass either comparison, so they do not affect the range.
					float minim = float.MaxValue;
					float maxim = float.MinValue;

					fixed (void* rawArray = data)
					{
						float* array = (float*)rawArray;

						for (int i = 0; i < nVoxels; i++)
						{
							float r = array[i];

							if (r < minim)
								minim = r;

							if (r > maxim)
								maxim = r;
						}
					}

					cachedData = new FloatArray(ArrayMemoryOwner.Create(data), minim, maxim);

					minimum = minim;
					maximum = maxim;
				}
				else
					throw new Exception($"Datatype {PixelType} is not supported.");
			}

			return cachedData;
		}

		/// <summary>
		/// Only the voxels are dropped; the last computed range stays in the fields.
		/// </summary>
		public override void ClearCache()
		{
			cachedData = null;
		}
	}
}
