using System;
using System.Diagnostics;
using System.IO;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// Similar to <see cref="Stopwatch"/> but with string logging functionality
/// </summary>
public sealed class DebugTimer : IDisposable
{
    private readonly Stopwatch stopwatch;
    long sTime;
    long iTime;
    string descr;
    private StreamWriter? fileWriter;
    private TextWriter? textWriter;

    /// <summary>
    /// Initializes a new instance of the <see cref="DebugTimer" /> class.
    /// </summary>
    public DebugTimer() : this(null, null, null) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="DebugTimer" /> class.
    /// </summary>
    /// <param name="_descr">The descriptional text</param>
    public DebugTimer(string _descr) : this(_descr, null, null) { }
    /// <summary>
    /// Initializes a new instance of the <see cref="DebugTimer" /> class.
    /// </summary>
    /// <param name="_descr">The descriptional text.</param>
    /// <param name="_textWriter">If not null: writes all messages to the given textWriter.</param>
    /// <param name="logFile">If not null: writes all messages to the given file.</param>
    public DebugTimer(string _descr, TextWriter? _textWriter, string? logFile) : this(_descr, _textWriter, logFile, false) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DebugTimer" /> class.
    /// </summary>
    /// <param name="_descr">The descriptional text.</param>
    /// <param name="_textWriter">If not null: writes all messages to the given textWriter.</param>
    /// <param name="logFile">If not null: writes all messages to the given file.</param>
    public DebugTimer(string _descr, TextWriter? _textWriter, string? logFile, bool appendLogFile)
    {
        stopwatch = new Stopwatch();
        stopwatch.Start();

        descr = _descr;
        if (descr == null) {
            descr = string.Empty;
        } else {
            // Adds ": " so the description reads as a prefix in each logged line.
            descr = descr += ": ";
        }

        restartTime();
        // The lap start and the overall start begin at the same instant.
        iTime = sTime;

        textWriter = _textWriter;
        if (textWriter == null){
            // Falls back to the console when no writer is given, so logMsg always has a target.
            textWriter = Console.Out;
        }

        if (logFile != null)
        {
            string? dir = Path.GetDirectoryName(logFile);
            // GetDirectoryName returns an empty string for a bare file name, and CreateDirectory
            // throws on empty input.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // AutoFlush keeps the log complete even if the timer is never disposed.
            fileWriter = new StreamWriter(logFile, appendLogFile) { AutoFlush = true };
        }
    }

    public void restartTime() { sTime = stopwatch.ElapsedMilliseconds; }
    /// <summary>
    /// Resets the time. Note that the Stopwatch is not stopped.
    /// </summary>
    public long resetTime() { var t = iTime; iTime = stopwatch.ElapsedMilliseconds; return iTime - t; }

    public long elap() { return stopwatch.ElapsedMilliseconds - iTime; }
    public long elapStart() { return stopwatch.ElapsedMilliseconds - sTime; }

    public void logTime(string format, params object[] arg) { logMsg("[" + elapStart() + " ms] " + descr + string.Format(format, arg)); }
    /// <summary>
    /// Logs the lap time, which also resets the lap start, while logTime reports time since
    /// restartTime.
    /// </summary>
    public void logRTime(string format, params object[] arg) { logMsg("[" + resetTime() + " ms] " + descr + string.Format(format, arg)); }

    public void logMsg(string str) {
        textWriter.WriteLine(str);
        fileWriter?.WriteLine(str);
    }

    /// <summary>
    /// Closes the StreamWriter to the textFile, even when called twice
    /// </summary>
    public void CloseLogFile()
    {
        if(fileWriter!=null){
            fileWriter.Close(); fileWriter.Dispose(); fileWriter = null;
        }
    }

public void Dispose()
{
    CloseLogFile();
}
}
