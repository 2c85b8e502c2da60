/*
 * Records one application session as an XML-serializable object holding per-command usage counts,
 * start and end times, and error-level log entries. As an ILogger it turns entries at Error or
 * above into LoggedException records with their inner exceptions chained. AddUsage and Log change
 * the shared lists under one lock, and SaveToStream takes the same lock to stamp the end time,
 * elapsed minutes and UI culture before serializing. LoadFromStream deserializes and then rebuilds
 * the private name lookup, so later AddUsage calls add to the loaded entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.Helpers;

/// <summary>
/// An object that represents a user session as a current instance of an application.<br />
/// It tracks a session of use of an application by counting occurrences and processing time.<br />
/// </summary>
public sealed class UsageLog : ILogger
{
    [XmlElement]
    public string? Application;
    [XmlElement]
    public string? ProductCode;
    [XmlElement]
    public string? Version;
    [XmlElement]
    public string? Language;
    [XmlElement]
    public DateTime UsageEnd;
    /// <summary>
    /// Whole minutes between UsageStart and UsageEnd, truncated, set only by SaveToStream.
    /// </summary>
    [XmlElement]
    public int UsageTime;
    /// <summary>
    /// Defaults to construction time; on deserialization the stored value replaces it when the
    /// element is present.
    /// </summary>
    [XmlElement]
    public DateTime UsageStart = DateTime.Now;
    [XmlElement]
    public List<CommandUsage> Usage { get; } = [];
    [XmlElement]
    public List<LoggedException> Exception { get; } = [];

    /// <summary>
    /// Guards Usage, usagesDict, Exception and the session fields written during a save.
    /// </summary>
    private readonly object lockObject = new();
    /// <summary>
    /// Maps a command name to the same CommandUsage object held in Usage, so incrementing through
    /// the map updates the serialized list; being private, XmlSerializer does not write it.
    /// </summary>
    private readonly Dictionary<string, CommandUsage> usagesDict = [];

    /// <summary>
    /// Parameterless constructor needed by XmlSerializer.
    /// </summary>
    public UsageLog() { }

    public UsageLog(string app, string productCode, string version)
    {
        Application = app;
        ProductCode = productCode;
        Version = version;
    }

    /// <summary>
    /// Adds a usage occurrence to the current instance.
    /// </summary>
    /// <param name="command">To name of the command used.</param>
    /// <param name="count">This number of usages to add.</param>
    public void AddUsage(string command, uint count)
    {
        // Null and empty names all go into one "UnnamedCommand" entry, matching LoadFromStream.
        if (string.IsNullOrEmpty(command))
            command = "UnnamedCommand";

        lock (lockObject)
        {
            // A known name only gains count; for example AddUsage("Open", 2) then AddUsage("Open",
            // 3) leaves one entry with Count 5.
            if (usagesDict.TryGetValue(command, out var c))
            {
                c.Count += count;
                return;
            }

            // A new name is added to both the lookup and the serialized list.
            c = new CommandUsage { Name = command, Count = count };
            usagesDict.Add(command, c);
            Usage.Add(c);
        }
    }

    public static UsageLog LoadFromFile(string filePath)
    {
        // FileMode.Open throws if the file does not exist.
        using var file = File.Open(filePath, FileMode.Open, FileAccess.Read);
        var ret = LoadFromStream(file);
        file.Close();
        return ret;
    }

    public static UsageLog LoadFromStream(Stream stream)
    {
        var serializer = new XmlSerializer(typeof(UsageLog));
        var ret = (UsageLog)serializer.Deserialize(stream)!;

        // XmlSerializer fills only the public Usage list, so the lookup is rebuilt from it here.
        ret.usagesDict.Clear();

        foreach (var u in ret.Usage)
        {
            string? command = u.Name;
            if (string.IsNullOrEmpty(command))
                command = "UnnamedCommand";
            // A repeated name adds its count to the first entry that carries that name.
            if (ret.usagesDict.TryGetValue(command, out var usage))
                usage.Count += u.Count;
            else
            {
                // Empty names are rewritten so the list entry matches its lookup key.
                u.Name = command;
                ret.usagesDict.Add(command, u);
            }
        }

        return ret;
    }

    public void SaveToFile(string filePath)
    {
        // FileMode.Create truncates an existing file.
        using var file = File.Open(filePath, FileMode.Create, FileAccess.Write);
        SaveToStream(file);
        file.Close();
    }

    public void SaveToStream(Stream stream)
    {
        var serializer = new XmlSerializer(typeof(UsageLog));

        lock (lockObject)
        {
            // Each save restamps the session; for example, a start at 10:00:00 and a save at
            // 11:45:50 gives UsageTime 105, since 105.83 minutes is truncated.
            UsageEnd = DateTime.Now;
            UsageTime = (int)(UsageEnd - UsageStart).TotalMinutes;
            Language = CultureInfo.CurrentUICulture.Name;

            serializer.Serialize(stream, this);
        }
    }

    /// <summary>
    /// Failures while formatting or capturing an entry go to GlobalLog.LogDebug instead of reaching
    /// the caller.
    /// </summary>
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        if (logLevel >= LogLevel.Error)
        {
            try
            {
                string msg = formatter(state, exception);

                var t = DateTime.Now;
                var le = new LoggedException()
                {
                    Time = t,
                    Severity = logLevel.ToString(),
                    AdditionalMessage = msg
                };

                if (exception != null)
                {
                    le.Type = exception.GetType().Name;
                    le.Message = exception.Message;
                    le.StackTrace = exception.StackTrace;

                    // jl is the current tail of the chain: each loop attaches a new InnerException
                    // to it and moves to that node, so two nested inner exceptions end up as
                    // le.Inner.Inner.
                    ILoggedException jl = le;
                    var ex = exception.InnerException;
                    while (ex != null)
                    {
                        var nil = new InnerException()
                        {
                            Type = ex.GetType().Name,
                            Message = ex.Message,
                            StackTrace = ex.StackTrace
                        };
                        jl.Inner = nil;

                        jl = nil;
                        ex = ex.InnerException;
                    }
                }

                // The record is built outside the lock, and only the list append is serialized.
                lock (lockObject)
                {
                    Exception.Add(le);
                }
            }
            catch (Exception ex1)
            {
                GlobalLog.LogDebug(ex1);
            }
        }
    }

    /// <summary>
    /// Uses the same threshold as Log.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Error;

    public IDisposable BeginScope<TState>(TState state) => null!;

    /// <summary>
    /// Root record of one logged error; Inner holds the first nested exception.
    /// </summary>
    public class LoggedException : ILoggedException
    {
        [XmlElement] public DateTime Time;
        [XmlElement] public string? Severity;
        [XmlElement] public string? Type;
        [XmlElement] public string? Message;
        [XmlElement] public string? AdditionalMessage;
        [XmlElement] public string? StackTrace;
        [XmlElement] public InnerException? Inner { get; set; }
    }

    public class InnerException : ILoggedException
    {
        [XmlElement] public string? Type;
        [XmlElement] public string? Message;
        [XmlElement] public string? StackTrace;
        [XmlElement] public InnerException? Inner { get; set; }
    }

    /// <summary>
    /// Written as an element named after the Usage list, with the name as an attribute and the
    /// count as text, e.g. &lt;Usage Name="Open"&gt;5&lt;/Usage&gt;.
    /// </summary>
    public class CommandUsage
    {
        [XmlAttribute("Name")] public string? Name;
        [XmlText] public uint Count;
    }

    /// <summary>
    /// Lets the Log loop link Inner on the root record and on nested records alike.
    /// </summary>
    public interface ILoggedException
    {
        /// <summary>
        /// The inner exception.
        /// </summary>
        InnerException? Inner { get; set; }
    }
}
