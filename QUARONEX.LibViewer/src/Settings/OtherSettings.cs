/*
 * Holds the viewer's general, handling, raster, directory, proxy and cache options and shows them
 * in a property grid through a property bag. Many properties pass straight through to shared
 * static state (RasterReadingWriting, GuiHelpers) or to a per-machine SystemDependantSettings
 * object, so setting them takes effect at once. Cache sizes and proxy values only take effect when
 * ApplySettings runs, and only if a setter has raised SettingsChanged since the last apply. The
 * constructor registers the properties with the bag, attaches list converters, then computes
 * visibility. UpdatePropBagVisibility must be re-run after values it depends on change, such as
 * ProxyUsage or ProxyCredentials.
 */
using QUARONEX.LibGo;
using QUARONEX.LibGo.ComputeDevice;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag.Helpers;
using QUARONEX.LibGo.PropertyBag.Localization;
using QUARONEX.LibGo.PropertyBag.TypeConverter;
using QUARONEX.LibGo.Threading;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.UITypeEditors;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ThreadSafeCacheManager = QUARONEX.LibGo.Data.Raster.ThreadSafeCacheManager;


namespace QUARONEX.LibViewer.Settings
{
    /// <summary>
    /// Each [PropGrid] property becomes a property bag entry looked up by its property name string,
    /// so renaming a property means updating every PropBag["..."] key below.
    /// </summary>
    public class OtherSettings : BaseSettings
    {
        /// <summary>
        /// Category keys used in [Category] attributes and constructor calls; the strings also
        /// serve as grouping keys, so changing one regroups the entries that use it.
        /// </summary>
        public const string CategoryKeyGeneral = "General";
        public const string CategoryKeyFilter = "Filter";
        public const string CategoryKeyProxy = "Proxy";
        public const string CategoryKeyCacheSettings = "CacheSettings";
        public const string CategoryKeyHandlingSettings = "Handling";
        public const string CategoryKeyRasterSettings = "Raster Settings";
        public const string CategoryKeyRasterDirectories = "Directories";

        /// <summary>
        /// May be null; the getters and visibility rules check for null, with CheckForUpdate
        /// reading false and most other entries staying visible in that case.
        /// </summary>
        private readonly AppConfig appConfig;
        /// <summary>
        /// Shared by the EncryptionAttribute on the ProxyPassword entry and by ApplySettings, which
        /// decrypts the stored password with it, so both sides must use this one instance.
        /// </summary>
        private readonly Encryption proxyPwEnc;
        private bool ignoreSettingsSavedInProjects;
        private string centralProjectsDirectory;
        private ProxyUsage proxyUsage;
        private string proxyAddress;
        private bool proxyUseCredentials;
        /// <summary>
        /// proxyPassword holds the value as the property bag stores it and is only decrypted in
        /// ApplySettings.
        /// </summary>
        private string proxyUserName, proxyPassword;
        private float zoomToFlightTime = 2;

        /// <summary>
        /// Starts true so the first ApplySettings call always pushes cache and proxy values, even
        /// if no setter ran.
        /// </summary>
        public bool SettingsChanged { get; private set; } = true;

        [PropGrid]
        public bool CloseToolWindowsOnSuccess { get; set; } = true;

        [PropGrid]
        public bool ShowRecentProjects { get; set; } = true;

        [PropGrid]
        public string DefaultVectorFormat { get; set; } = "gpkg";

        [PropGrid] public bool LoadKMLAsGraphics { get; set; } = true;

        [PropGrid]
        public bool ShowWarningWhenIgnoringProjectSettings { get; set; } = true;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public double ZoomFactor { get; set; } = 1.5D;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public double PanFactor { get; set; } = .5D;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public bool InvertMouseWheelZoom { get; set; } = true;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public bool IncludeBackgroundInLayerSelect { get; set; } = true;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public bool OpenIdentifyFromFeatureSearch { get; set; } = true;

