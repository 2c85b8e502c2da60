/*
 * Stacks chosen bands of one raster file as the depth slices of a float volume, in the order the
 * bands are listed. Valid values are then rescaled to 0..1, and the result is kept in memory, so
 * ClearCache does nothing.
 */
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;

namespace QUARONEX.LibGo.Data.Misc
{
	public class SingleRasterDataVolume : DataVolume
	{
		public unsafe SingleRasterDataVolume(string file, int[] bands)
		{
			using DataRaster raster = RasterCreator.OpenRasterFromFile(file, false);
			using RasterPixels rPixels = raster.GetPixels();

			FilePath = file;
			Name = System.IO.Path.GetFileName(FilePath);

			Width = raster.Width;
			Height = raster.Height;
			Depth = bands.Length;

			float invalid = (float)raster.DoubleNoDataValue;

			// Four bytes per float voxel.
			byte[] image = new byte[4 * Width * Height * Depth];

			float minim = float.MaxValue;
			float maxim = float.MinValue;

			fixed (void* rawImage = image)
			{
				float* image2 = (float*)rawImage;
				int index = 0;

				foreach (int b in bands)
				{
					IBandPixels bPixels = rPixels[b];
					for (int h = 0; h < Height; h++)
					{
						for (int w = 0; w < Width; w++)
						{
							float val = bPixels.GetFloat(w, h);

							// No-data cells are left out of the range but still copied, and are
							// zeroed below.
							if (val != invalid)
							{
								if (val < minim)
									minim = val;

								if (val > maxim)
									maxim = val;
							}

							image2[index++] = val;
						}
					}
				}

				// Rescaling is skipped only when the range is already exactly 0..1. For example,
				// with min 10 and max 30, a value of 20 becomes 0.5 and no-data becomes 0.
				if (minim != 0f || maxim != 1f)
				{
					int size = Width * Height * Depth;

					// If all valid values are equal, the factor is 0 and every voxel becomes 0.
					float factor = maxim > minim ? 1 / (maxim - minim) : 0f;

					for (index = 0; index < size; index++)
					{
						if (image2[index] != invalid)
							image2[index] = factor * (image2[index] - minim);
						else
							image2[index] = 0f;
					}

					minim = 0f;
					maxim = 1f;
				}
			}

			cachedData = new FloatArray(ArrayMemoryOwner.Create(image), minim, maxim);

			Minimum = minim;
			Maximum = maxim;

			// Each band is given a fixed depth of 500 along Z.
			DVector3 diag = new(raster.CellSize, 500);

			wOrigin = new(raster.Origin, 0);

			diag.X *= Width;
			diag.Y *= Height;
			diag.Z *= Depth;

			wDiagonal = diag;

			rotAxis = new DVector3(0, 0, 1);
			rotAngle = 0;

			IsSeismic = false;

			PixelType = RasterPixelType.PT_FLOAT;
		}

		public override float Minimum { get; }

		public override float Maximum { get; }

		private IGenericArray? cachedData = null;

		public override IGenericArray GetData()
		{
			return cachedData!;
		}

		public override void ClearCache()
		{ }
	}
}
