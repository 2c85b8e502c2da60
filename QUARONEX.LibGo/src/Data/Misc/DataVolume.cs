/*
 * Abstract base for 3D voxel volumes, holding the grid size, pixel type and world placement that
 * each subclass sets in its constructor. Open picks the subclass from the path. A .vol path,
 * possibly inside an archive, or an existing .cmp file goes to binary storage. An existing
 * directory becomes a multi-raster volume, and anything else is read as a raw header file.
 */
using System;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc
{
	public abstract class DataVolume
	{
		public abstract float Minimum { get; }

		public abstract float Maximum { get; }

		public abstract IGenericArray GetData();

		public abstract void ClearCache();

		public static DataVolume Open(string path)
		{
			// A blank or whitespace path skips the extension checks and falls through to the
			// directory test and then RawDataVolume.
			if (!string.IsNullOrWhiteSpace(path))
			{
				string? containerPath = null;
				string? innerPath = null;

				bool binary = false;

				if (path.EndsWith(".vol", StringComparison.InvariantCultureIgnoreCase))
				{
					// If no archive part can be found, the whole path becomes the container and
					// the empty inner path makes it use the first dataset.
					if (!FS.TryDetermineExistingArchivePath(path, out containerPath, out innerPath) || innerPath == null)
					{
						containerPath = path;
						innerPath = "";
					}

					binary = true;
				}
				else if (path.EndsWith(".cmp", StringComparison.InvariantCultureIgnoreCase) && File.Exists(path))
				{
					containerPath = path;
					innerPath = "";
					binary = true;
				}

				if (binary)
					return BinStorageDataVolume.Load(path, containerPath!, innerPath!);
			}

			if (Directory.Exists(path))
				return new MultiRastersDataVolume(path);

			// This fallback also catches a .cmp path whose file does not exist.
			return new RawDataVolume(path);
		}

		public string FilePath { get; protected set; }

		public string Name { get; protected set; }

		public RasterPixelType PixelType { get; protected set; }

		public int Width { get; protected set; }

		public int Height { get; protected set; }

		public int Depth { get; protected set; }

		public ISpatRef? SpatialReference { get; protected set; }

		/// <summary>
		/// World position of the volume's minimum corner and its extent along each axis.
		/// </summary>
		public DVector3 wOrigin { get; protected set; }
		public DVector3 wDiagonal { get; protected set; }
		public DVector3 rotAxis { get; protected set; }
		public double rotAngle { get; protected set; }

		public bool IsSeismic { get; protected set; }
	}
}
