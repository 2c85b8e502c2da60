/*
 * Starts the CyraVel Windows Forms application. Main sets up the Forms configuration, refuses to
 * run in a 32-bit process, and passes control to Startup.Start together with a
 * CyraVelDependencyInitializer and the command-line arguments. The initializer's InitDependencies
 * registers the shared libraries' compilers, data, image, GPS, database and geometry providers,
 * and PDF font settings in one pass. Errors escaping startup are shown in a message box and become
 * negative exit codes.
 */
using QUARONEX.CyraVel.Helpers;
using QUARONEX.LibGo.Data;
using QUARONEX.LibGo.Data.DirectXTex;
using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Data.GDAL;
using QUARONEX.LibGo.Data.GDAL.Feature;
using QUARONEX.LibGo.Data.Helpers;
using QUARONEX.LibGo.Data.Json.Feature;
using QUARONEX.LibGo.Data.Numerics;
using QUARONEX.LibGo.Data.PgSQL;
using QUARONEX.LibGo.Data.PointCloud;
using QUARONEX.LibGo.Data.Raster;
using QUARONEX.LibGo.Data.Skia;
using QUARONEX.LibGo.Data.SqlClient;
using QUARONEX.LibGo.Data.SqlGeometry;
using QUARONEX.LibGo.Data.SQLite;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.PropertyBag;
using QUARONEX.LibGo.Scripting;
using QUARONEX.LibGo.Scripting.Roslyn;
using QUARONEX.LibGo.Vector.GeometryConverters;
using QUARONEX.LibViewer.GPS;
using QUARONEX.LibViewer.Helpers;
using QUARONEX.LibViewer.PointCloud;
using PdfSharp.Fonts;
using PdfSharp.Snippets.Font;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QUARONEX.LibGo.Data.Odbc;
using QUARONEX.LibGo.Data.OleDb;

namespace QUARONEX.CyraVel
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread, so Main is marked
        /// STAThread.
        /// </summary>
        [STAThread]
        static int Main(params string[] args)
        {
            try
            {
                // This runs before any MessageBox call, so even the error dialogs below use the
                // configured Forms settings.
                ApplicationConfiguration.Initialize();

                // A 32-bit process exits with code -2 after the dialog, before any dependency is
                // initialized.
                if (!Environment.Is64BitProcess)
                {
                    MessageBox.Show("This Version of CyraVel Express only works on 64bit Windows.", "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return -2;
                }

                // Whatever Startup.Start returns becomes the process exit code.
                return Startup.Start(true, new CyraVelDependencyInitializer(), args);
            }
            catch (Exception ex)
            {
                // Shows the message and stack trace of any exception, then exits with -3, so the
                // two failure paths give different codes.
                MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -3;
            }
        }
    }


    /// <summary>
    /// Handed to Startup.Start, which receives the user folder path used for GDAL configuration.
    /// </summary>
    public class CyraVelDependencyInitializer : IDependencyInitializer
    {
        public void InitDependencies(string userFolderPath)
        {
            EnvironmentHelper.AddDefaultNativeLibFolder();
            ScriptCompiler.SetDefaultCSharpCompiler(new RoslynCSharpCompiler(500));
            // The user config folder is assigned before GDAL's default initialization is called.
            GDALInitializer.UserConfigFolder = userFolderPath;
            GDALInitializer.InitializeDefault(null);
            NumericsInitializer.InitializeDefault();
            PropBag.SetDefaultCategoryPriorities(PropBag.Categories, 0);
            ImageDecoderProviderManager.AddProvider(new SkiaSharpImageDecoderProvider(90));
            ImageDecoderProviderManager.AddProvider(new DxTexImageDecoderProvider(92));
            ImageLoaderEx.UseAsDefault();
            CloudDatasetLoader.RegisterLoader(new LasCloudDatasetLoader());
            GpsReaderProvider.RegisterProvider(new LocationServiceGpsReaderProvider());
            GpsReaderProvider.RegisterProvider(new NmeaGpsReaderProvider());
            FeatureTableLoader.AddProvider(new QUARONEX.LibGo.Data.Json.Feature.JsonFeatureTableLoaderProvider(399));
            WrappedDBConnection.AddConnectionProvider(new WrappedOdbcConnectionProvider(802));
            // OleDb is registered only when the helper finds it supported, so on other systems the
            // remaining connection providers still register.
            RegisterOleDBHelper.RegisterIfSupported();
            WrappedDBConnection.AddConnectionProvider(new WrappedMicrosoftSqlConnectionProvider(801));
            WrappedDBConnection.AddConnectionProvider(new WrappedPgSQLConnectionProvider(700));
            WrappedDBConnection.AddConnectionProvider(new WrappedSQLiteConnectionProvider(750));
            TileCacheStorageHelpers.AddProvider(new DatabaseTileCacheStorageFactory(100));
            
            //try to load sql geometry converters
            try
            {
                GeometryConverter.InitSqlGeographyConverter(new SqlGeographyConverter(1000));
                GeometryConverter.InitSqlGeometryConverter(new SqlGeometryConverter(1000));
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex, "Could not load SqlGeometry Library.");
            }
            
            // Windows fonts are enabled only when running on Windows.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            }

            // An existing fallback font resolver is kept. FailsafeFontResolver is installed only
            // when none is set.
            if (GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
            }
        }

        public string GetOpenLayerSources()
        {
            // Returns the text that OgrLayerSource gives about open layer sources, unchanged.
            return OgrLayerSource.GetInfoAboutOpenLayerSources();
        }
    }
}
