/*
 * Main application window: the constructor builds the designer controls, applies DPI fixes,
 * installs a custom float-window factory on the dock panel and prepares a message timer, and Init
 * must then be called with the manager and command-line arguments before anything that reads the
 * manager runs. Init sets the title, icon and localized menu texts, creates the user's color ramp
 * folder and loads ramps from it, hands the main menu and five top-level menus to PlugInControls,
 * shows and checks the language entries, and subscribes to raster read/write errors, GPS updates
 * and spatial reference changes. The status bar's additional-info label shows GPS status, the
 * selected layer count or the measurement of one selected feature, depending on a setting in the
 * manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUARONEX.LibGo.Collections;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.WinForms.Helpers;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.Layer;
using WeifenLuo.WinFormsUI.Docking;
using MapCommands = QUARONEX.LibViewer.MapCommands;

namespace QUARONEX.CyraVel.Forms
{
    public partial class CyraVelForm : Form
    {
        public const string HelpTopicConnectWithUrl = "HelpTopicConnectWithUrl";

        /// <summary>
        /// Assigned only in Init; every member below that reads manager, including the public
        /// status bar methods, must run after Init.
        /// </summary>
        private CyraVelManager manager;
        internal PlugInControls plugInControls;

        /// <summary>
        /// Created and wired in the constructor, but neither started nor given an interval here, so
        /// as a Windows Forms timer it keeps the default 100 ms interval until configured
        /// elsewhere.
        /// </summary>
        private Timer showMessageTimer;
        /// <summary>
        /// Maps each menu item to a string value; starts empty and is never null.
        /// </summary>
        private Dictionary<ToolStripMenuItem, string> predefinedWms = new Dictionary<ToolStripMenuItem, string>();
        internal bool useLowQuality;
        /// <summary>
        /// Holds the command-line arguments passed to Init; Init only stores them, as its last
        /// step.
        /// </summary>
        private List<CommandLineArg> loadArgs;

        private bool currentlyArranging;
        private int formWidthOnToolbarArrangement;
        /// <summary>
        /// Starts as Minimized rather than the FormWindowState default of Normal.
        /// </summary>
        private FormWindowState formStateOnToolbarArrangement = FormWindowState.Minimized;
        internal MapCommands.NextExtentCommand nextExtentCommand;
        internal MapCommands.LastExtentCommand lastExtentCommand;
        internal MapCommands.ZoomToFullExtentCommand zoomToFullExtentCommand;
        internal MapCommands.MapScaleCommand mapScaleCommand;
        internal MapCommands.UndoCommand undoCommand;
        internal MapCommands.RedoCommand redoCommand;
        internal MapCommands.EditedLayerCommand editedLayerCommand;
        private readonly UniqueList<string> ignoreRasterErrors = new UniqueList<string>();

        private string strSpatRefFull;
        private readonly Dictionary<string, string> rasterErrorsToShow = new Dictionary<string, string>();
        private bool currentlyShowingErrors;
        private readonly LinkedList<string> messages = new LinkedList<string>();

        /// <summary>
        /// Set to true as the first constructor step, before InitializeComponent, so it is already
        /// true while the designer code sizes and lays out the window; the shown code never clears
        /// it.
        /// </summary>
        private bool _ignoreWindowSizeChange;

        // variables for fullscreen
        internal int _normalWindowLeft;
        internal int _normalWindowTop;
        /// <summary>
        /// Default normal-window size of 1024 by 600 for the fullscreen fields; left and top start
        /// at 0.
        /// </summary>
        internal int _normalWindowWidth = 1024;
        internal int _normalWindowHeight = 600;
        internal FormWindowState _normalWindowState;

        private IContainer components;
        private ToolStripMenuItem menuItem_File_Save;
        private ToolStripMenuItem menuItem_File_Exit;
        private ToolStripMenuItem menuItem_GPS;
        private ToolStripMenuItem menuItem_GPS_Connect;
        private ToolStripMenuItem menuItem_GPS_Disconnect;
        private ToolStripSeparator menuItem9;
        private ToolStripMenuItem menuItem_center_once;
        private ToolStripMenuItem menuItem_GPS_center;
        private ToolStripSeparator menuItem15;
        private ToolStripMenuItem menuItem_RemoveLogs;
        private ToolStripMenuItem menuItem_GPS_Settings;
        private ToolStripMenuItem menuItem_help;
        private ToolStripMenuItem menuItem_Extras;
        private ToolStripMenuItem menuItem_File_SaveAs;
        private ToolStripMenuItem menuItem_Settings;
        private ToolStripMenuItem menuItem_CacheUsage;
        private ToolStripMenuItem menuItem_Tools;
        private ToolStripMenuItem menuItem_About;
        private ToolStripSeparator menuItem2;
        private ToolStripMenuItem menuItem_AddData_WMS;
        private ToolStripSeparator menuItem5;
        private ToolStripMenuItem menuItem_AddData;
        private ToolStripMenuItem menuItem_AddData_FromFile;
        private ToolStripMenuItem menuItem_AddData_FromDB;
        private MenuStrip mainMenu1;
        private ToolStripMenuItem menuItem_File;
        private ToolStripMenuItem menuItem_File_Open;
        private ToolStripPanel toolStripPanel_Top;
        private ToolStripMenuItem menuItem_Print_newLayout;
        private ToolStripMenuItem menuItem_Print;
        private ToolStripMenuItem menuItem_Print_openLayout;
        private ToolStripMenuItem menuItem_Open_WMS_Custom;
        private ToolStripMenuItem menuItem_Open_WFS;
        private ToolStripSeparator menuItem_printseparator;
        private ToolStripMenuItem menuItem_ShowHelp;
        private ToolStripMenuItem menuItem_AddRasterFromFolder;
        private ToolStripMenuItem menuItem_OpenRecent;
        private ToolStripMenuItem menuItem_File_New;
        private ToolStripSeparator menuItem7;
        private ToolStripMenuItem menuItem_language;
        private ToolStripMenuItem menuItem_english;
        private ToolStripMenuItem menuItem_german;
        private ToolStripSeparator menuItem10;
        private ToolStripMenuItem menuItem_AddLayersFromProject;
        private ToolStripMenuItem menuItem_add_raster;
        private ToolStripMenuItem menuItem_add_featureclass;
        private ToolStripMenuItem menuItem_add_CSV;
        private ToolStripPanel toolStripPanel_Bottom;
        private ToolStripMenuItem menuItem_French;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripMenuItem menuItem_Extensions;
        private ToolStripSeparator menuItem_exitseparator;
        private ToolStripMenuItem menuItem_AddData_FromSQLQuery;
        private ToolStripMenuItem menuItem_AddData_AddFromFileDatabase;
        private ToolStripMenuItem menuItem_AddDataFromDirectoryDatabase;
        private ToolStripMenuItem menuItem_AddData_FromDatabaseConnection;
        private ToolStripMenuItem menuItem_Mongolian;
        private ToolStripMenuItem menuItem_GPS_SkyPlot;
        private ToolStripSeparator menuItem1;
        private ToolStripSeparator menuItem3;
        private ToolStripMenuItem menuItem_GPS_CreateGpx;
        private ToolStripSeparator menuItem8;
        private ToolStripMenuItem menuItem_OsmData;
        private ToolStripSeparator menuItem13;
        private ToolStripSeparator menuItem14;
        private ToolStripSeparator menuItem16;
        private ToolStripMenuItem menuItem17;
        private ToolStripMenuItem menuItem_GeonamesData;
        private ToolStripMenuItem menuItem_CleanGPSTrack;
        private ToolStripMenuItem menuItem_Russian;
        private ToolStripMenuItem menuItem_Add_RasterCatalog;
        private ToolStripMenuItem menuItemAddLasPointCloud;
        private ToolStripSeparator menuItem18;
        private ToolStripMenuItem menuItemAddAsciiPointCloud;
        private ToolStripMenuItem menuItem_Open_WMS_CustomWMTS;
        private ToolStripPanel toolStripPanel_Left;
        private ToolStripPanel toolStripPanel_Right;
        private ToolStripSeparator menuItem6;
        private ToolStripMenuItem menuItemAddCyraVelMobileData;
        private ToolStripMenuItem openEmbeddedLayoutToolStripMenuItem;
        private StatusStrip statusStrip1;
        internal ToolStripStatusLabel toolStripStatusLabelXY;
        internal ToolStripStatusLabel toolStripStatusLabelSpatRef;
        internal ToolStripStatusLabel toolStripStatusLabelZ;
        internal ToolStripStatusLabel toolStripStatusLabelAdditionalInfo;
        internal ToolStripStatusLabel toolStripStatusLabelMessage;
        internal ToolStripStatusLabel toolStripStatusLabelRenderTime;
        private ToolTip toolTip1;
        public DockPanel dockPanel1;
        private ToolStripMenuItem menuItem_Window;
        private ToolStripMenuItem menuItem_Window_Add;
        private ToolStripMenuItem menuItem_Window_3DViewer;
        private ToolStripSeparator menuItem4;
        private ToolStripMenuItem menuItem_Window_LinkExtent;
        private ToolStripMenuItem menuItem_Window_LinkCenter;
        private ToolStripMenuItem menuItem_Window_Link3DViewer;
        private ToolStripSeparator menuItem11;
        private ToolStripMenuItem menuItem_Window_ShowMultiCursor;
        private VS2015LightTheme vS2015LightTheme1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuItemSaveLayout;
        private ToolStripMenuItem toolStripMenuItemLoadSavedLayout;
        private ToolStripMenuItem toolStripMenuItemRemoveSavedLayout;
        private ToolStripMenuItem toolStripMenuItemLoadProjectWindowLayout;
        private ToolStripMenuItem menuItem_AddData_FromTree;
        private ToolStripMenuItem openUserFolderToolStripMenuItem;
        private ToolStripMenuItem logsToolStripMenuItem;
        private ToolStripMenuItem localToolStripMenuItem;
        private ToolStripMenuItem roamingToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem fromURLConnectionToolStripMenuItem;

        #region Ctor + INIT-Methoden

        /// <summary>
        /// Only builds the controls; the form is not usable until Init supplies the manager.
        /// </summary>
        public CyraVelForm()
        {
            _ignoreWindowSizeChange = true;
            InitializeComponent();

            // Runs after InitializeComponent because it works on controls that must already exist.
            this.FixDpiScalingIssues();

            // dockPanel1 is created inside InitializeComponent, so this assignment cannot move
            // above that call.
            dockPanel1.Theme.Extender.FloatWindowFactory = new CustomFloatWindowFactory();

            showMessageTimer = new Timer();
            showMessageTimer.Tick += showMessageTimer_Tick;

            menuItem_Window.Tag = new object(); // due to resizing the window no OK event of the form falls and therefore the changed layout is not saved 
            menuItem_Window.Available = true;
            // The 60-pixel base width scales with the DPI factor, so at a factor of 1.25 the label
            // becomes Round.Int(75.0) = 75 pixels, and at 1.5 it becomes 90.
            toolStripStatusLabelRenderTime.Width = Round.Int(GuiHelpers.DpiScaling * 60);
        }

        /// <summary>
        /// Must be called once after construction; the order matters because the later status bar
        /// step reads GPS state and settings from the manager assigned first.
        /// </summary>
        public void Init(CyraVelManager manager, List<CommandLineArg> loadArgs)
        {
            this.manager = manager;

            // Both titles use the invariant culture; with a debugger attached the title is "[DBG]"
            // followed by the application name and version, otherwise just the name and version
            // separated by a space.
            if (Debugger.IsAttached)
            {
                Text = string.Format(CultureInfo.InvariantCulture, "[DBG] {0} {1}", manager.AppConfig.FullAppName, manager.AppConfig.InformationalVersion);
            }
            else
            {
                Text = string.Format(CultureInfo.InvariantCulture, "{0} {1}", manager.AppConfig.FullAppName, manager.AppConfig.InformationalVersion);
            }

            // The format string comes from the localized resources, so the About entry follows the
            // UI language while inserting the configured application name.
            menuItem_About.Text = string.Format(ResCyraVelStrings.About_0_, manager.AppConfig.FullAppName);
            var thisColorRampFolder = Path.Combine(manager.AppConfig.UserFolderPath, "Color Ramps");
            // Creating the folder when it is missing means AddFromFolder always receives an
            // existing directory, even on first start with a new user folder.
            if (!Directory.Exists(thisColorRampFolder))
            {
                Directory.CreateDirectory(thisColorRampFolder);
            }

            ColorRampManager.Default.AddFromFolder(thisColorRampFolder);

            // The Express build gets its own icon; the choice depends only on manager.IsExpress.
            Icon = manager.IsExpress ? ResCyraVelImages.CyraVelExpress_Icon : ResCyraVelImages.CyraVel_Icon;

            SizeGripStyle = SizeGripStyle.Hide;
            this.CheckTabOrder(TabOrderManager.TabScheme.AcrossFirst);

            // PlugInControls receives the main menu plus the File, Tools, GPS, Extras and Help
            // menus.
            plugInControls = new PlugInControls(mainMenu1, menuItem_File, menuItem_Tools, menuItem_GPS, menuItem_Extras, menuItem_help);

            menuItem_Extensions.Visible = manager.AppConfig.HasChangeableExtensions;
            // Each language entry is visible only when its culture name appears in the configured
            // language list.
            menuItem_english.Visible = manager.AppConfig.Languages.Contains("en-US");
            menuItem_german.Visible = manager.AppConfig.Languages.Contains("de-DE");
            menuItem_French.Visible = manager.AppConfig.Languages.Contains("fr-FR");
            menuItem_Mongolian.Visible = manager.AppConfig.Languages.Contains("mn-MN");
            menuItem_Russian.Visible = manager.AppConfig.Languages.Contains("ru-RU");
            // Checked marks compare the full culture name exactly, so a current culture such as
            // "de-AT" checks none of the five entries.
            menuItem_english.Checked = Application.CurrentCulture.Name == "en-US";
            menuItem_german.Checked = Application.CurrentCulture.Name == "de-DE";
            menuItem_French.Checked = Application.CurrentCulture.Name == "fr-FR";
            menuItem_Mongolian.Checked = Application.CurrentCulture.Name == "mn-MN";
            menuItem_Russian.Checked = Application.CurrentCulture.Name == "ru-RU";
            // The help entry appears only when the active help provider has a topic for this
            // form's runtime type.
            menuItem_ShowHelp.Visible = HelpTopicProvider.ActiveHelp.HasHelpTopic(GetType());

            manager.SepVisManager.AddToolStrip(mainMenu1);

            // raster file reader / writer settings
            RasterReadingWriting.ShouldContinueOnReadWriteError = true;
            // The continue flag is a static setting that applies to all raster reading and
            // writing, and it is set before this form subscribes to the static error event.
            RasterReadingWriting.ReadWriteErrorEvent += RasterReaderWriter_ReadWriteErrorEvent;

            // GPS
            manager.GpsDevice.GpsSignalUpdatedEvent += OnGpsSignalUpdated;
            manager.GpsDevice.GpsStatusUpdatedEvent += OnGpsStatusUpdated;

            // other events
            manager.SpatialReferenceChangedEvent += manager_SpatialReferenceChangedEvent;

            // Menu and map commands are created after all event subscriptions and before the
            // status bar is filled.
            createPredefinedWmsMenuItems();

            // Zooming
            createMapCommands();

            // Runs after the GPS subscriptions so that GPS mode can show the device's current
            // state right away.
            SetAdditionalStatusbarInfo();

            this.loadArgs = loadArgs;
        }

        /// <summary>
        /// In Disabled mode, hides the additional-info label and returns. Otherwise it shows the
        /// label and fills it for the GPS, selected-layer-count or feature-measurement mode; any
        /// other mode leaves the label visible with its text unchanged.
        /// </summary>
        private void SetAdditionalStatusbarInfo()
        {
            if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.Disabled)
            {
                toolStripStatusLabelAdditionalInfo.Visible = false;
                return;
            }

            toolStripStatusLabelAdditionalInfo.Visible = true;

            if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.GPS)
            {
                // Passes false when there is no GPS device, because the null-conditional yields
                // null and the coalescing operator replaces it.
                OnGpsStatusUpdated(manager.GpsDevice?.IsActive ?? false);
            }
            else if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.SelectedLayersCount)
            {
                SetSelectedLayerCountInfo();
            }
            else if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.SelectedFeatureMeasurement)
            {
                SetSelectedFeatureMeasurementInfo();
            }
        }

        /// <summary>
        /// Changes the label only in SelectedLayersCount mode, so calling it in other modes does
        /// nothing.
        /// </summary>
        public void SetSelectedLayerCountInfo()
        {
            if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.SelectedLayersCount)
            {
                // Group, graphics-group and dummy layer nodes are left out of the count; a
                // selection of two feature layers and one group layer shows 2.
                toolStripStatusLabelAdditionalInfo.Text = string.Format(ResLibViewerStrings._0__layer_s__selected,
                    manager.LayerSelection.Count(l => !(l is GroupLayer) && !(l is GraphicsGroupLayer) && !(l is DummyLayerNode)));
            }
        }

        /// <summary>
        /// Holds the selected feature last measured for the status bar, or null; it is set only by
        /// SetSelectedFeatureMeasurementInfo.
        /// </summary>
        internal FeatureRow MeasurementFeature { get; private set; } = null;
        public void SetSelectedFeatureMeasurementInfo()
        {
            // Cleared on every call, including calls in other status bar modes, so a stale feature
            // is never kept once the mode changes.
            MeasurementFeature = null;

            if (manager.OtherSettings.AdditionalStatusBarInfo == AdditionalStatusBarInfoEnum.SelectedFeatureMeasurement)
            {
                // Placeholder shown whenever no selected feature qualifies for measurement.
                string strMessage = "---";

                // Gathers the selected features of all feature layers and reduces them with
                // OnlyOneOrDefault; a null result keeps the placeholder.
                var uniqueSelectedFeature = manager.FeatureLayers.SelectMany(f => f.SelectedFeatures).OnlyOneOrDefault();
                // A feature qualifies only if its table's shape type has a dimension above zero
                // and it has a geometry; shape types of dimension zero are skipped.
                if (uniqueSelectedFeature != null && uniqueSelectedFeature.FeatureTable.ShapeType.ToDimension() > 0 && uniqueSelectedFeature.Geometry != null)
                {
                    MeasurementFeature = uniqueSelectedFeature;
                    // A geometry without its own spatial reference is first adjusted to the
                    // manager's spatial reference, keeping its Z awareness, before the measure
                    // string is built in the configured length and area units.
                    strMessage = (uniqueSelectedFeature.Geometry.SpatRef != null ?
                        uniqueSelectedFeature.Geometry :
                        uniqueSelectedFeature.Geometry.CreateAdjusted(manager.SpatialReference, uniqueSelectedFeature.Geometry.IsZAware))
                        .GetMetricMeasureString(manager.FeatureEditingSettings.LengthUnit, manager.FeatureEditingSettings.AreaUnit);
                }

                // Written only in SelectedFeatureMeasurement mode, so in other modes the label
                // keeps whatever text it had.
                toolStripStatusLabelAdditionalInfo.Text = strMessage;
            }
        }
        #endregion
    }
}
