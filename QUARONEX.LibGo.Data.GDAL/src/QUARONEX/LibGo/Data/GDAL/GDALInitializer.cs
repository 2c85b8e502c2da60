/*
 * Sets up the native GDAL, OGR and PROJ libraries once per process and plugs their implementations
 * into the library's extension points. InitializeDefault first calls RegisterGDALDLLS, which on
 * Linux installs a native library resolver and elsewhere looks for a root folder with data, PROJ
 * and plugin subfolders. It then applies fixed options and reads up to two XML config files into
 * GDAL config options, static settings and CreationOptions. After that it raises the block cache
 * floor, registers all drivers and hooks proxy updates. Only once registration has succeeded does
 * InitializeDefault install the spatial reference, geometry, raster, feature and decoder
 * providers, and both methods return early once their flag is true.
 */
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.CoordinateSystems;
using QUARONEX.LibGo.Data.GDAL.Helpers;
using QUARONEX.LibGo.Data.GDAL.Raster.Algorithms;
using QUARONEX.LibGo.Data.GDAL.Vector;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.GDAL.Raster;
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.Algorithms;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.Vector.Helpers;
using QUARONEX.LibGo.Threading;
using OSGeo.GDAL;

namespace QUARONEX.LibGo.Data.GDAL;

public static partial class GDALInitializer
{
    /// <summary>
    /// GDAL_VERSION names the versioned subfolder that the default root-folder search looks in;
    /// GDAL_DLL is the library name the Linux resolver matches.
    /// </summary>
    public const string GDAL_VERSION = "3.11.4";
    public const string GDAL_DLL = "gdal";
    private static readonly string GDAL_FOLDER_DATA = "gdal-data";
    /// <summary>
    /// The plugin subfolder depends on process bitness, so a 32-bit process looks for plugins-x86
    /// under the located root.
    /// </summary>
    private static readonly string GDAL_FOLDER_PLUGIN = Environment.Is64BitProcess ? "plugins-x64" : "plugins-x86";
    /// <summary>
    /// 300 * 1024 * 1024 = 314,572,800 bytes, which still fits in int before it is widened to long;
    /// it is used only as a floor, so a larger cache already set is left alone.
    /// </summary>
    private static readonly long GDAL_MIN_CACHE = 300 * 1024 * 1024; // 300 MB
    /// <summary>
    /// Folder of a second, per-user config file; it is read only if set before RegisterGDALDLLS
    /// runs, and its values are applied after the library file, so they win.
    /// </summary>
    public static string UserConfigFolder;
    public static bool InitializedDefault { get; private set; } = false;
    /// <summary>
    /// Maps a driver name to option names and values, filled from the CreationOptions elements of
    /// the config files; a key repeated in a later file replaces the earlier value.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> CreationOptions = new();
    public static bool RewindPolygonOnWriteShapeBin = false;
    /// <summary>
    /// Stays Buffer unless GDAL_ADVISE_READ_MODE in a config file parses, case-insensitively, to
    /// another GdalAdviseReadMode value.
    /// </summary>
    public static GdalAdviseReadMode AdviseReadMode = GdalAdviseReadMode.Buffer;

    /// <summary>
    /// Null before any attempt, true after success and false after a failed attempt; false lets a
    /// later call try again, while true short-circuits.
    /// </summary>
    public static bool? GDALDLLSRegistered { get; private set; }

