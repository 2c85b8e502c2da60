using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;

using QUARONEX.LibGo.Data.Feature;
using QUARONEX.LibGo.Vector;
using QUARONEX.LibGo.Drawing.Vector;
using QUARONEX.LibGo.CoordinateSystems;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibGo.WinForms;

using QUARONEX.LibViewer.Forms;
using QUARONEX.LibViewer.Layer;
using QUARONEX.LibViewer.Settings;
using QUARONEX.LibViewer.GraphicElements;

namespace QUARONEX.LibViewer.GPS
{
    /// <summary>
    /// Handles the actual GPS device, to get the position information.
    /// </summary> 
    public class GpsDevice
    {
        /// <summary>
        /// Unknown number of satellites denoted by this value
        /// </summary>
        public const int UnknownNumberOfSatellites = 99;

        /// <summary>
        /// Unknown PDOP denoted by this value
        /// </summary>
        public const double UnknownPdop = 99.0;

        /// <summary>
        /// When valid is false, projectedPos is DVector3.Zero and signal may be null.
        /// </summary>
        public delegate void GpsSignalUpdatedHandler(bool valid, GpsSignal signal, DVector3 projectedPos);
        public delegate void GpsStatusUpdatedHandler(bool enabled);

        public event GpsSignalUpdatedHandler GpsSignalUpdatedEvent;
        public event GpsStatusUpdatedHandler GpsStatusUpdatedEvent;

        private readonly MapViewerManager main;

        public GpsSignal LastSignal { get; private set; }

        /// <summary>
        /// Time since the last processed signal, or since start. It drives both the update throttle
        /// and the timeout checks.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Added to GraphicElements in StartGps and removed in StopGps.
        /// </summary>
        private readonly RotatedPointSymbolWithHeightLabel gpsPosition;

        private GpsReader gpsReader = null;
        private System.Windows.Forms.Timer timeOutTimer = null;

        /// <summary>
        /// Gets whether this gps device is currently in use and streaming gps information
        /// </summary>
        public bool IsActive => gpsReader != null;

        /// <summary>
        /// Gets or sets whether the mapviewer shall follow the GPS position by invoking Center at for each signal
        /// </summary>
        public bool CenterOnGps { get; set; }

        /// <summary>
        /// Non-null only while a log is being written; rows are added only while it is in editing
        /// mode.
        /// </summary>
        public FeatureLayer GpsLogLayer { get; private set; }

        /// <summary>
        /// After new Signal the next signal will only be processed after the specified amount of refresh (default 1000)
        /// </summary>
        int updateFrequency = 1000;

        public GpsDevice(MapViewerManager main)
        {
            this.main = main;
            gpsPosition = new RotatedPointSymbolWithHeightLabel("GpsPosition", null, null, 0);
        }

        private void GpsReader_OnNewSignalEvent(object sender, GpsSignal gps_signal)
        {
            // LastSignal is stored even for throttled signals. The first signal after start or
            // invalidation is always processed.
            var firstSignal = LastSignal == null;
            LastSignal = gps_signal;
            // With updateFrequency 1000 and signals at 0, 400 and 1100 ms, only the ones at 0 and
            // 1100 are processed.
            if (!firstSignal && stopWatch.ElapsedMilliseconds < updateFrequency)
                return;
            reactOnSignalChange(gps_signal);
            // Restarted only after processing, so both the throttle and the timeouts count from
            // the last processed signal.
            stopWatch.Stop();
            stopWatch.Reset();
            stopWatch.Start();
        }

