using System.Windows.Forms;
using Microsoft.Extensions.Logging;
using PdfSharp.Fonts;
using PdfSharp.Snippets.Font;
using QUARONEX.CyraVel;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Data.Numerics;
using QUARONEX.LibGo.Data.Odbc;
using QUARONEX.LibGo.Data.OleDb;
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Raster.CacheUsage;
using QUARONEX.LibGo.Data.Skia;
using QUARONEX.LibGo.Data.SqlClient;
using QUARONEX.LibGo.Data.SqlGeometry;
using QUARONEX.LibGo.Data.SQLite;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Raster;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Scripting.Roslyn;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Xml;
using QUARONEX.LibViewer;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.PointCloud;
using QUARONEX.LibViewer.View3D;
using QUARONEX.LibViewer.View3D.Forms;
using QUARONEX.LibGo.WinForms.Forms;
using QUARONEX.CyraVel.Helpers;

/// <summary>
/// CyraVel Express started as Program.Run starts it once the licence agreement is accepted (the agreement dialog
/// itself is not shown; the licence check still runs): the Express app config from its template, the library
/// providers of 028's CyraVelDependencyInitializer, the extensions, the help provider and CyraVelManager, whose
/// main form runs its message loop on the fixture's own STA thread until the fixture is disposed.
/// Tests reach the viewer through <see cref="Run"/>, which runs their body on that thread (a modal dialog the body
/// opens is driven with Ui.WhenShown, as in the other desktop tests). Logged errors go to the console instead of
/// the program's error dialogs, as with -TestConsistencyOnly.
/// </summary>
public sealed class ViewerFixture : IDisposable
{
    private readonly Thread thread;
    private Exception? startFailure;

    public CyraVelManager Manager { get; private set; } = null!;
    public MapViewerManager Viewer => Manager;
    public AppConfig AppConfig { get; private set; } = null!;

    /// <summary>Closes the 3D viewer's device warning and adapter settings (EditConfigForm) whenever they show.</summary>
    public bool AnswerDirect3DDialogs { get; set; } = true;

    /// <summary>GDAL's initialisation failure (null when GDAL started); the rest of the start goes on without it.</summary>
    public Exception? GdalFailure { get; private set; }