    public static bool InitializeDefault(IEnumerable<string> possibleRootFolders = null)
    {
        // Registration must succeed before any provider is installed; if RegisterGDALDLLS throws,
        // the exception passes through with InitializedDefault still false, so a later call starts
        // over.
        if (InitializedDefault)
            return true;

        // Set before registration, so the variable is already in the process environment when GDAL
        // and PROJ start up.
        EnvironmentHelper.SetEnvVar("PROJ_IGNORE_CELESTIAL_BODY", "YES");
        var ok = RegisterGDALDLLS(possibleRootFolders);
        if (ok)
        {
            SpatRefHelpers.Initialize(new GDALSpatRefFactory(1000), new GDALReprojectionFactory(1000));
            // One thin-plate-spline factory instance is passed for both roles
            // ThinPlateSplineHelpers takes.
            var thsp = new GDALThinPlateSplineFactory(1000);
            ThinPlateSplineHelpers.Initialize(thsp, thsp);

            GeometryOperator.SetDefaultGeometryOperator(new GeosGeometryOperator(300));
            GeometryConverter.Initialize(
                new GDALWkbGeometryConverter(1000),
                new GDALEWkbGeometryConverter(1000),
                new GDALGpkgGeometryConverter(1000),
                new GDALWktGeometryConverter(1000),
                new GDALGmlGeometryConverter(1000),
                new GDALShapeGeometryConverter(1000)
            );

            RasterCreator.AddProvider(new GDALRasterReaderProvider(1000));
            FeatureTableLoader.AddProvider(new GeocodingFeatureTableLoaderProvider(100));
            FeatureTableLoader.AddProvider(new GDALFeatureTableLoaderProvider(1000));
            FeatureTableLoader.SetGpxDatasetCreator(new GDALGpxDatasetCreator(1000));
            RasterAlgorithms.Initialize(new GDALContourLines(1000));
            ImageDecoderProviderManager.AddProvider(new GDALImageDecoderProvider(200));

            // Set last, so an exception from any provider setup above leaves the flag false and
            // the whole sequence runs again on the next call.
            InitializedDefault = true;
        }
        return ok;
    }

    // Helper class for finding GDAL
    public sealed class PossibleRootFolders : IEnumerable<string>
    {
        private readonly string runFolder;
        private readonly string version;

        /// <summary>
        /// runFolder is normalised to end with a backslash so the string concatenation in
        /// GetEnumerator builds valid paths; for example a run folder of D:\app gives D:\app\GDAL\
        /// as the first candidate.
        /// </summary>
        public PossibleRootFolders(string runFolder, string version)
        {
            this.runFolder = FileHelpers.FolderNameWithFinalBSlash(runFolder);
            this.version = version;
        }

