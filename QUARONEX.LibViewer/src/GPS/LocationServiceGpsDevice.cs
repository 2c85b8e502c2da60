/*
 * Turns positions from the location service's GeoCoordinateWatcher into GpsSignal objects and
 * passes each one, or null for an unknown location, to OnNewSignal. NaN course, speed and altitude
 * become 0. Satellite count is fixed at 99, and Pdop is derived from the reported accuracies. The
 * provider builds this reader only for the WindowsLocation provider type and returns null
 * otherwise, so the registry moves on.
 */
using System;

using System.Device.Location;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.GPS
{

    /// <summary>
    /// Reads positions from the Windows location service
    /// </summary>
    public class LocationServiceGpsReader : GpsReader
    {
        readonly GeoCoordinateWatcher GeoCoordinateWatcher;

        public LocationServiceGpsReader()
        {
            // A threshold of 0 means PositionChanged is raised for any movement, however small.
            GeoCoordinateWatcher = new GeoCoordinateWatcher()
            {
                MovementThreshold = 0
            };
            GeoCoordinateWatcher.PositionChanged += GeoCoordinateWatcher_PositionChanged;
            // The argument is the watcher's suppressPermissionPrompt flag.
            GeoCoordinateWatcher.Start(true);
        }

        /// <summary>
        /// Disposes the device
        /// </summary> 
        protected override void Dispose(bool disposing)
        {
            // Stops the watcher before unsubscribing and disposing it, so no further position
            // events reach this reader.
            if (disposing)
            {
                GeoCoordinateWatcher.Stop();
                GeoCoordinateWatcher.PositionChanged -= GeoCoordinateWatcher_PositionChanged;
                GeoCoordinateWatcher.Dispose();
            }
        }

        private void GeoCoordinateWatcher_PositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Stays null when the location is unknown, and that null is still passed on.
            GpsSignal sig = null;
            if (!e.Position.Location.IsUnknown)
            {
                sig = new GpsSignal
                {
                    Lon = e.Position.Location.Longitude,
                    Lat = e.Position.Location.Latitude,
                    Altitude = e.Position.Location.Altitude
                };

                // The service reports NaN for values it lacks; 0 replaces it, as it does for
                // course and speed below.
                if (double.IsNaN(sig.Altitude))
                    sig.Altitude = 0;

                sig.Trackangle = e.Position.Location.Course;
                if (double.IsNaN(sig.Trackangle))
                    sig.Trackangle = 0;
                sig.Speed = e.Position.Location.Speed;
                if (double.IsNaN(sig.Speed))
                    sig.Speed = 0;

                sig.DateTime = e.Position.Timestamp.UtcDateTime;
                // Same value as GpsDevice.UnknownNumberOfSatellites, which the satellite count
                // check in GpsDevice accepts.
                sig.NumSatellites = 99;

                sig.Hdop = Math.Round(e.Position.Location.HorizontalAccuracy, 2);
                // Pdop is computed from these rounded accuracies. If both are nonzero and not NaN,
                // it is sqrt(H²+V²); for example, H=3 and V=4 give 5. Otherwise it takes whichever
                // one is usable, and falls back to UnknownPdop when neither is.
                sig.Vdop = Math.Round(e.Position.Location.VerticalAccuracy, 2);

                // We don't have any pdop, but we can compute something like this
                if (sig.Hdop != 0 && !Double.IsNaN(sig.Hdop) && sig.Vdop != 0 && !Double.IsNaN(sig.Vdop))
                    sig.Pdop = Math.Round(Math.Sqrt(sig.Hdop * sig.Hdop + sig.Vdop * sig.Vdop), 2);
                else if (sig.Hdop != 0 && !Double.IsNaN(sig.Hdop))
                    sig.Pdop = sig.Hdop;
                else if (sig.Vdop != 0 && !Double.IsNaN(sig.Vdop))
                    sig.Pdop = sig.Vdop;
                else
                    sig.Pdop = GpsDevice.UnknownPdop;
            }

            OnNewSignal(sig);
        }
    }

    public class LocationServiceGpsReaderProvider : GpsReaderProvider
    {
        

        public override GpsReaderTest CreateTest(GpsSettings gpsSettings)
        {
            // Any other provider type returns null, so another registered provider can answer.
            if (gpsSettings.ProviderType == LocationProviderType.WindowsLocation)
            {
                return new LocationServiceGpsReaderTest();
            }
            return null;
        }

        public override GpsReader Create(GpsSettings gpsSettings, string gpsLogDirectory)
        {
            if (gpsSettings.ProviderType == LocationProviderType.WindowsLocation)
            {
                return new LocationServiceGpsReader();
            }
            return null;
        }
    }
}
