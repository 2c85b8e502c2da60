/*
 * Log verbosity levels numbered from Nothing (0) to Trace; the two obsolete members sit between
 * Problems and Info and are hidden from property grids.
 */
using System.ComponentModel;

namespace QUARONEX.LibGo.Helpers
{
    public enum LogFilter
    {
        Nothing,
        Critical,
        Errors,
        Problems,
#pragma warning disable CS0618
        [Browsable(false), Obsolete("No longer used. Now is same as Info")]
        MessagesAndErrors,

        [Browsable(false), Obsolete("No longer used. Now is same as Info")]
        MessagesAndProblems,
#pragma warning restore CS0618

        Info,
        Debug,
        Trace
    }
}
