/*
 * Reads this assembly's version once, at type initialization, as a Version, as its text, and as a
 * cleaned informational version that falls back to that text when null.
 */
using System;
using System.Reflection;
using QUARONEX.LibGo;
using QUARONEX.LibGo.Helpers;

namespace QUARONEX.CyraVel;

public static class CyraVelVersion
{
    public static readonly Version Version = typeof( CyraVelVersion ).Assembly.GetName().Version;
    public static readonly string VersionString = Version.ToString();
    public static readonly string InformationalVersion =
        ApplicationInfo.GetCleanVersion(
            typeof( CyraVelVersion ).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion )
        ?? VersionString;
}
