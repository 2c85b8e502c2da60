/*
 * Collects static raster routines that read a DEM or source rasters pixel by pixel and write new
 * vector features or rasters. Contour lines are delegated to a registered ICreateContourLines
 * implementation. Isolines are traced here by splitting each cell into two triangles and cutting
 * them at each height. Mosaicking projects each source extent into the mosaic, then chooses
 * reprojection, resampling or a direct grid copy for that source. The remaining routines compute a
 * local height range around a point, an approximate outline of valid data from a pyramid level,
 * and spike/well rasters that measure how far each cell departs from its neighbourhood.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.Algorithms
{
	public static partial class RasterAlgorithms
	{
		#region Contour lines
		/// <summary>
		/// Holds the implementation chosen by Initialize; CreateContourLines needs it to be set
		/// first.
		/// </summary>
		private static ICreateContourLines contourLineAlgorithm;
		public static void Initialize(ICreateContourLines _contourLineAlgorithm)
		{
			// A null argument is ignored; otherwise the candidate replaces the current one when
			// none is set or its Priority value is lower, so the lowest Priority wins regardless
			// of registration order.
			if (_contourLineAlgorithm != null)
				if (contourLineAlgorithm == null || _contourLineAlgorithm.Priority < contourLineAlgorithm.Priority)
					contourLineAlgorithm = _contourLineAlgorithm;
		}
		public static void CreateContourLines(ProcessInfo processInfo,
			DataRaster dem, IndexExtent indexExtent, string isoShapeFile, double interval, double baseLine, double[] fixedLevels, double smoothing)
		{
			// Passes every argument through unchanged; if Initialize never registered an
			// implementation, this call throws a NullReferenceException.
			contourLineAlgorithm.CreateContourLines(processInfo, dem, indexExtent, isoShapeFile, interval, baseLine, fixedLevels, smoothing);
		}
		#endregion
		#region Isolines
		/// <summary>
		/// Collects one list of segments per entry of isoHeights and writes each non-empty list as
		/// a single polyline feature, so heights that cross no triangle produce no feature.
		/// </summary>
		public static void createIsoLines(ProcessInfo processInfo, DataRaster raster, IndexExtent indexExtent, FeatureTable featureClass, List<double> isoHeights)
		{
			using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Isolines, ProgressStyle.Continuous))
			{
				using (IBandPixels bpixels = raster[0].GetPixels())
				{
					double inc = 0;
					// Progress advances once per column, with the step sized for about Width - 1
					// columns.
					double dinc = 1.0 / (raster.Width - 1);


					List<DLine>[] isoLines = new List<DLine>[isoHeights.Count];
					for (int i = 0; i < isoLines.Length; i++)
						isoLines[i] = new List<DLine>();

					DVector3[] tri = new DVector3[3];
					// The bounds are exclusive, but x + 1 and y + 1 are also read, so End must
					// stay at most one below the raster size.
					for (int x = indexExtent.Start.X; x < indexExtent.End.X; x++)
					{  //in X
						for (int y = indexExtent.Start.Y; y < indexExtent.End.Y; y++)
						{  //in Y
							// First triangle of the cell, with corners (x,y), (x+1,y) and (x,y+1).
							tri[0] = new DVector3(x, y, bpixels.GetDouble(x, y));
							tri[1] = new DVector3(x + 1, y, bpixels.GetDouble(x + 1, y));
							tri[2] = new DVector3(x, y + 1, bpixels.GetDouble(x, y + 1));

							// Two passes cover the cell: the first uses the triangle set above,
							// and then the corners are replaced with (x,y+1), (x+1,y+1) and
							// (x+1,y) for the second pass; the refill after the second pass is
							// overwritten when the next cell starts.
							for (//first iteration 0,0-1,0-0,1
								int j = 0; j < 2; j++)
							{
								addCuts(raster, isoHeights, tri, isoLines);

								//change to second iteration order 0,1-1,1-1,0
								tri[0] = new DVector3(x, y + 1, bpixels.GetDouble(x, y + 1));
								tri[1] = new DVector3(x + 1, y + 1, bpixels.GetDouble(x + 1, y + 1));
								tri[2] = new DVector3(x + 1, y, bpixels.GetDouble(x + 1, y));
							}	//end for j 
						}
						//end in Y
						if (pb != null)
						{
							inc += dinc;
							pb.SetProgress(inc);
						}
					}
					//end in X

					//store lines in featureClass
					featureClass.StartEditing();
					// The height attribute is optional; when no numeric column named height
					// exists, the features carry only geometry.
					DataColumn heightCol = featureClass.FindNumericColumn("height");
					for (int i = 0; i < isoLines.Length; i++)
					{
						if (isoLines[i].Count > 0)
						{
							FeatureRow feature = featureClass.CreateAndAttachNewFeature();
							DGeometry pl = new DPolyline(isoLines[i], raster.SpatRef);
							feature.Geometry = pl;
							if (heightCol != null)
								feature[heightCol] = isoHeights[i];
						}
					}
					featureClass.StopEditing(ProcessInfo.NoDialog, true);
				}
			}
		}

		/// <summary>
		/// Adds, for each iso height the triangle (pixel x, pixel y, value) crosses, the segment
		/// between the two points where the height cuts its edges, in map coordinates; triangles
		/// touching a no-data value are skipped.
		/// </summary>
		private static void addCuts(DataRaster raster, List<double> isoHeights, DVector3[] tri, List<DLine>[] isoLines)
		{
			// A single no-data or NaN corner drops the whole triangle for all heights, which
			// leaves a gap in the lines.
			for (int k = 0; k < 3; k++)
				if (double.IsNaN(tri[k].Z) || (raster.HasNoDataVal && tri[k].Z == raster.DoubleNoDataValue))
					return;
			var cuts = new List<DVector2>(3);
			for (int i = 0; i < isoHeights.Count; i++)
			{
				double h = isoHeights[i];
				cuts.Clear();
				for (int k = 0; k < 3; k++)
				{
					DVector3 a = tri[k], b = tri[(k + 1) % 3];
					// half-open test, so a corner lying exactly on h is counted once
					if ((a.Z < h) != (b.Z < h))
					{
						// Linear interpolation along the edge: with a.Z = 10, b.Z = 20 and h = 15,
						// t = 0.5 and the cut lies at the edge midpoint; the half-open test
						// guarantees that b.Z differs from a.Z here.
						double t = (h - a.Z) / (b.Z - a.Z);
						cuts.Add(raster.DPixelToMap(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y)));
					}
				}
				// Going round a triangle, the below/above state changes an even number of times,
				// so a crossed triangle yields exactly two cuts that form one segment.
				if (cuts.Count == 2)
					isoLines[i].Add(new DLine(ImmutableArray.Create(cuts[0], cuts[1]), raster.SpatRef));
			}
		}
		#endregion

		#region Mosaic
		/// <summary>
		/// Creates the target raster from mosaicInfo, then inserts each source in list order into
		/// the mosaic pixel range its extent covers, advancing progress by one share per source;
		/// the caller receives the open mosaic raster.
		/// </summary>
		public static DataRaster CreateMosaic(ProcessInfo processInfo, RasterInformation mosaicInfo, List<DataRaster> sourceRasters,
				int[] bandMapping, string filepath, ProjectionQuality projectionQuality, ResamplingTypes resamplingType, double noDataThresh,
				RasterCreationOptions creationOptions)
		{
			double inc = 0;
			// Progress share per source; an empty list gives infinity here, but the loop then
			// never runs.
			double dinc = 1.0 / sourceRasters.Count;

			using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoDataStrings.Creating_Mosaic___, ProgressStyle.Continuous))
			{
				DataRaster mosaicRaster = RasterCreator.CreateRaster(filepath, mosaicInfo, creationOptions);
				foreach (var sourceRaster in sourceRasters)
				{
					RasterInformation sourceInfo = sourceRaster;
					Extent sourceExtent = sourceInfo.Extent;

					// project source extent into mosaic spatRef 
					sourceExtent = GeometryHelpers.ProjectExtent(sourceExtent, sourceInfo.SpatRef, mosaicRaster.SpatRef);

					// intersect source extent with mosaic extent
					sourceExtent = Extent.Intersect(mosaicInfo.Extent, sourceExtent);
					// Sources lying wholly outside the mosaic are skipped but still count toward
					// progress.
					if (!sourceExtent.isEmpty)
					{
						IndexExtent destIndexRange = mosaicInfo.getRelevantPixelRange(sourceExtent);

						// adjust dest extent to reflect cellCenter/cellCorner 
						sourceExtent.Min.X = mosaicInfo.PixelToMapX(destIndexRange.Start.X) - mosaicInfo.CellSize.X / 2;
						sourceExtent.Max.Y = mosaicInfo.PixelToMapY(destIndexRange.Start.Y) + mosaicInfo.CellSize.Y / 2;
						sourceExtent.Max.X = mosaicInfo.PixelToMapX(destIndexRange.End.X) + mosaicInfo.CellSize.X / 2;
						sourceExtent.Min.Y = mosaicInfo.PixelToMapY(destIndexRange.End.Y) - mosaicInfo.CellSize.Y / 2;

						// There are three insertion paths: reprojection when the spatial
						// references differ and can be transformed, resampling when only the cell
						// grid differs, and a direct block copy when both grids coincide.
						if (!sourceInfo.SpatRef.IsEqualOrCannotTransform(mosaicInfo.SpatRef))
						{
							var oldSourceNoData = sourceInfo.NullableNoDataValue;
							try
							{
								// A source without its own no-data value temporarily takes the
								// mosaic's value; the finally block restores the previous setting
								// even if the insert throws.
								if (!sourceInfo.HasNoDataVal && mosaicInfo.HasNoDataVal)
									sourceRaster.SetNoDataVal(mosaicInfo.DoubleNoDataValue);

								// The transform runs from mosaic to source coordinates, so each
								// destination pixel is mapped back to a source location.
								IReprojectionTransform mosaicTransform = mosaicInfo.SpatRef.GetReprojectionTransform(sourceInfo.SpatRef);
								mosaicRaster.InsertTransformed(ProcessInfo.NoDialog, mosaicTransform, sourceRaster, bandMapping, projectionQuality,
									resamplingType, noDataThresh, false, destIndexRange, false);
								mosaicTransform.Dispose();
							}
							finally
							{
								if (oldSourceNoData != sourceInfo.NullableNoDataValue)
									sourceRaster.SetNoDataVal(oldSourceNoData);
							}
						}
						else if (!RasterHelpers.HasIdenticalCellSizeAndCellBorders(mosaicInfo, sourceInfo))
						{
							var oldSourceNoData = sourceInfo.NullableNoDataValue;
							try
							{
								if (!sourceInfo.HasNoDataVal && mosaicInfo.HasNoDataVal)
									sourceRaster.SetNoDataVal(mosaicInfo.DoubleNoDataValue);

								mosaicRaster.InsertResampled(ProcessInfo.NoDialog, sourceRaster, bandMapping,
									resamplingType, noDataThresh, false, destIndexRange, false);
							}
							finally
							{
								if (oldSourceNoData != sourceInfo.NullableNoDataValue)
									sourceRaster.SetNoDataVal(oldSourceNoData);
							}
						}
						else
						{
							// both mosaic and source rasters are based on the same source pixel grid
							// => simple copy is OK
							int sourcePixelStartX = sourceInfo.MapToPixelX(mosaicInfo.PixelToMapX(destIndexRange.Start.X));
							// Finds the source column under the first destination pixel; when it
							// falls left of the source, e.g. at -3, the destination start moves
							// right by 3 and copying starts at source column 0.
							if (sourcePixelStartX < 0)
							{
								destIndexRange.Start.X += -sourcePixelStartX;
								sourcePixelStartX = 0;
							}

							int sourcePixelStartY = sourceInfo.MapToPixelY(mosaicInfo.PixelToMapY(destIndexRange.Start.Y));
							// The same clamping applies to rows that lie above the source.
							if (sourcePixelStartY < 0)
							{
								destIndexRange.Start.Y += -sourcePixelStartY;
								sourcePixelStartY = 0;
							}


							int sourcePixelEndX = sourceInfo.MapToPixelX(mosaicInfo.PixelToMapX(destIndexRange.End.X));
							if (sourcePixelEndX >= sourceInfo.Width)
							{
								destIndexRange.End.X -= sourceInfo.Width - 1 - sourcePixelEndX;
								sourcePixelEndX = sourceInfo.Width - 1;
							}

							int sourcePixelEndY = sourceInfo.MapToPixelY(mosaicInfo.PixelToMapY(destIndexRange.End.Y));
							if (sourcePixelEndY >= sourceInfo.Height)
							{
								destIndexRange.End.Y -= sourceInfo.Height - 1 - sourcePixelEndY;
								sourcePixelEndY = sourceInfo.Height - 1;
							}

							// Copies the source pixel block directly to destIndexRange.Start, with
							// no resampling.
							mosaicRaster.InsertData(ProcessInfo.NoDialog, sourceRaster, bandMapping,
									false, destIndexRange.Start,
									new IndexExtent(sourcePixelStartX, sourcePixelStartY, sourcePixelEndX, sourcePixelEndY), false);
						}
					}
					if (pb != null)
					{
						inc += dinc;
						pb.SetProgress(inc);
					}
				}
				return mosaicRaster;
			}
		}
		#endregion
		#region RelativeControlValue
		/// <summary>
		/// Reprojects the point into the DEM's spatial reference when the two differ and can be
		/// transformed, then delegates to the vector overload.
		/// </summary>
		public static double GetDeltaH(DPoint inpoint, int demKantenL, IBandPixels demData, out double height)
		{
			DVector2 dp = inpoint.Vec2;
			if (!inpoint.SpatRef.IsEqualOrCannotTransform(demData.Info.SpatRef))
			{
				using (var reprojTransform = inpoint.SpatRef.GetReprojectionTransform(demData.Info.SpatRef))
				{
					dp = reprojTransform.Transform(dp);
				}
			}
			return GetDeltaH(dp, demKantenL, demData, out height);
		}

		/// <summary>
		/// Returns the height range (max - min) of valid DEM values in a demKantenL by demKantenL
		/// window around the point, and outputs the bilinear height at the point; 9999 marks an
		/// unusable result.
		/// </summary>
		public static double GetDeltaH(DVector2 point, int demKantenL, IBandPixels demData, out double height)
		{
			height = 9999;
			RasterInformation info = demData.Info;
			info.MapToPixel(point.X, point.Y, out int x, out int y);

			// Shifts to the window's top-left corner: with demKantenL = 5 and the point in pixel
			// (100, 50), the window covers columns 98..102 and rows 48..52.
			x -= (demKantenL / 2);
			y -= (demKantenL / 2);

			int maxX = x + demKantenL;
			int maxY = y + demKantenL;

			// A window that touches or crosses the raster edge returns 9999, and height is also
			// left at 9999.
			if (x < 0 || y < 0 || maxX > info.Width - 1 || maxY > info.Height - 1)
				return 9999;

			double minH = double.MaxValue, maxH = double.MinValue;
			double TMPH = 0;

			// True when the raster has no no-data value, in which case every pixel counts as
			// valid.
			bool hasNoData = !info.HasNoDataVal;
			double noData = info.DoubleNoDataValue;
			int valid = 0;

			for (int i = 0; i < demKantenL; i++)
			{
				for (int j = 0; j < demKantenL; j++)
				{
					TMPH = demData.GetDouble(x + i, y + j);
					if (hasNoData || TMPH != noData)
					{
						valid++;
						if (TMPH > maxH)
							maxH = TMPH;

						if (TMPH < minH)
							minH = TMPH;
					}
				}
			}

			double deltaH = 9999;
			// If every window pixel is no-data, the range stays 9999, but height is still
			// interpolated.
			if (valid > 0)
				deltaH = maxH - minH;

			info.MapToDPixel(point.X, point.Y, out double dx, out double dy);
			height = demData.GetBilinear(dx, dy);

			return deltaH;
		}
		#endregion

		#region ApproximativeDataExtent

		/// <summary>
		/// Returns the full raster extent when no no-data value is given or set; otherwise it
		/// traces the outer rings of valid data on a coarse pyramid level and loosens them.
		/// </summary>
		public static DMultiPolygon GetApproximateDataExtent(ManagedRasterLevels rasterLevels, double? noDataValue, int approxPyramidSize = 1000, int band = 0)
		{
			if (!noDataValue.HasValue && !rasterLevels.FullRasterInfo.HasNoDataVal)
				return new DMultiPolygon(rasterLevels.FullRasterInfo.Extent, rasterLevels.FullRasterInfo.SpatRef);

			// Picks a pyramid level whose larger side is near approxPyramidSize: an 8000-pixel
			// side gives 8000 / 1000 = 8 and log2(8) = 3, while sides below 2000 give level 0.
			int level =
				rasterLevels.FullRasterInfo.Width > rasterLevels.FullRasterInfo.Height
				? rasterLevels.FullRasterInfo.Width / approxPyramidSize
				: rasterLevels.FullRasterInfo.Height / approxPyramidSize;
			if (level > 0)
				level = (int)Math.Log(level, 2);

			// Without pyramids the full-resolution raster is used, and the level never exceeds
			// MaxLevel.
			if (!rasterLevels.HasPyramids)
				level = 0;

			DataRaster raster = rasterLevels.GetLevelRaster(Math.Min(rasterLevels.MaxLevel, level));
			DMultiPolygon dataMask = DataMasks.ComputeOuterDataRings(raster[band], noDataValue, 0.25);
			if (dataMask != null)
			{
				// generalize with tolerance of partly filled border pixels
				var simplifier = new DouglasPeuckerLineSimplifier(false);
				// The simplification tolerance is 1.5 cells of the chosen level, so coarser levels
				// generalize more.
				DMultiPolygon generalizedDataMask = dataMask.CreateGeneralizedMultiPolygon(Math.Max(raster.CellSize.X, raster.CellSize.Y) * 1.5, simplifier);
				// apply additional buffer at polygon (detail-reducing) inner border (tolerance for outliers)
				dataMask = DGeometry.GetPolygonComponents(generalizedDataMask == null ? null : GeometryOperator.ComputeBuffered(generalizedDataMask,
					Math.Max(raster.CellSize.X, raster.CellSize.Y) * 0.75, 1, GeoOpCheckMode.DefaultValidateOnly));
			}
			// Null when ComputeOuterDataRings returned null.
			return dataMask;
		}

		#endregion

		#region SpikesAndWells
		/// <summary>
		/// Writes a float raster in which each valid cell holds the absolute difference between its
		/// value and the kernel-weighted mean of its valid neighbours; cells without enough
		/// neighbour weight are not written.
		/// </summary>
		public static void CreateSpikesAndWellsRaster(ProcessInfo processInfo,
			DataRaster dem, double[] kernel, string filePath, RasterCreationOptions creationOptions,
			ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
		{
			// The kernel is a flat row-major square, and size is its side, e.g. 9 values give 3.
			int size = (int)Math.Sqrt(kernel.Length);
			if (size % 2 != 1)
				throw new Exception("Kernel size must be an uneven number");

			int kernelStart = size / 2;

			double sum = 0;
			// Sums all weights except the centre, which sits at index Length / 2 in an odd square.
			for (int i = 0; i < kernel.Length; i++)
			{
				// is central value, so don't add up
				if (i == kernel.Length / 2)
					continue;

				sum += kernel[i];
			}
			// At least a fifth of the neighbour weight must be valid: a 3x3 kernel of ones gives 8
			// / 5 = 1.6, so two valid neighbours are needed.
			double minKernelsite = sum / 5;

			double noDataValue = dem.DoubleNoDataValue;
			using (IBandPixels demPixels = dem[0].GetPixels())
			using (DataRaster spikeRaster = RasterCreator.CreateRaster(filePath, new RasterInformation(dem, RasterPixelType.PT_FLOAT), creationOptions, cacheManager, bandDataMode))
			using (IBandPixels outputPixels = spikeRaster[0].GetPixels())
			using (IProgressBar pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous))
			{
				for (int pixelY = 0; pixelY < dem.Height; pixelY++)
				{
					for (int pixelX = 0; pixelX < dem.Width; pixelX++)
					{
						double zVal = demPixels.GetDouble(pixelX, pixelY);
						if (zVal != noDataValue)
						{
							double z = 0;
							double proportion = 0;
							int p = 0;

							// p walks the kernel in the same row-major order as the window and
							// advances even for the skipped centre and no-data cells, which keeps
							// it aligned.
							for (int indexY = pixelY - kernelStart; indexY <= pixelY + kernelStart; indexY++)
							{
								for (int indexX = pixelX - kernelStart; indexX <= pixelX + kernelStart; indexX++)
								{
									if (indexX != pixelX || indexY != pixelY) // is central value, so don't add up
									{
										// Near the raster edges the window extends beyond the
										// raster; these reads go through GetDoubleSafe.
										double gridVal = demPixels.GetDoubleSafe(indexX, indexY);
										if (gridVal != noDataValue)
										{
											z += kernel[p] * gridVal;
											proportion += kernel[p];
										}
									}
									p++;
								}
							}

							// With a kernel of ones, a centre of 10 and neighbours averaging 7
							// give |10 - 7| = 3.
							if (proportion >= minKernelsite)
								outputPixels.SetDouble(pixelX, pixelY, Math.Abs(zVal - (z / proportion)));
						}
					}

					if (pb != null)
					{
						pb.SetProgress((double)pixelY / dem.Height);
						// Cancellation is polled once per row when a progress bar exists; it
						// releases the output pixels, discards the raster, deletes its files and
						// then throws.
						if (processInfo.Canceled)
						{
							outputPixels.Dispose();
							spikeRaster.Discard();
							FS.DeleteRasterFiles(filePath);
							processInfo.ThrowIfCancellationRequested();
						}
					}
				}
			}
		}


		//if one only wants to find out the local minimum/maximum - this is a pretty simple approach!
		public static void CreateSpikesAndWellsMinMaxRaster(ProcessInfo processInfo, 
			DataRaster dem, string filePath, int kernelSize, RasterCreationOptions creationOptions,
			ThreadSafeCacheManager cacheManager = null, BandDataMode? bandDataMode = null)
		{
			// No neighbour weights are used here: the output is the larger distance from the
			// centre to the window's minimum or maximum, written in the DEM's own pixel type.
			if (kernelSize % 2 != 1)
				throw new Exception("Kernel size must be an uneven number");
			int kernelStart = kernelSize / 2;

			double noDataValue = dem.DoubleNoDataValue;
			using (IBandPixels demPixels = dem[0].GetPixels())
			using (DataRaster spikeRaster = RasterCreator.CreateRaster(filePath, dem, creationOptions, cacheManager, bandDataMode))
			using (IBandPixels outputPixels = spikeRaster[0].GetPixels())
			using (IProgressBar pb = processInfo.Pbc?.Create( ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous))
			{
				for (int pixelY = 0; pixelY < dem.Height; pixelY++)
				{
					for (int pixelX = 0; pixelX < dem.Width; pixelX++)
					{
						double zVal = demPixels.GetDouble(pixelX, pixelY);
						if (zVal != noDataValue)
						{
							//here we collect the local minimum and maximum
							double minZ = double.MaxValue;
							double maxZ = double.MinValue;

							// p counts the valid cells including the centre, so p > 1 requires at
							// least one valid neighbour.
							int p = 0;
							for (int indexY = pixelY - kernelStart; indexY <= pixelY + kernelStart; indexY++)
							{
								for (int indexX = pixelX - kernelStart; indexX <= pixelX + kernelStart; indexX++)
								{
									double gridVal = demPixels.GetDoubleSafe(indexX, indexY);
									if (gridVal != noDataValue)
									{
										// Example: a centre of 10 with a window minimum of 4 and
										// maximum of 12 gives max(6, 2) = 6.
										minZ = Math.Min(minZ, gridVal);
										maxZ = Math.Max(maxZ, gridVal);
										p++;
									}
								}
							}
							//we only take into account the local minimum/maximum if there's a sufficient amount of neghborhood-cells 
							if (p > 1)
								outputPixels.SetDouble(pixelX, pixelY, Math.Max(zVal - minZ, maxZ - zVal));
						}
					}
					if (pb != null)
					{
						pb.SetProgress((double)pixelY / dem.Height);
						// Applies the same per-row cancellation cleanup as
						// CreateSpikesAndWellsRaster.
						if (processInfo.Canceled)
						{
							outputPixels.Dispose();
							spikeRaster.Discard();
							FS.DeleteRasterFiles(filePath);
							processInfo.ThrowIfCancellationRequested();
						}
					}
				}
			}
		}
		#endregion
	}
}
