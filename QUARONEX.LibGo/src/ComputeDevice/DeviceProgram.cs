/*
 * Compiles device code at construction through the context's CompileProgram and keeps the returned
 * handle, so Dispose can release it on the same context. The ToDefinitionString helpers turn
 * numbers into source-text literals.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace QUARONEX.LibGo.ComputeDevice;

public readonly struct DeviceProgramPtr(nint ptr)
{
    public readonly nint Ptr = ptr;
}

public class DeviceProgram : IDisposable
{
    public readonly DeviceContext   Context;
    public readonly DeviceProgramPtr ProgramPtr;

    public DeviceProgram(DeviceContext context, DeviceProgramSource source, string[]? additionalOptions = null)
    {
        Context = context;
        ProgramPtr = context.CompileProgram(source, additionalOptions);
    }

    public virtual void Dispose() => Context.DisposeProgram(this);

    protected static string ToDefinitionString(sbyte val) => val.ToString();
    protected static string ToDefinitionString(byte val) => val.ToString();
    protected static string ToDefinitionString(short val) => val.ToString();
    protected static string ToDefinitionString(ushort val) => val.ToString();
    protected static string ToDefinitionString(int val) => val.ToString();
    protected static string ToDefinitionString(uint val) => val.ToString();
    protected static string ToDefinitionString(long val) => val.ToString();
    protected static string ToDefinitionString(ulong val) => val.ToString();
    /// <summary>
    /// Starts with the round-trip format. If the text has no '.' or 'E', it would read as an
    /// integer, so it is reformatted with one forced decimal. For example, 1f gives "1.0f", 0.5f
    /// stays "0.5f", and 1E+10 keeps its exponent.
    /// </summary>
    protected static string ToDefinitionString(float val)
    {
        var str = val.ToString("R", CultureInfo.InvariantCulture) + "f";
        if (!str.Contains('.') && !str.Contains('E'))
            str = val.ToString("0.0######", CultureInfo.InvariantCulture) + "f";
        return str;
    }

    /// <summary>
    /// Follows the same rule without a suffix, so 2.0 becomes "2.0".
    /// </summary>
    protected static string ToDefinitionString(double val)
    {
        var str = val.ToString("R", CultureInfo.InvariantCulture);
        if (!str.Contains('.') && !str.Contains('E'))
            str = val.ToString("0.0##############", CultureInfo.InvariantCulture);
        return str;
    }
}
