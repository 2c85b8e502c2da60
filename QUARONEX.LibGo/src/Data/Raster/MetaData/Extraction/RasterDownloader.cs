/*
 * Downloads a list of URLs in parallel and, unless downloadOnly is set, extracts raster metadata
 * from each downloaded folder. DownloadAll builds DownloadAndUnzipWorker instances for every
 * account and connection and turns the URL list into work items. It then hands both to a waiter
 * together with this instance, which serves as an IItemWorker for finished DownloadAndUnzip items.
 * RunWorkItem scans each download result for raster files and adds their metadata to
 * metadataResultList, which FindAndProcessRasters returns. Progress for each URL is split into two
 * equal halves, one advanced by the download worker and one spread across the extracted files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster.MetaData.Helpers;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Extraction
{
	public class RasterDownloader : RasterFinderBase, IItemWorker<DownloadAndUnzip>
	{
		/// <summary>
		/// Cleared at the start of each FindAndProcessRasters call and returned as the same list
		/// instance.
		/// </summary>
		private readonly List<SimpleMetaData> metadataResultList;
		private readonly IList<UrlInfo> downloadList;
		private readonly bool downloadOnly;

		/// <summary>
		/// Builds the URL list from feature rows using the column names in
		/// loadingInfo.DownloadInfo.
		/// </summary>
		public RasterDownloader(IList<FeatureRow> downloadFeatures, MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration configuration, RasterFoundFunc extractMetadataCallback, bool downloadOnly)
			: this(GetDownloadList(downloadFeatures, loadingInfo.DownloadInfo), loadingInfo, configuration, extractMetadataCallback, downloadOnly)
		{
		}

		public RasterDownloader(IList<UrlInfo> urlInfos, MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration configuration, RasterFoundFunc extractMetadataCallback, bool downloadOnly)
			: base(loadingInfo, configuration, extractMetadataCallback)
		{
			this.metadataResultList = new List<SimpleMetaData>();
			this.Info = loadingInfo.DownloadInfo;
			this.downloadList = urlInfos;
			this.downloadOnly = downloadOnly;
		}

		public RasterDownloader(string url, string name, MetadataLoadingInfo loadingInfo, ExtractMetaDataConfiguration configuration, RasterFoundFunc extractMetadataCallback, bool downloadOnly)
			: base(loadingInfo, configuration, extractMetadataCallback)
		{
			this.metadataResultList = new List<SimpleMetaData>();
			this.Info = loadingInfo.DownloadInfo;
			this.downloadList = new List<UrlInfo> { new UrlInfo(name, url) };
			this.downloadOnly = downloadOnly;
		}

		private DownloadInfo Info { get; }


		public override IEnumerable<SimpleMetaData> FindAndProcessRasters(ProcessInfo processInfo)
		{
			// ProcessInfo must be set before DownloadAll, because the workers, GetWorkItems and
			// the extraction callbacks read it.
			this.ProcessInfo = processInfo;
			this.metadataResultList.Clear();
			this.DownloadAll();
			return this.metadataResultList;
		}

		private string DownloadDir
		{
			get { return this.RasterDir; }
		}

		private void DownloadAll()
		{
			List<DownloadAndUnzipWorker> workers = new List<DownloadAndUnzipWorker>();

			List < DownloadAccount > downloadAccounts = Info.DownloadAccounts;
			// With no account list, a single account is built from the top-level Username and
			// Password.
			if (downloadAccounts == null || downloadAccounts.Count == 0)
			{
				downloadAccounts = new List<DownloadAccount> { new DownloadAccount { Username = Info.Username, Password = Info.Password } };
			}

			// Each URL gets half of its share from its download: with 4 URLs, every finished
			// download adds 1/8 = 0.125.
			double progressIncrement = 1 / (2 * (double)downloadList.Count);
            foreach (DownloadAccount account in downloadAccounts)
            {
                // An account's own ParallelConnections overrides the global value when positive:
                // two accounts with global 3, one of them set to 5, give 3 + 5 = 8 workers.
                int connections = Info.ParallelConnections;
                if (account.ParallelConnections > 0)
                {
                    connections = account.ParallelConnections;
                }

                for (int i = 0; i < connections; i++)
                {
                    workers.Add(new DownloadAndUnzipWorker(this.ProcessInfo, account, CheckDuplicate, () => UpdateProgress(progressIncrement), downloadOnly));
                }
            }

            var workItemArray = workers.ToArray();
            ItemWorkerWaiterWithMainThreadWorker<DownloadAndUnzip> processWaiter = new ItemWorkerWaiterWithMainThreadWorker<DownloadAndUnzip>(workItemArray, this);
            // ToArray enumerates GetWorkItems fully before any work starts, so its cancellation
            // check runs once per URL during that step.
            processWaiter.RunWorkItems(GetWorkItems().ToArray());
        }

        private static IList<UrlInfo> GetDownloadList(IList<FeatureRow> downloadFeatures, DownloadInfo downloadInfo)
		{
			List<UrlInfo> downloadList = new List<UrlInfo>(downloadFeatures.Count);

			foreach (var feature in downloadFeatures)
			{
				// Cells are read by the configured column names and converted with ToString.
				string url = feature[downloadInfo.DownloadColumn].ToString();
				string name = feature[downloadInfo.NameColumn].ToString();
				downloadList.Add(new UrlInfo(name, url));
			}
			return downloadList;
		}

		private IEnumerable<DownloadAndUnzip> GetWorkItems()
		{
			foreach (var entry in this.downloadList)
			{
				DownloadAndUnzip downloadAndUnzip = new DownloadAndUnzip
				{
					DownloadInfo = this.Info,
					BaseDir = this.DownloadDir,
					Name = entry.Name,
					Url = entry.Url
				};

				this.ProcessInfo.ThrowIfCancellationRequested();
				yield return downloadAndUnzip;
			}
		}


		/// <summary>
		/// Does nothing in download-only mode or when the item carries no DownloadResult.
		/// </summary>
		public void RunWorkItem(DownloadAndUnzip entry)
		{
			if (!this.downloadOnly)
			{
				var downloadResult = entry.DownloadResult;
				if (downloadResult != null)
				{
					var files = FindRasterFilesInFolder(downloadResult.Directory).ToList();

					// Spreads the second half of this URL's share over its files: with 4 URLs and
					// 5 files, each file adds 0.125 / 5 = 0.025. When there are no files the loop
					// does not run, so the increment is never used.
					double individualProgressIncrement = 1 / (2 * (double)this.downloadList.Count) / files.Count;

					foreach (var filename in files)
					{
						SimpleMetaData metaData = null;
						try
						{
							metaData = ExtractMetadata(filename, downloadResult.Url);
							UpdateProgress(individualProgressIncrement);
						}
						catch (OperationCanceledException)
						{
							throw;
						}
						catch (Exception e)
						{
							ProcessInfo.LogWarning(e);
						}

						if (metaData != null)
						{
							this.metadataResultList.Add(metaData);
						}
					}
				}
			}
		}

		private bool CheckDuplicate(string url)
		{
			// Without a callback, no URL counts as a duplicate.
			return CheckDuplicateCallback?.Invoke(url) ?? false;
		}

		public Func<string, bool> CheckDuplicateCallback { get; set; }

		public readonly struct UrlInfo
		{
			public string Url { get; }
			public string Name { get; }

			public UrlInfo(string name, string url)
			{
				Name = name;
				Url = url;
			}
		}

	}
}