        /// <summary>
        /// Editor limits of 0 to 10 match the clamp in the setter, so values set from code are kept
        /// in the same range.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyHandlingSettings), NumberEditorInfo(0, 10, 2)]
        public float ZoomToFlightTime
        {
            get { return zoomToFlightTime; }
            set
            {
                // Out-of-range values are clamped, not rejected: 12 becomes 10 and -1 becomes 0.
                if (value < 0) value = 0;
                else if (value > 10) value = 10;
                zoomToFlightTime = value;
            }
        }

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public bool AlwaysKeepScaleWhenSwitchingFeatures { get; set; }

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public int SpecificMapScale { get; set; } = 10000;

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public bool PromptGraphicsLayerName { get; set; }

        /// <summary>
        /// Mapped onto SelectedFeaturesCountColumn and hidden from the grid, so older stored values
        /// of this bool still load.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        [NotExportable, Browsable(false), Obsolete]
        public bool SelectedFeaturesColumn
        {
            // Any value other than Disabled reads as true.
            get { return SelectedFeaturesCountColumn != ViewerSettingEnum.Disabled; }
            // true always maps to Only2D, so a stored value other than Only2D or Disabled is lost
            // once this setter runs.
            set { SelectedFeaturesCountColumn = value ? ViewerSettingEnum.Only2D : ViewerSettingEnum.Disabled; }
        }

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public ViewerSettingEnum SelectedFeaturesCountColumn { get; set; }

        [PropGrid]
        [Category(CategoryKeyHandlingSettings)]
        public AdditionalStatusBarInfoEnum AdditionalStatusBarInfo { get; set; }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool ShowMessageDialogOnRasterError { get; set; } = true;

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool AlwaysCreatePyramids { get; set; }

