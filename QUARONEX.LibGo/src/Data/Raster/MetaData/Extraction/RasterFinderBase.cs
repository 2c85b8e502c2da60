/*
 * Base class for components that locate raster files and turn them into metadata. It keeps the
 * loading info, the configuration and the extraction callback passed in by subclasses. It also
 * provides a thread-safe progress update, a file search that applies pattern and zip settings, and
 * a wrapper around the callback. Subclasses must set ProcessInfo before using
 * FindRasterFilesInFolder or ExtractMetadata, since both read it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	public abstract class RasterFinderBase
	{
		private readonly object progressMutex;
		private readonly MetadataLoadingInfo loadingInfo;
		private readonly ExtractMetaDataConfiguration configuration;
		private readonly RasterFoundFunc extractMetadataCallback;

		public abstract IEnumerable<SimpleMetaData> FindAndProcessRasters(ProcessInfo processInfo);
	
		protected RasterFinderBase(
			MetadataLoadingInfo loadingInfo,
			ExtractMetaDataConfiguration configuration,
			RasterFoundFunc extractMetadataCallback
		)
		{
			this.progressMutex = new object();
			this.loadingInfo = loadingInfo;
			this.configuration = configuration;
			this.extractMetadataCallback = extractMetadataCallback;
		}

		public string FilePattern { get; set; }
		public bool? IncludeZipFiles { get; set; }

		public string RasterDir { get; set; }

		protected ProcessInfo ProcessInfo { get; set; }
		/// <summary>
		/// Optional; when null, progress updates are ignored.
		/// </summary>
		public IProgressBar ProgressBar { get; set; }

		[Localizable(true)]
		protected void UpdateProgress(double increment)
		{
			if (this.ProgressBar != null)
			{
				// Serializes increments that may come from several workers, and sets the
				// continuous style before each one.
				lock (this.progressMutex)
				{
					ProgressBar.SetStyle(ProgressStyle.Continuous);
					ProgressBar.IncrementProgress(increment);
				}
			}
		}

		protected IEnumerable<string> FindRasterFilesInFolder(string folder)
		{
			// try filename hint from (custom) loading info
			string filePattern = string.IsNullOrEmpty(FilePattern) ? loadingInfo.RasterFileHint : FilePattern;
			// use general file hints
			if (string.IsNullOrEmpty(filePattern))
			{
				filePattern = RasterOnlyLoadingInfo.Instance.RasterFileHint;
			}

			// An explicit IncludeZipFiles wins, then the loading info's SearchZipFiles, and
			// otherwise zips are not searched.
			bool processZips = IncludeZipFiles ?? loadingInfo?.SearchZipFiles ?? false;
			var fileNames = FS.GetFilesEx(folder, filePattern, processZips ? RecursiveMode.AllZipFiles : RecursiveMode.Default);
			// Lazy: cancellation is checked each time the caller pulls the next file name.
			foreach (var filename in fileNames)
			{
				ProcessInfo.ThrowIfCancellationRequested();
				yield return filename;
			}
		}

		protected SimpleMetaData ExtractMetadata(string path, string downloadUrl = null)
		{
			// Passes the current ProcessInfo, loading info and configuration to the callback
			// together with the file and optional source URL.
			return extractMetadataCallback.Invoke(ProcessInfo, loadingInfo, this.configuration, path, downloadUrl);
		}
	}
}
