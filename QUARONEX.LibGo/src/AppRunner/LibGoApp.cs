/*
 * Defines the abstract base for command-line apps, whose public properties carry parser option
 * attributes so parsed arguments land directly on the app instance. The obsolete LogFilter
 * properties hold no value of their own; they convert to and from the LogLevel properties that
 * code is meant to use. A subclass supplies RunBase, which turns a ProcessInfo into an AppResult,
 * and FormatEndMessage then builds the closing text from that result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CommandLine;
using QUARONEX.LibGo.Helpers;
using Microsoft.Extensions.Logging;

namespace QUARONEX.LibGo.AppRunner
{
    /// <summary>
    /// Also acts as a property-bag updater; the base Update leaves the bag unchanged.
    /// </summary>
    public abstract class LibGoApp : IDisposable, PropertyBag.IPropBagUpdater
    {
        [Option('r', "run", Hidden = true)]
        public string AppName { get; set; }
        [Option('f', "from", Hidden = true)]
        public string AppPath { get; set; }

        public const string CategoryLogging = "Logging";
        [Obsolete("Programmatically use LogLevel Property instead.")]
        [Option("loglevel", Default = LogFilter.Info, HelpText = "Optional. The log level filter (not used for logfile).")]
        [Category(CategoryLogging)]
        public LogFilter LogFilter
        {
            // Reading or writing this goes through LogLevel, so the two views cannot drift apart.
            get => LogFilterConverter.FromLogLevel(LogLevel);
            set => LogLevel = LogFilterConverter.ToLogLevel(value);
        }

        public LogLevel LogLevel { get; set; }

        [PathProp(PathType.FileCreate, "Text|*.txt", "Logs")]
        [Option("logfile", Default = null, HelpText = "Optional. The path to a logfile to be created.")]
        [Category(CategoryLogging)]
        public string LogFile { get; set; }

        [Obsolete("Programmatically use LogFileLevel Property instead.")]
        [Option("logfilelevel", Default = LogFilter.Debug, HelpText = "Optional. The log level filter used for the specified LogFile.")]
        [Category(CategoryLogging)]
        public LogFilter LogFileFilter
        {
            get => LogFilterConverter.FromLogLevel(LogFileLevel);
            set => LogFileLevel = LogFilterConverter.ToLogLevel(value);
        }

        public LogLevel LogFileLevel { get; set; }

        public const string CategorySytemOverrides = "Sytem Overrides";

        /// <summary>
        /// A null value means no override is requested.
        /// </summary>
        [Option("threadcount", HelpText = "Optional Override. The numbers of threads to be used. Default is the number of cores.")]
        [Category(CategorySytemOverrides)]

        public int? ThreadCount { get; set; }

        [Option("computedevice", HelpText = "Optional Override. The preferred compute device to be used while the app is running.")]
        [Category(CategorySytemOverrides)]

        public string ComputeDevice { get; set; }

        [Option("maxcachedmb", HelpText = "Optional Override. The maximum raster cache size in MegaBytes to be used.")]
        [Category(CategorySytemOverrides)]

        public int? MaxCachedMB { get; set; }

        [PathProp(PathType.Directory)]
        [Option("tempfolder", HelpText = "Optional Override. The temporary folder to be used while the app is running.")]
        [Category(CategorySytemOverrides)]
        public string TempFolder { get; set; }
        
        [PathProp(PathType.Directory)]
        [Option("tmscachefolder", HelpText = "Optional Override. The folder for TMS cache to be used while the app is running.")]
        [Category(CategorySytemOverrides)]
        public string TmsCacheFolder { get; set; }

        public const string CategoryRasterCreation = "Raster Creation";

        internal LibGoApp()
        {
            // The name is derived from the concrete subclass type, not from this base class.
            AppName = LibGoAppHelpers.GetAppName(GetType());
        }

        // Abstract function = not optional!
        public abstract AppResult RunBase(ProcessInfo processInfo);

        public string GetAppVersion()
        {
            return LibGoAppHelpers.GetAppVersion(GetType());
        }

        public virtual bool CheckInput(IList<InvalidInputError> problems, bool checkRequired)
        {
            // Errors are added to the caller's problems list; checkRequired is passed on to decide
            // whether required options are checked.
            return CheckInputHelper.CheckInput(this, problems, checkRequired);
        }


        public virtual string FormatEndMessage(AppResult appResult, bool onlyWhenMeaningful = false)
        {
            // A null appResult behaves like a result with no message and no duration.
            string endMessage = appResult?.EndMessage;
            if (string.IsNullOrEmpty(endMessage))
            { 
                // With onlyWhenMeaningful set, an empty message yields null even if a duration was
                // recorded.
                if(onlyWhenMeaningful)
                    return null;
                endMessage = $"Finished {AppName}";
            }

            // DurationMS starts at -1 in AppResult, so an unmeasured run adds no duration line.
            // For example, an empty message, AppName "Demo" and 1200 ms give "Finished Demo", a
            // newline and "(Duration: 1200 ms)".
            if(appResult != null && appResult.DurationMS >= 0)
                endMessage += $"{Environment.NewLine}(Duration: {appResult.DurationMS} ms)";

            return endMessage;
        }
        public void  Dispose()
        {
            Dispose(true);
            // Callers need not dispose twice, since no finalizer remains to run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // We don't do anything yet...
            }
        }

        /// <summary>
        /// Overrides can push their own settings into the property bag.
        /// </summary>
        public virtual void Update(PropertyBag.PropBag propBag)
        {

        }
    }
}
