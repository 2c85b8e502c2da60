using System;
using System.Reflection;

namespace QUARONEX.LibGo;

public static class LibGoVersion {
    /// <summary>
    /// Taken from the assembly's own version, so it follows the build rather than a hard-coded
    /// value.
    /// </summary>
    public static readonly Version Version = typeof(LibGoVersion).Assembly.GetName().Version;
    public static readonly string VersionString = Version.ToString();
    
    // extracted from buildtime assembly versioning and passed in from buildsys (needs to be processed first, though)
    public static readonly string InformationalVersion =
        ApplicationInfo.GetCleanVersion(typeof (LibGoVersion).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion) ?? VersionString;
}
