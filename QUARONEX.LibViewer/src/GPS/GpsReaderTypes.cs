/*
 * Holds a static registry of GPS reader providers and the data types a reader produces.
 * CreateReader and CreateTestReader ask each registered provider in turn, in registration order.
 * The first non-null result is returned. If no provider accepts the settings, they throw.
 * GpsSatellite stores per-satellite values and a Refreshed flag. GpsSignal stores one fix, keeps a
 * formatted date string in step with its DateTime, and copies satellites deeply in its copy
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net.Sockets;

using QUARONEX.LibGo.WinForms;
using QUARONEX.LibGo.Helpers;

using QUARONEX.LibViewer.Settings;

namespace QUARONEX.LibViewer.GPS
{
    public abstract class GpsReaderProvider
    {
        /// <summary>
        /// Used by registration and both lookups, so the list is never changed while another thread
        /// is enumerating it.
        /// </summary>
        readonly static object lockObject = new object();

        static readonly List<GpsReaderProvider> providers = new List<GpsReaderProvider>();

        public abstract GpsReaderTest CreateTest(GpsSettings gpsSettings);

        public abstract GpsReader Create(GpsSettings gpsSettings, string gpsLogDirectory); 

        /// <summary>
        /// Appends without checking for duplicates, so a provider registered earlier is asked
        /// first.
        /// </summary>
        public static void RegisterProvider(GpsReaderProvider provider)
        {
            lock (lockObject)
            {
                providers.Add(provider);
            }
        }

        /// <summary>
        /// A null from CreateTest means the provider does not handle these settings, and the loop
        /// moves on to the next one; an empty registry goes straight to the exception.
        /// </summary>
        public static GpsReaderTest CreateTestReader(GpsSettings gpsSettings)
        {
            lock (lockObject)
            {
                foreach (GpsReaderProvider provider in providers)
                {
                    GpsReaderTest result = provider.CreateTest(gpsSettings);
                    if (result != null)
                        return result;
                }
            }
            throw new Exception("Current Gps Settings not supported.");
        }

        /// <summary>
        /// Each provider's Create runs while the lock is held, so any work a reader constructor
        /// does (the location reader starts its watcher) happens inside the lock.
        /// </summary>
        public static GpsReader CreateReader(GpsSettings gpsSettings, string gpsLogDirectory)
        {
            lock (lockObject)
            {
                foreach (GpsReaderProvider provider in providers)
                {
                    GpsReader result = provider.Create(gpsSettings, gpsLogDirectory);
                    if (result != null)
                        return result;
                }
            }

            throw new Exception("Current Gps Settings not supported.");
        }
    }

    public class GpsSatellite
    {
        public readonly string PRN;

        /// <summary>
        /// Set to true by the four-argument constructor and by SetParameters; the single-argument
        /// constructor leaves it false, and nothing shown here resets it.
        /// </summary>
        public bool Refreshed;

        public int Elevation { get; private set; }

        public int Azimuth { get; private set; }

        public int Snr { get; private set; }

        /// <summary>
        /// Elevation, Azimuth and Snr stay 0 until SetParameters is called.
        /// </summary>
        public GpsSatellite(string PRN)
        {
            this.PRN = PRN;
        }

        public GpsSatellite(string PRN, int elevation, int azimuth, int snr)
        {
            this.PRN = PRN;
            Elevation = elevation;
            Azimuth = azimuth;
            Snr = snr;
            Refreshed = true;
        }

        public void SetParameters(int elevation, int azimuth, int snr)
        {
            Refreshed = true;
            Elevation = elevation;
            Azimuth = azimuth;
            Snr = snr;
        }
    }

    public class GpsSignal
    {
        /// <summary>
        /// These components are separate from the DateTime property and are not kept in step with
        /// it by the setter.
        /// </summary>
        internal int hour;
        internal int minute;
        internal int second;
        internal int month;
        internal int day;
        internal int year;
        public int NumSatellites;
        public double Lat;
        public double Lon;
        public double Altitude;
        public double Speed;
        public double Trackangle;
        public double Pdop;
        public double Hdop;
        public double Vdop;
        private DateTime dateTime;
        public string Str_datetime { get; private set; }

        public DateTime DateTime
        {
            get => dateTime;
            // Rebuilds Str_datetime as year/month/day hour:minute:second. Month, day and time
            // parts are zero-padded below 10; for example, 7 h 5 min 30 s gives "07:05:30". The
            // year is written unpadded.
            set
            {
                dateTime = value;
                Str_datetime = dateTime.Year.ToString();
                Str_datetime += "/";
                Str_datetime += (dateTime.Month > 9 ? dateTime.Month.ToString() : "0" + dateTime.Month.ToString());
                Str_datetime += "/";
                Str_datetime += (dateTime.Day > 9 ? dateTime.Day.ToString() : "0" + dateTime.Day.ToString());
                Str_datetime += " ";
                Str_datetime += (dateTime.Hour > 9 ? dateTime.Hour.ToString() : "0" + dateTime.Hour.ToString());
                Str_datetime += ":";
                Str_datetime += (dateTime.Minute > 9 ? dateTime.Minute.ToString() : "0" + dateTime.Minute.ToString());
                Str_datetime += ":";
                Str_datetime += (dateTime.Second > 9 ? dateTime.Second.ToString() : "0" + dateTime.Second.ToString());
            }
        }


        public List<GpsSatellite> Satellites = new List<GpsSatellite>();

        /// <summary>
        /// IsFullyValid is true only when all three flags are set.
        /// </summary>
        internal bool GGA, RMC, GSA;
        public bool IsFullyValid => GGA && RMC && GSA;

        public GpsSignal()
        {
        }

        /// <summary>
        /// Str_datetime is copied first and then rebuilt by the DateTime setter on the next line.
        /// Satellites are recreated through the four-argument constructor, so every copy has
        /// Refreshed set to true whatever the source had.
        /// </summary>
        public GpsSignal(GpsSignal otherSignal)
        {
            hour = otherSignal.hour;
            minute = otherSignal.minute;
            second = otherSignal.second;
            month = otherSignal.month;
            day = otherSignal.day;
            year = otherSignal.year;
            NumSatellites = otherSignal.NumSatellites;
            Lat = otherSignal.Lat;
            Lon = otherSignal.Lon;
            Altitude = otherSignal.Altitude;
            Speed = otherSignal.Speed;
            Trackangle = otherSignal.Trackangle;
            Pdop = otherSignal.Pdop;
            Hdop = otherSignal.Hdop;
            Vdop = otherSignal.Vdop;
            Str_datetime = otherSignal.Str_datetime;
            DateTime = otherSignal.DateTime;
            GGA = otherSignal.GGA;
            RMC = otherSignal.RMC;
            GSA = otherSignal.GSA;
            Satellites = new List<GpsSatellite>();
            foreach (var sat in otherSignal.Satellites)
            {
                Satellites.Add(new GpsSatellite(sat.PRN, sat.Elevation, sat.Azimuth, sat.Snr));
            }
        }
    }
}
