/*
 * Downloads the files behind one entry and places them in a folder. DownloadAndUnzip holds the
 * entry: a semicolon-separated URL string, a base directory, a name and the shared DownloadInfo,
 * from which it derives the target folder and the expanded URL list. DownloadAndUnzipWorker
 * handles one entry per RunWorkItem call. It downloads every URL in parallel to temporary files
 * under BaseDir, then extracts them into the target folder, keeps them as a .zip in BaseDir, or
 * moves them unchanged into the target folder. It stores the outcome on the entry and reports
 * progress once per entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using QUARONEX.LibGo.Data.Raster.MetaData.Extraction;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Zip;

namespace QUARONEX.LibGo.Data.Raster.MetaData.Helpers;

public sealed class DownloadAndUnzip
{
	public DownloadResult DownloadResult { get; set; }
	public DownloadInfo DownloadInfo { get; set; }
	public string Url { get; set; }
	public string BaseDir { get; set; }
	public string Name { get; set; }
		
	public string GetTargetDir()
	{
		return Path.Combine(BaseDir, GetTargetName());
	}
		
	public string GetTargetName()
	{
		var targetName = Name;
		var shortener = DownloadInfo.FolderNameShortener;
		if (shortener != null) targetName = shortener.ApplyTo(targetName);
		return targetName;
	}
		
	public IEnumerable<string> GetDownloadUrls()
	{
		var urls = Url.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
		foreach (var url in urls)
			if (url.Contains('*'))
				foreach (var token in DownloadInfo.WildcardTokens)
					yield return url.Replace("*", token);
			else
				yield return url;
	}
}

public sealed class DownloadAndUnzipWorker : IItemWorker<DownloadAndUnzip>
{
	private readonly DownloadAccount account;
	private readonly ProcessInfo processInfo;
	private readonly bool downloadOnly;
	private readonly Func<string, bool> checkDuplicateFunc;
	private readonly Action incrementProgressAction;

	public DownloadAndUnzipWorker(ProcessInfo processInfo, DownloadAccount account, Func<string, bool> checkDuplicateFunc, Action incrementProgressAction, bool downloadOnly)
	{
		this.account = account;
		this.processInfo = processInfo;
		this.checkDuplicateFunc = checkDuplicateFunc;
		this.incrementProgressAction = incrementProgressAction;
		this.downloadOnly = downloadOnly;
	}
		
	public void RunWorkItem(DownloadAndUnzip entry)
	{
		try
		{
			entry.DownloadResult = null;
			entry.DownloadResult = RunInternal(entry);
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception e)
		{
			processInfo.LogWarning(e);
		}
		finally
		{
			incrementProgressAction?.Invoke();
		}
	}
		
	private DownloadResult RunInternal(DownloadAndUnzip entry)
	{
		processInfo.ThrowIfCancellationRequested();
			
		if (checkDuplicateFunc?.Invoke(entry.Url) ?? false) return null;
		// In download-only mode a compressed entry is skipped when a file named after the target
		// name plus .zip already exists in BaseDir.
		if (downloadOnly && entry.DownloadInfo.Compressed
		                 && File.Exists(Path.Combine(entry.BaseDir, entry.GetTargetName() + ".zip"))) return null;

		var allUrls = entry.GetDownloadUrls().ToList();
		var targetDir = entry.GetTargetDir();

		Exception exception = null;

		var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = 12 };

		var parallelResult = Parallel.ForEach(allUrls, parallelOptions,
			(string url, ParallelLoopState loopState) =>
			{
				if (loopState.IsStopped || loopState.IsExceptional) return;
				try
				{
					var zippedFile = DownloadSingleFile(entry.BaseDir, url);
					processInfo.ThrowIfCancellationRequested();

					if (entry.DownloadInfo.Compressed)
					{
						if (downloadOnly)
						{
							System.IO.File.Move(zippedFile, FileHelpers.getFreeFilePath(entry.BaseDir, entry.GetTargetName(), ".zip"));
						}
						else
						{
							// Create Ordner vorher schon
							Directory.CreateDirectory(targetDir);
							ZipHelpers.ExtractAll(zippedFile, entry.BaseDir, true, targetDir);
							File.Delete(zippedFile);
						}

					}
					else
					{
						// Uncompressed downloads are moved into the target folder under the URL's
						// file name. The code checks for a directory first, which covers what the
						// /VSIS3 branch of DownloadSingleFile produces.
						var filename = Path.GetFileName(url);
						if (filename != null)
						{
							Directory.CreateDirectory(targetDir);
							if (Directory.Exists(zippedFile))
								Directory.Move(zippedFile, Path.Combine(targetDir, filename));
							else if (File.Exists(zippedFile))
								File.Move(zippedFile, Path.Combine(targetDir, filename));
						}
					}
				}
				catch (OperationCanceledException oce)
				{
					// Each handler stops the loop, keeps a wrapped exception and rethrows.
					// Parallel.ForEach then throws an AggregateException holding the rethrown
					// exceptions, and RunWorkItem logs it.
					loopState.Stop();
					exception =  new OperationCanceledException("Download Canceled", oce);
					throw;
				}
				catch (WebException we)
				{
					loopState.Stop();
					exception = new MetadataException("Can't download file from " + url + ".", url, ErrorType.DownloadFailed, we);
					throw;
				}
				catch (Exception e)
				{
					loopState.Stop();
					exception = new Exception(e.Message, e);
					throw;
				}

					
			});
			
		// After a completed loop, a normal run returns the entry's Url with the target folder.
		// Download-only runs return null because their .zip files lie directly in BaseDir.
		return !downloadOnly && parallelResult.IsCompleted && exception == null
			? new DownloadResult(entry.Url, targetDir) : exception == null ? null : throw exception;
	}

	private string DownloadSingleFile(string baseDir, string url)
	{
		// Each download gets a fresh GUID name ending in .archive inside BaseDir, so parallel
		// downloads write to distinct paths. URLs starting with /VSIS3 are handed to
		// FS.CopyDirectory instead of being downloaded.
		var targetName = Path.Combine(baseDir, Guid.NewGuid() + ".archive");
		if (url.StartsWith("/VSIS3", StringComparison.OrdinalIgnoreCase))
		{
			FS.CopyDirectory(url, targetName);
			return targetName;
		}

		var options = WebRequestHelper.GetOpenOptions(ref url);
		
		CredentialStore.Instance.ApplyAuthentication(ProcessInfo.NoDialog, ref url, options);
		// ApplyAuthentication fills the options first, so an account with both username and
		// password replaces those two entries. If either one is empty, the store's settings stay.
		if (!string.IsNullOrEmpty(account.Username) && !string.IsNullOrEmpty(account.Password))
		{
			// konfigfile oder commandline hat prio
			options["Username"] = account.Username;
			options["Password"] = account.Password;
		}
		
		WebRequestHelper.DownloadFile(url, targetName, options);
		return targetName;
	}
}
