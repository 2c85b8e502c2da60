using System;
using System.Collections.Generic;

namespace QUARONEX.LibGo.AppRunner
{
    /// <summary>
    /// Dispose(bool) does nothing yet, so derived results hold the cleanup for anything they own.
    /// </summary>
    public class AppResult : IDisposable
    {
        // ReSharper disable once MemberCanBeProtected.Global
        // ReSharper disable once ClassNeverInstantiated.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global

        public string EndMessage { get; set; }


        public List<string> LayersToBeLoaded { get; set; } = new List<string>();

        public int ExitCode { get; set; }

        /// <summary>
        /// -1 marks a duration that was not measured; FormatEndMessage appends the duration line
        /// only for zero or more.
        /// </summary>
        public long DurationMS
        { get; set; } = -1;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // We don't do anything yet...
            }
        }
    }
}