        void reactOnSignalChange(GpsSignal gps_signal)
        {
            // A signal is valid only with at least 3 satellites and a positive PDOP; a null signal
            // is invalid.
            if (gps_signal != null && gps_signal.NumSatellites > 2 && gps_signal.Pdop > 0)
            {
                // First create a WGS 84 position
                DVector2 globalPos = new DVector2(gps_signal.Lon, gps_signal.Lat);

                // Then transform to project coordinates
                DVector3 projectedPos;
                // Without a transform, lon/lat are used directly as map coordinates.
                if (main.FromWgs84Transform != null)
                {
                    DVector2 v = main.FromWgs84Transform.Transform(globalPos);
                    // Only X/Y are transformed; the altitude is carried over unchanged as Z.
                    projectedPos = new DVector3(ref v, gps_signal.Altitude);
                }
                else
                {
                    projectedPos = new DVector3(ref globalPos, gps_signal.Altitude);
                }

                // And raise the signal updated event with the correct projectedpos vector
                GpsSignalUpdatedEvent?.Invoke(true, gps_signal, projectedPos);

                // Give the indicating symbol a position
                gpsPosition.Point = new DPoint(projectedPos, main.SpatialReference);
                gpsPosition.Rotation = (float)gps_signal.Trackangle; // Same applies for the symbol direction
                if (GpsLogLayer != null && GpsLogLayer.Editing)
                {
                    // EndUpdate runs in finally so the update bracket is closed even if adding the
                    // row throws.
                    main.BeginUpdate();
                    try
                    {
                        FeatureRow iF = GpsLogLayer.CreateAndAttachNewFeature(false);
                        // The position is converted from the map's spatial reference into the log
                        // layer's reference.
                        iF.Geometry = gpsPosition.Point.Reproject(GpsLogLayer.SpatialReference);
                        // Indices 1 to 8 line up, in order, with the eight columns created in
                        // StartGps; changing one side means changing both.
                        iF[1] = gps_signal.DateTime;
                        iF[2] = gps_signal.Lon;
                        iF[3] = gps_signal.Lat;
                        iF[4] = gps_signal.Altitude;
                        iF[5] = gps_signal.Speed;
                        iF[6] = gps_signal.NumSatellites;
                        iF[7] = gps_signal.Pdop;
                        iF[8] = gps_signal.Hdop;
                        main.RefreshMaps(MapRefresh.Graphics | MapRefresh.DelayedDrawing);
                    }
                    finally
                    {
                        main.EndUpdate();
                    }
                }
                else
                {
                    main.RefreshMaps(MapRefresh.Graphics | MapRefresh.DelayedDrawing);
                }

                // Center mapviewer at gps position
                if (CenterOnGps)
                    CenterAtGpsPosition(false);
            }
            else
            {
                GpsSignalUpdatedEvent?.Invoke(false, gps_signal, DVector3.Zero);

                // since the signal is invalid, invalidate the gpsPosition
                if (gpsPosition.Point != null)
                {
                    gpsPosition.Point = null;
                    main.RefreshMaps(MapRefresh.Graphics | MapRefresh.DelayedDrawing);
                }
            }
        }

