/*
 * Holds two raster apps built on RasterCreationApp. ComputeSlopeRasterApp writes a percent-slope
 * raster over the full extent of the input. ClipToDataApp intersects the data extents of all bands
 * and creates a raster of that size with the input's cell size, pixel type and band count. It then
 * copies each pixel in which no band equals NoData.
 */
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Vector;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data;



[Description("Computes a Slope Raster.")]
public class ComputeSlopeRasterApp : RasterCreationApp<RasterAppResult>
{
	[PathProp(PathType.FileOpen, returnIfInvalid: true)]
	[Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
	public EventualRaster InputRaster { get; set;}
	
	[PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput", returnIfInvalid: true)]
	[Option("output", Required = true, HelpText = "The path for the output raster file.")]
	public string OutputRasterPath { get; set;}
	/// <summary>
	/// Defaults to unsigned short pixels for the slope output.
	/// </summary>
	[Option("pixelType", Default = RasterPixelType.PT_USHORT, HelpText = "The pixel type of the resulting raster.")]
	public RasterPixelType PixelType { get; set;} = RasterPixelType.PT_USHORT;
	protected override RasterAppResult RunInternal(ProcessInfo processInfo)
	{
		var raster = InputRaster.Get();

		// The slope raster covers the input's full extent and uses the app's raster creation
		// options.
		return new RasterAppResult() { Raster = new EventualRaster(RasterCreator.CreateSlopePerc(processInfo, raster, OutputRasterPath, raster.Extent, PixelType, this.RasterCreationOptions)) };
	}
}

[Description("ClipToDataApp.")]
public class ClipToDataApp : RasterCreationApp<RasterAppResult>
{
	[PathProp(PathType.FileOpen, returnIfInvalid: true)]
	[Option("input", Required = true, HelpText = "The path to the raster file to be processed.")]
	public EventualRaster InputRaster { get; set;}

	[PathProp(PathType.FileCreate, "<RASTER>", "RasterOutput", returnIfInvalid: true)]
	[Option("output", Required = true, HelpText = "The path for the output raster file.")]
	public string OutputRasterPath { get; set;}
	[Option("noData", HelpText = "The overriding NoData Value. Leave empty to use NoData of the input raster.")]
	public double? OverrideNoData { get; set;}

	protected override RasterAppResult RunInternal(ProcessInfo processInfo)
	{
		using var pb = processInfo.Pbc?.Create(ResLibGoStrings.Processing_Raster, ProgressStyle.Continuous);
		
		var inputRaster = InputRaster.Get();

		// Each band's extent scan is weighted as one fifth of the width in rows. For example,
		// width 1000, height 800 and 3 bands give bandStepSize 200 and pixelStep 1/1400, so the
		// band scans add 600/1400 and the rows add 800/1400, which together make 1.
		var bandStepSize = (double)inputRaster.Width / 5;

		var pixelStep = 1d / (inputRaster.Height + inputRaster.BandCount * bandStepSize);

		// The original NoData value is saved so that the finally block can restore it even if an
		// override was applied or the run fails.
		var inputOrigNoData = inputRaster.NullableNoDataValue;

		if (OverrideNoData.HasValue)
		{
			inputRaster.SetNoDataVal(OverrideNoData);
		}

		// Read after any override, so both the extent scan and the per-pixel check use the
		// overriding value.
		var inputNoData = inputRaster.DoubleNoDataValue;

		try
		{
			// find out extent
			var extent = Extent.Empty;

			for (var bandIndex = 0; bandIndex < inputRaster.BandCount; bandIndex++)
			{
				var data = DataMasks.ComputeOuterDataRings(inputRaster[bandIndex], inputNoData, 1.0);

				// The first band sets the extent, and each later band narrows it to the
				// intersection.
				if (extent.isEmpty)
				{
					extent = data.Extent;
				}
				else
				{
					extent = Extent.Intersect(extent, data.Extent);
				}

				pb?.IncrementProgress(pixelStep * bandStepSize);
			}

			// create output
			
			using var inputPixels = inputRaster.GetPixels();
			
			// The size in cells is the extent divided by cell size and rounded, e.g. a width of
			// 1000.0 with cell size 10 gives 100 columns.
			var width = Round.Int( extent.Width / inputRaster.CellSize.X);
			var height = Round.Int( extent.Height / inputRaster.CellSize.Y);

			var rasterInfo = new RasterInformation(width, height, inputRaster.PixelType, inputNoData, inputRaster.BandCount, extent.Min, inputRaster.CellSize, inputRaster.SpatRef);

			var outputRaster = RasterCreator.CreateRaster(this.OutputRasterPath, rasterInfo, this.RasterCreationOptions);

			using var outputPixels = outputRaster.GetPixels();

			var bandValues = new double[rasterInfo.BandCount];

			// Maps the centre of the first output cell into input pixel coordinates, so that
			// output pixel (px, py) is read from input (px + offsetX, py + offsetY).
			var pixelOffsetX = inputRaster.MapToPixelX(outputRaster.Extent.Min.X + 0.5 * inputRaster.CellSize.X);
			var pixelOffsetY = inputRaster.MapToPixelY(outputRaster.Extent.Max.Y - 0.5 * inputRaster.CellSize.Y);

			for (var py = 0; py < outputRaster.Height; py++)
			{
				var mappedPy = py + pixelOffsetY;
				
				for (var px = 0; px < outputRaster.Width; px++)
				{
					var mappedPx = px + pixelOffsetX;

					// Set to false as soon as any band holds NoData; only pixels where it stays
					// true are written.
					var anyNoData = true;
					
					for (var bandIndex = 0; bandIndex < bandValues.Length; bandIndex++)
					{
						var curVal = inputPixels[bandIndex].GetDouble(mappedPx, mappedPy);

						if (curVal == inputNoData)
						{
							anyNoData = false;
							break;
						}
						
						bandValues[bandIndex] = curVal;
					}

					// Pixels with NoData in any band are skipped, and the output keeps whatever
					// the new raster holds there.
					if (anyNoData)
					{
						for (var bandIndex = 0; bandIndex < bandValues.Length; bandIndex++)
						{
							outputPixels[bandIndex].SetDouble(px, py, bandValues[bandIndex]);
						}
					}
				}
				
				pb?.IncrementProgress(pixelStep);
			}
			
			// The output raster is not disposed here; it is handed to the caller inside the
			// result.
			return new RasterAppResult() { Raster = new EventualRaster(outputRaster) };
		}
		finally
		{
			inputRaster.SetNoDataVal(inputOrigNoData);
		}
	}
}
