/*
 * Holds program source as named text entries, together with program flags and optional base
 * compiler options.
 */
using System;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.ComputeDevice;

public class DeviceProgramSourceEntry
{
    public readonly string                      Source;
    public readonly string                      Name;

    /// <summary>
    /// By default the name is the caller's argument expression, cut after its first dot. Passing
    /// Kernels.Blur names the entry "Blur", and A.B.C gives "B.C".
    /// </summary>
    public DeviceProgramSourceEntry(string source, [CallerArgumentExpression("source")] string name = "undefined")
    {
        // Removes every "//!<<" marker but keeps the rest of each such line.
        Source = source.Replace("//!<<", ""); // remove implicit includes

        var tagPos = name.IndexOf('.');
        if (tagPos >= 0)
            Name = name.Substring(tagPos + 1);
        else
            Name = name;
    }
}

public class DeviceProgramSource
{
    public readonly DeviceProgramFlags          Flags;
    public readonly DeviceProgramSourceEntry[]  Source;
    public readonly string[]?                   BaseOptions;

    public DeviceProgramSource(DeviceProgramFlags flags, params DeviceProgramSourceEntry[] source)
    {
        Flags = flags;
        Source = source;
        BaseOptions = null;
    }
    public DeviceProgramSource(DeviceProgramFlags flags, string[] baseOptions, params DeviceProgramSourceEntry[] source)
    {
        Flags = flags;
        Source = source;
        BaseOptions = baseOptions;
    }
}
