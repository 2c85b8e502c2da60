/*
 * Builds pyramids and statistics for one raster, or for every file in a folder that matches the
 * filter. Pyramids are built by opening a reader with an AlwaysCreatePyramid policy whose level
 * rule follows PyramidCreationOption. Statistics and histograms are then computed band by band.
 * With Recompute set, existing pyramids and cached statistics are removed first. Update hides the
 * options that the chosen creation option does not use, and CheckInput rejects a missing input, a
 * missing filter, or empty factors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CommandLine;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;

namespace QUARONEX.LibGo.Data;

[Description("CreatePyramidsAndStatsApp.")]
public class CreatePyramidsAndStatsApp : LibGoApp<AppResult>
{
	[PathProp(PathType.FileOpen, "<RASTER>", "RasterInput", returnIfInvalid: true)]
	[Option("input", HelpText = "The path to the raster file. Use must either specify input or inputFolder")]
	public string? InputRaster { get; set;}

	[PathProp(PathType.Directory, "RasterInput", returnIfInvalid: true)]
	[Option("inputFolder", HelpText = "The folder containing the raster files. Use must either specify input or inputFolder")]
	public string? InputFolder { get; set;}
	
	/// <summary>
	/// Several patterns can be given separated by ';'; the filter is used only when files are taken
	/// from InputFolder.
	/// </summary>
	[Option("fileFilter", HelpText = "The file filter. Separated with ';'.")]
	public string FileFilter { get; set;} = "*.tif";
	
	[Option("createPyramids", Default = true)]
	public bool CreatePyramids { get; set;} = true;
	[Option("recompute", Default = false, HelpText = "Whether pyramid and stats are recomputed if already present.")]
	public bool Recompute { get; set;} = false;

	/// <summary>
	/// Passed to AlwaysCreatePyramid as its size threshold.
	/// </summary>
	[Option("minSizeForPyr", Default = 3602, HelpText = "The minimum raster size for creating pyramids.")]
	public int MinSizeForPyr { get; set;} = 3602;
	[Option("internalPyramids", Default = false)]
	public bool InternalPyramids { get; set;} = false;
	[Option("pyramidResampleType", Default = PyramidResampleType.AVERAGE)]
	public PyramidResampleType PyramidResampleType { get; set;} = PyramidResampleType.AVERAGE;
	
	/// <summary>
	/// Each value selects a level policy in RunInternal, and All keeps the default
	/// IDeterminePyramidLevels.All.
	/// </summary>
	public enum PyramidCreationOptions
	{
		All,
		DefinedNumberOfSkips,
		SpecificFactors,
		SingleDefinedSize
	}

	[Option("pyramidCreationOption", Default = PyramidCreationOptions.All)]
	public PyramidCreationOptions PyramidCreationOption { get; set;} = PyramidCreationOptions.All;


	[Option("pyramidLevelSkips", Default = 1)]
	public int NumberOfPyramidLevelSkips { get; set;} = 1;
	[Option("pyramidFactors")]
	public IEnumerable<int>? PyramidFactors { get; set;}
	[Option("definedPyramidSize", Default = 2_000_000L)]
	public long DefinedPyramidSize { get; set;} = 2_000_000;
	[Option("rrd", Default = false, HelpText = "Whether pyramid in rrd format will be created.")]
	public bool RRD { get; set;} = false;

	
	[Option("computeStats", Default = true)]
	public bool ComputeStats { get; set;} = true;
	[Option("computeHist", Default = true)]
	public bool ComputeHist { get; set;} = true;

	/// <summary>
	/// Shows in the property bag only the level setting that matches the chosen creation option,
	/// and hides RRD when pyramids are internal.
	/// </summary>
	public override void Update(PropBag propBag)
	{
		base.Update(propBag);

		propBag["NumberOfPyramidLevelSkips"].Browsable = PyramidCreationOption == PyramidCreationOptions.DefinedNumberOfSkips;
		propBag["PyramidFactors"].Browsable = PyramidCreationOption == PyramidCreationOptions.SpecificFactors;
		propBag["DefinedPyramidSize"].Browsable = PyramidCreationOption == PyramidCreationOptions.SingleDefinedSize;
		propBag["RRD"].Browsable = !InternalPyramids;
	}

	/// <summary>
	/// Runs every check and collects each problem instead of stopping at the first, returning false
	/// if the base check or any check here fails.
	/// </summary>
	public override bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
	{
		var res = base.CheckInput(problems, checkRequired);

		if (string.IsNullOrWhiteSpace(InputRaster) && string.IsNullOrWhiteSpace(InputFolder))
		{
			problems.Add(new InvalidInputError("Use must either specify input or inputFolder"));
			res = false;
		}
		
		// A filter is required only when the folder is the actual source, since a single input
		// file takes precedence.
		if (string.IsNullOrWhiteSpace(InputRaster) && !string.IsNullOrWhiteSpace(InputFolder) && string.IsNullOrWhiteSpace(FileFilter))
		{
			problems.Add(new InvalidInputError("FileFilter must be set."));
			res = false;
		}
		
		if (PyramidCreationOption == PyramidCreationOptions.SpecificFactors)
		{
			if (this.PyramidFactors == null || !this.PyramidFactors.Any())
			{
				problems.Add(new InvalidInputError("PyramidFactors must be set."));
				res = false;
			}
		}
		
		return res;
	}

	protected override AppResult RunInternal(ProcessInfo processInfo)
	{
		string[] inputFiles;

		if (!string.IsNullOrWhiteSpace(InputRaster))
		{
			// When both inputs are given, the single raster wins and the folder is ignored.
			inputFiles = [ InputRaster ];
		}
		else {
			inputFiles = FS.GetFilesEx(this.InputFolder, this.FileFilter, true, false);
		}
		
		foreach (var uri in inputFiles)
		{
			if (CreatePyramids)
			{
				IDeterminePyramidLevels pyrPolicy;

				if (Recompute)
				{
					var deletePyramids = false;

					IRasterReaderWriter deleteReader;

					try
					{
						// The reader is first opened with the flag set to true and, if that
						// throws, opened again with it set to false.
						deleteReader = RasterCreator.OpenRasterReader(uri, true, NeverCreatePyramid.Instance);
					}
					catch
					{
						deleteReader = RasterCreator.OpenRasterReader(uri, false, NeverCreatePyramid.Instance);
					}
					
					using (var reader = deleteReader)
					{
						try
						{
							// A failed delete is logged and the file is still processed.
							reader.DeletePyramid();
						}
						catch (Exception ex)
						{
							processInfo.LogWarning(ex, "Could not delete pyramids for '" + uri + "'.");
						}

						// Only when the reader reports a real raw file are the pyramid files on
						// disk also removed by the step below.
						deletePyramids = reader.IsRealRawFile;
					}

					if (deletePyramids)
					{
						try
						{
							var filesToDelete = FS.GetRasterPyramidFiles(uri);

							foreach (var file in filesToDelete)
							{
								FS.DeleteFile(file);
							}
						}
						catch (Exception ex)
						{
							processInfo.LogWarning(ex, "Could not delete pyramids for '" + uri + "'.");
						}
					}
				}
				
				
				// Starts from All, which remains in place for PyramidCreationOptions.All.
				pyrPolicy = IDeterminePyramidLevels.All;

				if (PyramidCreationOption == PyramidCreationOptions.DefinedNumberOfSkips)
				{
					pyrPolicy = new MultiplePyramidLevels(NumberOfPyramidLevelSkips);
				}
				else if (PyramidCreationOption == PyramidCreationOptions.SpecificFactors)
				{
					// The factors were checked for being non-empty in CheckInput.
					pyrPolicy = new SpecificPyramidLevels(PyramidFactors!.ToArray());
				}
				else if (PyramidCreationOption == PyramidCreationOptions.SingleDefinedSize)
				{
					pyrPolicy = new SinglePyramidLevel(this.DefinedPyramidSize);
				}

				// RRD output is requested only when pyramids are not internal, matching its
				// visibility in Update.
				var pyrCreationPol = new AlwaysCreatePyramid(new PyramidOptions(PyramidResampleType, "", pyrPolicy, RRD && !InternalPyramids, InternalPyramids), true, MinSizeForPyr);

				// Opening the reader under this policy is what builds the pyramids; the reader is
				// disposed at the end of the block.
				using var pyramidReader = RasterCreator.OpenRasterReader(uri, false, pyrCreationPol);
				
			}

			if (ComputeStats || ComputeHist)
			{
				if (Recompute)
				{
					try
					{
						// First tries to clear stats through a raster opened with the flag set to
						// true. Any failure there, including failure to open, is ignored, because
						// the raster is opened again below and cleared anyway.
						using (var raster = RasterCreator.OpenRasterFromFile(uri, true, NeverCreatePyramid.Instance))
						{
							try
							{
								raster.ClearCachedStats();
							}
							catch (Exception ex)
							{
								processInfo.LogWarning(ex, "Could not remove stats for '" + uri + "'.");
							}
						}
					}
					catch
					{
					}
					
					
					using (var raster = RasterCreator.OpenRasterFromFile(uri, false, NeverCreatePyramid.Instance))
					{
						raster.ClearCachedStats();

						for (var i = 0; i < raster.BandCount; i++)
						{
							// Full statistics are recomputed for each band, with histograms when
							// ComputeHist is set, even if ComputeStats is false.
							raster[i].ComputeStats(processInfo, this.ComputeHist, GetStatsMode.Full);
						}
					}
				}
				else
				{		
					using (var raster = RasterCreator.OpenRasterFromFile(uri, false, NeverCreatePyramid.Instance))
					{
						for (var i = 0; i < raster.BandCount; i++)
						{
							// Without Recompute, each band is asked for stats and histograms as
							// flagged, so existing values can be reused.
							raster[i].TryGetStats(processInfo, this.ComputeStats, this.ComputeHist, GetStatsMode.Full);
						}
					}
				}
			}
		}

		// The count is the number of files found, including those that were processed in the loop.
		return new AppResult() { EndMessage = $"Processed {inputFiles.Length} file(s)."};
	}
}
