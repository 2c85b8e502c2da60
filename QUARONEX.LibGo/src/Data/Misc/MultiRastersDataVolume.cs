/*
 * Builds a byte voxel volume from every .grib2 file in a folder, taking the files in natural sort
 * order as numbered layers, and resamples them onto fixed height levels above a global elevation
 * model. For each voxel, the height and the terrain height give a fractional layer position. The
 * two neighbouring layers are blended at that position, and the resulting value is scaled into
 * 0..255. The whole volume is computed in the constructor and kept, so GetData returns it directly
 * and ClearCache does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc
{
	public class MultiRastersDataVolume : DataVolume
	{
		/// <summary>
		/// Static, so raster opening is serialized across all instances.
		/// </summary>
		static readonly object lockObject = new object();

		private IGenericArray? cachedData;

		public MultiRastersDataVolume(string folder)
		{
			float step = 200f;

			// 22500 / 200 + 1 gives 113 levels, at heights 0, 200, up to 22400.
			Depth = (22500 / (int)step) + 1;

			double minTemp = 173.15, maxTemp = 273.15, refTemp = minTemp;

			string[] files = Directory.GetFiles(folder, "*.grib2");
			// The sort order fixes which file is layer index 0, 1, 2 and so on in the blend below.
			Array.Sort(files, StringLogicalComparer.Compare);

			using (Disposer disposer = Disposer.Create())
			using (Disposer imageDisposer = Disposer.Create())
			{
				BandPixels<short, SimpleBandData<short>> demPixels = GlobalDemHelpers.GetGlobalDem();

				List<IBandPixels> layerPixels = new();

				lock (lockObject)
				{
					foreach (string f in files)
					{
						DataRaster raster = disposer.Register(RasterCreator.OpenRasterFromFile(f, false, NeverCreatePyramid.Instance, null, BandDataMode.Simple));

						layerPixels.Add(imageDisposer.Register(raster[0].GetPixels()));
					}
				}

				// The first layer supplies the grid size and no-data value, and every layer is
				// read at the same w, nh indexes; an empty folder makes this index throw.
				RasterInformation fileInfo = layerPixels[0].Info;

				FilePath = folder;
				Name = Path.GetFileName(FilePath);

				Width = fileInfo.Width;
				Height = fileInfo.Height;

				float nd1 = (float)fileInfo.DoubleNoDataValue;

				byte[] image = new byte[Width * Height * Depth];

				// Maps the 173.15..273.15 range onto 0..255, about 2.55 per degree.
				double diffTemp = 255.0f / (maxTemp - minTemp);

				RasterInformation demInfo = demPixels.Info;

				float nDem = (float)demInfo.DoubleNoDataValue;

				double pX;
				double pY;

				int index = 0;

				for (int l = 0; l < Depth; l++)
				{
					float height = l * step;

					for (int h = 0; h < Height; h++)
					{
						// Rows are flipped, so output row 0 comes from the last raster row.
						int nh = Height - 1 - h;

						pY = demInfo.MapToDPixelY(fileInfo.PixelToMapY(nh));

						for (int w = 0; w < Width; w++)
						{
							pX = demInfo.MapToDPixelX(fileInfo.PixelToMapX(w));

							double val = refTemp;

							float dem = (float)demPixels.GetBilinear(pX, pY);
							// Elevation no-data is treated as height 0.
							if (dem == nDem)
								dem = 0;

							// Voxels at or below the terrain keep refTemp, which maps to byte 0.
							if (height > dem)
							{
								float pos;

								// For example, height 20000 gives pos 0.5 + 9 * 2500 / 6500 ≈
								// 3.96, height 16000 gives 9.5, and a level just above the terrain
								// gives nearly 60.5.
								if (height > 16000)
									pos = 0.5f + ((9f * (22500 - height)) / 6500);
								else
									pos = (9.5f + 51f * (16000 - height) / (16000 - dem));

								// Positions outside 1..60, such as 0.64 at height 22400, keep
								// refTemp. Position 3.96 blends layer 2 with weight 0.04 and layer
								// 3 with weight 0.96.
								if (pos >= 1 && pos <= 60)
								{
									int lowerIndex = (int)pos;

									float upperWeight = pos - lowerIndex;

									val = layerPixels[lowerIndex - 1].GetFloat(w, nh);

									// Only the lower layer is checked for no-data before blending.
									if (val == nd1)
										val = refTemp;
									else if (upperWeight > 0)
										val = (val * (1f - upperWeight)) + (layerPixels[lowerIndex].GetFloat(w, nh) * upperWeight);
								}
							}

							// For example, 223.15 gives 2.55 * 50 = 127.5, which is stored as 127;
							// values outside the range clamp to 0 or 255.
							image[index++] = (byte)Math.Clamp(diffTemp * (val - minTemp), 0.0, 255.0);
						}
					}
				}

				cachedData = new ByteArray(ArrayMemoryOwner.Create(image));

				// The cell size gives X and Y spacing and the level step gives Z; multiplied by
				// the counts, they form the full extent from an origin at height 0.
				DVector3 diag = new(fileInfo.CellSize, step);

				wOrigin = new(fileInfo.Origin, 0);

				diag.X *= Width;
				diag.Y *= Height;
				diag.Z *= Depth;

				wDiagonal = diag;

				rotAxis = new DVector3(0, 0, 1);
				rotAngle = 0;

				IsSeismic = false;

				PixelType = RasterPixelType.PT_UCHAR;
			}
		}

		public override float Minimum => 0;

		public override float Maximum => 255;

		public override IGenericArray GetData()
		{
			return cachedData!;
		}

		public override void ClearCache()
		{ }
	}
}
