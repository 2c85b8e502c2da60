/*
 * Builds an application's runtime configuration from XML and keeps it for the rest of the process.
 * The static Read*AppConfig methods load the XML from a file, an encrypted file or a string, then
 * hand it to ReadAppConfig. ReadAppConfig checks the locked version, copies settings into private
 * fields and decides which extensions are required and which are optional. Each chosen extension
 * goes through addExtension into a name dictionary, a list that is sorted only when read, and an
 * ExtensionStates object that holds the enabled flags. InitializeExtensions only loads assemblies
 * for extensions already registered by a Read method or LoadOptionalExtensions. User and local
 * folder paths are worked out on first access, and that step may create or fill folders on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using QUARONEX.LibGo.AppRunner;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.Data.AppRunner;
using QUARONEX.LibGo.Xml;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Instances are mutable and use no locking. The folder check and the two extension sorts flip
/// their flags on the first read, so concurrent first reads are not coordinated.
/// </summary>
public sealed class AppConfig
{
    /// <summary>
    /// ReadAppConfig looks up the extension with this name to narrow the Platform32bit and
    /// Platform64bit flags.
    /// </summary>
    public const string RuntimePlatformExtName = "RuntimePlatform";
    public const string QUARONEXSharedAppDataFolder = @"O:\AppData\Share";

    /// <summary>
    /// Both platforms start enabled. ReadAppConfig may import either flag from the config, then
    /// clears one of them when the RuntimePlatform extension names x64 or x86.
    /// </summary>
    private bool platform32bit = true;
    private bool platform64bit = true;

    /// <summary>
    /// The constructor sets both InternalName and MainPackageName from mainPackageName. In
    /// folder-based reading, that name is the root the required-extension closure starts from.
    /// </summary>
    public readonly string InternalName;
    public readonly string MainPackageName;

    /// <summary>
    /// Written through the UserFolderName property, so any change also clears checkedUserFolders
    /// and both folder paths are worked out again.
    /// </summary>
    private string userFolderName;
    /// <summary>
    /// Only stops the error log for a FileNotFoundException in InitializeExtensions. The extension
    /// is still marked invalid.
    /// </summary>
    public bool IgnoreNotFoundExtensions;
    /// <summary>
    /// Null when the config's LockedVersion is empty. When outdated configs are allowed, this is
    /// replaced by the application version; otherwise a mismatch makes ReadAppConfig throw.
    /// </summary>
    private string lockedVersion;
    /// <summary>
    /// When false, checkUserFolders only computes paths and never creates or copies folders.
    /// </summary>
    private bool createUserFolders;
    /// <summary>
    /// Lazy-evaluation flag shared by UserFolderPath and LocalUserFolderPath, so one check fills
    /// both paths.
    /// </summary>
    private bool checkedUserFolders;
    /// <summary>
    /// Both paths end with a directory separator, so callers can append a file name by plain string
    /// concatenation.
    /// </summary>
    private string userFolderPath;
    private string localUserFolderPath;

    private string appName;
    private string releaseName;
    private bool useAppConfig;
    private string startSplash;
    private string customToolbars;
    /// <summary>
    /// Starts as !isDemo. ReadAppConfig always constructs with isDemo true, so this stays false
    /// unless the config sets Licensed or turns UseAppConfig off.
    /// </summary>
    private bool licensed;
    private string comment;
    private string creationDate;
    private string productCode;
    private string upgradeCode;
    private LicenseKeyMode licenseKeyMode;
    private int licenseKeyCount;
    private string defaultLanguage;
    private bool acceptLicensesDialog;
    private bool includeAssemblyXml;
    private bool includeAssemblyPdb;
    private bool createSetup;
    private bool createUsageLog;
    private string usageLogConfigFilePath;

    /// <summary>
    /// ReadAppConfig sets these three together from DefaultUpdateRepository. The public setters can
    /// change them afterwards.
    /// </summary>
    private AutoUpdaterMode autoUpdaterMode;
    private bool allowDisablingUpdater;
    private string defaultUpdateRepository;
    private string overrideUpdateRepository;
    /// <summary>
    /// Created in the constructor around this instance. Every enabled flag, including those set by
    /// addExtension, is stored here.
    /// </summary>
    private readonly ExtensionStates states;
    /// <summary>
    /// Holds the same objects as allExtensions. The dictionary serves name lookups and rejects a
    /// second extension with the same name; the list keeps them for ordered enumeration.
    /// </summary>
    private readonly Dictionary<string, ExtensionConfig> availableExtensions = new();
    private readonly List<ExtensionConfig> allExtensions = new();
    /// <summary>
    /// Set back to false on every add, so the next read of AllExtensions sorts the list in place
    /// once.
    /// </summary>
    private bool allExtensionsSorted;
    private readonly List<ExtensionConfig> optionalExtensions = new();
    private bool optionalExtensionsSorted;
    /// <summary>
    /// Filled only by folder-based resolution in ReadAppConfig; otherwise it stays empty.
    /// </summary>
    private readonly List<ExtensionConfig> optionalRequiredExtensions = new();
    /// <summary>
    /// These defaults survive only when the config has no Languages element.
    /// </summary>
    public readonly List<string> Languages = new() { "en-US", "de-DE" };
    public readonly List<string> Eulas = new();
    public readonly List<string> AdditionalDocs = new();
    /// <summary>
    /// Stopwatch timestamp of the last key check that got past the throttle. The starting -1 fails
    /// the "&gt; 0" test, so the first call is never throttled.
    /// </summary>
    private long lastKeyCheck = -1;
    public string OverrideFullAppName { get; set; }

    /// <summary>
    /// Nothing here touches disk. For example, ("Tool", false, true) gives UserFolderName "Tool",
    /// AppName "Tool", a licensed state and user folders created on first path access.
    /// </summary>
    public AppConfig(string mainPackageName, bool isDemo, bool createUserFolder, string userFolderName = null,
        string oldUserFolderNames = null)
    {
        if (string.IsNullOrEmpty(userFolderName))
            userFolderName = mainPackageName;

        InternalName = mainPackageName;
        MainPackageName = mainPackageName;
        // Assigned through the property, so checkedUserFolders is false and the paths are computed
        // on first read.
        UserFolderName = userFolderName;
        OldUserFolderNames = oldUserFolderNames;

        appName = mainPackageName;
        licensed = !isDemo;
        states = new ExtensionStates(this);

        createUserFolders = createUserFolder;
    }

    public string UserFolderName
    {
        get => userFolderName;
        set
        {
            userFolderName = value;
            // Paths derived from the old name would be stale, so the next UserFolderPath or
            // LocalUserFolderPath read runs checkUserFolders again.
            checkedUserFolders = false;
        }
    }

    public string OldUserFolderNames { get; set; }

    public string LockedVersion => lockedVersion;
    public string InformationalVersion { get; private set; }
    public DateTime? ExpiryDate { get; private set; }
    /// <summary>
    /// The flag is set before checkUserFolders runs, so the check happens at most once per
    /// UserFolderName value, even if it fails.
    /// </summary>
    public string UserFolderPath
    {
        get
        {
            if (!checkedUserFolders)
            {
                checkedUserFolders = true;
                checkUserFolders();
            }
            return userFolderPath;
        }
    }

    /// <summary>
    /// Gives the folder for product-specific files and reports whether it already existed. Without
    /// a product code, the plain user folder is returned.
    /// </summary>
    public string GetProductSpecificUserFolderPath(bool forceCreate, out bool existed)
    {
        string path;
        // With no ProductCode, existed is always reported true. When forceCreate is set, creation
        // goes through FileHelpers instead.
        if (string.IsNullOrWhiteSpace(ProductCode))
        {
            path = UserFolderPath;
            existed = true;
            if (forceCreate)
                FileHelpers.CreateDirectory(path);
        }
        else
        {
            // For example, with UserFolderPath "…\App\" and ProductCode "P1", the result is
            // "…\App\P1", and existed reflects whether that directory is already there.
            path = Path.Combine(UserFolderPath, ProductCode);
            existed = Directory.Exists(path);
        }
        // Only reached for creation in the ProductCode branch, because the other branch sets
        // existed to true.
        if (!existed && forceCreate)
            Directory.CreateDirectory(path);

        return path;
    }

    /// <summary>
    /// Shares the lazy check with UserFolderPath; whichever is read first fills both fields.
    /// </summary>
    public string LocalUserFolderPath
    {
        get
        {
            if (!checkedUserFolders)
            {
                checkedUserFolders = true;
                checkUserFolders();
            }
            return localUserFolderPath;
        }
    }

    public string AppName => appName;
    public string ReleaseName => releaseName;
    public bool UseAppConfig => useAppConfig;

    public string StartSplash => startSplash;
    /// <summary>
    /// The splash name is taken as relative to the library folder. When no splash is configured,
    /// the result is null.
    /// </summary>
    public string StartSplashPath => string.IsNullOrEmpty(startSplash) ? null : Path.Combine(MiscHelpers.QuaronexLibraryFolder, startSplash);
    public string CustomToolbars => customToolbars;
    public bool IsDemo => !licensed;
    public string Comment => comment;
    public string CreationDate => creationDate;
    public string ProductCode => productCode;
    public string UpgradeCode => upgradeCode;
    public string LicenseKeyHint { get; private set; }
    public LicenseKeyMode LicenseKeyMode => licenseKeyMode;
    public int LicenseKeyCount => licenseKeyCount;
    public string DefaultLanguage => defaultLanguage;
    public bool AcceptLicensesDialog => acceptLicensesDialog;
    public bool Platform32bit => platform32bit;
    public bool Platform64bit => platform64bit;
    public bool IncludeAssemblyXml => includeAssemblyXml;
    public bool IncludeAssemblyPdb => includeAssemblyPdb;
    public bool CreateSetup => createSetup;
    public bool CreateUsageLog => createUsageLog;
    public string UsageLogConfigFilePath => usageLogConfigFilePath;
    /// <summary>
    /// The four updater properties are settable, so callers can override what ReadAppConfig derived
    /// from DefaultUpdateRepository.
    /// </summary>
    public AutoUpdaterMode AutoUpdaterMode { get => autoUpdaterMode; set => autoUpdaterMode = value; }
    public bool AllowDisablingUpdater { get => allowDisablingUpdater; set => allowDisablingUpdater = value; }
    public string DefaultUpdateRepository { get => defaultUpdateRepository; set => defaultUpdateRepository = value; }
    public string OverrideUpdateRepository { get => overrideUpdateRepository; set => overrideUpdateRepository = value; }

    /// <summary>
    /// Sorted lazily by CompareExtensionConfigOrder. It returns the live list, so enumerating it
    /// while addExtension runs would fail.
    /// </summary>
    public IEnumerable<ExtensionConfig> AllExtensions
    {
        get
        {
            if (!allExtensionsSorted)
            {
                allExtensions.Sort(CompareExtensionConfigOrder);
                allExtensionsSorted = true;
            }

            return allExtensions;
        }
    }

    /// <summary>
    /// Same lazy sort as AllExtensions, applied to the subset registered as optional.
    /// </summary>
    public IEnumerable<ExtensionConfig> OptionalExtensions
    {
        get
        {
            if (!optionalExtensionsSorted)
            {
                optionalExtensions.Sort(CompareExtensionConfigOrder);
                optionalExtensionsSorted = true;
            }

            return optionalExtensions;
        }
    }

    /// <summary>
    /// Not sorted; the order is whatever order ReadAppConfig added them in.
    /// </summary>
    public IEnumerable<ExtensionConfig> OptionalRequiredExtensions => optionalRequiredExtensions;

    /// <summary>
    /// Orders by Order, then by ordinal name. For example, (0,"B"), (0,"A") and (-1,"Z") sort as Z,
    /// A, B; ordinal comparison also puts "Z" before "a".
    /// </summary>
    private static int CompareExtensionConfigOrder(ExtensionConfig a, ExtensionConfig b)
    {
        var result = a.Order.CompareTo(b.Order);
        if (result == 0)
            return string.Compare(a.ExtensionName, b.ExtensionName, StringComparison.Ordinal);
        return result;
    }

    /// <summary>
    /// Reads Config/InformationalVersion from the file. A missing element or empty text returns
    /// null.
    /// </summary>
    public static string GetVersionFromConfig(string inputFolder, string configFilePath, bool saveAdjustedVersion)
    {
        string version = null;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(configFilePath);

        // The null-conditional means a document without a Config root also returns null instead of
        // throwing.
        var configNode = xmlDoc.SelectSingleNode("Config")?.SelectSingleNode("InformationalVersion");
        if (configNode != null)
        {
            var verVal = configNode.InnerText;
            if (!string.IsNullOrEmpty(verVal))
            {
                const string versionFromPrefix = "From:";
                // For example, "From:out\App.exe" with inputFolder "build" reads the
                // ProductVersion of build\out\App.exe. The prefix match ignores case.
                if (!string.IsNullOrEmpty(inputFolder) &&
                    verVal.StartsWith(versionFromPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    string file = Path.Combine(inputFolder, verVal.Substring(versionFromPrefix.Length));
                    if (File.Exists(file))
                    {
                        // When the referenced file is missing, version stays null. The adjusted
                        // version is written back into the config only when it was resolved and
                        // saveAdjustedVersion is set.
                        version = ApplicationInfo.GetCleanVersion(FileVersionInfo.GetVersionInfo(file).ProductVersion);

                        if (saveAdjustedVersion)
                        {
                            configNode.InnerText = version;
                            xmlDoc.Save(configFilePath);
                        }
                    }
                }
                else
                {
                    // Plain version text is returned as it is. A "From:" value is also returned
                    // raw when inputFolder is empty.
                    version = verVal;
                }
            }
        }
        return version;
    }

    /// <summary>
    /// Callers can edit the copy without changing live state, then commit it with
    /// AcceptExtensionStates.
    /// </summary>
    public ExtensionStates GetStatesCopy()
    {
        return states.CreateCopy();
    }

    /// <summary>
    /// Loads each extension's assembly and loader type, in Order/name order. The optional filter
    /// narrows which extensions are processed, and one extension's failure does not stop the rest.
    /// </summary>
    public void InitializeExtensions(Predicate<ExtensionConfig> filter = null)
    {
        IEnumerable<ExtensionConfig> exts = AllExtensions;
        if (filter != null)
            exts = exts.Where(e => filter(e));

        foreach (var ext in exts)
        {
            try
            {
                // Extensions with neither an assembly nor a loader type are skipped and keep their
                // current IsValid value.
                if (!string.IsNullOrEmpty(ext.AssemblyName) || !string.IsNullOrEmpty(ext.LoaderTypeName))
                {
                    Assembly assembly;
                    try
                    {
                        // The assembly is first loaded by name through normal resolution; any
                        // failure there falls back to "<AssemblyName>.dll" in the library folder.
                        assembly = Assembly.Load(ext.AssemblyName);
                    }
                    catch
                    {
                        assembly = Assembly.LoadFrom(Path.Combine(MiscHelpers.QuaronexLibraryFolder, ext.AssemblyName + ".dll"));
                    }
                    // Without a loader name, the extension name is used as the type name.
                    // throwOnError makes a missing type an exception, which the outer catch
                    // handles.
                    var loaderType = assembly.GetType(ext.LoaderTypeName ?? ext.ExtensionName, true);

                    if (typeof(IExtensionLoader).IsAssignableFrom(loaderType))
                    {
                        ext.ExtensionLoader = (IExtensionLoader)Activator.CreateInstance(loaderType);
                    }
                    else if (typeof(LibGoApp).IsAssignableFrom(loaderType))
                    {
                        // Application types are registered with AppParser instead of being
                        // instantiated, so ExtensionLoader is not set for them.
                        AppParser.AddDefaultAppType(loaderType);
                    }
                    else
                    {
                        throw new Exception("ExtensionLoader for Extension " + ext.ExtensionName +
                                            " has invalid Type.");
                    }
                }
            }
            catch (FileNotFoundException e)
            {
                // A missing assembly marks the extension invalid. It is logged unless
                // IgnoreNotFoundExtensions is set.
                ext.IsValid = false;
                if (!IgnoreNotFoundExtensions)
                    GlobalLog.LogError(e, "Assembly for Extension " + ext.ExtensionName + " was not found.");
            }
            catch (Exception e)
            {
                // Any other failure, including a wrong loader type, marks the extension invalid
                // and is always logged.
                ext.IsValid = false;
                GlobalLog.LogError(e, "Could not initialize Extension: " + ext.ExtensionName);
            }
        }
    }

    /// <summary>
    /// The next five methods only forward to the shared ExtensionStates instance. Their results
    /// therefore reflect whatever addExtension and any accepted copies have set.
    /// </summary>
    public void LoadExtensionStates(string file)
    {
        states.LoadFromFile(file);
    }

    public void SaveExtensionStates(string file)
    {
        states.SaveToFile(file);
    }

    public void AcceptExtensionStates(ExtensionStates newStates)
    {
        states.AcceptStates(newStates);
    }

    public bool IsExtensionEnabled(string extName)
    {
        return states.IsExtensionEnabled(extName);
    }

    public void GetExtensionStatus(string extName, out bool licensed, out bool activated)
    {
        states.GetExtensionStatus(extName, out licensed, out activated);
    }

    public void GetExtensionStatus(string[] extNames, out bool licensed, out bool activated)
    {
        states.GetExtensionStatus(extNames, out licensed, out activated);
    }

    /// <summary>
    /// False when the updater is disabled. When users may disable it, the presence of the marker
    /// file "&lt;UserFolderPath&gt;&lt;ProductCode&gt;.IgnoreUpdates" also turns it off.
    /// </summary>
    public bool CheckForUpdate
    {
        get
        {
            // Plain concatenation works because UserFolderPath ends with a separator. Reading it
            // may also run the folder check for the first time.
            return AutoUpdaterMode != AutoUpdaterMode.Disabled  && (!AllowDisablingUpdater || !File.Exists(UserFolderPath + ProductCode + ".IgnoreUpdates"));
        }
        set
        {
            // Does nothing when the updater is disabled or may not be disabled. Otherwise true
            // deletes the marker file and false creates it empty.
            if (AutoUpdaterMode != AutoUpdaterMode.Disabled  && AllowDisablingUpdater)
            {
                string file = UserFolderPath + ProductCode + ".IgnoreUpdates";
                if (value)
                {
                    FileHelpers.DeleteFile(file);
                }
                else
                {
                    File.Create(file).Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Chooses the base folder for the roaming user folder, then sets both path fields. When
    /// createUserFolders is set, it may also create folders and copy in an older folder's contents.
    /// </summary>
    private void checkUserFolders()
    {
        // Roaming AppData is the fallback base. It is also passed as the old base when migrating
        // into the profile root.
        string custom_folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        // The profile root is read from the process, user and machine environments in that order.
        // When it is not set, a shared folder is used only for the QUARONEX.DE domain and only if
        // that folder exists.
        string profile_set = GetGetEnvironmentVariableAny("CYRAVEL_PROFILE_ROOT");
        if (string.IsNullOrWhiteSpace(profile_set))
        {
            // Wenn es die Userumgebung auf dem Server Ordner gibt, da User im falschen Profil :(
            try
            {
                if (string.Equals(Environment.UserDomainName, "QUARONEX.DE", StringComparison.OrdinalIgnoreCase) && Directory.Exists(QUARONEXSharedAppDataFolder))
                {
                    profile_set = QUARONEXSharedAppDataFolder;
                }
            }
            catch
            {
                // egal.
            }
        }
        // If creating the folder under the profile root fails, the profile root is dropped and
        // roaming AppData is used. The current name is listed first among the old names, so an
        // existing roaming folder with the same name is copied over.
        if (!string.IsNullOrWhiteSpace(profile_set) && createUserFolders && !checkUserFolder(profile_set, UserFolderName, UserFolderName + ";" + OldUserFolderNames, custom_folder))
            profile_set = null;

        string baseFolder;
        if (!string.IsNullOrWhiteSpace(profile_set))
        {
            baseFolder = profile_set;
        }
        else
        {
            baseFolder = custom_folder;
            // Here migration only searches roaming AppData for the old names. The current name is
            // not included, because its own folder would be the target.
            if (createUserFolders)
                checkUserFolder(custom_folder, UserFolderName, OldUserFolderNames, null);
        }

        // For example, with base "C:\Roam" and name "App", the path becomes "C:\Roam\App\" with a
        // trailing separator.
        userFolderPath = Path.Combine(baseFolder, UserFolderName) + Path.DirectorySeparatorChar;


        // localFolder should never be changed.

        var localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        // The local folder always lives under LocalApplicationData, whatever profile root is set.
        if (createUserFolders)
            checkUserFolder(localFolder, UserFolderName, OldUserFolderNames, null);

        localUserFolderPath = Path.Combine(localFolder, UserFolderName) + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Returns the first value that is not null, checking process, then user, then machine scope. A
    /// scope that throws is skipped, and null means the variable was found in none.
    /// </summary>
    private static string GetGetEnvironmentVariableAny(string variable)
    {
        foreach (var scope in new[] { EnvironmentVariableTarget.Process, EnvironmentVariableTarget.User, EnvironmentVariableTarget.Machine })
        {
            try
            {
                var val = Environment.GetEnvironmentVariable(variable, scope);
                // An empty value counts as found here and stops the search. checkUserFolders then
                // treats it as unset through IsNullOrWhiteSpace.
                if (val != null)
                    return val;
            }
            catch { }
        }

        return null;
    }

    /// <summary>
    /// Returns true when the folder exists or was created, even if copying old contents failed. It
    /// returns false only when creating the folder throws.
    /// </summary>
    private static bool checkUserFolder(string basePath, string userFolderName, string oldUserFolderNames, string oldBasePath)
    {
        const string logFolderName = "Log";

        try
        {
            var folder = Path.Combine(basePath, userFolderName);
            // An existing folder is left as it is, and nothing is copied into it.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);

                // copy files from old folders (if any exists)

                try
                {
                    if (!string.IsNullOrEmpty(oldUserFolderNames))
                    {
                        // For example, "App;OldApp" gives ["App", "OldApp"]. A trailing ";" left
                        // by a null OldUserFolderNames gives no empty entry.
                        var oldFolders = oldUserFolderNames.Split([';'], StringSplitOptions.RemoveEmptyEntries);

                        foreach (var of in oldFolders)
                        {
                            string oldFolder;
                            // The current name is never copied from the same base, since that is
                            // the folder just created. It can still be copied from oldBasePath
                            // below.
                            if (!string.Equals(userFolderName, of, StringComparison.OrdinalIgnoreCase))
                            {
                                oldFolder = Path.Combine(basePath, of);
                                if (Directory.Exists(oldFolder))
                                {
                                    FileHelpers.copyDirectory(oldFolder, folder, false, [logFolderName]);
                                    // The first old folder found wins, and the loop stops after
                                    // one copy.
                                    break;
                                }
                            }
                            // For each name, the same base is tried first, then the alternative
                            // base. For example, for "OldApp" it looks in base\OldApp, then in
                            // roaming\OldApp.
                            if (oldBasePath != null && oldBasePath != basePath)
                            {
                                oldFolder = Path.Combine(oldBasePath, of);
                                if (Directory.Exists(oldFolder))
                                {
                                    FileHelpers.copyDirectory(oldFolder, folder, false, [logFolderName]);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed migration only logs a warning. The new folder stays, possibly
                    // partly filled.
                    GlobalLog.LogWarning(ex, "Failed to copy user files from old folder.");
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex, "Could not create user folder in " + basePath);
            return false;
        }
    }


    /// <summary>
    /// Deletes files older than 28 days from the Log folder under LocalApplicationData, for the
    /// current name and each old name. A failure on one file or folder is logged and the rest
    /// continue.
    /// </summary>
    public void DeleteOldLogs()
    {
        try
        {
            // Compared against each file's last write time. For example, run on the 30th, the
            // threshold is the 2nd, so a file last written on the 1st is deleted.
            DateTime thresholdDate = DateTime.Now.AddDays(-28);
            string localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var userFolderNames = new List<string>();
            userFolderNames.Add(UserFolderName);
            if (!string.IsNullOrEmpty(OldUserFolderNames))
                userFolderNames.AddRange(OldUserFolderNames.Split([';'], StringSplitOptions.RemoveEmptyEntries));

            foreach (var folderName in userFolderNames)
            {
                try
                {
                    // Only the local folders are cleaned; log folders under the roaming or
                    // profile-root base are not touched.
                    string logFolder = Path.Combine(localFolder, folderName, "Log");
                    if (Directory.Exists(logFolder))
                    {
                        foreach (var file in Directory.GetFiles(logFolder))
                        {
                            try
                            {
                                if (File.GetLastWriteTime(file) < thresholdDate)
                                {
                                    // File is older than the threshold, delete it
                                    File.Delete(file);
                                }
                            }
                            catch (Exception e)
                            {
                                GlobalLog.LogWarning(e);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    GlobalLog.LogWarning(e);
                }
            }
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e);
        }
    }

    /// <summary>
    /// OverrideFullAppName wins when it is non-empty. Otherwise demo builds get " Demo" appended,
    /// so "Tool" becomes "Tool Demo".
    /// </summary>
    public string FullAppName
    {
        get
        {
            if (!string.IsNullOrEmpty(OverrideFullAppName))
                return OverrideFullAppName;

            if (IsDemo)
                return AppName + " Demo";

            return AppName;
        }
    }

    /// <summary>
    /// The only reader that accepts appConfigFolder, and so the only one that can pull extensions
    /// from .Package and .Extension files. It is also the only one that turns exceptions into a
    /// null result.
    /// </summary>
    public static AppConfig ReadXmlAppConfig(string mainPackageName, string file, string appConfigFolder,
        string appVersion, bool allowOutdated, bool ignoreNotFoundOptional, bool createUserFolder)
    {
        var errorLogger = new ImportErrorLogger();
        try
        {
            ExportImportSettings importSettings;
            var xmlDoc = XmlHelper.LoadFromFile(file, out importSettings);

            return ReadAppConfig(mainPackageName, importSettings, xmlDoc, appVersion, allowOutdated,
                ignoreNotFoundOptional, createUserFolder, appConfigFolder, errorLogger);
        }
        catch (Exception e)
        {
            // The exception is recorded in the import logger instead of rethrown, and the logger
            // reports it in finally.
            errorLogger.LogException(e);
            return null;
        }
        finally
        {
            // Every reader flushes collected import errors to the global log on both success and
            // failure.
            errorLogger.GlobalLogErrorIfAny();
        }
    }

    /// <summary>
    /// Unlike ReadXmlAppConfig, exceptions from reading, decrypting or parsing propagate to the
    /// caller once the logged errors have been flushed.
    /// </summary>
    public static AppConfig ReadEncryptedAppConfig(Encryption encryption, string mainPackageName, string file,
        string appVersion, bool allowOutdated, bool ignoreNotFoundOptional, bool createUserFolder)
    {
        var errorLogger = new ImportErrorLogger();
        try
        {
            // Import settings are rooted at the file's directory, since the decrypted XML has no
            // file of its own.
            var importSettings = new ExportImportSettings(Path.GetDirectoryName(file));

            byte[] encArr;
            using (var fs = File.OpenRead(file))
                encArr = fs.ReadRestOfStream();

            XmlDocument xmlDoc = XmlHelper.LoadFromXml(encryption.DecryptStringFromBytes(encArr));

            return ReadAppConfig(mainPackageName, importSettings, xmlDoc, appVersion, allowOutdated,
                ignoreNotFoundOptional, createUserFolder, null, errorLogger);
        }
        finally
        {
            errorLogger.GlobalLogErrorIfAny();
        }
    }

    /// <summary>
    /// Extensions come only from the file's own Packages, Extensions and Modules elements, because
    /// no folder is passed on.
    /// </summary>
    public static AppConfig ReadNormalAppConfig(string mainPackageName, string file, string appVersion,
        bool allowOutdated, bool ignoreNotFoundOptional, bool createUserFolder)
    {
        var errorLogger = new ImportErrorLogger();
        try
        {
            XmlDocument xmlDoc = XmlHelper.LoadFromFile(file, out ExportImportSettings importSettings);

            return ReadAppConfig(mainPackageName, importSettings, xmlDoc, appVersion, allowOutdated,
                ignoreNotFoundOptional, createUserFolder, null, errorLogger);
        }
        finally
        {
            errorLogger.GlobalLogErrorIfAny();
        }
    }

    public static AppConfig ReadStringAppConfig(string mainPackageName, string xmlData, string appVersion,
        bool allowOutdated, bool ignoreNotFoundOptional, bool createUserFolder)
    {
        var errorLogger = new ImportErrorLogger();
        try
        {
            // No base folder is available for XML given as a string, so the import settings get
            // null.
            var importSettings = new ExportImportSettings(null);

            XmlDocument xmlDoc = XmlHelper.LoadFromXml(xmlData);

            return ReadAppConfig(mainPackageName, importSettings, xmlDoc, appVersion, allowOutdated,
                ignoreNotFoundOptional, createUserFolder, null, errorLogger);
        }
        finally
        {
            errorLogger.GlobalLogErrorIfAny();
        }
    }

    /// <summary>
    /// Copies each setting from the Config element into a new instance, then registers extensions.
    /// Without appConfigFolder, every extension in the document is taken; with it, a closure is
    /// resolved starting from the main package.
    /// </summary>
    public static AppConfig ReadAppConfig(string mainPackageName, ExportImportSettings importSettings,
        XmlDocument xmlDoc, string appVersion, bool allowOutdated, bool ignoreNotFoundOptional,
        bool createUserFolder, string appConfigFolder, ImportErrorLogger errorLogger)
    {
        var configNode = xmlDoc.SelectSingleNode("Config");

        string userFolderName = null;
        XmlHelper.importOptionalValue(importSettings, configNode, "UserFolder", ref userFolderName, errorLogger);
        string oldUserFolderNames = null;
        XmlHelper.importOptionalValue(importSettings, configNode, "OldUserFolders", ref oldUserFolderNames, errorLogger);

        // Constructed as a demo, so licensing depends on the Licensed and UseAppConfig elements
        // imported below.
        AppConfig ret = new AppConfig(mainPackageName, true, createUserFolder, userFolderName, oldUserFolderNames);

        // The config's version is used only when the caller gives none. An unresolved "From:"
        // value is discarded with a warning, and the library version is used instead.
        if (string.IsNullOrEmpty(appVersion))
        {
            XmlHelper.importOptionalValue(importSettings, configNode, "InformationalVersion", ref appVersion,
                errorLogger);

            const string versionFromPrefix = "From:";
            if (!string.IsNullOrEmpty(appVersion) &&
                appVersion.StartsWith(versionFromPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                GlobalLog.LogWarning("AppConfig was loaded without specifying a valid InformationalVersion");
                appVersion = null;
            }
        }

        if (string.IsNullOrEmpty(appVersion))
            appVersion = LibGoVersion.InformationalVersion;

        ret.InformationalVersion = appVersion;

        // Example: LockedVersion "2.1" with appVersion "2.2" throws unless allowOutdated is set,
        // in which case the lock becomes "2.2". An empty LockedVersion means no lock.
        if (XmlHelper.importOptionalValue(importSettings, configNode, "LockedVersion", ref ret.lockedVersion,
                errorLogger))
        {
            if (string.IsNullOrEmpty(ret.lockedVersion))
            {
                ret.lockedVersion = null;
            }
            else if (ret.lockedVersion != appVersion)
            {
                if (allowOutdated)
                    ret.lockedVersion = appVersion;
                else
                    throw new Exception("This AppConfig is locked to Version: " + ret.lockedVersion);
            }
        }
        else
        {
            // A config without any LockedVersion element counts as outdated, and is accepted only
            // when allowOutdated is set.
            if (allowOutdated)
                ret.lockedVersion = appVersion;
            else
                throw new Exception("This AppConfig is outdated.");
        }

        DateTime expiryDate = default(DateTime);
        // ExpiryDate stays null unless the element is present and imported.
        if (XmlHelper.importOptionalValue(importSettings, configNode, "ExpiryDate", ref expiryDate, errorLogger))
            ret.ExpiryDate = expiryDate;

        XmlHelper.importOptionalValue(importSettings, configNode, "Licensed", ref ret.licensed, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "Comment", ref ret.comment, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "CreationDate", ref ret.creationDate, errorLogger);

        XmlHelper.importOptionalValue(importSettings, configNode, "UseAppConfig", ref ret.useAppConfig, errorLogger);
        // Turning UseAppConfig off forces a licensed state, overriding Licensed.
        if (!ret.useAppConfig)
            ret.licensed = true;

        XmlHelper.importOptionalValue(importSettings, configNode, "ProductCode", ref ret.productCode, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "UpgradeCode", ref ret.upgradeCode, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "LicenseKeyMode", ref ret.licenseKeyMode,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "LicenseKeyCount", ref ret.licenseKeyCount,
            errorLogger);
        // Title replaces the default app name, which the constructor set to the main package name.
        XmlHelper.importOptionalValue(importSettings, configNode, "Title", ref ret.appName, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "ReleaseName", ref ret.releaseName, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "Splash", ref ret.startSplash, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "CustomToolbars", ref ret.customToolbars,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "DefaultLanguage", ref ret.defaultLanguage,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "AcceptLicensesDialog",
            ref ret.acceptLicensesDialog, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "Platform32bit", ref ret.platform32bit, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "Platform64bit", ref ret.platform64bit, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "IncludeAssemblyXml", ref ret.includeAssemblyXml,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "IncludeAssemblyPdb", ref ret.includeAssemblyPdb,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "CreateSetup", ref ret.createSetup, errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "CreateUsageLog", ref ret.createUsageLog,
            errorLogger);
        XmlHelper.importOptionalValue(importSettings, configNode, "UsageLogConfigFilePath",
            ref ret.usageLogConfigFilePath, errorLogger);

        string defaultUpdateRepository = null;
        XmlHelper.importOptionalValue(importSettings, configNode, "DefaultUpdateRepository", ref defaultUpdateRepository,
            errorLogger);
        // A non-empty repository turns the updater on in Ask mode and lets users opt out.
        // Otherwise the updater is fully disabled and cannot be toggled.
        if (!string.IsNullOrEmpty(defaultUpdateRepository))
        {
            ret.defaultUpdateRepository = defaultUpdateRepository;
            ret.autoUpdaterMode = AutoUpdaterMode.Ask;
            ret.allowDisablingUpdater = true;
        }
        else
        {
            ret.defaultUpdateRepository = null;
            ret.autoUpdaterMode = AutoUpdaterMode.Disabled;
            ret.allowDisablingUpdater = false;
        }

        // An empty Languages element leaves an empty list, and Language entries without a name are
        // skipped.
        var languagesNode = configNode.SelectSingleNode("Languages");
        if (languagesNode != null)
        {
            ret.Languages.Clear();
            foreach (XmlNode node in languagesNode.SelectNodes("Language"))
            {
                string lang = null;
                if (XmlHelper.importAttribute(importSettings, node, "name", ref lang, errorLogger))
                    ret.Languages.Add(lang);
            }
        }

        // EULAs and AdditionalDocs keep the element text as given, with no trimming or validation
        // here.
        var eulasNode = configNode.SelectSingleNode("EULAs");
        if (eulasNode != null)
        {
            ret.Eulas.Clear();
            foreach (XmlNode node in eulasNode.SelectNodes("EULA"))
            {
                ret.Eulas.Add(node.InnerText);
            }
        }

        XmlNode docsNode = configNode.SelectSingleNode("AdditionalDocs");
        if (docsNode != null)
        {
            ret.AdditionalDocs.Clear();
            foreach (XmlNode node in docsNode.SelectNodes("AdditionalDoc"))
            {
                ret.AdditionalDocs.Add(node.InnerText);
            }
        }

        // Without a folder, every extension in the document is registered. An extension counts as
        // optional if any extension lists it under Optional.
        if (string.IsNullOrEmpty(appConfigFolder))
        {
            Dictionary<string, ExtensionConfig> extensionConfigs = new Dictionary<string, ExtensionConfig>();
            LoadExtensionsFromConfigNode(extensionConfigs, importSettings, configNode, errorLogger);

            UniqueList<string> optionalExtensions = new UniqueList<string>();
            foreach (var ec in extensionConfigs.Values)
            {
                // This sets the initial state, and addExtension below overwrites it. Non-optional
                // extensions end up enabled, and optional ones keep EnableByDefault.
                ret.states.SetExtensionEnabled(ec.ExtensionName, ec.EnableByDefault);
                if (ec.Optional != null)
                        optionalExtensions.AddRange(ec.Optional);
            }
            foreach (var ec in extensionConfigs.Values)
            {
                ret.addExtension(ec, optionalExtensions.Contains(ec.ExtensionName));
            }
        }
        else
        {
            // Folder mode: entries in the document are loaded first, then top-level .Package
            // files, then .Extension files. On a name clash the earlier entry stays and an error
            // is logged.
            Dictionary<string, ExtensionConfig> extensionConfigs = new Dictionary<string, ExtensionConfig>();

            LoadExtensionsFromConfigNode(extensionConfigs, importSettings, configNode, errorLogger);

            LoadExtensionsFromFiles(extensionConfigs, FileHelpers.GetFiles(appConfigFolder, "*.Package", SearchOption.TopDirectoryOnly), errorLogger);
            LoadExtensionsFromFiles(extensionConfigs, FileHelpers.GetFiles(appConfigFolder, "*.Extension", SearchOption.TopDirectoryOnly), errorLogger);

            ExtensionConfig mainPackage;
            // A missing main package stops the read, since it is the root of the required closure.
            if (!extensionConfigs.TryGetValue(mainPackageName, out mainPackage))
                throw new Exception("MainPackage with name '" + mainPackageName + "' not found.");

            Dictionary<string, ExtensionConfig> required = new Dictionary<string, ExtensionConfig>();
            required.Add(mainPackage.ExtensionName, mainPackage);
            // Required is the transitive closure of the main package's Required names; any missing
            // name throws.
            addRequired(extensionConfigs, mainPackage.Required, required);

            Dictionary<string, ExtensionConfig> optional = new Dictionary<string, ExtensionConfig>();
            List<string> notFoundOptional = new List<string>();
            // Optional is collected only from extensions in the required set. Names already
            // required are skipped, and names not found are remembered.
            foreach (var extension in required.Values)
                addOptional(extensionConfigs, extension.Optional, required, optional, notFoundOptional);

            Dictionary<string, ExtensionConfig> optionalRequired = new Dictionary<string, ExtensionConfig>();
            Dictionary<string, ExtensionConfig> optionalOptional = new Dictionary<string, ExtensionConfig>();

            // For each optional extension, its Required names go transitively into
            // optionalRequired and its Optional names into optionalOptional.
            foreach (var ext in optional.Values)
                addOptionalRequiredAndOptional(extensionConfigs, ext, required, optional, optionalRequired, optionalOptional, notFoundOptional);

            if (!ignoreNotFoundOptional && notFoundOptional.Count > 0)
                GlobalLog.LogError("The following optional packages were not found:" + Environment.NewLine +
                                   string.Join(Environment.NewLine, notFoundOptional));

            // A name in both lists is kept only as optional-to-optional, so it is registered as
            // optional.
            foreach (var extName in optionalOptional.Keys)
            {
                if (optionalRequired.Remove(extName))
                    GlobalLog.LogWarning("The extension " + extName +
                                         " is both required to optional and optional to optional.");
            }

            // The four sets do not overlap here, which addExtension needs because its dictionary
            // rejects a second entry with the same name. Required and optional-required extensions
            // are registered as non-optional.
            foreach (var ext in required.Values)
                ret.addExtension(ext, false);
            foreach (var ext in optional.Values)
                ret.addExtension(ext, true);
            foreach (var ext in optionalOptional.Values)
                ret.addExtension(ext, true);
            foreach (var ext in optionalRequired.Values)
                ret.addExtension(ext, false);

            ret.optionalRequiredExtensions.AddRange(optionalRequired.Values);
        }

        // Only the exact strings "x64" and "x86" narrow the platform flags; any other value leaves
        // the imported flags unchanged.
        if (ret.TryGetExtension(RuntimePlatformExtName, out var rpExt))
        {
            if (rpExt.Platform == "x64")
                ret.platform32bit = false;
            else if (rpExt.Platform == "x86")
                ret.platform64bit = false;
        }

        return ret;
    }

    /// <summary>
    /// Adds each named extension, then its own Required names, depth first. Because an extension is
    /// added before the recursion, cyclic Required lists end instead of looping.
    /// </summary>
    private static void addRequired(Dictionary<string, ExtensionConfig> allExtensions, string[] reqExtNames,
        Dictionary<string, ExtensionConfig> required)
    {
        foreach (string reqExtName in reqExtNames)
        {
            if (!required.ContainsKey(reqExtName))
            {
                ExtensionConfig reqExt;
                if (!allExtensions.TryGetValue(reqExtName, out reqExt))
                    throw new Exception("Required package with name '" + reqExtName + "' not found.");

                required.Add(reqExt.ExtensionName, reqExt);
                addRequired(allExtensions, reqExt.Required, required);
            }
        }
    }

    /// <summary>
    /// Only names not already required or optional are considered. A name that cannot be found goes
    /// into notFoundOptional when that list is not null.
    /// </summary>
    private static void addOptional(Dictionary<string, ExtensionConfig> allExtensions, string[] optExtNames,
        Dictionary<string, ExtensionConfig> required, Dictionary<string, ExtensionConfig> optional,
        List<string> notFoundOptional)
    {
        foreach (string optName in optExtNames)
        {
            if (!required.ContainsKey(optName) && !optional.ContainsKey(optName))
            {
                ExtensionConfig optExt;
                if (allExtensions.TryGetValue(optName, out optExt))
                {
                    optional.Add(optExt.ExtensionName, optExt);
                }
                else
                {
                    if (notFoundOptional != null)
                        notFoundOptional.Add(optName);
                }
            }
        }
    }

    /// <summary>
    /// Walks an optional extension's dependencies depth first. Each name is added before recursing,
    /// so cycles end; a missing required dependency throws, while a missing optional one is only
    /// recorded.
    /// </summary>
    private static void addOptionalRequiredAndOptional(Dictionary<string, ExtensionConfig> allExtensions, ExtensionConfig extension,
        Dictionary<string, ExtensionConfig> required, Dictionary<string, ExtensionConfig> optional,
        Dictionary<string, ExtensionConfig> optionalRequired, Dictionary<string, ExtensionConfig> optionalOptional, List<string> notFoundOptional)
    {
        // Names already in required, optional or optionalRequired are skipped, so an extension is
        // never added to optionalRequired twice.
        foreach (string optName in extension.Required)
        {
            if (!required.ContainsKey(optName) && !optional.ContainsKey(optName) && !optionalRequired.ContainsKey(optName))
            {
                ExtensionConfig reqExt;
                if (!allExtensions.TryGetValue(optName, out reqExt))
                    throw new Exception("OptionalRequired package with name '" + optName + "' not found.");

                optionalRequired.Add(reqExt.ExtensionName, reqExt);
                addOptionalRequiredAndOptional(allExtensions, reqExt, required, optional, optionalRequired, optionalOptional, notFoundOptional);
            }
        }

        foreach (string optName in extension.Optional)
        {
            if (!required.ContainsKey(optName) && !optional.ContainsKey(optName) && !optionalOptional.ContainsKey(optName))
            {
                ExtensionConfig optExt;
                if (allExtensions.TryGetValue(optName, out optExt))
                {
                    optionalOptional.Add(optExt.ExtensionName, optExt);
                    addOptionalRequiredAndOptional(allExtensions, optExt, required, optional, optionalRequired, optionalOptional, notFoundOptional);
                }
                else
                {
                    // Here notFoundOptional is used without a null check. ReadAppConfig always
                    // passes a list.
                    notFoundOptional.Add(optName);
                }
            }
        }
    }

    /// <summary>
    /// Files without a Config root are skipped. A file that fails to load is logged by name, and
    /// the remaining files are still processed.
    /// </summary>
    public static void LoadExtensionsFromFiles(Dictionary<string, ExtensionConfig> extensionConfigs, IEnumerable<string> extensionFiles, ImportErrorLogger errorLogger)
    {
        foreach (var file in extensionFiles)
        {
            try
            {
                var xmlDoc = XmlHelper.LoadFromFile(file, out var importSettings);
                var configNode = xmlDoc.SelectSingleNode("Config");
                if (configNode != null)
                    LoadExtensionsFromConfigNode(extensionConfigs, importSettings, configNode, errorLogger);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not load extension from: " + Path.GetFileName(file));
            }
        }
    }

    /// <summary>
    /// Packages are read before Extensions and Modules, so on a name clash within one Config the
    /// Package entry is kept.
    /// </summary>
    public static void LoadExtensionsFromConfigNode(Dictionary<string, ExtensionConfig> extensionConfigs,
        ExportImportSettings importSettings, XmlNode configNode, ImportErrorLogger errorLogger)
    {
        LoadExtensionConfigs(extensionConfigs, importSettings, configNode, "Packages/Package", errorLogger);
        LoadExtensionConfigs(extensionConfigs, importSettings, configNode, "Extensions/Extension", errorLogger);
        LoadExtensionConfigs(extensionConfigs, importSettings, configNode, "Modules/Module", errorLogger);
    }

    /// <summary>
    /// Uses TryAdd, so the first entry with a name stays. Later duplicates only produce an import
    /// error.
    /// </summary>
    public static void LoadExtensionConfigs(Dictionary<string, ExtensionConfig> extensionConfigs,
        ExportImportSettings importSettings, XmlNode configNode, string nodePath, ImportErrorLogger errorLogger)
    {
        foreach (XmlNode extensionNode in configNode.SelectNodes(nodePath))
        {
            var ext = LoadExtensionConfig(importSettings, extensionNode, errorLogger);
            if (ext != null)
            {
                if (!extensionConfigs.TryAdd(ext.ExtensionName, ext))
                    errorLogger.LogError("Error: Multiple extensions with the name: " + ext.ExtensionName);
            }
        }
    }

    /// <summary>
    /// Returns null when the name attribute is missing or parsing fails. In that case callers skip
    /// the element.
    /// </summary>
    public static ExtensionConfig LoadExtensionConfig(ExportImportSettings importSettings, XmlNode extensionNode,
        ImportErrorLogger errorLogger)
    {
        string name = null;
        if (XmlHelper.importAttribute(importSettings, extensionNode, "name", ref name, errorLogger))
        {
            try
            {
                string version = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "version", ref version, errorLogger);
                string platform = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "platform", ref platform,
                    errorLogger);
                string language = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "language", ref language,
                    errorLogger);
                // Defaults when the attribute is missing: enabled by default, order 0, not
                // internal.
                bool enableByDefault = true;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "enableByDefault",
                    ref enableByDefault, errorLogger);
                string assemblyName = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "assembly", ref assemblyName,
                    errorLogger);
                string loaderType = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "loader", ref loaderType,
                    errorLogger);
                string description = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "description", ref description,
                    errorLogger);
                string category = null;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "category", ref category,
                    errorLogger);
                int order = 0;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "order", ref order,
                    errorLogger);
                bool internalExtension = false;
                XmlHelper.importOptionalAttribute(importSettings, extensionNode, "internal", ref internalExtension,
                    errorLogger);

                List<FileEntry> files = new List<FileEntry>();
                // The kind is taken from the element name; any name other than Package or Module
                // counts as an Extension.
                ExtensionType type = extensionNode.Name == "Package" ? ExtensionType.Package
                    : extensionNode.Name == "Module" ? ExtensionType.Module
                    : ExtensionType.Extension;

                // Each File child gives its text as the path, plus optional SubFolder and
                // PatchAppHost attributes.
                foreach (XmlNode fileNode in extensionNode.SelectNodes("File"))
                {
                    string subFolder = null;
                    XmlHelper.importOptionalAttribute(importSettings, fileNode, "SubFolder", ref subFolder, errorLogger);
                    string patchHostArgument = null;
                    XmlHelper.importOptionalAttribute(importSettings, fileNode, "PatchAppHost",
                        ref patchHostArgument, errorLogger);
                    files.Add(new FileEntry(fileNode.InnerText, subFolder, patchHostArgument));
                }

                // Required, NotRequired and Optional children add their name attribute to a list;
                // children without a name are skipped.
                List<string> requiredNames = new List<string>();
                foreach (XmlNode requiredNode in extensionNode.SelectNodes("Required"))
                {
                    string requiredExtName = null;
                    if (XmlHelper.importAttribute(importSettings, requiredNode, "name", ref requiredExtName,
                        errorLogger))
                        requiredNames.Add(requiredExtName);
                }
                List<string> notRequiredNames = new List<string>();
                foreach (XmlNode notRequiredNode in extensionNode.SelectNodes("NotRequired"))
                {
                    string requiredExtName = null;
                    if (XmlHelper.importAttribute(importSettings, notRequiredNode, "name", ref requiredExtName,
                        errorLogger))
                        notRequiredNames.Add(requiredExtName);
                }
                List<string> optionalNames = new List<string>();
                foreach (XmlNode optionalNode in extensionNode.SelectNodes("Optional"))
                {
                    string optionalExtName = null;
                    if (XmlHelper.importAttribute(importSettings, optionalNode, "name", ref optionalExtName,
                        errorLogger))
                        optionalNames.Add(optionalExtName);
                }
                // All lists become arrays, so an extension with no children gets empty arrays
                // instead of null.
                return new ExtensionConfig(name, version, platform, language, description, category,
                    order, internalExtension, enableByDefault,
                    assemblyName, loaderType, type, requiredNames.ToArray(), optionalNames.ToArray(), files.ToArray(),
                    notRequiredNames.ToArray());
            }
            catch (Exception e)
            {
                // The failure is logged with the extension name, and the method falls through to
                // return null.
                GlobalLog.LogError(e, "Could not load extension: " + name);
            }
        }
        return null;
    }

    /// <summary>
    /// Adds optional extensions from the top-level .Package and .Extension files in a folder. Any
    /// exception here, such as a missing folder, is swallowed with no log.
    /// </summary>
    public void LoadOptionalExtensions(string folder, ImportErrorLogger errorLogger)
    {
        try
        {
            LoadOptionalExtensionsFromFiles(FileHelpers.GetFiles(folder, "*.Package", SearchOption.TopDirectoryOnly),
                errorLogger, null);
            LoadOptionalExtensionsFromFiles(
                FileHelpers.GetFiles(folder, "*.Extension", SearchOption.TopDirectoryOnly), errorLogger, null);
        }
        catch { }
    }

    /// <summary>
    /// Each file's directory is recorded in extensionFolders when one is given. A file without a
    /// Config root is skipped before that.
    /// </summary>
    public void LoadOptionalExtensionsFromFiles(IEnumerable<string> extensionFiles, ImportErrorLogger errorLogger, UniqueList<string> extensionFolders)
    {
        foreach (var file in extensionFiles)
        {
            try
            {
                var xmlDoc = XmlHelper.LoadFromFile(file, out var importSettings);
                var configNode = xmlDoc.SelectSingleNode("Config");

                if (configNode == null)
                    continue;

                if (extensionFolders != null)
                {
                    try
                    {
                        string folder = Path.GetDirectoryName(file);
                        extensionFolders.Add(folder);
                    }
                    catch (Exception e)
                    {
                        errorLogger.LogException(e, "Could not determine folder for " + file + ".");
                    }
                }

                // Only Extensions/Extension elements are read here; Packages and Modules in these
                // files are ignored. Every loaded entry is registered as optional.
                loadOptionalExtensionConfigs(importSettings, configNode, "Extensions/Extension", errorLogger);
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not load extension from: " + Path.GetFileName(file));
            }
        }
    }

    /// <summary>
    /// Registers one extension in the dictionary, the full list and, when optional, the optional
    /// list. It also sets its enabled state.
    /// </summary>
    private void addExtension(ExtensionConfig extensionConfig, bool isOptional)
    {
        // Dictionary.Add throws on a name already registered. In LoadOptionalExtensionsFromFiles,
        // that ends the current file through its catch.
        availableExtensions.Add(extensionConfig.ExtensionName, extensionConfig);
        allExtensions.Add(extensionConfig);
        allExtensionsSorted = false;

        if (isOptional)
        {
            optionalExtensions.Add(extensionConfig);
            optionalExtensionsSorted = false;
            // Optional extensions start as EnableByDefault, while non-optional ones are always
            // enabled.
            states.SetExtensionEnabled(extensionConfig.ExtensionName, extensionConfig.EnableByDefault);
        }
        else
        {
            states.SetExtensionEnabled(extensionConfig.ExtensionName, true);
        }
    }

    private void loadOptionalExtensionConfigs(ExportImportSettings importSettings, XmlNode configNode,
        string nodePath, ImportErrorLogger errorLogger)
    {
        foreach (XmlNode extensionNode in configNode.SelectNodes(nodePath))
        {
            var ext = LoadExtensionConfig(importSettings, extensionNode, errorLogger);
            if (ext != null)
                addExtension(ext, true);
        }
    }

    public bool ContainsExtension(string extensionName)
    {
        return availableExtensions.ContainsKey(extensionName);
    }

    public bool TryGetExtension(string extensionName, out ExtensionConfig config)
    {
        return availableExtensions.TryGetValue(extensionName, out config);
    }

    /// <summary>
    /// Falls back to the extension name when the extension is unknown or its localized description
    /// is blank.
    /// </summary>
    public string GetLocalizedExtensionDescription(string extensionName)
    {
        if (availableExtensions.TryGetValue(extensionName, out var extConfig) &&
            !string.IsNullOrWhiteSpace(extConfig.LocalizedDescription))
        {
            return extConfig.LocalizedDescription;
        }

        return extensionName;
    }

    /// <summary>
    /// Returns LocalizedDescriptionEx when the extension exists and its LocalizedDescription is not
    /// blank; otherwise it returns the name.
    /// </summary>
    public string GetLocalizedExtensionDescriptionEx(string extensionName)
    {
        if (availableExtensions.TryGetValue(extensionName, out var extConfig) &&
            !string.IsNullOrWhiteSpace(extConfig.LocalizedDescription))
        {
            return extConfig.LocalizedDescriptionEx;
        }

        return extensionName;
    }

    /// <summary>
    /// True when at least one valid optional extension is a Module or an Extension. Packages never
    /// count as changeable.
    /// </summary>
    public bool HasChangeableExtensions
    {
        get
        {
            foreach (var ext in OptionalExtensions)
            {
                if (ext.IsValid &&
                    (ext.Type == ExtensionType.Module || ext.Type == ExtensionType.Extension))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns true only when the key matches the product code at five positions. Any exception,
    /// such as a bad index or a null product code, is logged and gives false.
    /// </summary>
    public bool IsValidLicenseKey(Encryption enc, string key)
    {
        try
        {
            long timeStamp = Stopwatch.GetTimestamp();

            // Stopwatch.Frequency / 2 is half a second. A second call 0.2 s after the last counted
            // one returns false without checking and does not move lastKeyCheck.
            if (lastKeyCheck > 0 && timeStamp - lastKeyCheck < Stopwatch.Frequency / 2)
                return false;

            lastKeyCheck = timeStamp;

            // The three tables are decrypted from embedded constants with the caller's Encryption,
            // so a different key material gives different tables.
            byte[] keyIndices = enc.DecryptBytes(Convert.FromBase64String("5LH6NwzULIY="));

            byte[] lookupTable = enc.DecryptBytes(Convert.FromBase64String("sQMNC4CyG/QV3iJ1zfvAc2jLAIV4b317d1/hw59E7fGdPMMN+nzr17xeXHyclaWpP4hHlvSUHVKQjnI+2319jAyR0bS9o9EnTjqSYBZzyjcLNkW0vnKAqRrXdB+MILsJYoPPHkI7JVKRNPnK7OPiCa6c2BZNBcMWCkLLyp62xFGFuUgd68I9YMIz6hxmLs6SzDkLu/YFfNx82TT37QS0VHNgYmeTTnahxcqUJuIgtMVe7grAKMpdvEPu+F7h0w+LcJbDsPa+NgElw6SWxYshHoyErOtMgfZNBRmisKdaX97N7huBBKpEeN7eutcFBNg+T4HhAYzq//AsGaDzFwhk1R+8y/IOFyW2"));

            byte[] productIndices = enc.DecryptBytes(Convert.FromBase64String("dOcy/xtiRwM="));

            // The product code and the key are both turned into bytes with FriendlyByteEncoding
            // before the comparison.
            byte[] pkBytes = FriendlyByteEncoding.GetBytes(productCode);
            byte[] keyBytes = FriendlyByteEncoding.GetBytes(key);

            // For each i from 0 to 4, the product-code byte at productIndices[i] is XORed with the
            // lookup entry for key byte 2·keyIndices[i]. The result must equal key byte 2·i+1.
            for (int i = 0; i < 5; i++)
            {
                byte t = (byte)(pkBytes[productIndices[i]] ^ lookupTable[keyBytes[2 * keyIndices[i]]]);
                if (t != keyBytes[2 * i + 1])
                    throw new Exception("Key not valid");
            }

            // The hint keeps only the key's last four characters, so a key shorter than four
            // characters throws and gives false.
            LicenseKeyHint = "????-????-????-" + key.Substring(key.Length - 4);

            return true;
        }
        catch (Exception e)
        {
            GlobalLog.LogWarning(e, "Could not validate license key.");
            return false;
        }
    }

    /// <summary>
    /// Null until StartUsageLog runs.
    /// </summary>
    public UsageLog UsageLog { get; private set; }

    public void StartUsageLog()
    {
        // Calling again does nothing, so there is only one usage log and it is registered with
        // GlobalLog once.
        if (this.UsageLog == null)
        {
            this.UsageLog = new UsageLog(appName, productCode, InformationalVersion);
            GlobalLog.AddLogger(this.UsageLog);
        }
    }

    public void LogUsage(string commandName, uint count = 1)
    {
        // Usage counts are dropped when StartUsageLog has not been called.
        this.UsageLog?.AddUsage(commandName, count);
    }
}
