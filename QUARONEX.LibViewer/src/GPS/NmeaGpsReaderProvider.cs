/*
 * Builds GPS readers and test readers for settings whose provider type is ComPort, returning null
 * for any other type. Create optionally creates the log directory and a timestamped NMEA_Log_ file
 * name, then opens an NmeaGpsReader on the configured port, with its position log disabled.
 */
using System.IO;
using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.GPS
{
    public class NmeaGpsReaderProvider : GpsReaderProvider
    {
        public override GpsReaderTest CreateTest(GpsSettings gpsSettings)
        {
            switch (gpsSettings.ProviderType)
            {
                case LocationProviderType.ComPort:
                    {
                        return new NmeaGpsReaderTest(gpsSettings);
                    }
            }

            return null;
        }

        public override GpsReader Create(GpsSettings gpsSettings, string gpsLogDirectory)
        {
            switch (gpsSettings.ProviderType)
            {
                case LocationProviderType.ComPort:
                    {
                        string nmeaLogFile = null;

                        if (gpsSettings.CreateGpsLog)
                        {
                            if (!Directory.Exists(gpsLogDirectory))
                            {
                                Directory.CreateDirectory(gpsLogDirectory);
                            }

                            string dateTimeString = LibGo.Helpers.MiscHelpers.getDateTimeString(System.DateTime.Now);

                            // Only the raw NMEA stream is logged; the timestamp from
                            // getDateTimeString names each session's file.
                            nmeaLogFile = Path.Combine(gpsLogDirectory, "NMEA_Log_" + dateTimeString + ".txt");
                        }

                        // Constructing the reader opens the serial port or starts replay, so
                        // errors opening the port surface from this call.
                        var reader = new NmeaGpsReader(gpsSettings.ComPort, gpsSettings.BaudRate, gpsSettings.Wgs84EllipsoidHeight, null, nmeaLogFile, gpsSettings.UseGGADilution);

                        return reader;
                    }
            }

            return null;
        }
    }
}
