/*
 * Decides whether a newer build is available and gathers what an updater needs: a version label,
 * the installer location, the updater location and an optional changelog stream. CheckForUpdate
 * takes the repository address from AppConfig. An http or https address is fetched as JSON into
 * WebUpdateInfo, following Redirect entries. Any other address is treated as a folder that holds
 * an updater executable and installers. Both paths call IsOtherInstanceRunning, so no update is
 * offered while another copy of the same program runs. A tuple whose installer is null means there
 * is no update.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Updater;
using Newtonsoft.Json;

namespace QUARONEX.CyraVel.Helpers;

public static class UpdateHelper
{
    public static (string appTitle, string newestVersion, string msiFile, string updaterFile, RichTextBoxStreamType changelogFormat, Stream changelogStream) CheckForUpdate(AppConfig appConfig)
    {
        // Checking is skipped when it is turned off, when the program folder name contains
        // [OldVersions], or when a debugger is attached.
        if (appConfig.CheckForUpdate && MiscHelpers.ProgramFolder.IndexOf(@"[OldVersions]", StringComparison.InvariantCultureIgnoreCase) == -1 && !Debugger.IsAttached)
        {
            // An override repository always wins over the default one.
            var aUri = appConfig.OverrideUpdateRepository ?? appConfig.DefaultUpdateRepository;

            // A relative or malformed address falls through to the empty result at the end.
            if (Uri.TryCreate(aUri, UriKind.Absolute, out var uri))
            {
                var curVersion = CyraVelVersion.InformationalVersion;
                var appTitle = FileHelpers.CleanFileName(appConfig.AppName, true);

                string updaterFile = null;
                string msiFile = null;
                string msiVersion = null;
                var changelogFormat = RichTextBoxStreamType.PlainText;
                Stream changelogStream = null;
                if (uri.Scheme == "http" || uri.Scheme == "https")
                {
                    using var webClient = WebRequestHelper.CreateWebClient();
                    var redirect = false;
                    var redirCount = 0;
                    WebUpdateInfo webUpdateInfo;
                    // Each pass downloads JSON from aUri, and a non-blank Redirect replaces aUri
                    // for the next pass. After ten redirects the loop stops and uses the last
                    // document fetched, even if that document names another redirect.
                    do
                    {
                        webUpdateInfo = JsonConvert.DeserializeObject<WebUpdateInfo>(webClient.DownloadString(aUri));
                        redirect = !string.IsNullOrWhiteSpace(webUpdateInfo.Redirect);
                        if (redirect)
                        {
                            redirCount++;
                            aUri = webUpdateInfo.Redirect;
                        }
                    } while (redirect && redirCount < 10);

                    // The offer is made only when Current compares higher than the running version
                    // and no other instance is running.
                    if (!string.IsNullOrWhiteSpace(webUpdateInfo.Current) && StringLogicalComparer.CompareVersionStrings(webUpdateInfo.Current, CyraVelVersion.InformationalVersion) > 0
                        && !IsOtherInstanceRunning())
                    {
                        updaterFile = webUpdateInfo.Updater;
                        msiFile = webUpdateInfo.Program;
                        // The label joins the cleaned title and the remote version, so a title of
                        // CyraVel with Current 3.1.0 gives CyraVel_3.1.0.
                        msiVersion = $"{appTitle}_{webUpdateInfo.Current}";

                        if (appConfig.AutoUpdaterMode == AutoUpdaterMode.Full)
                        {
                            try
                            {
                                // The changelog is fetched only in Full mode, and only when
                                // ChangelogFormat parses as a RichTextBoxStreamType name.
                                // Otherwise the stream stays null.
                                if (!string.IsNullOrWhiteSpace(webUpdateInfo.Changelog) && Enum.TryParse(webUpdateInfo.ChangelogFormat, out changelogFormat))
                                {
                                    // The whole changelog is held in memory, and the stream starts
                                    // at position zero for the caller.
                                    changelogStream = new MemoryStream(webClient.DownloadData(webUpdateInfo.Changelog));
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed changelog download is logged and does not stop the
                                // update offer.
                                GlobalLog.LogWarning(ex, "Problem with downloading Changelog");
                            }
                        }
                    }
                }
                else
                {
                    // Note: DefaultUpdateRepository should be always remote or empty

                    var aUpdaterUri = appConfig.DefaultUpdateRepository;
                    // With no default repository, the updater is looked for only beside the
                    // installers.
                    if (string.IsNullOrEmpty(aUpdaterUri))
                    {
                        aUpdaterUri = aUri;
                    }

                    // The updater is first looked for under aUri, then under
                    // DefaultUpdateRepository if that is a different address.
                    updaterFile = aUri + @"\Updater\Updater.exe";

                    var updaterFileExists = FileHelpers.CheckFileExists(updaterFile, 500);
                    // Not sure if this is useful for workflow where remote DefaultUpdateRepository and Updater
                    if (!updaterFileExists && aUpdaterUri != aUri)
                    {
                        updaterFile = aUpdaterUri + @"\Updater\Updater.exe";

                        updaterFileExists = FileHelpers.CheckFileExists(updaterFile, 500);
                    }

                    if (updaterFileExists)
                    {
                        // FindNewVersion returns an installer path newer than curVersion, or null
                        // when none is found.
                        var updNewVersion = UpdaterHelpers.FindNewVersion(aUri, appTitle, curVersion);

                        if (updNewVersion != null && !IsOtherInstanceRunning())
                        {
                            msiFile = updNewVersion;
                            // The label here is the installer file name without its extension.
                            msiVersion = Path.GetFileNameWithoutExtension(msiFile);

                            if (appConfig.AutoUpdaterMode == AutoUpdaterMode.Full)
                            {
                                // Note: changelogFile is fragile here once Package is included into MsiFileFilter (similar to fixed ChangelogFormat in Web mode)
                                try
                                {
                                    // .txt is tried before .rtf, and the first file that exists
                                    // wins, which sets the matching stream type.
                                    var changelogFormats = new[] { ".txt", ".rtf"};
                                    foreach (var format in changelogFormats)
                                    {
                                        // The changelog name is built from the main package name
                                        // and the major.minor string, for example
                                        // Main_3.1_Changelog.rtf.
                                        var changelogFile = $"{appConfig.MainPackageName}_{AppConfigEx.GetMajorMinorString()}_Changelog{format}";
                                        var fullChangelogFile = Path.Combine(aUri, changelogFile);
                                        var changelogFileExists = File.Exists(fullChangelogFile);
                                        // Not sure if this is useful for workflow where remote DefaultUpdateRepository and Updater
                                        if (!changelogFileExists && aUpdaterUri != aUri)
                                        {
                                            fullChangelogFile = Path.Combine(aUpdaterUri, changelogFile);
                                            changelogFileExists = File.Exists(fullChangelogFile);
                                        }

                                        if (changelogFileExists)
                                        {
                                            changelogFormat = format.Equals(".rtf", StringComparison.InvariantCultureIgnoreCase) ? RichTextBoxStreamType.RichText : RichTextBoxStreamType.PlainText;
                                            changelogStream = new MemoryStream(File.ReadAllBytes(fullChangelogFile));
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Errors reading the changelog are logged, and the update
                                    // result is still returned.
                                    GlobalLog.LogWarning(ex, "Problem with opening Changelog");
                                }
                            }
                        }
                    }
                }

                // Only a found installer yields a result. Every other case reaches the empty tuple
                // below.
                if (!string.IsNullOrEmpty(msiFile))
                {
                    // AppTitle carries the current version, while NewestVersion carries the label
                    // of the offered build.
                    return (AppTitle: appTitle + "_" + curVersion, NewestVersion: msiVersion, MsiFile: msiFile,
                        UpdaterFile: updaterFile, changelogFormat, changelogStream);
                }
            }
        }

        // The no-update value holds null for every string and stream.
        return (null, null, null, null, RichTextBoxStreamType.RichText, null);
    }

    /// <summary>
    /// Reads the DisableAutoUpdater app setting. A missing or unparsable value counts as false.
    /// </summary>
    public static bool IsAutoUpdaterDisabled()
    {
        if (bool.TryParse(ConfigurationManager.AppSettings.Get("DisableAutoUpdater"), out var result))
        {
            return result;
        }

        return false;
    }

    /// <summary>
    /// Looks for another process started from the same executable, treating its 32-bit and 64-bit
    /// builds as one program. Any failure, such as being unable to read another process's
    /// MainModule, is logged at debug level and reported as false.
    /// </summary>
    public static bool IsOtherInstanceRunning()
    {
        try
        {
            bool result = false;
            var process = Process.GetCurrentProcess();
            var allProcesses = new List<Process>();

            string appProcessName;
            string appProcessNameBit;

            appProcessName = Path.GetFileNameWithoutExtension(process.MainModule.FileName);

            // Process name of the build with the other bitness
            if (Environment.Is64BitProcess)
            {
                // A 64-bit process named CyraVel64 also searches for CyraVel32. A name without 64
                // stays unchanged, so no second search is made.
                appProcessNameBit = appProcessName.Replace("64", "32");
            }
            else
            {
                appProcessNameBit = appProcessName.Replace("32", "64");
            }

            allProcesses.AddRange(Process.GetProcessesByName(appProcessName));
            if (appProcessNameBit != appProcessName)
            {
                allProcesses.AddRange(Process.GetProcessesByName(appProcessNameBit));
            }

            foreach (var item in allProcesses)
            {
                // The current process always appears in the list and is skipped.
                if (item.Id != process.Id)
                {
                    // Every 32 and 64 is removed from both full paths, so C:\App\CyraVel64.exe
                    // matches C:\App\CyraVel32.exe. A copy run from another folder does not match.
                    if (string.Equals(
                            item.MainModule.FileName.Replace("32", "").Replace("64", ""),
                            process.MainModule.FileName.Replace("32", "").Replace("64", ""),
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
        catch (Exception ex)
        {
            GlobalLog.LogDebug(ex, "Could not check for other running instances of CyraVel.");
            return false;
        }
    }

    /// <summary>
    /// Holds the JSON document served by a web repository. Newtonsoft matches these property names
    /// without regard to case.
    /// </summary>
    public class WebUpdateInfo
    {
        /// <summary>
        /// When this is non-blank, the other fields are ignored and the document at this address is
        /// fetched instead.
        /// </summary>
        public string Redirect { get; set; }
        public string Current { get; set; }
        public string Updater { get; set; }
        public string Program { get; set; }
        public string Changelog { get; set; }
        public string ChangelogFormat { get; set; }
    }
}