    public ViewerFixture()
    {
        var shown = new ManualResetEventSlim();
        bool projectChosen = false;
        thread = new Thread(() =>
        {
            try
            {
                Start();
                // the Express start asks for a project once the main window is shown (the program closes without
                // one): the user picks the empty project of the templates tab
                Ui.WhenShown<OpenProjectForm>(dialog =>
                {
                    var tabs = Ui.Find<TabControl>(dialog, "tabControl1");
                    tabs.SelectedTab = tabs.TabPages["tabPage_templates"];
                    Ui.Find<ListBox>(dialog, "listBoxTemplates").SelectedIndex = 0;
                    Ui.Find<Button>(dialog, "button_OK").PerformClick();
                    projectChosen = true;
                });
                // Wine's Direct3D 11 has no feature level 12: each 3D device attempt (a project load previews the 3D
                // point symbol) shows the 3D viewer's warning and its adapter settings; they are answered as a user
                // without such a device would (OK, Cancel) while AnswerDirect3DDialogs is set
                var direct3DDialogs = new System.Windows.Forms.Timer { Interval = 50 };
                direct3DDialogs.Tick += (_, _) =>
                {
                    // started once the project is loaded and the main window's own loop runs again (no dialog open)
                    if (projectChosen && !Application.OpenForms.OfType<Form>().Any(f => f.Visible && f.Modal))
                        shown.Set();
                    foreach (var form in Application.OpenForms.OfType<Form>().Where(f => f.Visible && AnswerDirect3DDialogs).ToList())
                        if (form is EditConfigForm || form is MessageBoxExForm { Caption: var caption } && caption == ResView3DStrings._3D_Viewer)
                            form.Close();
                };
                direct3DDialogs.Start();
                Application.Run(Manager.Form);
                Ui.Rethrow();
            }
            catch (Exception ex)
            {
                startFailure = ex;
            }
            finally
            {
                shown.Set();
            }
        }) { IsBackground = true, Name = "CyraVel UI" };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        if (!shown.Wait(TimeSpan.FromMinutes(5)))
            throw new TimeoutException("CyraVel's main window was not shown within 5 minutes (a dialog left open?)");
        if (startFailure != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(startFailure);
        if (!thread.IsAlive)
            throw new InvalidOperationException("CyraVel's main window closed during the start");
        if (GdalFailure != null)
            Console.WriteLine("ViewerFixture: started without GDAL: " + GdalFailure.GetBaseException().Message);
    }

    private void Start()
    {
        var exceptionLogger = GuiHelpers.InitializeWinForms(ResCyraVelImages.CyraVelExpress_Icon);
        GlobalLog.SetUiLogger(null);
        GlobalLog.AddLogger(new ConsoleLogWriter(LogLevel.Warning));
        exceptionLogger.Dispose();

        ApplicationInfo.Name = "CyraVel";
        ApplicationInfo.FullName = "CyraVelExpress";
        var cmdArgList = CyraVelCommandLineArgs.SplitArgs([]);

        AppConfig = AppConfig.ReadStringAppConfig("CyraVelExpress", ResCyraVelImages.CyraVelExpressTemplate, "2.0.7", true, false, true);
        // no update check in the tests (Program clears the repository the same way when the updater is disabled)
        AppConfig.DefaultUpdateRepository = null;
        var culture = new System.Globalization.CultureInfo("en-US");
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        Thread.CurrentThread.CurrentCulture = culture;
        if (AppConfig.ExpiryDate.HasValue && AppConfig.ExpiryDate.Value < DateTime.Today)
            throw new InvalidOperationException(AppConfig.FullAppName + " has expired.");
        if (!AppConfigCheck.CheckLicenseValid(AppConfig, null))
            throw new InvalidOperationException("the licence check refused the start");

        // the calls of 028's CyraVelDependencyInitializer.InitDependencies; GDAL may fail (no gdal.dll under Wine)
        EnvironmentHelper.AddDefaultNativeLibFolder();
        ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler(500));
        GDALInitializer.UserConfigFolder = AppConfig.UserFolderPath;
        try
        {
            if (!GDALInitializer.InitializeDefault(null))
                GdalFailure = new InvalidOperationException("GDALInitializer.InitializeDefault returned false");
        }
        catch (Exception ex)
        {
            GdalFailure = ex;
        }
        NumericsInitializer.InitializeDefault();
        PropBag.SetDefaultCategoryPriorities(PropBag.Categories, 0);
        ImageDecoderProviderManager.AddProvider(new SkiaSharpImageDecoderProvider(90));
        ImageDecoderProviderManager.AddProvider(new DxTexImageDecoderProvider(92));
        ImageLoaderEx.UseAsDefault();
        CloudDatasetLoader.RegisterLoader(new LasCloudDatasetLoader());
        GpsReaderProvider.RegisterProvider(new LocationServiceGpsReaderProvider());
        GpsReaderProvider.RegisterProvider(new NmeaGpsReaderProvider());
        FeatureTableLoader.AddProvider(new JsonFeatureTableLoaderProvider(399));
        WrappedDBConnection.AddConnectionProvider(new WrappedOdbcConnectionProvider(802));
        RegisterOleDBHelper.RegisterIfSupported();
        WrappedDBConnection.AddConnectionProvider(new WrappedMicrosoftSqlConnectionProvider(801));
        WrappedDBConnection.AddConnectionProvider(new WrappedPgSQLConnectionProvider(700));
        WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider(750));
        TileCacheStorageHelpers.AddProvider(new DatabaseTileCacheStorageFactory(100));
        try
        {
            GeometryConverter.InitSqlGeographyConverter(new SqlGeographyConverter(1000));
            GeometryConverter.InitSqlGeometryConverter(new SqlGeometryConverter(1000));
        }
        catch (Exception ex)
        {
            GlobalLog.LogError(ex, "Could not load SqlGeometry Library.");
        }
        GlobalFontSettings.UseWindowsFontsUnderWindows = true;
        GlobalFontSettings.FallbackFontResolver ??= new FailsafeFontResolver();

        // the rest of Program.Run up to the main window
        CacheManager.GC_COLLECT_EVERY = 0;
        BandStats.ShowProgress = true;
        CredentialStore.Instance.SetUserCredentialsFolder(Path.Combine(AppConfig.UserFolderPath, "Credentials"));
        GuiHelpers.LoadStoredDirectoryKeys(AppConfig.UserFolderPath + "StoredDirectoryKeys.xml");
        AppConfig.LoadExtensionStates(AppConfig.UserFolderPath + "ExtensionStates.xml");
        AppConfig.InitializeExtensions();
        HelpProviderCreator.CreateHelpProvider(true);

        Manager = new CyraVelManager(true, AppConfig, cmdArgList);
    }

    /// <summary>Runs body on the viewer's UI thread and waits for it (at most 2 minutes); rethrows its failure.</summary>
    public void Run(Action body)
    {
        Exception? failure = null;
        using var done = new ManualResetEventSlim();
        Manager.Form.BeginInvoke(() =>
        {
            try
            {
                body();
                Ui.Rethrow();
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            finally
            {
                done.Set();
            }
        });
        Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the viewer's UI work did not finish (a dialog left open?)");
        if (failure != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(failure);
    }

    /// <summary>Closes the main window as the user would (the form disposes the manager) and ends the UI thread; what
    /// the last test left is dropped without the "Save Project" question, which would hold the window open.</summary>
    public void Dispose()
    {
        if (Manager?.Form is { IsDisposed: false } form)
            form.BeginInvoke(() => { Manager.CloseWithoutAsking = true; form.Close(); });
        thread.Join(TimeSpan.FromMinutes(1));
    }
}

/// <summary>Tests that share the running viewer: one at a time, and not beside the other desktop tests.</summary>
[CollectionDefinition("Viewer", DisableParallelization = true)]
public sealed class ViewerCollection : ICollectionFixture<ViewerFixture>;
