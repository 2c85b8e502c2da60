/*
 * Reads a folder path from a named column of each input feature row and searches every existing
 * folder for raster files with the base class's FindRasterFilesInFolder. Each file found goes to
 * ExtractMetadata, and the non-null results are yielded one by one. Empty entries, missing folders
 * and failures on single rasters are logged as warnings and skipped, while cancellation ends the
 * run. FindAndProcessRasters is an iterator, so nothing in it runs until the caller starts
 * enumerating, not even CheckRowsAndColumns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction;

public class LayerRasterFinder : RasterFinderBase
{
	private readonly string folderColumn;
	private readonly IList<FeatureRow> searchFeatures;

	public LayerRasterFinder(IList<FeatureRow> inputFeatures, string folderColumn, MetadataLoadingInfo loadingInfo,
		ExtractMetaDataConfiguration configuration, RasterFoundFunc extractMetadataCallback)
		: base(loadingInfo, configuration, extractMetadataCallback)
	{
		this.folderColumn = folderColumn;
		this.searchFeatures = inputFeatures;
	}

	public override IEnumerable<SimpleMetaData> FindAndProcessRasters(ProcessInfo processInfo)
	{
		CheckRowsAndColumns(searchFeatures, folderColumn);

		ProcessInfo = processInfo;
		ProgressBar?.SetStyle(ProgressStyle.Continuous, ResLibGoDataStrings.Extracting_metadata);

		var progressIncrementMain = 1 / MathEx.Max(searchFeatures.Count, 1);
		foreach (var row in searchFeatures)
		{
			var folder = row[folderColumn].ToString();
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
			{
				UpdateProgress(progressIncrementMain);
				processInfo.LogWarning(new MetadataException("Empty entry or folder not found!", ErrorType.FileNotFound));
				continue;
			}

			// Jeder Ordner wird nach Rasterdateien durchsucht
			var results = FindRasterFilesInFolder(folder).ToList();
			var progressIncrement = progressIncrementMain / results.Count;
			foreach (var rasterEntry in results)
			{
				SimpleMetaData resultExtract = null;
				try
				{
					resultExtract = ExtractMetadata(rasterEntry, null);
					UpdateProgress(progressIncrement);
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception e)
				{
					processInfo.LogWarning(e);
				}
				// The yield sits outside the try because C# allows no yield return inside a try
				// block that has a catch clause.
				if (resultExtract != null) yield return resultExtract;
			}
		}
	}

	/// <summary>
	/// Throws for an empty list. The column test looks only at the first row's table, and a row
	/// without a FeatureTable passes, because the null-conditional result is null rather than
	/// false.
	/// </summary>
	public static void CheckRowsAndColumns(IList<FeatureRow> features, string columnName)
	{
		if (features.Count == 0) throw new Exception(@"The input table is empty!");
		if (features.First().FeatureTable?.Columns.Contains(columnName) == false)
			throw new Exception($@"Input table does not contain a {columnName} column.");
	}
}
