/*
 * Reads NMEA text from a serial port or, when GPSTest.txt exists in the program folder, by
 * replaying that file on a one-second timer, and turns it into GpsSignal updates. Both sources
 * append to one shared text buffer and call parseNMEA, which cuts out complete '$' sentences and
 * routes GGA, RMC, GSA and GSV sentences to parsers that update a single long-lived GpsSignal.
 * After a batch containing a GGA, a fully valid signal is copied and posted to the synchronization
 * context captured at construction, where it is raised and optionally logged. Dispose unhooks both
 * sources and closes the logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace QUARONEX.LibViewer.GPS;

public class NmeaGpsReader : GpsReader
{
    /// <summary>
    /// en-US formats so NMEA decimals written with '.' parse independently of the current thread
    /// culture.
    /// </summary>
    private readonly IFormatProvider culture = new System.Globalization.CultureInfo("en-US", true);
    private readonly System.Globalization.NumberFormatInfo numberFormat = System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat;

    /// <summary>
    /// Captured on the constructing thread; parsed signals are posted here so OnNewSignal runs on
    /// that context rather than on the serial or timer thread.
    /// </summary>
    private readonly SynchronizationContext synchronizationContext;

    private readonly SerialPort serialPort;
    private readonly int baudRate;

    /// <summary>
    /// Satellites seen in GSV sentences, keyed by their NMEA id; kept across cycles and pruned at
    /// each cycle's first GSV message.
    /// </summary>
    private readonly Dictionary<string, GpsSatellite> Satellites = new();

    private readonly bool useGGAdilution;
    private readonly bool wgs84EllipsoidHeight;

    /// <summary>
    /// Replay text and the read position into it; set only in replay mode.
    /// </summary>
    private readonly string gpsFakeString;
    private int gpsFakeSeek;

    private StreamWriter log;
    private StreamWriter nmealog;
    /// <summary>
    /// Unparsed received text; after each split it starts at the last '$', holding the possibly
    /// incomplete final sentence.
    /// </summary>
    private string NMEA_stream;

    /// <summary>
    /// Unanchored patterns in which '.' matches any talker letter, so GPGGA, GNGGA and similar all
    /// match.
    /// </summary>
    private Regex ggaRegex = new("G.GGA");
    private Regex rmcRegex = new("G.RMC");
    private Regex gsaRegex = new("G.GSA");
    private Regex gsvRegex = new("G.GSV");
    /// <summary>
    /// Accumulates fields from every sentence type across batches; only copies of it leave this
    /// class.
    /// </summary>
    private readonly GpsSignal gpsSignal = new();
    private System.Timers.Timer fakeTimer;

    public NmeaGpsReader(string portName, int baudRate, bool wgs84EllipsoidHeight, string logFile, string nmeaLogFile, bool useGGAdilution = false)
    {
        // Both logs open in append mode with AutoFlush so each write reaches disk at once; on
        // failure the writer is cleared and the exception propagates to the caller.
        if (logFile != null)
        {
            closeLog();

            try
            {
                this.log = new StreamWriter(logFile, true)
                {
                    AutoFlush = true
                };
            }
            catch
            {
                closeLog();

                throw;
            }
        }

        if (nmeaLogFile != null)
        {
            closeNMEALog();

            try
            {
                this.nmealog = new StreamWriter(nmeaLogFile, true)
                {
                    AutoFlush = true
                };
            }
            catch
            {
                closeNMEALog();

                throw;
            }
        }

        synchronizationContext = SynchronizationContext.Current;

        this.baudRate = baudRate;
        this.wgs84EllipsoidHeight = wgs84EllipsoidHeight;
        this.useGGAdilution = useGGAdilution;

        NMEA_stream = string.Empty;
        Satellites = new Dictionary<string, GpsSatellite>();

        try
        {
            gpsFakeString = null;

            // Replay mode: if the test file exists its whole content is loaded and the serial port
            // is never opened; any read error falls back to the serial port.
            if (File.Exists(QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder + "\\GPSTest.txt"))
            {
                var sr = new StreamReader(QUARONEX.LibGo.Helpers.MiscHelpers.ProgramFolder + "\\GPSTest.txt");

                gpsFakeString = sr.ReadToEnd();
                sr.Close();
                gpsFakeSeek = 0;
            }
        }
        catch
        {
            gpsFakeString = null;
        }

        if (gpsFakeString != null)
        {
            // Fires every second on a thread-pool thread and feeds the next chunk of replay text.
            fakeTimer = new System.Timers.Timer(1000)
            {
                AutoReset = true
            };
            fakeTimer.Elapsed += FakeTimer_Elapsed;
            fakeTimer.Start();
        }
        else
        {
            serialPort = new SerialPort(portName, baudRate)
            {
                ReadTimeout = 5000
            };
            serialPort.Open();
            // Discards whatever was buffered before the handler is attached, so parsing starts on
            // fresh data.
            serialPort.ReadExisting();
            // Paired with ReRegisterForFinalize in Dispose, which restores finalization before the
            // port is closed.
            GC.SuppressFinalize(serialPort.BaseStream);
            serialPort.DataReceived += serialPort_DataReceived;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (serialPort != null)
            {
                // Unhooked first so no further DataReceived call parses while the port is closing.
                serialPort.DataReceived -= serialPort_DataReceived;
                try
                {
                    if (serialPort.IsOpen)
                    {
                        GC.ReRegisterForFinalize(serialPort.BaseStream);
                        serialPort.DiscardInBuffer();
                    }

                    serialPort.Close();
                    serialPort.Dispose();
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    QUARONEX.LibGo.Helpers.GlobalLog.LogError(ex, "Exception while Stopping GPS");
                }
            }

            if (fakeTimer != null)
            {
                fakeTimer.Stop();
                fakeTimer.Elapsed -= FakeTimer_Elapsed;
                fakeTimer.Dispose();
            }

            closeLog();
            closeNMEALog();
        }
    }

    private void closeLog()
    {
        if (log != null)
        {
            log.Close();
            log.Dispose();
            log = null;
        }
    }

    private void closeNMEALog()
    {
        if (nmealog != null)
        {
            nmealog.Close();
            nmealog.Dispose();
            nmealog = null;
        }
    }

    private void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            // ReadExisting returns whatever text is buffered, which can end mid-sentence;
            // parseNMEA keeps the incomplete tail for the next call.
            string data = ((SerialPort)sender).ReadExisting();

            nmealog?.Write(data);
            NMEA_stream += data;
            parseNMEA();
        }
        catch
        {
            // Any failure while reading or parsing drops the buffered text, so parsing restarts at
            // the next sentence.
            NMEA_stream = string.Empty;
        }
    }

    private void FakeTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        if (gpsFakeString != null)
        {
            if (gpsFakeSeek >= gpsFakeString.Length)
            {
                gpsFakeSeek = 0;
                NMEA_stream = string.Empty;
            }

            // Chunk size is baudRate / 48 characters per one-second tick, e.g. 4800 baud gives 100
            // characters; the copy is capped at the remaining text minus one.
            int tocopy = Math.Min(baudRate / 48, gpsFakeString.Length - gpsFakeSeek - 1);

            NMEA_stream += gpsFakeString.Substring(gpsFakeSeek, tocopy);
            // The position advances by the full chunk even when fewer characters were copied, so
            // the tick after the end wraps to zero and clears the buffer, restarting the replay.
            gpsFakeSeek += baudRate / 48;
            parseNMEA();
        }
    }

    private void parseNMEA()
    {
        // Only text between the first and last '$' is parsed; e.g. 'x$GPGGA,...$GPRMC,...$GP'
        // yields the GGA and RMC sentences and keeps '$GP' for the next call. With fewer than two
        // '$' nothing happens and text keeps accumulating.
        int begin = NMEA_stream.IndexOf('$');
        int end = NMEA_stream.LastIndexOf('$');

        if (begin > -1 && end > begin)
        {
            string[] commands = NMEA_stream.Substring(begin + 1, end - begin - 1).Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);

            NMEA_stream = NMEA_stream.Substring(end);

            bool gga = false;

            foreach (string command in commands)
            {
                // Fields keep their raw text, so the last field still carries the '*' checksum and
                // line ending; each parser strips or ignores them.
                string[] fields = command.Split(',');

                if (ggaRegex.IsMatch(fields[0]))
                {
                    parseGGA(gpsSignal, fields);
                    gga = true;
                }
                else if (rmcRegex.IsMatch(fields[0]))
                {
                    parseRMC(gpsSignal, fields);
                }
                else if (!useGGAdilution && gsaRegex.IsMatch(fields[0]))
                {
                    parseGSA(gpsSignal, fields);
                }
                else if (gsvRegex.IsMatch(fields[0]))
                {
                    parseGSV(gpsSignal, fields);
                }
            }

            // A signal is raised at most once per batch and only when the batch had a GGA; posting
            // a copy lets parsing keep changing gpsSignal while the handler reads its own
            // snapshot.
            if (gpsSignal.IsFullyValid && gga)
            {
                synchronizationContext.Post(OnNewSignalEventInternal, new GpsSignal(gpsSignal));
            }
        }
    }

    private void parseGSV(GpsSignal gps_signal, string[] fields)
    {
        try
        {
            // Field 2 is the message number within a GSV cycle; at message 1, satellites still not
            // Refreshed are removed and the others are reset to not Refreshed, starting a new
            // cycle.
            int Message = int.Parse(fields[2]);

            if (Message == 1)
            {
                List<string> todel = [];
                foreach (var pair in Satellites)
                {
                    if (!pair.Value.Refreshed)
                    {
                        todel.Add(pair.Key);
                    }
                    else
                    {
                        pair.Value.Refreshed = false;
                    }
                }

                foreach (string key in todel)
                {
                    Satellites.Remove(key);
                }
            }

            // Blocks of four fields (id, elevation, azimuth, SNR) start at index 4; e.g. 20 fields
            // give (20 - 4) / 4 = 4 satellites. A block that fails to parse is skipped without
            // affecting the others.
            for (int i = 0; i < (fields.Length - 4) / 4; i++)
            {
                try
                {
                    string id_nmea = fields[4 + 4 * i];
                    int elevation = int.Parse(fields[4 + 4 * i + 1]);
                    int azimuth = int.Parse(fields[4 + 4 * i + 2]);
                    int snr;
                    string snrStr = fields[4 + 4 * i + 3];
                    // The last SNR carries the '*' checksum, cut off here; an empty SNR leaves snr
                    // at 0 through TryParse.
                    if (snrStr.Contains("*"))
                    {
                        snrStr = snrStr.Substring(0, snrStr.IndexOf('*'));
                    }

                    int.TryParse(snrStr, out snr);

                    if (!Satellites.TryGetValue(id_nmea, out GpsSatellite sat))
                    {
                        sat = new GpsSatellite(id_nmea);
                        Satellites.Add(id_nmea, sat);
                    }

                    sat.SetParameters(elevation, azimuth, snr);
                    // The published list is a fresh copy of all known satellites, rebuilt after
                    // every updated block.
                    gps_signal.Satellites = new List<GpsSatellite>(Satellites.Values);
                }
                catch
                {
                }
            }
        }
        catch
        {
        }
    }

    private void parseGSA(GpsSignal gps_signal, string[] fields)
    {
        try
        {
            // PDOP, HDOP and VDOP are fields 15 to 17; an unparsable value becomes 0 rather than
            // failing. VDOP is read only up to the '*', and a missing '*' throws, which marks GSA
            // false.
            if (!double.TryParse(fields[15], System.Globalization.NumberStyles.Float, culture, out gps_signal.Pdop))
            {
                gps_signal.Pdop = 0;
            }

            if (!double.TryParse(fields[16], System.Globalization.NumberStyles.Float, culture, out gps_signal.Hdop))
            {
                gps_signal.Hdop = 0;
            }

            if (!double.TryParse(fields[17].AsSpan(0, fields[17].IndexOf('*')), System.Globalization.NumberStyles.Float, culture, out gps_signal.Vdop))
            {
                gps_signal.Vdop = 0;
            }

            gps_signal.GSA = true;
        }
        catch
        {
            gps_signal.GSA = false;
        }
    }

    private void parseRMC(GpsSignal gps_signal, string[] fields)
    {
        try
        {
            // Empty speed or track fields keep the previous values; field 9 is ddmmyy, with the
            // year taken as 2000 plus yy.
            if (fields[7].Length > 0)
            {
                gps_signal.Speed = double.Parse(fields[7], numberFormat);
            }

            if (fields[8].Length > 0)
            {
                gps_signal.Trackangle = double.Parse(fields[8], numberFormat);
            }

            gps_signal.day = int.Parse(fields[9].Substring(0, 2));
            gps_signal.month = int.Parse(fields[9].Substring(2, 2));
            gps_signal.year = 2000 + int.Parse(fields[9].Substring(4, 2));

            gps_signal.RMC = true;
        }
        catch
        {
            gps_signal.RMC = false;
        }
    }

    private void parseGGA(GpsSignal gps_signal, string[] fields)
    {
        try
        {
            // Time is hhmmss from field 1; any fractional seconds after it are ignored.
            string timestamp = fields[1];

            gps_signal.hour = int.Parse(timestamp.Substring(0, 2));
            gps_signal.minute = int.Parse(timestamp.Substring(2, 2));
            gps_signal.second = int.Parse(timestamp.Substring(4, 2));

            // Latitude ddmm.mmmm becomes degrees as dd + mm.mmmm / 60, e.g. '4807.038' gives 48 +
            // 7.038 / 60 = 48.1173; southern values turn negative.
            double lat = int.Parse(fields[2].Substring(0, 2)) + double.Parse(fields[2].AsSpan(2), numberFormat) / 60;

            if (fields[3] == "S")
            {
                lat *= -1;
            }

            gps_signal.Lat = lat;

            // Longitude uses three degree digits, e.g. '01131.000' gives 11 + 31 / 60 = 11.5167;
            // western values turn negative.
            double lon = int.Parse(fields[4].Substring(0, 3)) + double.Parse(fields[4].AsSpan(3), numberFormat) / 60;

            if (fields[5] == "W")
            {
                lon *= -1;
            }

            gps_signal.Lon = lon;

            gps_signal.NumSatellites = int.Parse(fields[7]);

            // Field 9 is altitude above mean sea level; when ellipsoid height is requested the
            // geoid separation in field 11 is added, e.g. 545.4 + 46.9 = 592.3. An empty field 11
            // adds nothing.
            double heightToEllipsoid = 0.0;

            if (wgs84EllipsoidHeight && fields[11].Length > 0)
            {
                heightToEllipsoid = double.Parse(fields[11], numberFormat);
            }

            gps_signal.Altitude = double.Parse(fields[9], numberFormat) + heightToEllipsoid;

            if (useGGAdilution)
            {
                // Field 8 HDOP stands in for all three dilution values and marks GSA as satisfied.
                gps_signal.Hdop = gps_signal.Vdop = gps_signal.Pdop = double.Parse(fields[8], numberFormat);
                gps_signal.GSA = true;
            }

            // The date comes from the last RMC already parsed, so an RMC arriving after this GGA
            // in the same batch only affects the next signal's DateTime.
            if (gps_signal.RMC)
            {
                gps_signal.DateTime = new DateTime(gps_signal.year, gps_signal.month, gps_signal.day, gps_signal.hour, gps_signal.minute, gps_signal.second, DateTimeKind.Utc);
            }

            gps_signal.GGA = true;
        }
        catch
        {
            // Any malformed field, such as an empty position field, makes parsing throw and marks
            // GGA false.
            gps_signal.GGA = false;
        }
    }

    private void OnNewSignalEventInternal(object state)
    {
        var gpsSignalCopy = (GpsSignal)state;
        OnNewSignal(gpsSignalCopy);

        // Runs on the captured context; the line is semicolon-separated time, longitude, latitude,
        // altitude, speed, satellite count and PDOP, with en-US number formatting.
        log?.WriteLine(gpsSignalCopy.DateTime.ToString("yyyy-MM-dd HH:mm:ss.FFF") + ';' + gpsSignalCopy.Lon.ToString(culture) + ';' + gpsSignalCopy.Lat.ToString(culture) + ';' + gpsSignalCopy.Altitude.ToString(culture) + ';' + gpsSignalCopy.Speed.ToString(culture) + ';' + gpsSignalCopy.NumSatellites.ToString(culture) + ';' + gpsSignalCopy.Pdop.ToString(culture));
    }
}
