/*
 * Generates contour polylines from a region of a DEM with GDAL and writes them, with a 'height'
 * field, into a new vector file. When smoothing is 1, the input is the DEM file opened directly if
 * it is a GDAL raw file covering the full extent, or a VRT window onto it for a partial extent. If
 * the DEM cannot be read that way, the region is copied to a temporary .tif chip instead. Any
 * other smoothing value resamples the region and Gaussian-filters it into a temporary .tif. The
 * output file is created empty, reopened for update and filled inside a transaction, and the
 * temporary files are deleted afterwards with errors ignored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Indices;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL.Raster.Algorithms
{
	public class GDALContourLines : ICreateContourLines
	{
		public int Priority { get; }

		public GDALContourLines(int priority = 1000)
		{
			Priority = priority;
		}

		public void CreateContourLines(ProcessInfo processInfo, DataRaster dem, IndexExtent indexExtent, string isoShapeFile, double interval, double baseLine, double[] fixedLevels, double smoothing)
		{
			Dataset inDataSet;
			string vrtFilePath = null;
			string filteredFilePath = null;
			if (smoothing == 1)
			{
				// A chip is needed when the DEM uses another reader, has no real raw file, or is
				// in edit mode. In each of these cases GDAL cannot read the file as it stands.
				if (dem.ReaderType != RasterReaderType.Gdal || !dem.IsRealRawFile || dem.EditMode)
				{
					using (var pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Marquee))
					{
						filteredFilePath = FS.GetFreeFilePath(PathEx.GetParentPath(isoShapeFile), PathEx.GetFileName(isoShapeFile), ".tif");
						RasterCreator.CreateChip(ProcessInfo.NoDialog, dem, filteredFilePath, indexExtent, RasterCreationOptions.Optimal).Dispose();
						inDataSet = Gdal.GdalOpenRaster(filteredFilePath, GDALAccess.GA_ReadOnly);
					}
				}
				else if (indexExtent.Start.X == 0 && indexExtent.Start.Y == 0
					&& indexExtent.Width == dem.Width && indexExtent.Height == dem.Height)
				{
					inDataSet = Gdal.GdalOpenRaster(dem.FilePath, GDALAccess.GA_ReadOnly);
				}
				else
				{
					var driver = Gdal.GdalGetDriverByName("VRT");
					vrtFilePath = FileHelpers.getFreeRandomFilePath(Path.GetTempPath(), ".vrt");
					inDataSet = driver.Create(vrtFilePath, indexExtent.Width, indexExtent.Height, 1, GDALDataType.GDT_Float32, null);
					var newGeoTransform = new double[6];
					// The half-cell shift moves the pixel-centre coordinate from PixelToMapX/Y to
					// the pixel's outer corner, as geotransforms expect. For example, centre X
					// 100.5 with cell size 1 gives origin 100. Elements 2 and 4 stay 0, meaning no
					// rotation.
					newGeoTransform[0] = dem.PixelToMapX(indexExtent.Start.X) - 0.5 * dem.CellSize.X;
					newGeoTransform[1] = dem.CellSize.X;
					newGeoTransform[3] = dem.PixelToMapY(indexExtent.Start.Y) + 0.5 * dem.CellSize.Y;
					newGeoTransform[5] = -dem.CellSize.Y;
					inDataSet.SetGeoTransform(newGeoTransform);
					// The path is XML-escaped. SrcRect selects the window in the source, and
					// DstRect places it at the VRT origin with the same size, so no resampling
					// happens.
					string xml = "<SimpleSource><SourceFilename>" + SecurityElement.Escape(dem.FilePath) + "</SourceFilename><SourceBand>1</SourceBand><SrcRect xOff=\"" + indexExtent.Start.X
						+ "\" yOff=\"" + indexExtent.Start.Y + "\" xSize=\"" + indexExtent.Width + "\" ySize=\"" + indexExtent.Height + "\"/><DstRect xOff=\"0\" yOff=\"0\" xSize=\""
						+ indexExtent.Width + "\" ySize=\"" + indexExtent.Height + "\"/></SimpleSource>";
					// Setting an item in the 'new_vrt_sources' domain adds the source to the VRT
					// band.
					inDataSet.GetRasterBand(1).SetMetadataItem("source_0", xml, "new_vrt_sources");
				}
			}
			else
			{
				using (var pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Marquee))
				{
					// Smoothing 2 on a 300×200 extent resamples to 600×400 with nearest neighbour
					// and then filters with kernel size (int)(2/2)*2+1 = 3. Smoothing 4.5 or 5
					// gives a kernel of 5. Values below 2, such as 0.5, shrink the grid and give a
					// kernel of 1.
					var smoothDem = RasterCreator.CreateResampledVersion(processInfo, dem, new int[] { 0 }, dem.getExtent(indexExtent),
						(int)Math.Ceiling(indexExtent.Width * smoothing), (int)Math.Ceiling(indexExtent.Height * smoothing), ResamplingTypes.NearestNeighbor,
						0, RasterPixelType.PT_FLOAT, null, RasterCreationOptions.Optimal, false, false);

					try
					{
						processInfo.ThrowIfCancellationRequested();
						filteredFilePath = FS.GetFreeFilePath(PathEx.GetParentPath(isoShapeFile), PathEx.GetFileName(isoShapeFile), ".tif");
						RasterCreator.CreateFilteredVersion(processInfo, smoothDem, new int[] { 0 }, FilterKernel.Create(DataFilter.FilterType.GaussLowPass,
							((int)(smoothing / 2)) * 2 + 1, 4, 0, -1, true), RasterPixelType.PT_FLOAT, smoothDem.NullableNoDataValue,
							filteredFilePath, RasterCreationOptions.Optimal).Dispose();
					}
					finally
					{
						// The resampled raster is discarded even if filtering fails, so only the
						// filtered file remains.
						smoothDem.Discard();
					}

					processInfo.ThrowIfCancellationRequested();
					inDataSet = Gdal.GdalOpenRaster(filteredFilePath, GDALAccess.GA_ReadOnly);
				}
			}

			using (var pb = processInfo.Pbc?.Create(ResLibGoStrings.Creating_Isolines, ProgressStyle.Continuous))
			{
				var inBand = inDataSet.GetRasterBand(1);
				var cols = new List<DataColumn>();
				cols.Add(DataTableHelpers.CreateColumn("height", typeof(double), null, true));
				// Creates the empty polyline file with a double 'height' column in the DEM's
				// spatial reference. It is disposed right away so GDAL can reopen it for update.
				FeatureTableLoader.CreateLoader(isoShapeFile).CreateNew(GeometryType.Polyline, false, cols, dem.SpatRef).Dispose();

				string openPath = isoShapeFile;
				// The open options may rewrite openPath, so the layer name is taken from the
				// original file name.
				string[] dsOpenOptions = OgrDataSource.GetDataSourceOpenOptions(ref openPath);
				var outDataSource = Gdal.GdalOpenVector(openPath, GDALAccess.GA_Update, dsOpenOptions, null);
				var outLayer = outDataSource.GetLayerByName(PathEx.GetFileNameWithoutExtension(isoShapeFile));
				var heightFieldIndexOutput = outLayer.GetLayerDefn().GetFieldIndex("height");

				try
				{
					outLayer.StartTransaction();
					// The fixed-level count is 0 when no levels are given, and nodata is honoured
					// only if the DEM has a nodata value. The -1 skips an ID field, heights go
					// into the 'height' field, and the progress callback may be null.
					GdalAlg.ContourGenerate(inBand, interval, baseLine, fixedLevels?.Length ?? 0, fixedLevels, dem.HasNoDataVal ? 1 : 0,
						dem.DoubleNoDataValue, outLayer, -1, heightFieldIndexOutput, GDALProgress.Create(processInfo, pb, false), IntPtr.Zero);
					outLayer.CommitTransaction();
					processInfo.ThrowIfCancellationRequested();
				}
				catch
				{
					// If the process was canceled, the cancellation is raised in place of the
					// caught exception. Otherwise the original exception is rethrown.
					processInfo.ThrowIfCancellationRequested();
					throw;
				}
				finally
				{
					// Layer, data source, band and dataset are released before the cleanup, so the
					// temporary files are no longer held open when they are deleted.
					outLayer.Dispose();
					outDataSource.Dispose();
					inBand.Dispose();
					inDataSet.Dispose();

					// Cleanup failures are swallowed so that they cannot replace the contour
					// result or its exception.
					try
					{
						if (vrtFilePath != null)
							FS.DeleteFile(vrtFilePath);
						if (filteredFilePath != null)
							FS.DeleteRasterFiles(filteredFilePath);
					}
					catch
					{
					}
				}
			}
		}
	}
}