        /// <summary>
        /// These raster properties read and write static fields of RasterReadingWriting, so the
        /// value is shared process-wide and does not raise SettingsChanged.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public PyramidResampleType PyramidResampleType
        {
            get { return RasterReadingWriting.DefaultPyramidResampleType; }
            set { RasterReadingWriting.DefaultPyramidResampleType = value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool SkipFirstPyramidLevel
        {
            get { return RasterReadingWriting.SkipFirstPyramidLevel; }
            set { RasterReadingWriting.SkipFirstPyramidLevel = value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool CompressPyramids
        {
            get { return RasterReadingWriting.CompressPyramids; }
            set { RasterReadingWriting.CompressPyramids = value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool AlwaysCreateFullStats
        {
            get { return RasterReadingWriting.AlwaysCreateFullStats; }
            set { RasterReadingWriting.AlwaysCreateFullStats = value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool CreateTiledGeoTiffs
        {
            get { return RasterReadingWriting.CreateTiledGeoTiffs; }
            set { RasterReadingWriting.CreateTiledGeoTiffs = value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        [NotExportable, Browsable(false), Obsolete]
        public bool CreateLZWCompressedGeoTiffs
        {
            // Reads true only when the shared compression string is LZW in any case; DEFLATE or
            // PACKBITS read false.
            get { return "LZW".Equals(RasterReadingWriting.GeoTiffCompression, StringComparison.InvariantCultureIgnoreCase); }
            // Setting false clears the compression string, so it also removes DEFLATE or PACKBITS
            // if one was set.
            set { RasterReadingWriting.GeoTiffCompression = value ? "LZW" : ""; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public string GeoTiffCompression
        {
            // An empty shared value is shown as NONE, so the grid list always has a matching
            // entry.
            get { return !string.IsNullOrEmpty(RasterReadingWriting.GeoTiffCompression) ? RasterReadingWriting.GeoTiffCompression : "NONE"; }
            // NONE in any case is stored as an empty string, the form the getter turns back into
            // NONE; for example "none" is stored as "" and read back as "NONE".
            set { RasterReadingWriting.GeoTiffCompression = "NONE".Equals(value, StringComparison.InvariantCultureIgnoreCase) ? "" : value; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterSettings)]
        public bool OnlyShowUsedBandsInPixelInfoRasterInspector { get; set; } = true;

        /// <summary>
        /// The directory and cache properties marked NotImportable and NotExportable live in
        /// SystemDependantSettings, and their setters raise SettingsChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string TmsCacheDirectory
        {
            get { return SystemDependantSettings.TmsCacheDirectory; }
            set { SystemDependantSettings.TmsCacheDirectory = value; SettingsChanged = true; }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string TempDirectory
        {
            get { return SystemDependantSettings.TempDirectory; }
            set { SystemDependantSettings.TempDirectory = value; SettingsChanged = true; }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DefaultDataDirectory
        {
            get { return SystemDependantSettings.DefaultDataDirectory; }
            // Besides updating the per-machine value, the directory is also recorded through
            // GuiHelpers under the DefaultDataDirectory key.
            set
            {
                SystemDependantSettings.DefaultDataDirectory = value;
                GuiHelpers.StoreDirectory("DefaultDataDirectory", value, true);
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string LocalProjectsDirectory
        {
            get { return SystemDependantSettings.LocalProjectsDirectory; }
            set { SystemDependantSettings.LocalProjectsDirectory = value; SettingsChanged = true; }
        }

        [PropGrid]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string CentralProjectsDirectory
        {
            get { return centralProjectsDirectory; }
            // Unlike the pass-through directories, SettingsChanged is raised only when the value
            // really changes.
            set
            {
                if (value != centralProjectsDirectory)
                {
                    centralProjectsDirectory = value;
                    SettingsChanged = true;
                }
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyRasterDirectories), Editor(typeof(FolderSelectorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string GPSLogDirectory
        {
            get { return SystemDependantSettings.GPSLogDirectory; }
            set { SystemDependantSettings.GPSLogDirectory = value; SettingsChanged = true; }
        }

        /// <summary>
        /// Changing this alters which proxy entries should be browsable, but visibility is only
        /// recomputed when UpdatePropBagVisibility runs.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyProxy)]
        public ProxyUsage ProxyUsage
        {
            get { return proxyUsage; }
            set
            {
                if (value != proxyUsage)
                {
                    proxyUsage = value;
                    SettingsChanged = true;
                }
            }
        }

        [PropGrid]
        [Category(CategoryKeyProxy)]
        public string ProxyAddress
        {
            get { return proxyAddress; }
            set
            {
                if (value != proxyAddress)
                {
                    proxyAddress = value;
                    SettingsChanged = true;
                }
            }
        }

        [PropGrid]
        [Category(CategoryKeyProxy)]
        public bool ProxyBypassOnLocal
        {
            get { return proxyBypassOnLocal; }
            set
            {
                if (value != proxyBypassOnLocal)
                {
                    proxyBypassOnLocal = value;
                    SettingsChanged = true;
                }
            }
        }

        /// <summary>
        /// Hidden and not exported; kept as a bool view of proxyCredentials so the two fields stay
        /// in step from either side.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyProxy)]
        [Browsable(false), NotExportable]
        public bool ProxyUseCredentials
        {
            get { return proxyUseCredentials; }
            set
            {
                if (value != proxyUseCredentials)
                {
                    proxyUseCredentials = value;
                    // true always maps to Custom, so any other credential mode set before is
                    // replaced.
                    proxyCredentials = value ? ProxyCredentials.Custom : ProxyCredentials.None;
                    SettingsChanged = true;
                }
            }
        }

        [PropGrid]
        [Category(CategoryKeyProxy)]
        public ProxyCredentials ProxyCredentials
        {
            get { return proxyCredentials; }
            set
            {
                if (value != proxyCredentials)
                {
                    proxyCredentials = value;
                    // Any mode other than None counts as using credentials.
                    proxyUseCredentials = value != ProxyCredentials.None;
                    SettingsChanged = true;
                }
            }
        }

        [PropGrid]
        [Category(CategoryKeyProxy)]
        public string ProxyUserName
        {
            get { return proxyUserName; }
            set
            {
                if (value != proxyUserName)
                {
                    proxyUserName = value;
                    SettingsChanged = true;
                }
            }
        }

        /// <summary>
        /// Shown masked by the converter and editor; the EncryptionAttribute added in the
        /// constructor handles the stored form, and ApplySettings decrypts it.
        /// </summary>
        [PropGrid]
        [Category(CategoryKeyProxy)]
        [TypeConverter(typeof(PasswordConverter))]
        [Editor(typeof(PasswordTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ProxyPassword
        {
            get { return proxyPassword; }
            set
            {
                if (value != proxyPassword)
                {
                    proxyPassword = value;
                    SettingsChanged = true;
                }
            }
        }

        /// <summary>
        /// Only one pair of the x86 and x64 sizes is browsable and applied, chosen by
        /// Environment.Is64BitProcess in UpdatePropBagVisibility and ApplySettings.
        /// </summary>
        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyCacheSettings)]
        public int RasterCacheMBx86
        {
            get { return SystemDependantSettings.RasterCacheMBx86; }
            set
            {
                SystemDependantSettings.RasterCacheMBx86 = value;
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyCacheSettings)]
        public int LayerCacheMBx86
        {
            get { return SystemDependantSettings.LayerCacheMBx86; }
            set
            {
                SystemDependantSettings.LayerCacheMBx86 = value;
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyCacheSettings)]
        public int RasterCacheMBx64
        {
            get { return SystemDependantSettings.RasterCacheMBx64; }
            set
            {
                SystemDependantSettings.RasterCacheMBx64 = value;
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyCacheSettings)]
        public int LayerCacheMBx64
        {
            get { return SystemDependantSettings.LayerCacheMBx64; }
            set
            {
                SystemDependantSettings.LayerCacheMBx64 = value;
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable]
        [Category(CategoryKeyGeneral)]
        public string PreferredComputeDevice
        {
            get { return SystemDependantSettings.PreferredComputeDevice; }
            set
            {
                SystemDependantSettings.PreferredComputeDevice = value;
                SettingsChanged = true;
            }
        }

        [PropGrid]
        [NotImportable, NotExportable, DefaultValue(true)]
        public bool CheckForUpdate
        {
            // Reads false and ignores writes when no AppConfig was given.
            get { return appConfig != null && appConfig.CheckForUpdate; }
            set { if (appConfig != null) appConfig.CheckForUpdate = value; }
        }

        [PropGrid]
        public OpenProjectsTab OpenProjectsTab { get; set; }

        [PropGrid]
        public bool LoadDeactivated { get; set; }

        /// <summary>
        /// Passes through to static state on GuiHelpers, so all instances share it.
        /// </summary>
        [PropGrid]
        public RestoreKeyOption SuggestedBrowseLocation
        {
            get { return GuiHelpers.RestoreKeyOption; }
            set { GuiHelpers.RestoreKeyOption = value; }
        }

        [PropGrid]
        [Category("NotShown"), Browsable(false)]
        public float LayoutExportDpi { get; set; } = 96;

        [PropGrid]
        [Category("NotShown"), Browsable(false)]
        public string LayoutExportDefaultExtension { get; set; } = "pdf";


        /// <summary>
        /// Raised only when IgnoreSettingsSavedInProject actually changes; that setter does not
        /// raise SettingsChanged.
        /// </summary>
        public event Action IgnoreSettingsSavedInProjectChangedEvent;

        [PropGrid]
        public bool IgnoreSettingsSavedInProject
        {
            get { return ignoreSettingsSavedInProjects; }
            set
            {
                if (ignoreSettingsSavedInProjects != value)
                {
                    ignoreSettingsSavedInProjects = value;
                    IgnoreSettingsSavedInProjectChangedEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the pass-through getters can
        /// already read this object when the constructor registers the properties.
        /// </summary>
        public readonly SystemDependantSettings SystemDependantSettings = new SystemDependantSettings();

        /// <summary>
        /// The order of steps matters: properties must be registered before any PropBag["..."]
        /// lookup, and visibility is set after the proxy entries are adjusted.
        /// </summary>
        public OtherSettings(AppConfig appConfig) : base(CategoryKeyRasterDirectories)
        {
            this.appConfig = appConfig;
            // The central projects directory starts from the common documents folder; a value in
            // the OtherSettings.xml file beside the program overrides it.
            var commonDocuments = RunTaskWithTimeout.Run(() => Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), 200);
            var fileName = Path.Combine(MiscHelpers.ProgramFolder, "Settings", "OtherSettings.xml");
            if (File.Exists(fileName))
            {
                var doc = XmlHelper.LoadFromFile(fileName);
                var node = doc.SelectSingleNode("OtherSettings/CentralProjectsDirectory");
                // Only the CentralProjectsDirectory node is read from that file; an empty node
                // text falls through to the fallback below.
                if (node != null) commonDocuments = node.InnerText;
            }

            // An empty result or a path starting with a backslash, such as a UNC share, is
            // replaced by the D: drive root if it exists, otherwise C:.
            if (string.IsNullOrEmpty(commonDocuments) || commonDocuments.StartsWith('\\')) commonDocuments = Directory.Exists(@"D:\") ? @"D:\" : @"C:\";
            centralProjectsDirectory = commonDocuments;

            proxyPwEnc = new Encryption(new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            // Registers this object's properties marked with PropGridAttribute, passing General as
            // the category argument, then localizes the entries.
            PropBag.addProperties(this, CategoryKeyGeneral, new Attribute[] { new PropGridAttribute() }, true, false);
            PropBag.Localize(LocalizedSettingsProperties.Localization);
            // The proxy entries lose their default values so that, in a property grid, they are
            // not treated as unchanged defaults.
            PropBag["ProxyUsage"].RemoveDefaultValue();
            PropBag["ProxyAddress"].RemoveDefaultValue();
            PropBag["ProxyBypassOnLocal"].RemoveDefaultValue();
            PropBag["ProxyUseCredentials"].RemoveDefaultValue();
            PropBag["ProxyCredentials"].RemoveDefaultValue();
            PropBag["ProxyUserName"].RemoveDefaultValue();
            PropBag["ProxyPassword"].RemoveDefaultValue();
            // Ties the password entry to the same Encryption instance that ApplySettings later
            // uses to decrypt it.
            PropBag["ProxyPassword"].setAttribute(new EncryptionAttribute(proxyPwEnc));

            UpdatePropBagVisibility();

            SetSaveableCategories(CategoryKeyHandlingSettings);
            // Offers only the extensions the feature loader can create, with the leading dot
            // trimmed; for example ".gpkg" becomes "gpkg", matching the default value.
            PropBag["DefaultVectorFormat"].setListConverter(true, false,
                FeatureTableLoader.GetSupportedFileExtensions()
                    .Where(p => FeatureTableLoader.GetSupportedFileExtensions().CanCreate(p))
                    .Select(e => e.TrimStart('.')).ToList());

            // NONE stands for an empty compression string, as handled in the GeoTiffCompression
            // property.
            PropBag["GeoTiffCompression"].setListConverter(new List<string> { "NONE", "LZW", "PACKBITS", "DEFLATE" });

            // Without the View3D extension, the count column can only be Disabled or Only2D.
            if (!this.appConfig.ContainsExtension("View3D"))
            {
                var l = new List<ViewerSettingEnum>();
                l.Add(ViewerSettingEnum.Disabled);
                l.Add(ViewerSettingEnum.Only2D);
                PropBag["SelectedFeaturesCountColumn"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<ViewerSettingEnum>().GetRestrictedList(l));
            }

            // The GPS entry is offered only when the GPSConnection extension is present; the other
            // three options are always listed.
            var validAdditionalStatusBarInfo = new List<AdditionalStatusBarInfoEnum>();
            validAdditionalStatusBarInfo.Add(AdditionalStatusBarInfoEnum.Disabled);
            if (this.appConfig.ContainsExtension("GPSConnection")) validAdditionalStatusBarInfo.Add(AdditionalStatusBarInfoEnum.GPS);
            validAdditionalStatusBarInfo.Add(AdditionalStatusBarInfoEnum.SelectedLayersCount);
            validAdditionalStatusBarInfo.Add(AdditionalStatusBarInfoEnum.SelectedFeatureMeasurement);
            PropBag["AdditionalStatusBarInfo"].setListConverter(LocalizedEnums.Default.GetEnumLocalization<AdditionalStatusBarInfoEnum>().GetRestrictedList(validAdditionalStatusBarInfo));
        }

        /// <summary>
        /// Fills the PreferredComputeDevice choices with Disabled, Auto and the full names of the
        /// registered compute devices; the constructor does not call it, so that entry has no list
        /// until this runs.
        /// </summary>
        public void UpdateListConverters()
        {
            var l = new List<string> { "Disabled", "Auto" };
            l.AddRange(DeviceRegistration.AvailableComputeDevices.Select(a => a.FullName));
            PropBag["PreferredComputeDevice"].setListConverter(l);
        }

        /// <summary>
        /// Defaults give no proxy credentials and bypassing the proxy for local addresses.
        /// </summary>
        private ProxyCredentials proxyCredentials = ProxyCredentials.None;
        private bool proxyBypassOnLocal = true;

        /// <summary>
        /// Pushes cache sizes and proxy settings to their global consumers, only when a setter
        /// flagged a change; cacheManager may be null, in which case only the global raster cache
        /// is set.
        /// </summary>
        public void ApplySettings(ThreadSafeCacheManager cacheManager)
        {
            if (SettingsChanged)
            {
                // Cleared before applying, so a failure inside either try block is logged but not
                // retried until another setter raises the flag.
                SettingsChanged = false;

                try
                {
                    // Picks the x64 or x86 size pair to match the running process, the same pair
                    // UpdatePropBagVisibility shows.
                    bool is64Bit = Environment.Is64BitProcess;
                    ThreadSafeCacheManager.Global.MaxCachedMB = is64Bit ? SystemDependantSettings.RasterCacheMBx64 : SystemDependantSettings.RasterCacheMBx86;
                    if (cacheManager != null) cacheManager.MaxCachedMB = is64Bit ? SystemDependantSettings.LayerCacheMBx64 : SystemDependantSettings.LayerCacheMBx86;
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, "Could not set cache size");
                }

                try
                {
                    // These locals shadow the fields; the local proxyCredentials is the
                    // "user:password" string, while this.proxyCredentials is the credential mode.
                    string proxyAddress = null, proxyCredentials = null;
                    bool proxyBypassOnLocal = true;
                    // The address and bypass flag are passed only for CustomProxy; other modes
                    // send a null address and bypass true.
                    if (proxyUsage == ProxyUsage.CustomProxy)
                    {
                        proxyAddress = this.proxyAddress;
                        proxyBypassOnLocal = this.proxyBypassOnLocal;
                    }

                    // A credential string is built only when a proxy is used and the mode is
                    // Custom.
                    if (proxyUsage != ProxyUsage.Disabled && this.proxyCredentials == ProxyCredentials.Custom)
                    {
                        string curProxyPw = string.Empty;
                        if (string.IsNullOrEmpty(proxyPassword)) curProxyPw = string.Empty;
                        else
                        {
                            // If decryption throws, the error is logged and an empty password is
                            // used instead of aborting the proxy setup.
                            try { curProxyPw = proxyPwEnc.DecryptString(proxyPassword); }
                            catch (Exception ex) { GlobalLog.LogError(ex, "Could not set proxy password"); }
                        }

                        // For user "u" and decrypted password "p" this gives "u:p"; an empty or
                        // undecryptable password gives "u:".
                        proxyCredentials = proxyUserName + ":" + curProxyPw;
                    }

                    // The credential mode is passed as well as the string, so modes other than
                    // Custom reach WebRequestHelper with a null credential string.
                    var proxySettings = new ProxySettings() { Usage = proxyUsage, Credentials = this.proxyCredentials, CustomProxyAddress = proxyAddress, CustomProxyCredentials = proxyCredentials, CustomProxyBypassOnLocal = proxyBypassOnLocal };
                    WebRequestHelper.SetProxySettings(proxySettings);
                }
                catch (Exception ex)
                {
                    GlobalLog.LogError(ex, "Could not set proxy");
                }
            }
        }

        /// <summary>
        /// Recomputes which entries the grid shows from proxy state, process bitness and the
        /// enabled extensions; call it again after ProxyUsage, ProxyCredentials or
        /// IgnoreSettingsSavedInProject change.
        /// </summary>
        public override void UpdatePropBagVisibility()
        {
            // Changes are suspended while many Browsable flags are set, and resumed in finally so
            // the bag is never left suspended if a lookup throws.
            PropBag.SuspendPropBagChanges();
            try
            {
                // CheckForUpdate is shown only with an AppConfig whose updater is not disabled and
                // may be turned off.
                PropBag["CheckForUpdate"].Browsable = appConfig != null && appConfig.AutoUpdaterMode != AutoUpdaterMode.Disabled && appConfig.AllowDisablingUpdater;
                PropBag["ProxyAddress"].Browsable = proxyUsage == ProxyUsage.CustomProxy;
                PropBag["ProxyBypassOnLocal"].Browsable = proxyUsage == ProxyUsage.CustomProxy;
                PropBag["ProxyCredentials"].Browsable = proxyUsage != ProxyUsage.Disabled;
                // User name and password appear only when a proxy is in use and the mode is
                // Custom, the same condition under which ApplySettings builds the credential
                // string.
                PropBag["ProxyUserName"].Browsable = proxyUsage != ProxyUsage.Disabled && proxyCredentials == ProxyCredentials.Custom;
                PropBag["ProxyPassword"].Browsable = proxyUsage != ProxyUsage.Disabled && proxyCredentials == ProxyCredentials.Custom;

                // Only the cache sizes for the current process bitness are shown, since those are
                // the only ones ApplySettings applies.
                var iS64Bit = Environment.Is64BitProcess;
                PropBag["RasterCacheMBx86"].Browsable = !iS64Bit;
                PropBag["LayerCacheMBx86"].Browsable = !iS64Bit;
                PropBag["RasterCacheMBx64"].Browsable = iS64Bit;
                PropBag["LayerCacheMBx64"].Browsable = iS64Bit;

                // With no AppConfig, these extension-dependent entries stay visible.
                PropBag["PromptGraphicsLayerName"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("BasicGraphicsEditTools");
                PropBag["GPSLogDirectory"].Browsable = appConfig == null || (appConfig.IsExtensionEnabled("GPSConnection") && appConfig.IsExtensionEnabled("AddData"));
                // The warning option only appears while project settings are being ignored.
                PropBag["ShowWarningWhenIgnoringProjectSettings"].Browsable = IgnoreSettingsSavedInProject;

                PropBag["ZoomToFlightTime"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("View3D");

                PropBag["ShowRecentProjects"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["PreferredComputeDevice"].Browsable = appConfig == null || appConfig.ContainsExtension("Correlator") || appConfig.ContainsExtension("AppRunner")
                    || appConfig.ContainsExtension("Scripting") || appConfig.ContainsExtension("GeoProcessing") || appConfig.ContainsExtension("DEMCheck") || appConfig.ContainsExtension("GAFDEM");
                PropBag["CloseToolWindowsOnSuccess"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["DefaultVectorFormat"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["LoadKMLAsGraphics"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["SuggestedBrowseLocation"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["IgnoreSettingsSavedInProject"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["AlwaysCreatePyramids"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["PyramidResampleType"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["SkipFirstPyramidLevel"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["CompressPyramids"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["AlwaysCreateFullStats"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["CreateTiledGeoTiffs"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["GeoTiffCompression"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["DefaultDataDirectory"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
                PropBag["LoadDeactivated"].Browsable = appConfig == null || appConfig.IsExtensionEnabled("AddData");
            }
            finally
            {
                // Resuming here lets the bag act on all the visibility changes made above at once.
                PropBag.ResumePropBagChanges();
            }
        }
    }
}