        /// <summary>
        /// Yields candidates lazily in a fixed order: subfolders of the run folder, then versioned
        /// folders on drives C and D, then unversioned GDAL folders one and two levels up, then
        /// versioned GDAL folders from the run folder up to three levels, and last a fixed share
        /// path; LocateRootFolder stops at the first that exists.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            yield return runFolder + @"GDAL\";
            yield return runFolder + @"dlls\GDAL\";
            yield return runFolder + @"dlls\ThirdParty\GDAL\";
            yield return @"C:\GDAL\" + version + @"\";
            yield return @"D:\GDAL\" + version + @"\";
            yield return runFolder + @"..\GDAL\";
            yield return runFolder + @"..\..\GDAL\";
            yield return runFolder + @"GDAL\" + version + @"\";
            yield return runFolder + @"..\GDAL\" + version + @"\";
            yield return runFolder + @"..\..\GDAL\" + version + @"\";
            yield return runFolder + @"..\..\..\GDAL\" + version + @"\";
            yield return @"N:\Units\TCU_IP\SW-Tools-QUARONEX\GDAL\" + version + @"\";
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Either returns true or throws an exception wrapping the cause after setting
    /// GDALDLLSRegistered to false. Every config option is set before Gdal.AllRegister, so the
    /// drivers see them when they are registered.
    /// </summary>
    public static bool RegisterGDALDLLS(IEnumerable<string> possibleRootFolders = null)
    {
        // Only do this the first time only
        if (GDALDLLSRegistered.HasValue && GDALDLLSRegistered.Value)
            return true;

        try
        {
            // The resolver must be in place before the first call into GDAL loads the library.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && !GDALDLLSRegistered.HasValue)
                NativeLibrary.SetDllImportResolver(typeof(GeosNativeMethods).Assembly, LinuxResolveGeosDllImport);

            if (!EnvironmentHelper.IsLinux)
            {
                try
                {
                    // With no list from the caller, the search starts from the program folder and
                    // GDAL_VERSION.
                    possibleRootFolders ??= new PossibleRootFolders(MiscHelpers.ProgramFolder, GDAL_VERSION);
                    var root = LocateRootFolder(possibleRootFolders);
                    if (root != null)
                    {
                        // Each subfolder is applied only if it exists, so a root that holds only
                        // some of gdal-data, proj-data and the plugin folder is still used for
                        // what it has.
                        var gdalData = Path.Combine(root, GDAL_FOLDER_DATA);
                        if (Directory.Exists(gdalData))
                            Cpl.SetConfigOption("GDAL_DATA", gdalData);

                        var projData = Path.Combine(root, "proj-data");
                        if (Directory.Exists(projData))
                        {
                            // The PROJ folder goes to three places: the library's spatial
                            // reference helpers, the PROJ_LIB option and PROJ's search paths.
                            SpatRefHelpers.SetProjDataFolderPath(projData);
                            Cpl.SetConfigOption("PROJ_LIB", projData);
                            Cpl.SetPROJSearchPaths([projData]);
                        }

                        var gdalPlugin = Path.Combine(root, GDAL_FOLDER_PLUGIN);
                        if (Directory.Exists(gdalPlugin))
                            Cpl.SetConfigOption("GDAL_DRIVER_PATH", gdalPlugin);
                    }
                }
                catch (Exception ex)
                {
                    // Folder setup problems are only logged as a warning, and registration goes on
                    // without those paths.
                    GlobalLog.LogWarning(ex, "There was a problem setting up GDAL folders");
                }
            }

            // With the flag at 0, OGR returns curved geometries as linear approximations instead
            // of curve types.
            OSGeo.OGR.Ogr.SetNonLinearGeometriesEnabledFlag(0);
            var osmConfigFile = Path.Combine(MiscHelpers.ProgramFolder, "osmconf.ini");
            if (File.Exists(osmConfigFile))
                Cpl.SetConfigOption("OSM_CONFIG_FILE", osmConfigFile);

            Cpl.SetConfigOption("ECW_CACHE_MAXMEM",
                Environment.Is64BitProcess ? "1000000000" : "200000000");
            Cpl.SetConfigOption("TIFF_USE_OVR", "TRUE");

            if (Environment.Is64BitProcess)
                Cpl.SetConfigOption("PGEO_DRIVER_TEMPLATE",
                    "DRIVER=Microsoft Access Driver (*.mdb, *.accdb);DBQ=%s");

            try
            {
                // The library-wide file is read first and the user file second, so a key present
                // in both ends with the user file's value, for config options, static settings and
                // creation options alike.
                var configFiles = new List<string>(2);
                var defFile = Path.Combine(MiscHelpers.QuaronexLibraryFolder, "QUARONEX.LibGo.Data.GDAL_Config.xml");
                if (File.Exists(defFile)) configFiles.Add(defFile);
                if (!string.IsNullOrEmpty(UserConfigFolder))
                {
                    var config = Path.Combine(UserConfigFolder, "QUARONEX.LibGo.Data.GDAL_Config.xml");
                    if (File.Exists(config)) configFiles.Add(config);
                }
                foreach (var file in configFiles)
                {
                    try
                    {
                        // A missing name, value or driver attribute, malformed XML or an
                        // unparsable number throws inside this try. That logs the file and skips
                        // its remaining entries, while options already applied from it stay set.
                        var doc = new XmlDocument();
                        doc.Load(file);
                        var options = doc.SelectNodes("GDALConfig/ConfigOption");
                        foreach (XmlNode node in options)
                        {
                            var key = node.Attributes["name"].Value;
                            var val = node.Attributes["value"].Value;

                            if ("OGR_MAX_CONSECUTIVE_ERRORS".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Clamped to at least 1, so a value of 0 or -5 becomes 1; parsed
                                // with the invariant culture.
                                MaxConsecutiveErrors = Math.Max(1, int.Parse(val, CultureInfo.InvariantCulture));
                            }
                            else if ("LIBGO_COLLECT_STACKTRACES_UNDISPOSED".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                CollectStackTrace = "YES".Equals(val, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else if ("LIBGO_SHAPE_REWIND_ON_WRITE".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                RewindPolygonOnWriteShapeBin = "YES".Equals(val, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else if ("LIBGO_SHAPE_ORGANIZE_POLYGONS".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Both the shapefile and the GML polygon modes fall back to Skip
                                // when the text is not recognised.
                                OrganizePolygonModeShapeBin = ParseOrganizePolygonMode(val, OrganizePolygonMode.Skip);
                            }
                            else if ("LIBGO_GML_ORGANIZE_POLYGONS".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                OrganizePolygonModeGml = ParseOrganizePolygonMode(val, OrganizePolygonMode.Skip);
                            }
                            else if ("LIBGO_TRY_FIX_TOWGS84".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                LibGoTryFixTOWGS84 = "YES".Equals(val, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else if ("LIBGO_ALLOW_CHANGING_GEOOPCHECKMODE".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                GeometryOperator.AllowUserToSetDefaultGeoOpCheckMode = "YES".Equals(val, StringComparison.InvariantCultureIgnoreCase);
                            }
                            else if ("VECTOR_MBTILES_MAXZOOM".Equals(key, StringComparison.InvariantCultureIgnoreCase)) 
                            {
                                VectorMBTilesMaxZoom = int.Parse(val);
                            }
                            else if ("GDAL_NUM_THREADS".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // DEFAULT is replaced by the worker thread count, so 8 workers
                                // give GDAL_NUM_THREADS=8.
                                if ("DEFAULT".Equals(val, StringComparison.OrdinalIgnoreCase))
                                    val = ApplicationInfo.WorkerThreadCount.ToString();
                                Cpl.SetConfigOption(key, val);
                            }
                            else if ("GDAL_ADVISE_READ_MODE".Equals(key, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Case-insensitive enum parse; an invalid value is logged and the
                                // previous mode is kept.
                                if (Enum.TryParse<GdalAdviseReadMode>(val, true, out var parsedMode))
                                    AdviseReadMode = parsedMode;
                                else
                                    GlobalLog.LogWarning("Invalid AdviseReadMode " + val);
                            }
                            else
                            {
                                // Any other key goes straight to GDAL; on Linux the text JP2ECW is
                                // removed from GDAL_SKIP, so "JP2ECW HDF4" becomes " HDF4".
                                if ("GDAL_SKIP".Equals(key, StringComparison.InvariantCultureIgnoreCase) && EnvironmentHelper.IsLinux)
                                    val = val.Replace("JP2ECW", string.Empty);
                                Cpl.SetConfigOption(key, val);
                            }
                        }
                        options = doc.SelectNodes("GDALConfig/CreationOptions");
                        foreach (XmlNode node in options)
                        {
                            var driver = node.Attributes["driver"].Value;
                            // A driver already seen in an earlier element or file keeps its inner
                            // dictionary, and the new options are merged into it.
                            if (!CreationOptions.TryGetValue(driver, out var d))
                            {
                                d = [];
                                CreationOptions.Add(driver, d);
                            }
                            foreach (XmlNode cNode in node.SelectNodes("ConfigOption"))
                            {
                                var key = cNode.Attributes["name"].Value;
                                var val = cNode.Attributes["value"].Value;
                                // TryAdd followed by the indexer means a repeated option name
                                // overwrites, so the last occurrence wins.
                                if (!d.TryAdd(key, val))
                                    d[key] = val;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalLog.LogError(ex, "Problem reading " + file);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-file loop, such as resolving the library
                // folder, so config problems do not stop registration.
                GlobalLog.LogError(ex, "Problem reading QUARONEX.LibGo.Data.GDAL_Config.xml");
            }

            // Make sure we have some cash for gdal
            if (Gdal.GetCacheMax64() < GDAL_MIN_CACHE)
                Gdal.SetCacheMax64(GDAL_MIN_CACHE);
            // Drivers are registered only after the options above are set, since GDAL reads
            // options such as GDAL_DRIVER_PATH and GDAL_SKIP while registering.
            Gdal.AllRegister();
            // Publishes the GdalHelpers instance to code that reaches GDAL through IGdalHelpers.
            Singleton<IGdalHelpers>.Instance = GdalHelpers.Instance;

            // Marked as registered before the remaining hooks run; if one of them throws, the
            // catch below resets the flag to false.
            GDALDLLSRegistered = true;
            CacheManagerEntry.AddInfoProvider(new GDALCacheUsageInfoProvider());
            FS.AddProvider(new VsiFileSystemHandlerProvider());
            // Subscribe first and then apply once, so the current proxy settings reach GDAL
            // without waiting for a change.
            WebRequestHelper.ProxySettingsChanged += UpdateProxySettings;
            UpdateProxySettings();
        }
        catch (Exception ex)
        {
            GDALDLLSRegistered = false;
            throw new Exception("Could not initialize GDAL.", ex);
        }
        return true;
    }

    /// <summary>
    /// On Linux, requests for gdal go to libgdal.so.32 (Debian ships only the versioned file) and
    /// requests for geos_c to libgeos_c.so.1. After one failed GEOS load,
    /// later requests get IntPtr.Zero at once, which leaves resolution to the runtime's default
    /// search.
    /// </summary>
    private static IntPtr LinuxResolveGeosDllImport(string libraryName, Assembly assembly, DllImportSearchPath? searchPath) 
    {
        if (GDAL_DLL.Equals(libraryName))
            return NativeLibrary.TryLoad("libgdal.so.32", assembly, searchPath, out var gdal) ? gdal : IntPtr.Zero;
        // Uses Load rather than TryLoad so that the failure's exception can be logged once.
        if ("geos_c".Equals(libraryName) && !geosLibraryFailed)
        {
            try
            {
                // Limited to what is known to work and is tested
                return NativeLibrary.Load("libgeos_c.so.1", assembly, searchPath);
            }
            catch (Exception ex)
            {
                geosLibraryFailed = true;
                GlobalLog.LogWarning(ex, "Failed to load libgeos_c.so.1 using DllImportResolver.");
                return IntPtr.Zero;
            }
        }
        // Any other library name is left to the runtime's default search.
        return IntPtr.Zero;
    }

    /// <summary>
    /// Once the resolver sets this, it no longer tries to load GEOS.
    /// </summary>
    private static bool geosLibraryFailed = false;
    /// <summary>
    /// Set from LIBGO_COLLECT_STACKTRACES_UNDISPOSED in the config files; stays off unless a file
    /// sets it to YES.
    /// </summary>
    internal static bool CollectStackTrace = false;

    /// <summary>
    /// Calls to these two methods are removed at compile time unless ENABLE_DEBUG_CHECKS is defined
    /// where they are called.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    internal static void TrackInstanceIfOwned(IGdalObject obj)
    {
        // Only objects that own their native handle are tracked; a stack trace is attached only
        // when CollectStackTrace is on, and null is passed otherwise.
        if (obj.IsOwned)
        {
            // Track the object
            UndisposedObjectTracker.TrackObject(obj, CollectStackTrace ? Environment.StackTrace : null);
        }
    }
    /// <summary>
    /// Removes an object from the tracker so it no longer counts as undisposed.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CHECKS")]
    internal static void StopTracking(IGdalObject obj) 
    {
        // Stop tracking the object
        UndisposedObjectTracker.StopTracking(obj);
    }

    /// <summary>
    /// Matches case-insensitively; DEFAULT maps to AssumeNothing rather than to defaultMode, which
    /// is returned only for unrecognised text such as a misspelt value.
    /// </summary>
    private static OrganizePolygonMode ParseOrganizePolygonMode(string value, OrganizePolygonMode defaultMode)
    {
        if ("DEFAULT".Equals(value, StringComparison.InvariantCultureIgnoreCase))
            return OrganizePolygonMode.AssumeNothing;
        else if ("NO_SELF_INTERSECTION".Equals(value, StringComparison.InvariantCultureIgnoreCase))
            return OrganizePolygonMode.AssumeNoSelfIntersection;
        else if ("ONLY_CCW".Equals(value, StringComparison.InvariantCultureIgnoreCase))
            return OrganizePolygonMode.AssumeCorrectOrientation;
        else if ("CCW_INNER_JUST_AFTER_CW_OUTER".Equals(value, StringComparison.InvariantCultureIgnoreCase))
            return OrganizePolygonMode.AssumeCorrectOrientationAndOrder;
        else if ("SKIP".Equals(value, StringComparison.InvariantCultureIgnoreCase))
            return OrganizePolygonMode.Skip;
        else
            return defaultMode;
    }

    /// <summary>
    /// Walks the sequence in order and returns the full path of the first candidate that exists, or
    /// null if none does.
    /// </summary>
    private static string LocateRootFolder(IEnumerable<string> possibleRootFolders)
    {
        foreach (var folder in possibleRootFolders)
        {
            if (Directory.Exists(folder))
            {
                return FileHelpers.GetFullPath(folder);
            }
        }
        return null;
    }

    /// <summary>
    /// Maps WebRequestHelper.ProxySettings onto GDAL's HTTP proxy options; null settings leave the
    /// current options unchanged.
    /// </summary>
    public static void UpdateProxySettings()
    {
        var ps = WebRequestHelper.ProxySettings;
        if (ps is { })
        {
            if (ps.Usage != ProxyUsage.Disabled)
            {
                string proxyAddress;
                string proxyLogin;
                if (ps.Usage == ProxyUsage.SystemProxy)
                {
                    // Get the system proxy
                    var proxy = WebRequest.GetSystemWebProxy();
                    
                    Uri proxyUri = null;
                    if (proxy is WebProxy p) 
                        proxyUri = p.Address;
                    if (proxyUri == null)
                    {
                        // MSDN suggests that we can get the people set this to null if the proxy has been disabled
                        // However, WinInet.dll doesn't seem to pick this up so manually calculating for a non-proxied URL
                        // gets around that issue.
                        var testUri = new Uri("http://www.microsoft.com");
                        // The lookup runs through RunTaskWithTimeout with the limit 1000.
                        proxyUri = RunTaskWithTimeout.Run(() => proxy.GetProxy(testUri), 1000);
                        // Is proxy just our test URI -> if so, we have no proxy
                        if (proxyUri == testUri)
                            proxyUri = null;
                    }
                    // Only host and port are passed, so a proxy on host H at port 8080 gives
                    // "H:8080" and the scheme and path are dropped; with no proxy the address is
                    // empty.
                    if (proxyUri != null)
                        proxyAddress = proxyUri.Host + ":" + proxyUri.Port;
                    else
                        proxyAddress = string.Empty;
                }
                else
                {
                    // Use the custom address
                    proxyAddress = ps.CustomProxyAddress;
                }

                // System credentials send a bare ":", an empty user and password; Custom sends the
                // stored string; any other choice sends nothing.
                if (ps.Credentials == ProxyCredentials.System)
                    proxyLogin = ":";
                else if (ps.Credentials == ProxyCredentials.Custom)
                    proxyLogin = ps.CustomProxyCredentials;
                else
                    proxyLogin = string.Empty;

                // All three options are set even when the address is empty.
                SetConfigOption("GDAL_HTTP_PROXY", proxyAddress);
                SetConfigOption("GDAL_HTTP_PROXYUSERPWD", proxyLogin);
                SetConfigOption("GDAL_PROXY_AUTH", "ANY");

                // LibTiff / libcurl doesn't support use of system proxy if given explicit, but empty proxy parameter
                // http://www.opendem.info/arc2_tiff_random_access.html
                // http://www.gdal.org/frmt_wms.html
                // http://lists.maptools.org/pipermail/gdal-dev/2008-August/018528.html
                // http://curl.haxx.se/mail/lib-2008-08/0319.html
                // http://curl.haxx.se/libcurl/c/CURLOPT_NOPROXY.html
            }
            else
            {
                // Disabled clears the address and the login, while GDAL_PROXY_AUTH keeps its
                // earlier value.
                SetConfigOption("GDAL_HTTP_PROXY", "");
                SetConfigOption("GDAL_HTTP_PROXYUSERPWD", "");
            }
        }
    }

    /// <summary>
    /// Lets callers set a GDAL config option through this class.
    /// </summary>
    public static void SetConfigOption(string key, string val) => Cpl.SetConfigOption(key, val);
    /// <summary>
    /// Takes megabytes and multiplies in long, so 4096 MB gives 4,294,967,296 bytes without int
    /// overflow; unlike the startup check, this can also lower the cache.
    /// </summary>
    public static void SetGdalMaxCache(int gdalCacheMB) => Gdal.SetCacheMax64(gdalCacheMB * 1024L * 1024L);
}
