/*
 * Holds the settings for metadata extraction that involve the elevation model: an optional custom
 * DEM path and whether heights are geoidal. The DEM raster levels are opened lazily on first
 * access through the shared pool. The same lock guards that open and Dispose, so the two never run
 * at once.
 */
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using System;

using QUARONEX.LibGo.Data.CoordinateSystems;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	public class ExtractMetaDataConfiguration : IDisposable
	{
		private SharedUsage<ManagedRasterLevels> demLevels;
		private readonly object lockObject = new object();
		public string CustomDemPath { get; }

		public SharedUsage<ManagedRasterLevels> DemLevels
		{
			get
			{
				lock (lockObject)
				{
					// Opened only on first access, using bilinear resampling and never building
					// pyramids; later calls return the same shared instance.
					if (demLevels == null)
					{
demLevels = RasterCreator.OpenRasterLevelsShared(
                            SharedRasterLevelsPool.Shared,
                            CustomDemPath ?? GlobalDemHelpers.GetGlobalDemFilePath(),
                            ResamplingTypes.Bilinear,
                            NeverCreatePyramid.Instance);
					}

					return demLevels;
				}
			}
		}

		public bool DemIsGeoidal { get; }

		/// <summary>
		/// DemIsGeoidal keeps customDemIsGeoidal only when a custom path is given; without one the
		/// global DEM is used and is always treated as geoidal.
		/// </summary>
		public ExtractMetaDataConfiguration(string customDemPath = null, bool customDemIsGeoidal = true)
		{
			if (customDemPath != null)
			{
				CustomDemPath = customDemPath;
				DemIsGeoidal = customDemIsGeoidal;
			}
			else
			{
				DemIsGeoidal = true;
			}
		}

		public void Dispose()
		{
			lock (lockObject)
			{
				// Takes the lock so a concurrent first access to DemLevels cannot open the levels
				// while they are being released.
				MiscHelpers.Dispose(ref demLevels);
			}
		}
	}
}