        /// <summary>
        /// Starts the gps device
        /// </summary>
        public void StartGps()
        {
            try
            {
                // Cleared first so the catch block only removes a log layer created by this call.
                GpsLogLayer = null;

                // The setting is in seconds, e.g. 2 becomes 2000 ms; 0 is raised to the 200 ms
                // minimum.
                SetUpdateFrequency(main.GpsSettings.PositionUpdateFrequency * 1000);

                // Started here so the timeout also fires when no signal ever arrives.
                stopWatch.Reset();
                stopWatch.Start();

                // A null LastSignal lets the first incoming signal bypass the throttle.
                LastSignal = null;

                string gpsLogFile = null;

                if (main.GpsSettings.CreateGpsLog)
                {
                    if (!System.IO.Directory.Exists(main.OtherSettings.GPSLogDirectory))
                    {
                        System.IO.Directory.CreateDirectory(main.OtherSettings.GPSLogDirectory);
                    } 
                    // The timestamp in the file name gives every session its own log file.
                    string fileDate = MiscHelpers.getDateTimeString(DateTime.Now);

                    gpsLogFile = System.IO.Path.Combine(main.OtherSettings.GPSLogDirectory,
                        "GPS_Log_" + fileDate + ".gpkg");
                }

                // Throws when no registered provider accepts the settings; the catch below then
                // stops the device and reports the error.
                gpsReader = GpsReaderProvider.CreateReader(main.GpsSettings, main.OtherSettings.GPSLogDirectory);
                gpsReader.OnNewSignalEvent += GpsReader_OnNewSignalEvent;

                // Create the timer once we start the gps device

                timeOutTimer = new System.Windows.Forms.Timer
                {
                    Interval = 5000
                };

                // Checked every 5 seconds, so a timeout of 10 s can trigger anywhere from about 10
                // to 15 s.
                timeOutTimer.Tick += timeOutTimer_Tick;
                timeOutTimer.Start();

                // The log table is built only after the reader was created, so a failed reader
                // leaves no log layer behind.
                if (main.GpsSettings.CreateGpsLog)
                {
                    List<System.Data.DataColumn> newColumns = new List<System.Data.DataColumn>();
                    newColumns.Add(DataTableHelpers.CreateColumn("Date_Time", typeof(DateTime), null));
                    newColumns.Add(DataTableHelpers.CreateColumn("Lon", typeof(double), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("Lat", typeof(double), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("Height", typeof(double), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("Speed", typeof(double), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("Satellites", typeof(int), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("PDOP", typeof(double), 0));
                    newColumns.Add(DataTableHelpers.CreateColumn("HDOP", typeof(double), 0));

                    var gpsTable = FeatureTableLoader.CreateLoader(gpsLogFile).CreateNew
                        (GeometryType.Point, true, newColumns, SpatRefHelpers.GcsWgs84, main.DataLayerSpatialReference);

                    var gpsFeatureLayer = FeatureLayer.CreateFromTable(gpsTable, main);

                    // The dot icon is used only if the file exists; otherwise the layer keeps its
                    // default symbology.
                    if (System.IO.File.Exists(MiscHelpers.ProgramFolder + @"\Icons\dot.png"))
                    {
                        gpsFeatureLayer.Symbology.PointSymbol = MultiPointSymbol.CreateSimpleImageSymbol("DotSymbol", "General",
                            MiscHelpers.ProgramFolder + @"\Icons\dot.png");
                        gpsFeatureLayer.UpdateIcon();
                    }

                    main.AddLayers(gpsFeatureLayer);

                    // Undo/redo stays off while logging; StopGpsLogging turns it back on.
                    gpsFeatureLayer.UseFeatureChangeUndoRedo = false;
                    gpsFeatureLayer.StartEditing(true);

                    GpsLogLayer = gpsFeatureLayer;
                }

                // Cleared so no earlier position shows before the first valid signal.
                gpsPosition.Point = null;
                gpsPosition.Symbology = main.GpsSettings.GpsPositionSymbology;
                main.GraphicElements.Add(gpsPosition);

                main.UpdateMapCommands();

                GpsStatusUpdatedEvent?.Invoke(true);
            }
            catch (Exception ex)
            {
                // On a failed start the log layer is removed from the map, whereas StopGpsLogging
                // leaves it in place.
                if (GpsLogLayer is not null)
                {
                    if (GpsLogLayer.Editing)
                        GpsLogLayer.StopEditing(ProcessInfo.NoDialog);
                    main.RemoveLayers(GpsLogLayer);
                    GpsLogLayer = null;
                }

                // StopGps copes with a partial start because it checks the reader and the timer
                // for null.
                StopGps();

                MessageBoxEx.Show(ResLibViewerStrings.Check_your_GPS_settings + "\n" + ex.Message, ResLibViewerStrings.Error,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
        }

        /// <summary>
        /// Will invalidate the gps signal based on the setting to be invalidated after a certain time of no signal updates
        /// </summary>
        void timeOutTimer_Tick(object sender, EventArgs e)
        {
            // A timeout of 0 disables this check. The timeout is tested before invalidation and
            // stops the device entirely.
            if (main.GpsSettings.SignalTimeoutTime > 0 && stopWatch.ElapsedMilliseconds > main.GpsSettings.SignalTimeoutTime * 1000)
            {
                StopGps();

                MessageBoxEx.Show(main.Form, ResLibViewerStrings.GPS_connection_timed_out_, ResLibViewerStrings.Error,
                    MessageBoxExButtons.OK, MessageBoxExIcon.Error);
            }
            else if (LastSignal != null && main.GpsSettings.SignalInvalidationTime > 0 &&
                     stopWatch.ElapsedMilliseconds > main.GpsSettings.SignalInvalidationTime * 1000)
            {
                // Invalidation only hides the position and keeps the reader running; the null
                // LastSignal prevents repeating it every tick.
                LastSignal = null;
                reactOnSignalChange(null);
            }
        }

        /// <summary>
        /// Stops the gps deevice from streming gps signal information
        /// </summary>
        public void StopGps()
        {
            // Logging ends before the reader is released.
            StopGpsLogging();

            // Stop the gps from logging as soon as we stop gps
            try
            {
                if (gpsReader != null)
                {
                    // Unsubscribed before Dispose so a late signal never reaches the handler.
                    gpsReader.OnNewSignalEvent -= new GpsReader.NewGpsSignalHandler(GpsReader_OnNewSignalEvent);
                    gpsReader.Dispose();
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            if (timeOutTimer != null)
            {
                timeOutTimer.Tick -= timeOutTimer_Tick;
                timeOutTimer.Stop();
                timeOutTimer.Dispose();

                timeOutTimer = null;
            }

            stopWatch.Stop();

            // Cleared outside the try, so IsActive is false even if Dispose threw.
            gpsReader = null;

            main.GraphicElements.Remove(gpsPosition);
            LastSignal = null;
            // Hides the position symbol and raises GpsSignalUpdatedEvent with valid false.
            reactOnSignalChange(null);

            GpsStatusUpdatedEvent?.Invoke(false);

            main.UpdateMapCommands();
        }

        /// <summary>
        /// Stops the gps from logging the gps signals
        /// </summary>
        public void StopGpsLogging()
        {
            try
            {
                if (GpsLogLayer is not null)
                {
                    if (GpsLogLayer.Editing)
                        GpsLogLayer.StopEditing(ProcessInfo.NoDialog, true);
                    GpsLogLayer.UseFeatureChangeUndoRedo = true;
                }
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }

            // Cleared even when stopping the edit failed, so no further rows are logged.
            GpsLogLayer = null;
        }

        /// <summary>
        /// Opens the gps settings page to configure the gps settings
        /// </summary>
        public void ShowGpsSettings()
        {
            try
            {
                GuiHelpers.ShowDialogEx(new SettingsForm(main, SettingsForm.TabPage.GpsDevice));
            }
            catch (Exception ex)
            {
                GlobalLog.LogError(ex);
            }
        }

        /// <summary>
        /// Centers the active mapcontrol at the current gps position
        /// </summary>
        /// <param name="forceCenter"></param>
        /// <returns>Returns true if gps has a position, false otherwise or if gps not enabled</returns>
        public bool CenterAtGpsPosition(bool forceCenter)
        {
            // Returns true whenever a position exists, even if no map was moved.
            if (gpsPosition?.Point != null)
            {
                foreach (var mapControl in main.MapControls.OfType<MapControl>())
                {
                    if (!mapControl.IsOverview)
                    {
                        var oldExt = mapControl.MapInfo.Extent;
                        oldExt.Expand(0.8, 0.8, true);
                        DPoint gdp = gpsPosition.Point;
                        DVector2 gdpVec = gdp.Vec2;
                        // Only recentres when the position lies outside the expanded extent,
                        // unless forceCenter is set.
                        if (forceCenter || !oldExt.isPointInside(ref gdpVec))
                        {
                            main.ZoomTo(gdp, null);
                        }
                        // With linked maps the first non-overview map is enough.
                        if (main.MapControlsLinked)
                            return true;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Setter to the private updateFrequency field
        /// After new Signal the next signal will only be processed after the specified amount of refresh,
        /// this refresh must be not lower than 200 (milliseconds)
        /// </summary>
        /// <param name="newUpdateFrequency">The new update frequency, if lower than 200 it will be clipped to 200</param>
        public void SetUpdateFrequency(int newUpdateFrequency)
        {
            // For example, 0 becomes 200, and 1500 stays 1500.
            updateFrequency = Math.Max(200, newUpdateFrequency);
        }
    }
}
