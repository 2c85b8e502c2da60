/*
 * Runs scene searches for every provider config and every yearly slice of the settings, then
 * gathers their results into one feature table. Searches run in parallel first, and their results
 * are written one by one afterwards. Each provider's result count of discarded features is summed
 * and logged. CreateFeatureTable supplies the output table, either from a template GeoPackage or
 * built from the settings' columns.
 */
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace QUARONEX.LibGo.SatelliteSceneSearch;

public class SatelliteSceneSearcher
{
	public DMultiPolygon SearchPolygon { get; set; }
	public BaseSearchSettings Parameters { get; set; }
	public List<string> Configs { get; set; }

	public void Run(ProcessInfo processInfo, FeatureTable resultFeatureTable)
	{
		// Reprojected to WGS84 once and shared by all searches.
		var polygon = SearchPolygon.To<DMultiPolygon>(SpatRefHelpers.GcsWgs84);
		var searches = new List<Search>();
		foreach (var config in Configs)
		{
			var provider = JsonConvert.DeserializeObject<SearchProvider>(config)!;

			// Each config is paired with each year, so 2 configs with 3 years give 6 searches.
			foreach (var search in Parameters.PerYear())
			{
				searches.Add(new()
				{
					Id = "Search",
					SearchSettings = search,
					SearchProvider = provider,
					SearchPolygon = polygon,
				});
			}
		}

		var processInfoNoProgress = processInfo.NoProgressBars();
		// Concurrency is capped at the settings' simultaneous connection count, and worker threads
		// show no progress bars.
		Parallel.ForEach(searches, processInfo.WithWorkerThreadCount(Parameters.GetNumberOfSimultaneousConnections()).CreateParallelOptions(), search => search.DoSearch(processInfoNoProgress));

		var discardedArea = 0d;
		// A single edit session covers all results, which are written only after every search has
		// finished.
		using (resultFeatureTable.Edit(true))
		{
			foreach (var search in searches)
			{
				foreach (var rawTable in search.RawResults)
				{
					discardedArea += search.SearchProvider.FillResult(processInfo.NoProgressBars(), rawTable, resultFeatureTable, search.SearchSettings, search.SearchPolygon);
					// Each raw table is disposed once its rows are filled in.
					rawTable.Dispose();
				}
			}
		}
		processInfo.LogInfo("Discarded: " + discardedArea + " Features");
	}

	public static FeatureTable CreateFeatureTable(string filePath, BaseSearchSettings searchSettings, bool internalFields)
	{
		var files = Path.Combine(
			MiscHelpers.ProgramFolder,
			"Extensions",
			"SatelliteSceneSearch",
			searchSettings.SearchResultColumnType.ToString(),
			"Results",
			"result.gpkg"
		);

		// The template is copied only when the output ends in .gpkg (any case) and the template
		// exists, overwriting any existing file.
		if (filePath.EndsWith(".gpkg", StringComparison.InvariantCultureIgnoreCase) && File.Exists(files))
		{
			File.Copy(files, filePath, true);
			return filePath.OpenFeatureTableLoader().OpenExisting(ProcessInfo.NoDialog, SpatRefHelpers.GcsWgs84, null, null);
		}

		return
			FeatureTableLoader.CreateLoader(filePath).CreateNew(
				GeometryType.MultiPolygon,
				false,
				searchSettings.GetColumns(internalFields),
				SpatRefHelpers.GcsWgs84
			);
	}
}
