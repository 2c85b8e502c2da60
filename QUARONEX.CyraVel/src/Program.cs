/*
 * Starts the desktop map viewer in its full or express form and runs it until the main window
 * closes. The exit code it returns tells which path ended the run. Run works in stages, most of
 * them inside their own try block. It parses the command line and may hand a project to an
 * instance that is already running. It then reads the app config and applies the language, license
 * and expiry checks, registers the library providers, and builds the manager whose form drives the
 * message loop. An update check runs on a pool thread during startup and is awaited together with
 * a minimum splash time. After the loop, state is saved and, in debug builds, DoDebugChecks
 * reports leftover resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;
using QUARONEX.CyraVel.Forms;
using QUARONEX.CyraVel.Helpers;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.CoordinateSystems;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.GDI;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Data.Numerics;
using QUARONEX.LibGo.Data.Odbc;
using QUARONEX.LibGo.Data.OleDb;
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using QUARONEX.LibGo.Data.SQLite;
using QUARONEX.LibGo.Data.SqlClient;
using QUARONEX.LibGo.Data.SqlGeometry;
using QUARONEX.LibGo.Data.WebP;
using QUARONEX.LibGo.Drawing.Raster;
using QUARONEX.LibGo.Drawing.Raster.Helpers;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Helpers.Updater;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Scripting.Roslyn;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.PointCloud;

namespace QUARONEX.CyraVel
{
    /// <summary>
    /// Holds the process entry point. Run returns 0 on a normal exit or a consistency-only test,
    /// 100 when the project was forwarded to another instance, and 200 when the updater was
    /// launched. The negative codes mark early stops: -1 for a non-ASCII program path, -10 for
    /// declined licenses, -20 for an expired config, -30 for an invalid license, -50 for a failed
    /// config setup and -90 for a failed library initialization.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for dialogs, clipboard
        /// and drag-and-drop.
        /// </summary>
        [STAThread]
        public static int Main(bool isExpress, string[] args)
        {
            // A null initializer makes Run register every library provider itself in the else
            // branch further down.
            return Run(isExpress, null, args);
        }

        /// <summary>
        /// The start of both forms: Program.Main registers the library providers itself (null
        /// dependencyInitializer), Startup.Start hands them to the program's IDependencyInitializer.
        /// </summary>
        internal static int Run(bool isExpress, IDependencyInitializer dependencyInitializer, string[] args)
        {
            // The express flag picks the application name, the icon, the config source and the
            // splash artwork throughout the run.
            string fullAppName = isExpress ? "CyraVelExpress" : "CyraVel";
            Icon icon = isExpress ? ResCyraVelImages.CyraVelExpress_Icon : ResCyraVelImages.CyraVel_Icon;
            // The returned logger is kept until the very end, where DoDebugChecks reads the hidden
            // exceptions it collected.
            WinFormsExceptionLogger exceptionLogger = GuiHelpers.InitializeWinForms(icon);

            // The assembly values are read first, and the name fields are then overwritten, so the
            // fixed names win over whatever the assembly declares.
            ApplicationInfo.SetFromAssembly(Assembly.GetExecutingAssembly());
            ApplicationInfo.Name = "CyraVel";
            ApplicationInfo.FullName = fullAppName;
            ApplicationInfo.ExceptionMailAddress = "support@vendor.example";

            // This fixes the earliest moment the splash may close: 500 ms after this point.
            // splashSleep is later measured against it so the splash stays up at least that long.
            DateTime exitAnimationTime = DateTime.Now.AddMilliseconds(500);

            // Any character above 127 in the program folder aborts before any config or logging is
            // set up, returning -1.
            if (MiscHelpers.ProgramFolder.Any(c => c > 127))
            {
                MessageBoxEx.Show("The program path contains non-ASCII characters which is currently not supported. Exiting...", ApplicationInfo.FullName);
                return -1;
            }

            // parse args
            bool testConsistencyOnly = false;
            // Stays null if SplitArgs throws. The later lookup of -AppConfig and the
            // CyraVelManager constructor then receive null rather than an empty list.
            List<CommandLineArg> cmdArgList = null;
            try
            {
                cmdArgList = CyraVelCommandLineArgs.SplitArgs(args);

                // Consistency-only mode runs the whole startup without user interaction. It skips
                // the log file, the license checks, the splash and the update check, and it
                // returns 0 just before the main form would run.
                testConsistencyOnly = cmdArgList.Any(p => p.Keyword == "-TestConsistencyOnly");
                if (testConsistencyOnly)
                {
                    // Message boxes go to a provider that shows nothing, the UI logger is removed,
                    // and logging plus process dialogs are sent to the console at Trace level.
                    MessageBoxEx.SetMessageBoxProvider(new DummyMessageBoxProvider());
                    GlobalLog.SetUiLogger(null);
                    GlobalLog.AddLogger(new ConsoleLogWriter(LogLevel.Trace));
                    ProcessInfo.SetDialogProvider(new ConsoleProcessDialogProvider());
                }

                // With -SameInstance, a project file is handed to another process that already has
                // it open, instead of starting a second window.
                if (cmdArgList.Any(p => p.Keyword == "-SameInstance"))
                {
                    // The positional argument (no keyword) is taken as the file name. GetValue(0,
                    // null) yields null when it has no value.
                    CommandLineArg fileArg = cmdArgList.FirstOrDefault(p => p.Keyword == null);
                    string fileName = null;
                    if (fileArg != null)
                    {
                        fileName = fileArg.GetValue(0, null);
                    }

                    // Only .xmp files qualify, compared case-insensitively. Any other or missing
                    // file skips the hand-off and startup continues normally.
                    if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(".xmp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The match works by window title. For a file C:\maps\City.xmp the prefix
                        // is "City - ", so a running instance whose main window title starts with
                        // that receives the arguments.
                        string projectName = Path.GetFileNameWithoutExtension(fileName) + " - ";
                        Process currentProcess = Process.GetCurrentProcess();
                        Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                        if (processes.Length > 0)
                        {
                            foreach (Process proc in processes)
                            {
                                // The current process is excluded so it never matches its own
                                // window.
                                if (proc.Id != currentProcess.Id)
                                {
                                    string mwTitle = proc.MainWindowTitle;
                                    if (mwTitle.StartsWith(projectName))
                                    {
                                        // The original, unsplit arguments are rejoined and sent.
                                        // The first matching process gets them and this instance
                                        // ends with 100 without showing any UI.
                                        SendMessageToOtherProcessHelper.SendMessageString(proc, CommandLineArgsSplitter.JoinCommandline(args));
                                        return 100;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Parse or lookup errors are only logged, and startup goes on in normal, non-test
                // mode.
                GlobalLog.LogError(exception);
            }

            AppConfig appConfig = null;
            try
            {
                // init app config
                CommandLineArg appConfigArg = cmdArgList != null ? cmdArgList.FirstOrDefault(arg => arg.Keyword == "-AppConfig") : null;
                string appConfigFileName = null;
                if (appConfigArg != null)
                {
                    // The first value after -AppConfig names the config file, which only the
                    // non-express branch uses.
                    appConfigFileName = appConfigArg.GetValue(0);
                }

                if (isExpress)
                {
                    // The express config comes from an embedded template instead of a file, so
                    // -AppConfig has no effect here.
                    appConfig = AppConfig.ReadStringAppConfig(fullAppName, ResCyraVelImages.CyraVelExpressTemplate, "2.0.7", true, false, true);
                    // check if express version is intended for internal use
                    if (string.Equals(Environment.UserDomainName, "CORP.EXAMPLE", StringComparison.OrdinalIgnoreCase))
                    {
                        appConfig.DefaultUpdateRepository = "N:\\Organisation\\ICT\\Software\\CyraVel\\Internal_Version";
                    }
                    else
                    {
                        appConfig.DefaultUpdateRepository = "https://updates.example/s/SHARE_ID/download";
                    }
                }
                else
                {
                    appConfig = AppConfigEx.ReadAppConfig(null, fullAppName, appConfigFileName);
                }

                // Clearing the repository disables updates for this run. The null-conditional with
                // == true treats a null argument list as no -NoAutoUpdate flag.
                if (UpdateHelper.IsAutoUpdaterDisabled() || cmdArgList?.Any(p => p.Keyword == CyraVelCommandLineArgs.NoAutoUpdate) == true)
                {
                    appConfig.DefaultUpdateRepository = null;
                }

                // A product code adds a suffix to the displayed name and registers a read-only
                // credential whose key is a token generated from that code.
                if (!String.IsNullOrEmpty(appConfig.ProductCode))
                {
                    ApplicationInfo.NameAdditional = " [" + appConfig.ProductCode + "]";
                    CredentialStore.Instance.AddCredential("ProductCodeToken", new ReplaceApiKeyAuthentication
                    {
                        ApiKey = CredentialStore.Instance.GenerateTokenFromProductCode(appConfig.ProductCode),
                        IsReadonly = true
                    });
                }

                // add log file writer
                if (!testConsistencyOnly)
                {
                    // One log file per start, named after the app plus a yyyyMMdd-HHmmss
                    // timestamp, inside the local user folder's Log subfolder. Its header carries
                    // the full name, the product suffix, the version and the bitness.
                    GlobalLog.AddLogger(new FileLogWriter(
                            Path.Combine(appConfig.LocalUserFolderPath, "Log", $"{appConfig.AppName}_{DateTime.Now:yyyyMMdd-HHmmss}.txt")
                            , true, false, true, ApplicationInfo.FullName + ApplicationInfo.NameAdditional + " " + ApplicationInfo.InfoVersion + " (" + (Environment.Is64BitProcess ? "x64" : "x86") + ")", LogLevel.Information));
                }

                // load culture info
                string lang = MiscHelpers.ReadLanguageFile(appConfig.UserFolderPath);
                // The language comes from the user's language file if present, otherwise from the
                // config default, otherwise from the OS UI culture.
                if (String.IsNullOrEmpty(lang))
                {
                    if (String.IsNullOrEmpty(appConfig.DefaultLanguage))
                    {
                        lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
                    }
                    else
                    {
                        lang = appConfig.DefaultLanguage;
                    }
                }

                // An unsupported language, such as a UI culture the config does not list, falls
                // back to en-US, and that choice is written back so the next start reads it
                // directly.
                if (!appConfig.Languages.Contains(lang))
                {
                    lang = "en-US";
                    MiscHelpers.WriteLanguageFile(appConfig.UserFolderPath, lang);
                }

                // Setting both process-wide defaults makes later threads, including pool threads,
                // use the chosen culture for resources and formatting.
                System.Globalization.CultureInfo newCI = new System.Globalization.CultureInfo(lang);
                System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = newCI;
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = newCI;

                if (!testConsistencyOnly)
                {
                    if (appConfig.AcceptLicensesDialog)
                    {
                        // The marker file is per product code. Once it exists the license dialog
                        // is skipped; declining it ends the run with -10 and leaves no marker.
                        string acceptLicensesFile = Path.Combine(appConfig.UserFolderPath, appConfig.ProductCode + ".LicensesAccepted");
                        if (!File.Exists(acceptLicensesFile))
                        {
                            if (new LicenseAgreementForm(isExpress, appConfig.StartSplashPath).ShowDialogEx() == DialogResult.OK)
                            {
                                File.Create(acceptLicensesFile).Dispose();
                            }
                            else
                            {
                                return -10;
                            }
                        }
                    }

                    // check license info
                    if (appConfig.ExpiryDate.HasValue)
                    {
                        // An expiry date before today stops with -20. From today up to seven days
                        // ahead only a warning is shown: a date three days out warns "3 days", and
                        // expiry today warns "0 days" but still starts.
                        if (appConfig.ExpiryDate.Value < DateTime.Today)
                        {
                            MessageBoxEx.Show(string.Format(ResCyraVelStrings._0__has_expired_, appConfig.FullAppName), appConfig.FullAppName, MessageBoxExButtons.OK, MessageBoxExIcon.Error);
                            return -20;
                        }
                        if ((appConfig.ExpiryDate.Value - DateTime.Today).Days <= 7)
                        {
                            MessageBoxEx.Show(string.Format(ResCyraVelStrings._0__will_expire_in__1__days_, appConfig.FullAppName, (appConfig.ExpiryDate.Value - DateTime.Today).Days), appConfig.FullAppName, MessageBoxExButtons.OK, MessageBoxExIcon.Warning);
                        }
                    }

                    // A failed license check ends with -30. Any messages are left to
                    // CheckLicenseValid.
                    if (!AppConfigCheck.CheckLicenseValid(appConfig, null))
                    {
                        return -30;
                    }

                    // start usage log
                    if (appConfig.CreateUsageLog)
                    {
                        appConfig.StartUsageLog();
                    }
                }

                // init third party extensions
                if (appConfig.ContainsExtension("ThirdPartyExtensions"))
                {
                    // The program folder is normalized to end with a backslash, so the length used
                    // below for trimming covers the separator.
                    string thirdPartyExtensionsFolder = FileHelpers.FolderNameWithFinalBSlash(Path.GetFullPath(MiscHelpers.ProgramFolder));
                    string folderName = thirdPartyExtensionsFolder + "Extensions";
                    if (Directory.Exists(folderName))
                    {
                        ImportErrorLogger importErrorLogger = new ImportErrorLogger();
                        try
                        {
                            UniqueList<string> newPaths = new UniqueList<string>();
                            // Every *.Extension file under Extensions, at any depth, is loaded.
                            // Folders the loaded extensions need are gathered in newPaths, and
                            // UniqueList drops any duplicates.
                            appConfig.LoadOptionalExtensionsFromFiles(FileHelpers.GetFiles(folderName, "*.Extension", SearchOption.AllDirectories), importErrorLogger, newPaths);

                            if (newPaths.Count > 0)
                            {
                                // Paths longer than the program folder are cut to their relative
                                // part, so C:\Prog\Extensions\A becomes Extensions\A. The list is
                                // joined with ';' and appended to the probing path so their
                                // assemblies can be resolved.
                                string privatePath = MiscHelpers.GetListString(new List<string>(newPaths.Select(p => p.Length > thirdPartyExtensionsFolder.Length ? p.Substring(thirdPartyExtensionsFolder.Length) : p)), ";");
                                AppDomain.CurrentDomain.AppendPrivatePath(privatePath);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Extension errors are collected rather than thrown, then written to
                            // the global log together in finally, so a bad extension never aborts
                            // startup.
                            importErrorLogger.LogException(exception);
                        }
                        finally
                        {
                            importErrorLogger.GlobalLogErrorIfAny();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
                // Any other failure in config, license or extension setup is logged and ends the
                // run with -50.
                return -50;
            }

            // show splash
            RoundSplashForm splashForm = null;
            if (!testConsistencyOnly)
            {
                // The splash uses the config's splash path, so it can only appear after the config
                // has been read.
                splashForm = new RoundSplashForm(isExpress, appConfig.StartSplashPath);
                splashForm.Show();
                // DoEvents lets the splash paint before the long synchronous initialization blocks
                // the UI thread.
                Application.DoEvents();
            }

            // set service point manager settings
            try
            {
                // These settings allow up to 20 concurrent connections per host and send request
                // bodies without waiting for a 100-Continue reply.
                ServicePointManager.DefaultConnectionLimit = 20;
                ServicePointManager.Expect100Continue = false;
                // Server certificates are accepted only when the TLS check reports no policy
                // errors at all.
                ServicePointManager.ServerCertificateValidationCallback = (c, e, p, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            }
            catch (Exception ex)
            {
                // Failure here only warns, and startup continues with the framework defaults.
                GlobalLog.LogWarning(ex, "Problem with initializing ServicePointManager.");
            }

            // check for update
            Task<ValueTuple<string, string, string, string, RichTextBoxStreamType, Stream>> updateTask = testConsistencyOnly
                ? null
                : Task.Run(() => UpdateHelper.CheckForUpdate(appConfig));

            // init libgo extensions
            try
            {
                // The pool minimum is raised so bursts of background work start without ramp-up
                // delay. For minimums of 8 and 8 both become 20; a completion-port minimum of 50
                // stays 50.
                ThreadPool.GetMinThreads(out int minWorkerThreads, out int minCompletionPortThreads);
                if (minWorkerThreads < 20)
                {
                    ThreadPool.SetMinThreads(20, Math.Max(20, minCompletionPortThreads));
                }

                if (dependencyInitializer != null)
                {
                    // With an initializer supplied, it alone sets up the dependencies and none of
                    // the registrations in the else branch run.
                    dependencyInitializer.InitDependencies(appConfig.UserFolderPath);
                }
                else
                {
                    // setup native lib path
                    EnvironmentHelper.AddDefaultNativeLibFolder();

                    // script compilation
                    ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler());
                    // Data and GDI scripting types are added after the Roslyn compiler is set as
                    // default.
                    ScriptCompiler.AddScriptingTypes(DataScriptingTypes.GetScriptingTypes());
                    ScriptCompiler.AddScriptingTypes(GdiScriptingTypes.GetScriptingTypes());

                    // init GDAL library
                    GDALInitializer.UserConfigFolder = appConfig.UserFolderPath;
                    // GDAL reads its user configuration from the user folder, so that folder is
                    // assigned before InitializeDefault runs.
                    GDALInitializer.InitializeDefault(null);

                    // init Numerics library
                    NumericsInitializer.InitializeDefault();

                    // set default property categories
                    PropBag.SetDefaultCategoryPriorities(PropBag.Categories);

                    // set image loaders
                    ImageDecoderProviderManager.AddProvider(new GdiImageDecoderProvider());
                    // Decoder providers are added one after another in this order.
                    ImageDecoderProviderManager.AddProvider(new DxTexImageDecoderProvider(92));
                    ImageDecoderProviderManager.AddProvider(new WebPImageDecoderProvider());
                    // The image loader is switched to its default only after all decoder providers
                    // are registered.
                    ImageLoaderEx.UseAsDefault();

                    // set cloud dataset loader
                    CloudDatasetLoader.RegisterLoader(new LasCloudDatasetLoader());

                    // add gps readers
                    GpsReaderProvider.RegisterProvider(new LocationServiceGpsReaderProvider());
                    // Two GPS reader providers are registered, the location-service one first.
                    GpsReaderProvider.RegisterProvider(new NmeaGpsReaderProvider());

                    // add feature table loaders
                    FeatureTableLoader.AddProvider(new JsonFeatureTableLoaderProvider());

                    // add file stream readers
                    FileStreamReader.AddProvider(new BinStorageStreamReaderProvider());

                    // add connection providers
                    WrappedDBConnection.AddConnectionProvider(new WrappedOdbcConnectionProvider());
                    // OLE DB is registered only when the helper finds it supported, unlike the
                    // other connection providers, which are always added.
                    RegisterOleDBHelper.RegisterIfSupported();
                    WrappedDBConnection.AddConnectionProvider(new WrappedMicrosoftSqlConnectionProvider());
                    WrappedDBConnection.AddConnectionProvider(new WrappedPgSQLConnectionProvider());
                    WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider());

                    // init tile cache storage factory
                    TileCacheStorageHelpers.AddProvider(new DatabaseTileCacheStorageFactory());

                    // If one of the three SqlGeometry calls throws, the calls after it are
                    // skipped. The error is logged and startup continues.
                    try
                    {
                        // init sql cs geometry converters
                        GeometryConverter.InitSqlGeographyConverter(new SqlGeographyConverter());
                        GeometryConverter.InitSqlGeometryConverter(new SqlGeometryConverter());
                        // init sqlgeometry operator if possible
                        GeometryOperator.SetDefaultGeometryOperator(new SqlGeometryOperator());
                    }
                    catch (Exception e)
                    {
                        GlobalLog.LogError(e, "Could not load SqlGeometry Library.");
                    }
                }

                // cache settings
                if (Environment.Is64BitProcess)
                {
                    // This cache setting is changed only in 64-bit processes; 32-bit processes
                    // keep the existing value.
                    CacheManager.GC_COLLECT_EVERY = 0;
                }

                BandStats.ShowProgress = true;

                // A failure registering these type name mappings is logged but does not abort
                // initialization.
                try
                {
                    // fix serialization type names
                    XmlHelper.AddOldTypeName("QUARONEX.LibViewer.Layer.GCOLayer", "QUARONEX.LibViewer.Extensions.VHReference.Layer.GCOLayer, QUARONEX.LibViewer.Extensions.VHReference");
                    XmlHelper.AddOldTypeName("QUARONEX.LibViewer.Layer.GCOType", "QUARONEX.LibViewer.Extensions.VHReference.GCOType, QUARONEX.LibViewer.Extensions.VHReference");
                }
                catch (Exception ee)
                {
                    GlobalLog.LogError(ee);
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
                // Any other initialization failure is logged and ends with -90, after the splash
                // was shown.
                return -90;
            }

            // load stored credentials, extension states and create help provider
            CredentialStore.Instance.SetUserCredentialsFolder(Path.Combine(appConfig.UserFolderPath, "Credentials"));
            // These paths are built by plain concatenation, so the files land inside the folder
            // only when UserFolderPath ends with a separator.
            GuiHelpers.LoadStoredDirectoryKeys(appConfig.UserFolderPath + "StoredDirectoryKeys.xml");
            appConfig.LoadExtensionStates(appConfig.UserFolderPath + "ExtensionStates.xml");
            // Extensions are initialized only after their stored states have been loaded from the
            // line before.
            appConfig.InitializeExtensions();

            HelpProviderCreator.CreateHelpProvider(isExpress);

            // create map viewer manager
            CyraVelManager mapViewerManager = new CyraVelManager(isExpress, appConfig, cmdArgList);

            try
            {
                // associate window file types, if necessary
                string iconPath = Path.Combine(MiscHelpers.ProgramFolder, "Icons", isExpress ? "CyraVelExpress_Icon.ico" : "CyraVel_Icon.ico");
                string exePath = Application.ExecutablePath;
                // Each readable project extension is registered to this executable with the
                // matching icon. A failure only warns, so startup goes on without associations.
                foreach ((string extension, string description, string typeName) in mapViewerManager.ReadableProjectExtensions)
                {
                    FileAssociation.Associate(extension, typeName, description, iconPath, exePath);
                }
            }
            catch (Exception e)
            {
                GlobalLog.LogWarning(e);
            }

            // delete old log files in background
            ThreadPool.QueueUserWorkItem(obj => appConfig.DeleteOldLogs());

            // Compiles an empty RunScript script on a pool thread, passing the listed types. The
            // result is discarded, so the only effect is doing that compile work off the UI thread
            // ahead of use.
            ThreadPool.QueueUserWorkItem(obj => ScriptCompiler.CompileScript<BaseScript>("public void RunScript(){}",
                typeof(Symbology), typeof(RasterRenderCreator), typeof(RendererType), typeof(MapViewerManager), typeof(DataLayer), typeof(DefinitionQuery)));

            // This is the time left until the 500 ms minimum. After 300 ms of initialization it is
            // 200; after 800 ms it is -300.
            int splashSleep = (int)exitAnimationTime.Subtract(DateTime.Now).TotalMilliseconds;

            // wait for update to be checked
            if (updateTask != null)
            {
                try
                {
                    // wait for at least 500 ms
                    updateTask.Wait(Math.Max(500, splashSleep));
                    // The remaining time is measured again after the wait, so the wait counts
                    // toward the splash minimum and usually brings it to zero or below.
                    splashSleep = (int)exitAnimationTime.Subtract(DateTime.Now).TotalMilliseconds;
                }
                catch (Exception exception)
                {
                    GlobalLog.LogWarning(exception, "Problem with AutoUpdater");
                }
            }

            // A negative remainder means the minimum has already passed, and no sleep happens.
            if (splashSleep > 0)
            {
                Thread.Sleep(splashSleep);
            }

            // The splash is closed before the update prompt or the main form appears. In
            // consistency-only mode it was never created.
            splashForm?.Dispose();

            if (testConsistencyOnly)
            {
                return 0;
            }

            // now really update if desired by the user
            try
            {
                // Result is read only for a task that finished successfully, so a failed or
                // still-running check never blocks or throws here.
                if (updateTask != null && updateTask.Status == TaskStatus.RanToCompletion)
                {
                    var (source, version, updateFile, updater, changeLogFormat, changeLog) = updateTask.Result;
                    // A null update file means no newer version was found.
                    if (updateFile != null)
                    {
                        string infoText = string.Format(ResLibGoStrings.Updater_New_Version_Found, version);
                        // A change log, when available, is shown in its own form; otherwise a
                        // simple yes/no box asks the question.
                        bool installNewVersion =
                            changeLog != null
                            ? new ChangeLogForm(infoText, changeLogFormat, changeLog).ShowDialogEx() == DialogResult.Yes
                            : MessageBoxEx.Show(infoText, appConfig.AppName, MessageBoxExButtons.YesNo, MessageBoxExIcon.Start) == MessageBoxExResult.Yes;

                        if (installNewVersion)
                        {
                            splashForm?.Dispose();
                            // The updater receives the source, the version, the update file and
                            // the original arguments, and this run ends with 200 without opening
                            // the main form.
                            UpdaterHelpers.UpdateProgram(updater, true, source + ":" + version, updateFile, args, false);
                            return 200;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                GlobalLog.LogWarning(exception, "Problem with AutoUpdater");
            }

            try
            {
                // The filter is installed before the loop starts, so it applies to every message
                // the main form's loop processes.
                Application.AddMessageFilter(new SendMouseWheelToUnderlying());

                // Blocks until the main form closes. An exception escaping the loop is logged, and
                // the cleanup below still runs.
                Application.Run(mapViewerManager.Form);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Program exiting");
            }

            try
            {
                // Directory keys are saved to the same path they were loaded from at startup.
                GuiHelpers.SaveStoredDirectoryKeys(appConfig.UserFolderPath + "StoredDirectoryKeys.xml");

                if (LocalizationLearning.LearnMode)
                {
                    try
                    {
                        // Learned localization strings are written to a fixed folder, and only in
                        // learn mode. Its own try keeps a write failure from being reported as a
                        // crash of the whole cleanup.
                        LocalizationLearning.SaveLearned("c:\\Localization");
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Cleanup crashed");
            }

            // Because DoDebugChecks is conditional on DEBUG, this call is dropped entirely from
            // other builds.
            DoDebugChecks(exceptionLogger, dependencyInitializer);

            // save and dispose usage log
            if(appConfig.CreateUsageLog)
                SaveUsageLogHelpers.SaveUsageLog(appConfig.UsageLog, appConfig.UsageLogConfigFilePath, appConfig.LocalUserFolderPath + "Log");

            // A normal run ends with 0, whether or not the usage log was saved.
            return 0;
        }

        /// <summary>
        /// Runs only in DEBUG builds after the main loop has ended. It reports global state that
        /// should be empty by then, one check at a time, through logs and message boxes.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DoDebugChecks(WinFormsExceptionLogger exceptionLogger, IDependencyInitializer dependencyInitializer)
        {
            // global resources
            GeoidHelpers.DisposeUndulation();
            // The global geoid and DEM resources are disposed first, so they do not show up in the
            // leak checks below.
            GlobalDemHelpers.DisposeGlobalDEM();

            // show potential cache leakage
            CacheDebugInfo info = CacheDebugInfo.GenerateInfo();
            // Cache debug info with data opens a form listing the cache entries that are still
            // held.
            if (info.HasData)
            {
                new QUARONEX.LibGo.WinForms.Forms.CacheDebugForm(info).ShowDialogEx();
            }

            // check if remaining entries exists in UndisposedObjectTracker
            string infoAboutUndisposed = UndisposedObjectTracker.GetInfoAboutUndisposed();
            // A null result means the tracker holds no remaining objects.
            if (infoAboutUndisposed != null)
            {
                GlobalLog.LogWarning(null, infoAboutUndisposed);
                MessageBoxEx.Show(infoAboutUndisposed, "Undisposed Objects", MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }

            // check if remaining entries exists in OgrLayerSource
            string infoAboutOpenLayerSources = dependencyInitializer != null ? dependencyInitializer.GetOpenLayerSources() : OgrLayerSource.GetInfoAboutOpenLayerSources();
            if (infoAboutOpenLayerSources != null)
            {
                GlobalLog.LogWarning(infoAboutOpenLayerSources, true);
                MessageBoxEx.Show(infoAboutOpenLayerSources, "Open Layer Sources", MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }

            // check if locking is handled correctly
            int lockCount = CurrentThread.GetCurrentLockCount();
            // Any lock count other than zero on this thread is reported as a locking problem.
            if (lockCount != 0)
            {
                MessageBoxEx.Show(string.Format("LockObjectLockCount currently is '{0}'.", lockCount), "Locking problem", MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }

            // check if any hidden exceptions are logged
            string logOfHiddenExceptions = exceptionLogger.GetLogOfHiddenExceptions();
            // Exceptions the WinForms logger recorded without showing them are listed here.
            if (!String.IsNullOrEmpty(logOfHiddenExceptions))
            {
                MessageBoxEx.Show("The following hidden exceptions occured:\n\n" + logOfHiddenExceptions, "Hidden Exceptions", MessageBoxExButtons.OK, MessageBoxExIcon.Information);
            }
        }
    }
}
