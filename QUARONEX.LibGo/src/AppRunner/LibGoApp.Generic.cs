/*
 * Runs an app once with its command-line overrides applied to process-wide settings. Run loads any
 * Credentials folders found above AppPath. It then swaps in the requested worker thread count,
 * compute device, cache size, temp folder and TMS cache folder, and calls the subclass's
 * RunInternal. When LogFile is set, the run is wrapped in an appending file log that records the
 * start line, the command line, the end message and any exception. The finally block restores
 * every setting that was replaced, along with the proxy settings, whether the run succeeds or
 * throws.
 */
using System;
using System.Diagnostics;
using System.IO;
using CommandLine;
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Raster;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.AppRunner;

public abstract class LibGoApp<TR> : LibGoApp where TR : AppResult
{
	/// <summary>
	/// Does the actual work. If the result's DurationMS is below zero, Run fills in the elapsed
	/// milliseconds, so implementations may leave it negative.
	/// </summary>
	protected abstract TR RunInternal(QUARONEX.LibGo.Helpers.ProcessInfo processInfo);

	/// <summary>
	/// Sealed, so every call through the untyped entry point goes through Run's setup and restore.
	/// </summary>
	public sealed override AppResult RunBase(QUARONEX.LibGo.Helpers.ProcessInfo processInfo)
	{
		return Run(processInfo);
	}

	public TR Run(QUARONEX.LibGo.Helpers.ProcessInfo processInfo)
	{
		QUARONEX.LibGo.Helpers.ProcessInfo runInfo = processInfo.FilteredLog(LogLevel, LogLevel);
		// -1 and null mean "not overridden", and the finally block restores only the settings
		// whose sentinel was replaced.
		int oldWorkerThreads = -1;
		int oldMaxCachedMB = -1;
		string oldTmpFolderPath = null;
		string oldComputeDevice = null;
		string oldTmsCacheFolderPath = null;
		// Captured even when no proxy option is given, so a run that swaps the proxy settings
		// object gets it reset afterwards.
		QUARONEX.LibGo.Helpers.ProxySettings oldProxySettings = QUARONEX.LibGo.Helpers.WebRequestHelper.ProxySettings;
		try
		{
			try
			{
				if (!string.IsNullOrWhiteSpace(AppPath))
				{
					string folder = AppPath;
					// Checks the parent and the grandparent of AppPath and loads each Credentials
					// folder that exists. For /opt/tool/bin/tool it tries
					// /opt/tool/bin/Credentials, then /opt/tool/Credentials, and it stops early
					// once no parent remains.
					for (int j = 0; j < 2; j++)
					{
						folder = Path.GetDirectoryName(folder);
						if (string.IsNullOrWhiteSpace(folder))
						{
							break;
						}

						string path = Path.Combine(folder, "Credentials");
						if (Directory.Exists(path))
						{
							CredentialStore.Instance.LoadFromFolder(path);
						}
					}
				}
			}
			catch (Exception loadError)
			{
				// A failure here only logs a warning, and the run continues.
				runInfo.LogWarning(loadError, "Problem loading Credentials for AppPath '" + AppPath + "'");
			}

			if (ThreadCount.HasValue)
			{
				oldWorkerThreads = ApplicationInfo.WorkerThreadCount;
				ApplicationInfo.WorkerThreadCount = ThreadCount.Value;
			}

			if (!string.IsNullOrEmpty(ComputeDevice))
			{
				// An unset preferred device is saved as an empty string, so the null sentinel
				// still records that an override happened.
				oldComputeDevice = DeviceRegistration.PreferredComputeDevice ?? string.Empty;
				DeviceRegistration.PreferredComputeDevice = ComputeDevice;
			}

			if (MaxCachedMB.HasValue)
			{
				oldMaxCachedMB = ThreadSafeCacheManager.Global.MaxCachedMB;
				ThreadSafeCacheManager.Global.MaxCachedMB = MaxCachedMB.Value;
			}

			if (!string.IsNullOrEmpty(TempFolder))
			{
				oldTmpFolderPath = RasterHelpers.GetTmpFolderPath(false);
				RasterHelpers.SetTmpFolderPath(TempFolder);
			}

			if (!string.IsNullOrEmpty(TmsCacheFolder))
			{
				oldTmsCacheFolderPath = RasterHelpers.GetTmsChacheFolderPath(false);
				RasterHelpers.SetTmsChacheFolderPath(TmsCacheFolder);
			}

			Stopwatch timer = Stopwatch.StartNew();
			if (string.IsNullOrEmpty(LogFile))
			{
				TR result = RunInternal(runInfo);
				if (result != null && result.DurationMS < 0)
				{
					result.DurationMS = timer.ElapsedMilliseconds;
				}

				return result;
			}

			using (FileLogWriter fileLogWriter = new FileLogWriter(LogFile, addTimestamp: true, createImmediately: true, append: true, null, LogFileLevel))
			{
				try
				{
					runInfo = runInfo.WithLogger(fileLogWriter);
					fileLogWriter.LogInformation($"Starting {AppName} {GetAppVersion()} (LibGo Version: {LibGoVersion.VersionString})");
					try
					{
						UnParserWithSubOptions unparser = new UnParserWithSubOptions();
						string commandLine = unparser.FormatCommandLine<LibGoApp<TR>>(this, delegate(UnParserSettings settings)
						{
							settings.UseEqualToken = true;
							settings.PreferShortName = false;
						});
						fileLogWriter.LogInformation("CommandLine: " + commandLine);
						fileLogWriter.LogInformation("Passed Arguments: " + Environment.NewLine + unparser.FormatNiceCommandLine<LibGoApp<TR>>(this, "  "));
					}
					catch (Exception ex)
					{
						runInfo.LogWarning(ex, "Could not generate CommandLine");
					}

					TR loggedResult = RunInternal(runInfo);
					if (loggedResult != null && loggedResult.DurationMS < 0)
					{
						loggedResult.DurationMS = timer.ElapsedMilliseconds;
					}

					fileLogWriter.LogInformation(FormatEndMessage(loggedResult));
					return loggedResult;
				}
				catch (Exception error)
				{
					fileLogWriter.LogError(error);
					// The error is written to the file log and then rethrown, so callers still see
					// it and the settings are still restored.
					throw;
				}
			}
		}
		finally
		{
			if (oldWorkerThreads >= 0)
			{
				ApplicationInfo.WorkerThreadCount = oldWorkerThreads;
			}

			if (oldComputeDevice != null)
			{
				DeviceRegistration.PreferredComputeDevice = oldComputeDevice;
			}

			if (oldMaxCachedMB >= 0)
			{
				ThreadSafeCacheManager.Global.MaxCachedMB = oldMaxCachedMB;
			}

			if (oldTmpFolderPath != null)
			{
				RasterHelpers.SetTmpFolderPath(oldTmpFolderPath);
			}

			if (oldTmsCacheFolderPath != null)
			{
				RasterHelpers.SetTmsChacheFolderPath(oldTmsCacheFolderPath);
			}

			if (!ReferenceEquals(WebRequestHelper.ProxySettings, oldProxySettings))
			{
				WebRequestHelper.SetProxySettings(oldProxySettings);
			}
		}
	}
}
