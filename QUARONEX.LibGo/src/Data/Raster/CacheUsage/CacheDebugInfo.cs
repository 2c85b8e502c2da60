/*
 * Collects a one-time snapshot of cache and raster usage for debugging and turns it into a text
 * report. The private constructor does all the work in a fixed order. It asks CacheManagerEntry
 * for every known cache (registered providers plus live cache managers) and totals their numbers.
 * Then it wraps the open raster levels and open rasters in entry objects. Finally it sets HasData
 * from everything gathered. GenerateReport only reads these fields afterwards, so a report always
 * describes the moment GenerateInfo was called.
 */
using System.IO;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.CacheUsage
{
	public class CacheDebugInfo
	{
		/// <summary>
		/// Caches reported by registered providers and by live cache managers, in the order
		/// GetCacheUsageInformation adds them.
		/// </summary>
		public readonly SortedBindingList<CacheManagerEntry> CacheManagers;
		public readonly SortedBindingList<ManagedRasterLevelsEntry> RasterLevels;
		public readonly SortedBindingList<DataRasterEntry> Rasters;

		/// <summary>
		/// Sum of CachedEntries over CacheManagers; entries with no value add nothing.
		/// </summary>
		public readonly int CachedEntries;
		public readonly double CachedMB;

		/// <summary>
		/// Sum of UsedByCnt over CacheManagers.
		/// </summary>
		public readonly int CacheManagerUsedBy;

		public readonly int FinalizedButUsedCacheManagers;
		/// <summary>
		/// Counts reported through the out parameters of GetOpenedRasters and
		/// GetOpenedRasterLevels, taken at snapshot time.
		/// </summary>
		public readonly int UnCleanFinalizedRasters;
		public readonly int UnCleanFinalizedRasterLevels;

		/// <summary>
		/// True when anything is open or cached; GenerateReport returns null when it is false.
		/// </summary>
		public readonly bool HasData;

		/// <summary>
		/// Each call builds a new snapshot; instances never refresh themselves.
		/// </summary>
		public static CacheDebugInfo GenerateInfo()
		{
			var items = new CacheDebugInfo();
			return items;
		}

		private CacheDebugInfo()
		{
			this.CacheManagers = CacheManagerEntry.GetCacheUsageInformation(out int finalizedButUsedCacheManagers);
			this.FinalizedButUsedCacheManagers = finalizedButUsedCacheManagers;

			// Nullable values are skipped, not treated as errors: entries reporting 3, null and 5
			// cached entries give CachedEntries = 8.
			foreach (var usage in CacheManagers)
            {
                if (usage.CachedEntries.HasValue)
                    CachedEntries += usage.CachedEntries.Value;
                if (usage.CachedMB.HasValue)
                    CachedMB += usage.CachedMB.Value;
                if (usage.UsedByCnt.HasValue)
                    CacheManagerUsedBy += usage.UsedByCnt.Value;
            }

            RasterLevels = new SortedBindingList<ManagedRasterLevelsEntry>();
			var managedRasterLevels = ManagedRasterLevels.GetOpenedRasterLevels(out int unCleanFinalizedRasterLevels);
			this.UnCleanFinalizedRasterLevels = unCleanFinalizedRasterLevels;
			foreach (var level in managedRasterLevels)
			{
				RasterLevels.Add(new ManagedRasterLevelsEntry(level));
			}

			Rasters = new SortedBindingList<DataRasterEntry>();
			var openedRasters = DataRaster.GetOpenedRasters(out int unCleanFinalizedRasters);
			this.UnCleanFinalizedRasters = unCleanFinalizedRasters;
			foreach (var raster in openedRasters)
			{
				Rasters.Add(new DataRasterEntry(raster));
			}

			// Evaluated last so that all three lists and the totals are already filled.
			this.HasData = this.Rasters.Count > 0 || this.RasterLevels.Count > 0 || CacheManagerUsedBy > 0 || CachedMB > 0 || CachedEntries > 0;
		}

		/// <summary>
		/// Writes a header and then one line per positive count, so zero counts are left out of the
		/// text.
		/// </summary>
		public string GenerateReport()
		{
			if (this.HasData)
			{
				StringWriter report = new StringWriter();
				report.WriteLine("CacheDebugInfo Report:");

                if (CachedEntries > 0)
                    report.WriteLine($"{CachedEntries} entries are currently cached.");
                if (CachedMB > 0)
                    report.WriteLine($"{CachedMB} MB of data is currently cached.");

                if (Rasters.Count > 0)
					report.WriteLine($"{Rasters.Count} DataRasters are still open.");
				if (UnCleanFinalizedRasters > 0)
					report.WriteLine($"{UnCleanFinalizedRasters} DataRasters were finalized without being disposed first.");

				if (RasterLevels.Count > 0)
					report.WriteLine($"{RasterLevels.Count} ManagedRasterLevels are still open.");
				if (UnCleanFinalizedRasterLevels > 0)
					report.WriteLine($"{UnCleanFinalizedRasterLevels} ManagedRasterLevels were finalized without being disposed first.");

				return report.ToString();
			}

			// Callers must expect null when the snapshot found nothing.
			return null;
		}
	}
}
